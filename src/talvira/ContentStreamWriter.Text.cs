/*
 * Lays out and draws text into a content stream. Several public overloads check the text and
 * style, build a target rectangle and hand off to RenderText. RenderText first clears the bounds
 * and page index on the options so that early exits report nothing. It then lets an active session
 * intercept the call, writes the clip, insets the rectangle by border and padding, paints the
 * background, wraps the text, and writes the final bounds and page index back onto the options.
 * LayoutPage runs a similar sequence for text or glyph arrays, with the closing steps in a finally
 * block.
 */
using System;
using System.Drawing;

namespace talvira
{
    internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
    {
        /// <summary>
        /// No height is given, so the text is measured at the given width first and the rectangle
        /// is made exactly as tall as the text needs.
        /// </summary>
        public string LayoutTextAtPoint(PointF location, float width, string text, ActionSet textStyle, IPdfWriterOptions options)
        {
            if (text == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
            if (textStyle == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));

            SizeF textSize = MeasureTextBlock(text, textStyle, width, options);
            RectangleF bounds = new RectangleF(location, new SizeF(width, textSize.Height));
            return RenderText(bounds, text, textStyle, options, RectangleF.Empty);
        }

        public string LayoutTextInArea(PointF location, SizeF size, string text, ActionSet textStyle, RectangleF clipBounds, IPdfWriterOptions options)
        {
            if (text == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 16));
            if (textStyle == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 16));

