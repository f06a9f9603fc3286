/*
 * Maps rectangles from the options' outline data onto page coordinates and clips them against a
 * clip rectangle. Each method scales a rectangle by scaleX and scaleY, adds the origin, subtracts
 * offsetY from the vertical position, and then tests the result against the clip. PaintNode turns
 * visible captions into link areas on the document or named rectangles on a box. WalkElements
 * turns annotations whose top-left corner lies in the clip into outline entries, nesting them
 * through a caller-supplied Stack of SectionRef when hierarchical bookmarks are on.
 * ArrangeSegments anchors boxes whose order is still negative to the current page index.
 */
using System;
using System.Collections;
using System.Drawing;

namespace talvira
{
    internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
    {
        /// <summary>
        /// Adds the clipped screen area of each caption as a link or a named rectangle. It does
        /// nothing when skip is set, caption data is missing or FitWindow is off, and it acts only
        /// on IRenderOptions or BoxElement elements.
        /// </summary>
        private void PaintNode(bool skip, IPlaceableElement element, IPdfWriterOptions options, PointF origin, double scaleX, double scaleY, double offsetY, RectangleF clip)
        {
            if (skip || options.Outlines() == null || options.Outlines().Captions() == null || !options.FitWindow())
                return;
            if (!(element is IRenderOptions) && !(element is BoxElement))
                return;

            IPdfGraphics graphics = element.Metadata();
            Caption[] captions = options.Outlines().Captions();
            for (int i = 0; i < captions.Length; i++)
            {
                Caption caption = captions[i];
                RectangleF bounds = caption.Bounds;
                // Unless CenterWindow is on, a caption is dropped when the resources report
                // containing its source rectangle.
                if (!options.CenterWindow() && options.Resources().Contains(bounds.X, bounds.Y, bounds.Width, bounds.Height))
                    continue;

                graphics.GetPageBounds();
                // Example: bounds.Y 10, scaleY 2, origin.Y 50 and offsetY 30 give top 40.
                double top = bounds.Y * scaleY + origin.Y - offsetY;
                double height = bounds.Height * scaleY;
                double left = bounds.X * scaleX + origin.X;
                double width = bounds.Width * scaleX;
                double clipTop = clip.Y;
                double clipHeight = clip.Height;
                double clipLeft = clip.X;
                double clipWidth = clip.Width;

                // The comparisons are inclusive, so an edge lying exactly on the clip border
                // counts as inside.
                bool topInside = top >= clipTop && top <= clipTop + clipHeight;
                bool bottomInside = top + height >= clipTop && top + height <= clipTop + clipHeight;
                // The caption is kept if its top edge or bottom edge is in the clip, or if it
                // spans the whole clip.
                if (!topInside && !bottomInside && !(top < clipTop && top + height > clipTop + clipHeight))
                    continue;

                bool leftInside = left >= clipLeft && left <= clipLeft + clipWidth;
                bool rightInside = left + width >= clipLeft && left + width <= clipLeft + clipWidth;
                if (!leftInside && !rightInside && !(left < clipLeft && left + width > clipLeft + clipWidth))
                    continue;

                string text = caption.Text;

                double areaTop;
                double areaHeight;
                // Example with clip Y 0 and height 100: top 80 and height 50 give an overflow of
                // 30, so the height is 20. Top -20 and height 50 take the bottomInside branch,
                // giving areaTop 0 and areaHeight 30. A spanning rectangle takes the full clip
                // height.
                if (topInside)
                {
                    areaTop = top;
                    double overflow = top + height - (clip.Y + clip.Height);
                    areaHeight = overflow > 0d ? height - overflow : height;
                }
                else if (bottomInside)
                {
                    areaTop = clipTop;
                    areaHeight = top + height - clipTop;
                }
                else
                {
                    areaTop = clipTop;
                    areaHeight = clipHeight;
                }

                double areaLeft;
                double areaWidth;
                // Horizontal clamping follows the same three cases as the vertical one.
                if (leftInside)
                {
                    areaLeft = left;
                    double overflow = left + width - (clipLeft + clipWidth);
                    areaWidth = overflow > 0d ? width - overflow : width;
                }
                else if (rightInside)
                {
                    areaLeft = clipLeft;
                    areaWidth = left + width - areaLeft;
                }
                else
                {
                    areaLeft = clipLeft;
                    areaWidth = clipWidth;
                }

                RectangleF area = new RectangleF((float)areaLeft, (float)areaTop, (float)areaWidth, (float)areaHeight);
                // IRenderOptions is tested first, so an element that is both kinds gets a document
                // link rather than a named rectangle.
                if (element is IRenderOptions)
                {
                    document.AddLink(element as IRenderOptions, area, text);
                }
                else
                {
                    BoxElement box = element as BoxElement;
                    if (box != null)
                        box.GetChildren2().Add(new NamedRect(area, text));
                }
            }
        }

        /// <summary>
        /// Creates one outline entry per visible annotation at its scaled top-left point. The
        /// sections stack carries the open parent chain between annotations and is only read or
        /// changed when hierarchical bookmarks are on.
        /// </summary>
        private void WalkElements(IPlaceableElement element, IPdfWriterOptions options, PointF origin, double scaleX, double scaleY, double offsetY, Stack sections, RectangleF clip)
        {
            bool hierarchical = options.Actions().HierarchicalBookmarks;
            if (options.Outlines() == null || options.Outlines().Annotations() == null || !(element is IRenderOptions))
                return;

            IPdfGraphics graphics = element.Metadata();
            for (int i = 0; i < options.Outlines().Annotations().Count; i++)
            {
                Annotation2 annotation = (Annotation2)options.Outlines().Annotations().GetByIndex(i);
                uint number = annotation.Number;
                RectangleF bounds = annotation.Bounds;
                if (!options.CenterWindow() && options.Resources().Contains(bounds.X, bounds.Y, bounds.Width, bounds.Height))
                    continue;

                graphics.GetPageBounds();
                double top = bounds.Y * scaleY + origin.Y - offsetY;
                double left = bounds.X * scaleX + origin.X;
                double clipTop = clip.Y;
                double clipHeight = clip.Height;
                double clipLeft = clip.X;
                double clipWidth = clip.Width;

                // Top is compared after rounding to two decimals, inclusive at the clip top and
                // exclusive at the clip bottom. Left uses unrounded values over the same half-open
                // range.
                if (Math.Round(top, 2) < Math.Round(clipTop, 2) || !(Math.Round(top, 2) < Math.Round(clipTop + clipHeight, 2)))
                    continue;
                if (left < clipLeft || !(left < clipLeft + clipWidth))
                    continue;
                // Negative coordinates are clamped to zero before the placement is created.
                if (left < 0d)
                    left = 0d;
                if (top < 0d)
                    top = 0d;

                IPlacement placement = document.CreatePlacement(element as IRenderOptions, new PointF((float)left, (float)top));
                IAnnotationInfo parent = null;
                // Entries whose number is not lower than the current one are popped; the first
                // lower entry becomes the parent. Example: with stack 1 then 3 on top and a
                // current number of 2, entry 3 is popped and entry 1 becomes the parent.
                if (hierarchical)
                {
                    while (sections.Count > 0)
                    {
                        SectionRef section = (SectionRef)sections.Peek();
                        if (number > section.Number)
                        {
                            parent = section.Section;
                            break;
                        }
                        sections.Pop();
                    }
                }

                IAnnotationInfo outline = null;
                // Without a parent, the entry goes to the document's top outline level.
                if (parent != null)
                    outline = parent.Children.Add(annotation.Text, placement);
                else
                    outline = document.AddOutline(annotation.Text, placement);

                // Pushing the new entry lets later annotations with higher numbers nest beneath
                // it.
                if (hierarchical)
                    sections.Push(new SectionRef(outline, number));
            }
        }

        /// <summary>
        /// Gives each not-yet-placed box its scaled top-left anchor and the index of this page in
        /// the document's page list.
        /// </summary>
        private void ArrangeSegments(IPlaceableElement element, IPdfWriterOptions options, PointF origin, double scaleX, double scaleY, double offsetY, RectangleF clip)
        {
            if (options.Outlines() == null || !(element is IRenderOptions))
                return;

            IRenderOptions renderOptions = element as IRenderOptions;
            int pageIndex = document.Pages().IndexOf(renderOptions);
            IPdfGraphics graphics = element.Metadata();
            for (int i = 0; i < options.Outlines().Boxes().Count; i++)
            {
                LayoutBox box = (LayoutBox)options.Outlines().Boxes().GetByIndex(i);
                // A box whose order already holds a non-negative page index from an earlier call
                // is skipped.
                if (box.Order() >= 0)
                    continue;

                RectangleF bounds = box.Bounds();
                if (!options.CenterWindow() && options.Resources().Contains(bounds.X, bounds.Y, bounds.Width, bounds.Height))
                    continue;

                graphics.GetPageBounds();
                double top = bounds.Y * scaleY + origin.Y - offsetY;
                double left = bounds.X * scaleX + origin.X;
                double clipTop = clip.Y;
                double clipHeight = clip.Height;
                double clipLeft = clip.X;
                double clipWidth = clip.Width;

                // The visibility test and the zero clamping match WalkElements, so box anchors and
                // outline placements follow the same rules.
                if (Math.Round(top, 2) < Math.Round(clipTop, 2) || !(Math.Round(top, 2) < Math.Round(clipTop + clipHeight, 2)))
                    continue;
                if (left < clipLeft || !(left < clipLeft + clipWidth))
                    continue;
                if (left < 0d)
                    left = 0d;
                if (top < 0d)
                    top = 0d;

                box.SetAnchor(new PointF((float)left, (float)top));
                // Setting the order marks the box as placed, so later pages do not move it.
                box.SetOrder(pageIndex);
            }
        }
    }
}
