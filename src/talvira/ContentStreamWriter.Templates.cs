/*
 * Drawing entry points for a content writer. The draw overloads fill in defaults and all end in
 * DrawLayout: the element's own size, a new context from CreateLayoutContext and empty bounds.
 * DrawLayout splits the element over pages when the options ask for it. The CreateText and
 * CreateImage overloads require both a main and an alternate source and pass them to
 * LayoutItemWithOptions or LayoutImage.
 */
namespace talvira
{
    using System;
    using System.Drawing;
    using EvoPdf;

    internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
    {
        public void Draw(PointF location, IBoundedElement element)
        {
            if (element == null)
                throw new System.Exception(ViewerPreferences.DecryptString("", 3));
            DrawAtSize(location, element.Size(), element);
        }

        public void DrawInContext(PointF location, IBoundedElement element, IPdfWriterOptions options)
        {
            if (element == null)
                throw new System.Exception(ViewerPreferences.DecryptString("", 8));
            DrawAtSizeInContext(location, element.Size(), element, options);
        }

        public void DrawInRect(PointF location, IBoundedElement element, IPdfWriterOptions options, RectangleF bounds)
        {
            if (element == null)
                throw new System.Exception(ViewerPreferences.DecryptString("", 3));
            DrawLayout(location, element.Size(), element, options, bounds);
        }

        /// <summary>
        /// Supplies a new layout context, so DrawLayout receives options even when the caller gave
        /// none.
        /// </summary>
        public void DrawAtSize(PointF location, SizeF size, IBoundedElement element)
        {
            if (element == null)
                throw new System.Exception(ViewerPreferences.DecryptString("", 12));
            IPdfWriterOptions layoutContext = CreateLayoutContext();
            DrawAtSizeInContext(location, size, element, layoutContext);
        }

        public void DrawAtSizeInContext(PointF location, SizeF size, IBoundedElement element, IPdfWriterOptions options)
        {
            if (element == null)
                throw new System.Exception(ViewerPreferences.DecryptString("", 6));
            RectangleF bounds = RectangleF.Empty;
            DrawLayout(location, size, element, options, bounds);
        }

        /// <summary>
        /// Draws the element in vertical slices, one per page, while Secured() is set; otherwise it
        /// draws a single slice of the full height.
        /// </summary>
        public void DrawLayout(PointF location, SizeF size, IBoundedElement element, IPdfWriterOptions options, RectangleF bounds)
        {
            if (element == null)
                throw new System.Exception(ViewerPreferences.DecryptString("", 1));

            bool paginate = options != null && options.Secured();
            // This is the space left below location.Y on the current page, and it becomes the
            // first slice height.
            float pageHeight = ComputeAvailableWidthInContext(location.Y, options);
            SizeF contextSize = context.Size();
            float contextWidth = contextSize.Width;
            IPdfGraphics graphics = this;
            IPlaceableElement content = context;
            float offset = 0f;

            float totalHeight;
            // A size height of zero or less falls back to the element's natural height; if that is
            // also zero or less, the loop never runs and nothing is drawn.
            if (size.Height <= 0f)
            {
                contextSize = element.Size();
                totalHeight = contextSize.Height;
            }
            else
            {
                totalHeight = size.Height;
            }
            if (!paginate)
                pageHeight = totalHeight;

            // Empty bounds take the context width, and the bounds always start at the drawing
            // location with the height of one slice.
            bounds.Width = bounds.IsEmpty ? contextWidth : bounds.Width;
            bounds.Height = pageHeight;
            bounds.Location = location;

            // Example: a total height of 1500, with 600 free on the first page and 700 on later
            // ones. Slices are drawn at offsets 0, 600 and 1300, and the loop stops when the
            // offset reaches 2000, after three pages.
            while (offset < totalHeight)
            {
                (graphics as ContentStreamWriter).ArrangeBlock(location, size, element, options, bounds);
                offset += pageHeight;
                if (!paginate || !(offset < totalHeight))
                    break;

                // Moves to the next page. location.Y is set to -offset so the part already drawn
                // sits above the page, and the full available height from the top becomes the next
                // slice.
                content = ResolvePageContent(content);
                graphics = content.Metadata();
                location.Y = -offset;
                pageHeight = content.Metadata().ComputeAvailableWidthInContext(0f, options);
                bounds.Height = pageHeight;
                bounds.Y = 0f;
            }
        }

        /// <summary>
        /// Both sources must be non-null and non-empty; they are loaded separately and laid out as
        /// a main and alternate pair.
        /// </summary>
        public IImageItem CreateText(PointF location, String source, String alternateSource)
        {
            if (source == null || alternateSource == null || source == String.Empty || alternateSource == String.Empty)
                throw new System.Exception(ViewerPreferences.DecryptString("", 7));
            return CreateTextFull(location, SizeF.Empty, source, alternateSource, null);
        }

        public IImageItem CreateTextInContext(PointF location, String source, String alternateSource, IPdfWriterOptions options)
        {
            if (source == null || alternateSource == null || source == String.Empty || alternateSource == String.Empty)
                throw new System.Exception(ViewerPreferences.DecryptString("", 4));
            return CreateTextFull(location, SizeF.Empty, source, alternateSource, options);
        }

        public IImageItem CreateTextSized(PointF location, SizeF size, String source, String alternateSource)
        {
            if (source == null || alternateSource == null || source == String.Empty || alternateSource == String.Empty)
                throw new System.Exception(ViewerPreferences.DecryptString("", 17));
            return CreateTextFull(location, size, source, alternateSource, null);
        }

        public IImageItem CreateTextFull(PointF location, SizeF size, String source, String alternateSource, IPdfWriterOptions options)
        {
            if (source == null || alternateSource == null || source == String.Empty || alternateSource == String.Empty)
                throw new System.Exception(ViewerPreferences.DecryptString("", 16));
            IImageItem item = ViewerFactory.Load(source);
            IImageItem alternateItem = ViewerFactory.Load(alternateSource);
            return LayoutItemWithOptions(location, size, item, alternateItem, options);
        }

        /// <summary>
        /// Both images are required, and the overload without options passes null options.
        /// </summary>
        public IImageItem CreateImage(PointF location, Image image, Image alternateImage)
        {
            if (image == null || alternateImage == null)
                throw new System.Exception(ViewerPreferences.DecryptString("", 8));
            return LayoutImage(location, SizeF.Empty, image, alternateImage, null);
        }

        public IImageItem CreateImageInContext(PointF location, Image image, Image alternateImage, IPdfWriterOptions options)
        {
            if (image == null || alternateImage == null)
                throw new System.Exception(ViewerPreferences.DecryptString("", 19));
            return LayoutImage(location, SizeF.Empty, image, alternateImage, options);
        }

        public IImageItem CreateImageSized(PointF location, SizeF size, Image image, Image alternateImage)
        {
            if (image == null || alternateImage == null)
                throw new System.Exception(ViewerPreferences.DecryptString("", 2));
            return LayoutImage(location, size, image, alternateImage, null);
        }

        public IImageItem CreateFromPlacements(PointF location, IImageItem item, IImageItem alternateItem)
        {
            if (item == null || alternateItem == null)
                throw new System.Exception(ViewerPreferences.DecryptString("", 11));
            return LayoutItemWithOptions(location, SizeF.Empty, item, alternateItem, null);
        }
    }
}