            RectangleF bounds = new RectangleF(location, size);
            return RenderText(bounds, text, textStyle, options, clipBounds);
        }

        /// <summary>
        /// Passes null options, so RenderText skips the border and padding insets, the background
        /// and the output bounds.
        /// </summary>
        public string LayoutTextInRect(RectangleF bounds, string text, ActionSet textStyle)
        {
            if (text == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
            if (textStyle == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));

            return RenderText(bounds, text, textStyle, null, RectangleF.Empty);
        }

        public string LayoutTextWithContext(RectangleF bounds, string text, ActionSet textStyle, IPdfWriterOptions options)
        {
            if (text == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 18));
            if (textStyle == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 18));
            // A null options object is replaced with one from CreateLayoutContext, so RenderText
            // always has somewhere to write the final bounds and page index.
            if (options == null)
                options = CreateLayoutContext();

            return RenderText(bounds, text, textStyle, options, RectangleF.Empty);
        }

        public string LayoutTextClipped(RectangleF bounds, string text, ActionSet textStyle, RectangleF clipBounds)
        {
            if (text == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));
            if (textStyle == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));

            return RenderText(bounds, text, textStyle, null, clipBounds);
        }

        public string RenderText(RectangleF bounds, string text, ActionSet textStyle, IPdfWriterOptions options, RectangleF clipBounds)
        {
            // Resets the outputs before any early return, so a skipped render leaves empty bounds
            // and a page index of -1 on the options.
            if (options != null)
            {
                options.Bounds(RectangleF.Empty);
                options.MaxWidth(-1);
            }
            if (text == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
            if (textStyle == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));

            // While a session is active, the arguments are packed and raised as an event. If the
            // handler marks them dirty, nothing is drawn and an empty string is returned.
            if (activeSession != null)
            {
                ParameterBag args = new ParameterBag(ConversionHelper.RequireArgs(new object[] { bounds, text, textStyle, options, clipBounds }), GlyphCode.Text);
                RaiseRender(args);
                if (args.IsDirty())
                    return string.Empty;
            }

            ConversionHelper.ResolveCore(textStyle, true);
            // When LayoutText returns true, rendering stops here with an empty result.
            if (LayoutText(bounds, text, textStyle, options, clipBounds))
                return string.Empty;

            Vector4 padding = GetNodeSibling(options);
            Vector4 border = GetNodeOwner(options);
            RectangleF empty = RectangleF.Empty;

            // The clip is written only when options, a current bounds or a clip rectangle exists,
            // so there is something to apply.
            if (options != null || GetBounds() != empty || clipBounds != empty)
                WriteRectangle(options, clipBounds);

            // When TryAddPoint reports true for the original corner, the location is replaced by
            // the point transformed from minus twice the page left offset.
            if (TryAddPoint(bounds.X, bounds.Y, true, options))
                bounds.Location = TransformPoint(-2f * GetPageLeft(), 0f);

            GetDefaultRun(options);
            if (!border.IsZero)
                DrawBorders(bounds, options);

            RectangleF outerBounds = bounds;
            if (options != null)
            {
                // Border components are used as X left, Y right, W top and Z bottom. Underlined
                // options inset by the full border width, and all other options by half. For
                // bounds (10,10,100,50) with a border of 2 on each side, the half case gives
                // (11,11,98,48).
                if (options.Underlined())
                {
                    bounds.X += border.X;
                    bounds.Y += border.W;
                    bounds.Width -= border.X + border.Y;
                    bounds.Height -= border.Z + border.W;
                }
                else
                {
                    bounds.X += border.X / 2f;
                    bounds.Y += border.W / 2f;
                    bounds.Width -= (border.Y + border.X) / 2f;
                    bounds.Height -= (border.Z + border.W) / 2f;
                }

                // outerBounds keeps the border-inset rectangle for the background, while padding
                // shrinks only the text area. With a padding of 3, (11,11,98,48) becomes
                // (14,14,92,42).
                outerBounds = bounds;
                bounds.X += padding.X;
                bounds.Y += padding.W;
                bounds.Width -= padding.X + padding.Y;
                bounds.Height -= padding.Z + padding.W;
            }

            LayoutRegion(clipBounds, options);
            bounds = RoundRectangle(bounds);

            if (options != null)
            {
                ColorValue background = options.Background();
                if (!background.IsUnset)
                {
                    // Spacing is zeroed before the background is painted over outerBounds.
                    options.Spacing(0f);
                    PaintClipped(outerBounds, options);
                }
            }

            PaintElement(options, bounds);
            string result = WrapText(bounds.X, bounds.Y, bounds.Width, bounds.Height, text, textStyle, options);
            if (options != null)
                options.Bounds(new RectangleF(bounds.X, bounds.Y, bounds.Width, Math.Min(bounds.Height, ComputeAvailableWidth(bounds.Y))));

            IRenderOptions pageInfo = GetPageInfo() as IRenderOptions;
            if (pageInfo != null && options != null)
                options.MaxWidth(document.GetPages().IndexOf(pageInfo));

            // ProcessSegment runs only when the clip is visible for these options, while Flush
            // always runs.
            if (IsVisibleIn(clipBounds, options))
                ProcessSegment(options);
            Flush();
            return result;
        }

        /// <summary>
        /// useGlyphs selects the required input: the glyph array when true and the text when false.
        /// The other input may be null.
        /// </summary>
        public string LayoutPage(RectangleF bounds, string text, ushort[] glyphs, bool useGlyphs, ActionSet textStyle, IPdfWriterOptions options, RectangleF clipBounds, bool lastLine)
        {
            if (options != null)
            {
                options.Bounds(RectangleF.Empty);
                options.MaxWidth(-1);
            }
            if (!useGlyphs && text == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
            if (useGlyphs && glyphs == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
            if (textStyle == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));

            ConversionHelper.ResolveCore(textStyle, true);
            // Here the clip is written only when IsVisibleIn holds, and no border or padding inset
            // is applied.
            if (IsVisibleIn(clipBounds, options))
                WriteRectangle(options, clipBounds);

            string result = string.Empty;
            // The finally block makes sure the segment is processed and the stream flushed even if
            // the paragraph layout throws, so the state written above is always closed.
            try
            {
                if (TryAddPoint(bounds.X, bounds.Y, true, options))
                    bounds.Location = TransformPoint(-2f * GetPageLeft(), 0f);

                RectangleF outerBounds = bounds;
                LayoutRegion(clipBounds, options);
                bounds = RoundRectangle(bounds);

                if (options != null)
                {
                    ColorValue background = options.Background();
                    if (!background.IsUnset)
                    {
                        options.Spacing(0f);
                        PaintClipped(outerBounds, options);
                    }
                }

                PaintElement(options, bounds);
                result = LayoutParagraph(bounds.X, bounds.Y, bounds.Width, bounds.Height, text, glyphs, useGlyphs, textStyle, options, lastLine);
                if (options != null)
                    options.Bounds(new RectangleF(bounds.X, bounds.Y, bounds.Width, Math.Min(bounds.Height, ComputeAvailableWidth(bounds.Y))));

                IRenderOptions pageInfo = GetPageInfo() as IRenderOptions;
                if (pageInfo != null && options != null)
                    options.MaxWidth(document.GetPages().IndexOf(pageInfo));
            }
            finally
            {
                if (IsVisibleIn(clipBounds, options))
                    ProcessSegment(options);
                Flush();
            }
            return result;
        }

        /// <summary>
        /// Draws text at a single point with no options or clip, through DrawTextAtInBounds rather
        /// than the RenderText pipeline, so no bounds are computed or reported.
        /// </summary>
        public void WriteTextAt(PointF location, string text, ActionSet textStyle)
        {
            if (text == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
            if (textStyle == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));

            DrawTextAtInBounds(location.X, location.Y, text, textStyle, null, RectangleF.Empty);
        }
    }
}
