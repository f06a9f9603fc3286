/*
 * Draws metafile-backed image items into the content stream in four ways: building a styled page
 * for the image's source, drawing the metafile with the TextOnly action flag set, drawing it
 * through a fallback path, or sizing and placing it as a block at a location. Each path reads the
 * metafile from the item and throws when it is missing. The page-building paths cast the item to
 * ImageProxy to reach its EncodedImage. They record the rendered page on it as owner, and
 * FitElementSize reuses that owner when MarkModified returns true.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace talvira
{
    internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
    {
        private void RenderElement(IImageItem item, Size size, IPdfWriterOptions options, RectangleF bounds)
        {
            if (item == null)
            {
                return;
            }
            Metafile metafile = item.GetMetafile();
            if (metafile == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
            }
            EncodedImage image = (item as ImageProxy).GetSource();
            SizeF pageSize = new SizeF((float)size.Width, (float)size.Height);
            // When MarkModified returns true, no page is built and the source's existing owner is
            // kept.
            if (image.MarkModified())
            {
                return;
            }
            // Unlike FitElementSize, this path uses the styled page builder and arranges nothing;
            // it only records the page as owner.
            BoxElement page = this.CreateStyledRenderedPage(metafile, pageSize, options);
            image.SetOwner(page);
        }

        private void RenderChildren(IImageItem item, IPdfWriterOptions options, RectangleF bounds)
        {
            if (item == null)
            {
                return;
            }
            Metafile metafile = item.GetMetafile();
            if (metafile == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
            }
            // TextOnly is set only around the DrawMetafile call and reset right after it.
            options.Actions().TextOnly = true;
            this.DrawMetafile(metafile, options);
            options.Actions().TextOnly = false;
        }

        private void RenderElementContent(IImageItem item, IPdfWriterOptions options, RectangleF bounds)
        {
            if (item == null)
            {
                return;
            }
            Metafile metafile = item.GetMetafile();
            if (metafile == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
            }
            // No action flag is changed here, unlike RenderChildren.
            this.DrawMetafileFallback(metafile, options);
        }

        private IImageItem FitElementSize(PointF location, IImageItem item, Size pixelSize, SizeF size, IPdfWriterOptions options, RectangleF bounds)
        {
            if (item == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
            }
            Metafile metafile = item.GetMetafile();
            if (metafile == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
            }
            // When RenderBox returns true, nothing more is done and null is returned instead of
            // the item.
            if (this.RenderBox(location, item, size, options, bounds))
            {
                return null;
            }
            EncodedImage image = (item as ImageProxy).GetSource();
            SizeF imageSize = new SizeF((float)pixelSize.Width, (float)pixelSize.Height);
            float width = size.Width;
            float height = size.Height;
            float ratio = imageSize.Width / imageSize.Height;
            // A non-positive side is derived from the other through the pixel aspect ratio. For
            // 200x100 pixels (ratio 2) and a requested 0x50, the width becomes 100. When both
            // sides are non-positive, both come from ScaleFromPoints on the pixel size.
            if (width <= 0f && height <= 0f)
            {
                size.Width = ConversionHelper.ScaleFromPoints(imageSize.Width, BlendMode.ᜆ);
                size.Height = ConversionHelper.ScaleFromPoints(imageSize.Height, BlendMode.ᜆ);
            }
            else if (width <= 0f)
            {
                size.Width = size.Height * ratio;
            }
            else if (height <= 0f)
            {
                size.Height = size.Width / ratio;
            }
            BoxElement page = null;
            // An owner already on the source is reused; otherwise a page is rendered at the pixel
            // size and stored as owner for later calls.
            if (image.MarkModified())
            {
                page = image.GetOwner();
            }
            else
            {
                page = this.CreateRenderedPage(metafile, imageSize, options);
                image.SetOwner(page);
            }
            // The page is arranged using the adjusted size, which can differ from the pixel size
            // it was rendered at.
            this.ArrangeBlock(location, size, (IBoundedElement)page, options, bounds);
            return item;
        }
    }
}
