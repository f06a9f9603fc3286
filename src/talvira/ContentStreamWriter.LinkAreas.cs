/*
 * Maps outline text blocks, spans and page regions from their own coordinates into the current
 * element's drawing space and records where they fall inside a clip rectangle. ArrangeItems and
 * ArrangeGroups scale each source rectangle by scaleX and scaleY and shift it by origin, also
 * moving it up by offsetY. Each rectangle is then tested for overlap with clip and trimmed to the
 * clip's edges. The trimmed rectangle goes into the item's annotation list, along with the
 * element's index in document.Objects(), so the two lists grow in step with one entry per
 * overlapping call. Spans are points, not rectangles: the call whose clip contains the point
 * writes its position and index, and once a span's Index is non-negative later calls skip it.
 */
using System.Drawing;

namespace talvira
{
    internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
    {
        /// <summary>
        /// Does nothing unless skip is false, options has outlines, HideMenubar is true and element
        /// implements IRenderOptions. The guards run in that order, so Outlines() is never used
        /// while it is null.
        /// </summary>
        private void ArrangeItems(bool skip, IPlaceableElement element,
            IPdfWriterOptions options, System.Drawing.PointF origin,
            double scaleX, double scaleY, double offsetY,
            System.Drawing.RectangleF clip)
        {
            if (skip)
            {
                return;
            }

            if (options.Outlines() == null)
            {
                return;
            }

            if (!options.HideMenubar())
            {
                return;
            }

            if (!(element is IRenderOptions))
            {
                return;
            }

            IRenderOptions renderOptions = element as IRenderOptions;
            // Every block rectangle and span placed below is tagged with this index, which ties it
            // to the element it was found in.
            int objectIndex = document.Objects().GetIndex(renderOptions);
            IPdfGraphics graphics = element.Metadata();

            for (
                int blockIndex = 0;
                blockIndex < options.Outlines().TextBlocks().Count;
                blockIndex++
            )
            {
                TextBlock block =
                    (TextBlock)(options.Outlines().TextBlocks().GetByIndex(blockIndex));
                RectangleF bounds = block.Bounds;

                // Unless CenterWindow is set, a block whose untransformed bounds are contained in
                // Resources() is left out before any placement.
                if (!options.CenterWindow() &&
                    options.Resources().Contains(bounds.X, bounds.Y,
                        bounds.Width, bounds.Height))
                {
                    continue;
                }

                graphics.GetPageBounds();

                // Source coordinates are scaled and then moved by origin, with offsetY subtracted
                // only vertically. For example, Y=10, scaleY=2, origin.Y=50 and offsetY=20 give
                // top = 10*2+50-20 = 50.
                double top = bounds.Y * scaleY + origin.Y - offsetY;
                double height = bounds.Height * scaleY;
                double left = bounds.X * scaleX + origin.X;
                double width = bounds.Width * scaleX;
                double clipTop = clip.Y;
                double clipHeight = clip.Height;
                double clipLeft = clip.X;
                double clipWidth = clip.Width;

                // Three cases cover an overlap: the top edge lies in [clipTop,
                // clipTop+clipHeight), the bottom edge lies in (clipTop, clipTop+clipHeight], or
                // the box starts above the clip and ends below it. A box of positive height that
                // only touches the clip at an edge fails all three.
                bool verticalOverlap =
                    (top >= clipTop && top < clipTop + clipHeight) ||
                    (top + height > clipTop &&
                        top + height <= clipTop + clipHeight) ||
                    (top < clipTop && top + height > clipTop + clipHeight);
                if (!verticalOverlap)
                {
                    continue;
                }

                // Same three-way test on the x axis, and both axes must pass before anything is
                // recorded.
                bool horizontalOverlap =
                    (left >= clipLeft && left < clipLeft + clipWidth) ||
                    (left + width > clipLeft &&
                        left + width <= clipLeft + clipWidth) ||
                    (left < clipLeft && left + width > clipLeft + clipWidth);
                if (!horizontalOverlap)
                {
                    continue;
                }

                double rectTop;
                double rectHeight;
                // The branch taken here follows the first overlap case that held, which decides
                // which edge of the box is kept and which is replaced by the clip's edge.
                if (top >= clipTop && top < clipTop + clipHeight)
                {
                    rectTop = top;
                    // With a clip from 100 to 300 and a box from 250 with height 80, the bottom is
                    // 330, overflow is 30 and the height is cut to 50.
                    double overflow = top + height - (clip.Y + clip.Height);
                    if (overflow > 0d)
                    {
                        rectHeight = height - overflow;
                    }
                    else
                    {
                        rectHeight = bounds.Height * scaleY;
                    }
                }
                else if (top + height > clipTop &&
                    top + height <= clipTop + clipHeight)
                {
                    // Box starts above the clip and ends inside it. For example, top 80 and height
                    // 60 against a clip from 100 to 300 give top 100 and height 40.
                    rectTop = clipTop;
                    rectHeight = top + height - clipTop;
                }
                else
                {
                    // Box runs past both clip edges, so the clip's own vertical extent is used.
                    rectTop = clipTop;
                    rectHeight = clipHeight;
                }

                double rectLeft;
                double rectWidth;
                // Horizontal trimming uses the same three cases as the vertical trimming above,
                // working on left and width.
                if (left >= clipLeft && left < clipLeft + clipWidth)
                {
                    rectLeft = left;
                    double overflow = left + width - (clipLeft + clipWidth);
                    if (overflow > 0d)
                    {
                        rectWidth = width - overflow;
                    }
                    else
                    {
                        rectWidth = width;
                    }
                }
                else if (left + width > clipLeft &&
                    left + width <= clipLeft + clipWidth)
                {
                    rectLeft = clipLeft;
                    rectWidth = left + width - rectLeft;
                }
                else
                {
                    rectLeft = clipLeft;
                    rectWidth = clipWidth;
                }

                RectangleF area = new System.Drawing.RectangleF(
                    (float)rectLeft,
                    (float)rectTop,
                    (float)rectWidth,
                    (float)rectHeight);
                // Annotations and Lines are appended together, so entry i of one matches entry i
                // of the other. A block overlapping clips in several calls gets one pair per call,
                // and unlike ArrangeGroups there is no size check here.
                block.Annotations.Add(area);
                block.Lines().Add(objectIndex);
            }

            for (
                int spanIndex = 0;
                spanIndex < options.Outlines().Spans().Count;
                spanIndex++
            )
            {
                TextSpan2 span =
                    (TextSpan2)(options.Outlines().Spans().GetByIndex(spanIndex));

                // A span whose Index is already non-negative is left untouched. Because a placed
                // span receives objectIndex below, later calls pass over it.
                if (span.Index >= 0)
                {
                    continue;
                }

                RectangleF spanBounds = span.Bounds;
                graphics.GetPageBounds();

                // Only the span's top-left point is transformed, using the same scale, origin and
                // offsetY as the blocks; its size plays no part.
                double spanTop = spanBounds.Y * scaleY + origin.Y - offsetY;
                double spanLeft = spanBounds.X * scaleX + origin.X;
                double clipTop = clip.Y;
                double clipHeight = clip.Height;
                double clipLeft = clip.X;
                double clipWidth = clip.Width;

                // Vertical containment in the half-open range [clipTop, clipTop+clipHeight) is
                // checked on values rounded to two decimals. A point that differs from an edge
                // only past the second decimal therefore counts as on that edge, while the
                // horizontal checks below compare exact values.
                if (System.Math.Round(spanTop, 2) <
                    System.Math.Round(clipTop, 2))
                {
                    continue;
                }

                if (!(System.Math.Round(spanTop, 2) <
                    System.Math.Round(clipTop + clipHeight, 2)))
                {
                    continue;
                }

                if (spanLeft < clipLeft)
                {
                    continue;
                }

                if (!(spanLeft < clipLeft + clipWidth))
                {
                    continue;
                }

                // A negative coordinate can still get through when the clip itself extends below
                // zero, and it is clamped to 0 here.
                if (spanLeft < 0d)
                {
                    spanLeft = 0d;
                }

                if (spanTop < 0d)
                {
                    spanTop = 0d;
                }

                // Position and Index are written together and record where, and in which element,
                // the span landed.
                span.Position = new System.Drawing.PointF(
                    (float)spanLeft,
                    (float)spanTop);
                span.Index = objectIndex;
            }
        }

        /// <summary>
        /// Works like the block pass of ArrangeItems but on Outlines().Regions(). It has no skip or
        /// HideMenubar guard, accepts any element, and checks DisplayTitle instead of CenterWindow
        /// before the Resources() containment filter.
        /// </summary>
        private void ArrangeGroups(IPlaceableElement element,
            IPdfWriterOptions options, System.Drawing.PointF origin,
            double scaleX, double scaleY, double offsetY,
            System.Drawing.RectangleF clip)
        {
            if (options.Outlines() == null)
            {
                return;
            }

            if (options.Outlines().Regions() == null)
            {
                return;
            }

            // Stays -1 when element does not implement IRenderOptions, and that -1 is still
            // recorded in region.Blocks() for every overlapping region.
            int objectIndex = -1;
            if (element is IRenderOptions)
            {
                IRenderOptions renderOptions = element as IRenderOptions;
                objectIndex = document.Objects().GetIndex(renderOptions);
            }

            element.Metadata();

            for (
                int regionIndex = 0;
                regionIndex < options.Outlines().Regions().Count;
                regionIndex++
            )
            {
                PageRegion region =
                    (PageRegion)(options.Outlines().Regions().GetByIndex(regionIndex));
                RectangleF bounds = region.Bounds();

                if (!options.DisplayTitle() &&
                    options.Resources().Contains(bounds.X, bounds.Y,
                        bounds.Width, bounds.Height))
                {
                    continue;
                }

                // The transform, overlap test and clip trimming below match ArrangeItems step for
                // step.
                double top = bounds.Y * scaleY + origin.Y - offsetY;
                double height = bounds.Height * scaleY;
                double left = bounds.X * scaleX + origin.X;
                double width = bounds.Width * scaleX;
                double clipTop = clip.Y;
                double clipHeight = clip.Height;
                double clipLeft = clip.X;
                double clipWidth = clip.Width;

                bool verticalOverlap =
                    (top >= clipTop && top < clipTop + clipHeight) ||
                    (top + height > clipTop &&
                        top + height <= clipTop + clipHeight) ||
                    (top < clipTop && top + height > clipTop + clipHeight);
                if (!verticalOverlap)
                {
                    continue;
                }

                bool horizontalOverlap =
                    (left >= clipLeft && left < clipLeft + clipWidth) ||
                    (left + width > clipLeft &&
                        left + width <= clipLeft + clipWidth) ||
                    (left < clipLeft && left + width > clipLeft + clipWidth);
                if (!horizontalOverlap)
                {
                    continue;
                }

                double rectTop;
                double rectHeight;
                if (top >= clipTop && top < clipTop + clipHeight)
                {
                    rectTop = top;
                    double overflow = top + height - (clip.Y + clip.Height);
                    if (overflow > 0d)
                    {
                        rectHeight = height - overflow;
                    }
                    else
                    {
                        rectHeight = bounds.Height * scaleY;
                    }
                }
                else if (top + height > clipTop &&
                    top + height <= clipTop + clipHeight)
                {
                    rectTop = clipTop;
                    rectHeight = top + height - clipTop;
                }
                else
                {
                    rectTop = clipTop;
                    rectHeight = clipHeight;
                }

                double rectLeft;
                double rectWidth;
                if (left >= clipLeft && left < clipLeft + clipWidth)
                {
                    rectLeft = left;
                    double overflow = left + width - (clipLeft + clipWidth);
                    if (overflow > 0d)
                    {
                        rectWidth = width - overflow;
                    }
                    else
                    {
                        rectWidth = width;
                    }
                }
                else if (left + width > clipLeft &&
                    left + width <= clipLeft + clipWidth)
                {
                    rectLeft = clipLeft;
                    rectWidth = left + width - rectLeft;
                }
                else
                {
                    rectLeft = clipLeft;
                    rectWidth = clipWidth;
                }

                RectangleF area = new System.Drawing.RectangleF(
                    (float)rectLeft,
                    (float)rectTop,
                    (float)rectWidth,
                    (float)rectHeight);

                // A rectangle whose height or width is not positive after narrowing to float is
                // dropped, so a region never gets a zero-area entry. A NaN size also fails these
                // tests and is dropped.
                if (!(area.Height > 0f))
                {
                    continue;
                }

                if (!(area.Width > 0f))
                {
                    continue;
                }

                // Blocks and Annotations are appended in step, one pair per overlapping region per
                // call.
                region.Blocks().Add(objectIndex);
                region.Annotations().Add(area);
            }
        }
    }
}
