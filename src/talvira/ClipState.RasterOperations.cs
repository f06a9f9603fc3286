/*
 * Draws an image or brush under a raster-operation code to PDF output. DrawImageAttributes skips
 * empty destinations, reads opacity and permission flags from geometry and the document, and tries
 * an attribute-driven or masked draw. Only if neither reports success does it switch on the raster
 * operation. The drawing helpers share one fan-out: the renderer when centerWindow is false,
 * otherwise each glyphRuns slot. In both cases every fillParts and capSegments entry is drawn
 * whenever those arrays are non-null. Writer options come from the first target and are shared by
 * all targets in one call.
 */
using System;
using System.Drawing;

namespace talvira
{
    internal partial class ClipState : IGraphicsContext
    {
        public void DrawImageAttributes(Image image, Brush brush, RectangleF destination, RectangleF source, uint rasterOperation, bool useAttributes, Bitmap mask, bool invertMask)
        {
            // Written as !(x > 0), so a NaN width or height returns early, just as zero and
            // negative sizes do.
            if (!(destination.Width > 0f) || !(destination.Height > 0f))
            {
                return;
            }

            Render();
            // Defaults when geometry is null: opacity 100, so ApplyOpacity adds no alpha
            // container, and both the indexed and masked paths are allowed.
            int opacity = 100;
            bool allowIndexed = true;
            bool allowMask = true;
            if (geometry != null)
            {
                opacity = geometry.Padding();
                geometry.Margin();
                allowIndexed = geometry.Animated();
                allowMask = geometry.Highlighted();
            }
            // The document can veto the indexed path even when geometry allows it;
            // DrawWithAttributes then takes its unpremultiply branch and returns false.
            if (!Document().AllowsSoftMask()
                || Document().GetZoomMode() == ZoomMode2.FitWidth
                || Document().GetZoomMode() == ZoomMode2.FitPage)
            {
                allowIndexed = false;
            }

            // A null image never counts as handled and always reaches the switch; a mask is
            // considered only when useAttributes is false.
            bool handled = false;
            if (image != null)
            {
                if (useAttributes)
                {
                    handled = DrawWithAttributes(image, destination, rasterOperation, opacity, allowIndexed);
                }
                else if (mask != null & allowMask)
                {
                    handled = DrawWithMask(image, destination, mask, invertMask);
                }
            }
            // A false result, including one from a swallowed exception, just means the same call
            // continues into the switch.
            if (handled)
            {
                return;
            }

            switch ((RasterOperation)rasterOperation)
            {
                // DestinationCopy leaves the destination as it is, so nothing is emitted.
                case RasterOperation.DestinationCopy:
                    return;
                case RasterOperation.SourceCopy:
                    if (image != null)
                    {
                        // Only this case uses the source rectangle; the other image cases scale
                        // the whole image into destination.
                        DrawImageRegion(image, destination, source, GraphicsUnit.Pixel);
                    }
                    return;
                // The blend cases use a Screen or Multiply container and never apply the geometry
                // opacity.
                case RasterOperation.SourcePaint:
                    if (image != null)
                    {
                        DrawBlended(image, destination, IStyle.Screen);
                    }
                    return;
                case RasterOperation.SourceAnd:
                    if (image != null)
                    {
                        DrawBlended(image, destination, IStyle.Multiply);
                    }
                    return;
                case RasterOperation.PatternCopy:
                    FillPattern(brush, destination);
                    return;
                default:
                    if (image != null)
                    {
                        // Any other operation draws the image as plain RGB at the geometry
                        // opacity, or paints the brush as a solid fill when there is no image.
                        IPdfWriterOptions options = CreateTargetOptions();
                        if (options == null)
                        {
                            return;
                        }
                        options.Theme(ColorMode.Rgb);
                        ApplyOpacity(options, opacity);
                        DrawImageToTargets(image, destination, options);
                    }
                    else
                    {
                        FillSolid(brush, destination);
                    }
                    return;
            }
        }

