/*
 * Writes text runs into a PDF content stream, either from a string wrapped into lines or from a
 * glyph-index array turned into a single string through the font's embedded glyph font. LayoutText
 * checks its inputs, writes the font and starting position (a skew matrix for italic embedded
 * fonts, fill-stroke settings for bold ones), then writes each line, moving horizontally between
 * lines. Its finally block flushes, recomputes x and y through InversePoint when no transform was
 * asked for, sets the options' spacing to one twentieth of the font size for the duration of the
 * LayoutLine and DrawAlignedText calls, then restores it. Each of the other methods measures the
 * text and draws one horizontal line across its width, but only when the font's italic or bold
 * flag is set.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using System.Security.Principal;

using EvoPdf;

namespace talvira
{
    internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
    {
        /// <summary>
        /// Preconditions: text must be non-null unless useGlyphs is set, glyphs must be non-null
        /// when it is, and font must be non-null; each case throws before anything is written.
        /// </summary>
        private void LayoutText(float x, float y, string text, ushort[] glyphs,
            bool useGlyphs, FontInfo font, IPdfWriterOptions options, bool transform)
        {
            if (!useGlyphs && text == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(string.Empty, 1));
            }

            if (useGlyphs && glyphs == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(string.Empty, 1));
            }

            if (font == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(string.Empty, 1));
            }

            // Returning here happens before the try block, so an empty glyph array writes neither
            // text nor decoration lines.
            if (useGlyphs && glyphs.Length == 0)
            {
                return;
            }

            string[] lines = null;
            string lineText = null;
            if (useGlyphs)
            {
                // Glyph mode needs font to be a SynchronizedFont whose glyph font is an
                // EmbeddedFont; a null result from GetGlyphFont or the cast throws.
                EmbeddedFont glyphFont = (font as SynchronizedFont).GetGlyphFont() as EmbeddedFont;
                if (glyphFont == null)
                {
                    throw new Exception(ViewerPreferences.DecryptString(string.Empty, 1));
                }

                // All glyphs become one string, so glyph mode always yields exactly one line and
                // never wraps.
                string glyphText = TextShaper.BuildString(glyphFont, glyphs);
                lines = new string[] { glyphText };
            }
            else
            {
                // lineText stays null in glyph mode, so the decoration calls in finally measure
                // the glyph array instead.
                lineText = text;
                lines = TextShaper.WrapLines(text, font, options, true);
            }

            string[] words = null;
            // The default of 3 stays unless wrapped text produced more than one line; then the
            // rounded width of a space is used.
            float wordSpacing = 3f;
            if (!useGlyphs && lines.Length > 1)
            {
                wordSpacing = ConversionHelper.RoundCoordinate(font.GetCharWidth(' '));
            }

            bool reverse = options != null ? options.Ready() : false;

            PointF origin = transform ? this.TransformPoint(x, y) : new PointF(x, y);

            if (options != null)
            {
                this.DumpDiagnostics();
            }

            if (!useGlyphs && lines.Length > 1)
            {
                // A null separator array splits on white space; the words are read in the loop,
                // indexed by line number.
                words = text.Split((char[])null);
                if (reverse)
                {
                    words = TextShaper.ReverseRuns(words);
                }
            }

            try
            {
                this.WriteNewline();
                this.WriteObject(font);

                SynchronizedFont syncFont = font as SynchronizedFont;
                // Synthetic italic and bold below apply only when the inner font is an
                // EmbeddedFont.
                bool embedded = syncFont.GetInnerFontLocked() is EmbeddedFont;

                if (embedded && syncFont.GetInnerFontLocked().IsItalic())
                {
                    // The translation to origin takes the place of WritePositioned, so the skewed
                    // text still starts at the computed point.
                    TransformBuilder skew = new TransformBuilder();
                    skew.Translate(origin.X, origin.Y);
                    skew.Skew(0f, 12f);
                    this.WriteOperator(skew);
                }
                else
                {
                    this.WritePositioned(origin.X, origin.Y, options);
                }

                if (options != null && embedded && syncFont.GetInnerFontLocked().IsBold())
                {
                    // Bold is emulated by targeting FillStroke, writing the foreground content and
                    // then the value 0.55.
                    options.Target(CharCode.FillStroke);
                    this.WriteContent(options, options.Foreground());
                    this.WriteFloatOperator(0.55f);
                }

                bool cjk = syncFont.GetInnerFontLocked() is CjkFont;
                float lineScale = this.GetElementHeight(options);

                for (int i = 0; i < lines.Length; i++)
                {
                    if (i != 0)
                    {
                        // Line i moves right by the measured width of word i-1 plus wordSpacing,
                        // height and depth, with only that sum scaled; for example width 20,
                        // spacing 3, height 10, depth 2 and lineScale 1.5 give 20 + 15 × 1.5 =
                        // 42.5, with no vertical move.
                        string previousWord = words[i - 1];
                        SizeF previousSize = this.MeasureGlyphRun(previousWord, (ushort[])null, false, font, options);

                        float height = options != null ? options.Height() : 0f;
                        float depth = options != null ? options.Depth() : 0f;
                        float advance = wordSpacing + height + depth;

                        if (lineScale != ViewerSettings2.DefaultIndex())
                        {
                            advance *= lineScale;
                        }

                        this.WritePoint(previousSize.Width + advance, 0f);
                    }

                    this.WriteTextBlock(lines[i], options, embedded, cjk);
                    // Flushing after each line keeps the written lines in order with the position
                    // moves between them.
                    this.Flush();
                }

                this.WriteBreak();
            }
            finally
            {
                // These steps run even when writing threw, so warnings, flushing and decorations
                // still happen.
                if (options != null)
                {
                    this.ReportWarning();
                }

                this.Flush();

                // Without a transform, the decorations use the InversePoint result in place of the
                // caller's x and y.
                if (!transform)
                {
                    origin = this.InversePoint(x, y);
                    x = origin.X;
                    y = origin.Y;
                }

                // A null options is replaced so spacing can be set; the steps above that need
                // options were skipped.
                if (options == null)
                {
                    options = this.CreateLayoutContext();
                }

                // Spacing is saved, set to font.Size / 20 (12 gives 0.6, so LayoutLine draws 1.2
                // below y), and restored after both decoration calls.
                float spacing = options.Spacing();
                options.Spacing(font.Size / 20f);

                this.LayoutLine(x, y, lineText, glyphs, useGlyphs, font, options);
                this.DrawAlignedText(x, y, lineText, glyphs, useGlyphs, font, options);

                options.Spacing(spacing);
                this.Flush();
            }
        }

        /// <summary>
        /// Throws on null text or font; options is read without a null check, and the line is drawn
        /// only for italic fonts, at y plus twice the spacing, across the wrapped-text width.
        /// </summary>
        private void DrawUnderline(float x, float y, string text, FontInfo font, IPdfWriterOptions options)
        {
            if (text == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(string.Empty, 5));
            }

            if (font == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(string.Empty, 5));
            }

            float lineY = y + options.Spacing() * 2f;

            if (!font.IsItalic)
            {
                return;
            }

            SizeF size = MeasureWrappedText(text, font, options);
            this.DrawLineCoordsStyled(x, lineY, x + size.Width, lineY, options);
        }

        /// <summary>
        /// Same rule as DrawUnderline, but MeasureGlyphRun is used so glyph arrays can be measured;
        /// LayoutText calls this with spacing set to one twentieth of the font size.
        /// </summary>
        private void LayoutLine(float x, float y, string text, ushort[] glyphs, bool useGlyphs, FontInfo font, IPdfWriterOptions options)
        {
            if (!useGlyphs && text == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(string.Empty, 15));
            }

            if (useGlyphs && glyphs == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(string.Empty, 15));
            }

            if (font == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(string.Empty, 15));
            }

            float lineY = y + options.Spacing() * 2f;

            if (!font.IsItalic)
            {
                return;
            }

            SizeF size = this.MeasureGlyphRun(text, glyphs, useGlyphs, font, options);
            this.DrawLineCoordsStyled(x, lineY, x + size.Width, lineY, options);
        }

        /// <summary>
        /// Drawn only for bold fonts; y moves up by content height plus descent, then down by half
        /// the text height, so y 100, height 10, descent 2 and text height 12 give 100 - 12 + 6 =
        /// 94.
        /// </summary>
        private void DrawTextLine(float x, float y, string text, FontInfo font, IPdfWriterOptions options)
        {
            if (text == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(string.Empty, 15));
            }

            if (font == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(string.Empty, 15));
            }

            if (!font.IsBold)
            {
                return;
            }

            SizeF size = MeasureWrappedText(text, font, options);

            SynchronizedFont syncFont = font as SynchronizedFont;
            y -= this.MeasureContentHeight(font, options) + syncFont.GetDescent();
            y += size.Height / 2f;

            this.DrawLineCoordsStyled(x, y, x + size.Width, y, options);
        }

        /// <summary>
        /// Glyph-aware form of DrawTextLine, with the same bold check and vertical placement;
        /// LayoutText calls it from its finally block.
        /// </summary>
        private void DrawAlignedText(float x, float y, string text, ushort[] glyphs, bool useGlyphs, FontInfo font, IPdfWriterOptions options)
        {
            if (!useGlyphs && text == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(string.Empty, 15));
            }

            if (useGlyphs && glyphs == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(string.Empty, 15));
            }

            if (font == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(string.Empty, 15));
            }

            if (!font.IsBold)
            {
                return;
            }

            SizeF size = this.MeasureGlyphRun(text, glyphs, useGlyphs, font, options);

            SynchronizedFont syncFont = font as SynchronizedFont;
            y -= this.MeasureContentHeight(font, options) + syncFont.GetDescent();
            y += size.Height / 2f; // for middle alignment

            this.DrawLineCoordsStyled(x, y, x + size.Width, y, options);
        }
    }
}