        /// <summary>
        /// Returns true when it took care of the draw, false to let the caller fall back to the
        /// switch. The top byte of rasterOperation selects the mode: 1 means the indexed path, any
        /// other value means the next byte is an alpha level.
        /// </summary>
        private bool DrawWithAttributes(Image image, RectangleF destination, uint rasterOperation, int opacity, bool allowIndexed)
        {
            IPdfWriterOptions options = CreateTargetOptions();
            if (options == null)
            {
                return false;
            }
            options.Theme(ColorMode.Rgb);

            if (((rasterOperation >> 24) & 255u) != 1u)
            {
                uint level = (rasterOperation >> 16) & 255u;
                // Integer scaling from 0–255 to 0–100: 255 gives 100, so no container is added;
                // 128 gives 12800/255 = 50. This branch ignores the opacity argument.
                int alpha = (int)(level * 100u / 255u);
                ApplyOpacity(options, alpha);
                DrawImageToTargets(image, destination, options);
                return true;
            }

            // With the indexed path disallowed, UnpremultiplyAlpha is tried with failures ignored,
            // and false sends the image on to the switch.
            if (!allowIndexed)
            {
                try
                {
                    UnpremultiplyAlpha(image);
                }
                catch (Exception)
                {
                }
                return false;
            }

            try
            {
                // A non-null indexed copy is drawn along with the original image. A null copy
                // leads to an ordinary draw at the geometry opacity.
                Bitmap indexed = ConvertToIndexed8(image);
                if (indexed != null)
                {
                    DrawIndexedToTargets(image, indexed, destination, options);
                    return true;
                }

                // True is returned even when these options are null and nothing is drawn, so the
                // switch does not draw the image again.
                IPdfWriterOptions plain = CreateTargetOptions();
                if (plain != null)
                {
                    plain.Theme(ColorMode.Rgb);
                    ApplyOpacity(plain, opacity);
                    DrawImageToTargets(image, destination, plain);
                }
                return true;
            }
            catch (Exception)
            {
                // An exception here returns false, so the switch may draw the image a second time
                // after some targets were already reached.
                return false;
            }
        }

        /// <summary>
        /// Draws image through mask on each target with RectangleF.Empty passed as the last
        /// rectangle. invertMask is passed through, and no opacity is applied.
        /// </summary>
        private bool DrawWithMask(Image image, RectangleF destination, Bitmap mask, bool invertMask)
        {
            IPdfWriterOptions options = CreateTargetOptions();
            if (options == null)
            {
                return false;
            }
            options.Theme(ColorMode.Rgb);

            try
            {
                SizeF size = new SizeF(destination.Width, destination.Height);
                // The else-if binds only to glyphRuns; fillParts and capSegments below are drawn
                // whether or not centerWindow is set.
                if (!centerWindow)
                {
                    Renderer().DrawMaskedImage(destination.Location, size, image, mask, options, RectangleF.Empty, invertMask);
                }
                else if (glyphRuns != null)
                {
                    foreach (Slot slot in glyphRuns)
                    {
                        slot.Shape().DrawMaskedImage(destination.Location, size, image, mask, options, RectangleF.Empty, invertMask);
                    }
                }
                if (fillParts != null)
                {
                    foreach (Cell cell in fillParts)
                    {
                        cell.Shape().DrawMaskedImage(destination.Location, size, image, mask, options, RectangleF.Empty, invertMask);
                    }
                }
                if (capSegments != null)
                {
                    foreach (Tile tile in capSegments)
                    {
                        tile.Shape().DrawMaskedImage(destination.Location, size, image, mask, options, RectangleF.Empty, invertMask);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void DrawBlended(Image image, RectangleF destination, IStyle kind)
        {
            IPdfWriterOptions options = CreateTargetOptions();
            if (options == null)
            {
                return;
            }
            // Each call gets a fresh document container carrying the blend mode, attached to
            // options created for this call.
            options.Container(Document().CreateContainer());
            options.Container().SetBlending(kind);
            options.Theme(ColorMode.Rgb);
            DrawImageToTargets(image, destination, options);
        }

        /// <summary>
        /// Fills destination with brush unless geometry forbids it. A non-selectable geometry skips
        /// fills covering the whole target, and a non-editable one skips every fill. A null
        /// geometry allows both.
        /// </summary>
        private void FillPattern(Brush brush, RectangleF destination)
        {
            bool selectable = geometry == null || geometry.Selectable();
            bool editable = geometry == null || geometry.Editable();
            bool coversTarget;
            if (!centerWindow)
            {
                // Sizes are truncated to int before comparing, so a 612.7 by 792.3 destination
                // covers a 612 by 792 page.
                coversTarget = (int)destination.Width == (int)Renderer().CurrentPage().Size().Width
                    && (int)destination.Height == (int)Renderer().CurrentPage().Size().Height;
            }
            else
            {
                // With centerWindow set, the size comes from geometry.Actions().PageSize; a null
                // Actions() means the fill never counts as covering.
                coversTarget = geometry.Actions() != null
                    && (int)destination.Width == geometry.Actions().PageSize.Width
                    && (int)destination.Height == geometry.Actions().PageSize.Height;
            }

            if (!selectable && coversTarget)
            {
                return;
            }
            if (!editable)
            {
                return;
            }
            FillRectangles(brush, new RectangleF[] { destination });
        }

        private void FillSolid(Brush brush, RectangleF destination)
        {
            // Only SolidBrush fills are painted; other brush types produce nothing.
            if (!(brush is SolidBrush))
            {
                return;
            }
            if (geometry != null && !geometry.Editable())
            {
                return;
            }

            IPdfWriterOptions brushOptions = PdfGraphicsConverter.ConvertBrush(this, brush);
            // A converted brush whose container alpha is 0 would be invisible, so it is skipped.
            if (brushOptions != null && brushOptions.Container() != null && brushOptions.Container().Alpha() == 0)
            {
                return;
            }

            // Options come from the brush converter, not CreateTargetOptions, so this fill still
            // reaches fillParts and capSegments when glyphRuns is empty. Every target gets the
            // same clip bounds.
            if (!centerWindow)
            {
                Renderer().FillRectangle(destination, brushOptions, GetClipBounds());
            }
            else if (glyphRuns != null)
            {
                foreach (Slot slot in glyphRuns)
                {
                    slot.Shape().FillRectangle(destination, brushOptions, GetClipBounds());
                }
            }
            if (fillParts != null)
            {
                foreach (Cell cell in fillParts)
                {
                    cell.Shape().FillRectangle(destination, brushOptions, GetClipBounds());
                }
            }
            if (capSegments != null)
            {
                foreach (Tile tile in capSegments)
                {
                    tile.Shape().FillRectangle(destination, brushOptions, GetClipBounds());
                }
            }
        }

        /// <summary>
        /// Takes options from the renderer outside centerWindow mode, otherwise from the first
        /// glyphRuns slot. A null result (centerWindow with no glyph runs) makes every caller draw
        /// nothing, even to fillParts and capSegments.
        /// </summary>
        private IPdfWriterOptions CreateTargetOptions()
        {
            if (!centerWindow)
            {
                return Renderer().CreateOptions();
            }
            if (glyphRuns != null && glyphRuns.Length > 0)
            {
                return glyphRuns[0].Shape().CreateOptions();
            }
            return null;
        }

        /// <summary>
        /// 100 leaves options untouched; any other value attaches a new container with that alpha.
        /// </summary>
        private void ApplyOpacity(IPdfWriterOptions options, int opacity)
        {
            if (opacity != 100)
            {
                options.Container(Document().CreateContainer());
                options.Container().SetAlpha(opacity);
            }
        }

        /// <summary>
        /// Draws the whole image scaled to destination's size at its location on each target,
        /// sharing one options object.
        /// </summary>
        private void DrawImageToTargets(Image image, RectangleF destination, IPdfWriterOptions options)
        {
            SizeF size = new SizeF(destination.Width, destination.Height);
            if (!centerWindow)
            {
                Renderer().DrawImage(destination.Location, image, size, options);
            }
            else if (glyphRuns != null)
            {
                foreach (Slot slot in glyphRuns)
                {
                    slot.Shape().DrawImage(destination.Location, image, size, options);
                }
            }
            if (fillParts != null)
            {
                foreach (Cell cell in fillParts)
                {
                    cell.Shape().DrawImage(destination.Location, image, size, options);
                }
            }
            if (capSegments != null)
            {
                foreach (Tile tile in capSegments)
                {
                    tile.Shape().DrawImage(destination.Location, image, size, options);
                }
            }
        }

        /// <summary>
        /// Same fan-out as DrawImageToTargets, handing each target both the original image and its
        /// indexed conversion.
        /// </summary>
        private void DrawIndexedToTargets(Image image, Bitmap indexed, RectangleF destination, IPdfWriterOptions options)
        {
            SizeF size = new SizeF(destination.Width, destination.Height);
            if (!centerWindow)
            {
                Renderer().DrawIndexedImage(destination.Location, size, image, indexed, options);
            }
            else if (glyphRuns != null)
            {
                foreach (Slot slot in glyphRuns)
                {
                    slot.Shape().DrawIndexedImage(destination.Location, size, image, indexed, options);
                }
            }
            if (fillParts != null)
            {
                foreach (Cell cell in fillParts)
                {
                    cell.Shape().DrawIndexedImage(destination.Location, size, image, indexed, options);
                }
            }
            if (capSegments != null)
            {
                foreach (Tile tile in capSegments)
                {
                    tile.Shape().DrawIndexedImage(destination.Location, size, image, indexed, options);
                }
            }
        }
    }
}
