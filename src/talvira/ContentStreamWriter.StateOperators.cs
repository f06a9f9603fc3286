/*
 * Emits PDF text-state and graphics-state operators into the content stream and writes a
 * positioned, optionally multi-line run of text. Each single-operator helper writes its value, a
 * space, the operator and a newline through WriteText, and returns without writing anything when
 * the value equals its default, zero, null or None. WriteGraphicsState feeds a caller's options
 * through several of these helpers in one pass. WriteTextRun selects the font, simulates italic or
 * bold for embedded fonts, writes each wrapped line, and then draws the underline and text line
 * with a temporarily changed spacing.
 */
using System;
using System.Drawing;
using System.Text;

namespace talvira
{
    internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
    {
        /// <summary>
        /// Writes the PDF TL operator with the rounded value, skipping it when the value equals
        /// ViewerSettings2.DefaultIndex(), so an unchanged default adds nothing to the stream.
        /// </summary>
        private void WriteNumberEntry(float value)
        {
            if (value == ViewerSettings2.DefaultIndex())
                return;

            // Builds the whole "value TL\n" string before making a single WriteText call, while
            // the sibling helpers make four separate calls.
            StringBuilder builder = new StringBuilder();
            builder.Append(ConversionHelper.FormatNumber(RoundValue(value)));
            builder.Append(" ");
            builder.Append("TL");
            builder.Append("\n");
            WriteText(builder.ToString());
        }

        /// <summary>
        /// Writes the PDF Tw operator, and writes nothing for exactly 0.
        /// </summary>
        private void WriteFloatValue(float value)
        {
            if (value == 0f)
                return;

            float rounded = RoundValue(value);
            WriteText(ConversionHelper.FormatNumber(rounded));
            WriteText(" ");
            WriteText("Tw");
            WriteText("\n");
        }

        /// <summary>
        /// Writes the PDF Tc operator, and writes nothing for exactly 0.
        /// </summary>
        private void WriteScaledValue(float value)
        {
            if (value == 0f)
                return;

            float rounded = RoundValue(value);
            WriteText(ConversionHelper.FormatNumber(rounded));
            WriteText(" ");
            WriteText("Tc");
            WriteText("\n");
        }

        /// <summary>
        /// Writes the PDF i operator. The int is cast to float so it shares the same rounding and
        /// number formatting as the other helpers.
        /// </summary>
        private void WriteIntValue(int value)
        {
            if (value == ViewerSettings2.DefaultIndex())
                return;

            float rounded = RoundValue((float)value);
            WriteText(ConversionHelper.FormatNumber(rounded));
            WriteText(" ");
            WriteText("i");
            WriteText("\n");
        }

        /// <summary>
        /// Writes the pattern's ToString() text followed by the PDF d operator, and writes nothing
        /// for a null pattern.
        /// </summary>
        private void WriteObjectValue(DashPattern pattern)
        {
            if (pattern == null)
                return;

            WriteText(pattern.ToString());
            WriteText(" ");
            WriteText("d");
            WriteText("\n");
        }

        /// <summary>
        /// Writes the enum's integer value as the operand of the PDF j operator, and writes nothing
        /// for ShadingType.None.
        /// </summary>
        private void WriteFillRule(ShadingType shading)
        {
            if (shading == ShadingType.None)
                return;

            WriteText(((int)shading).ToString());
            WriteText(" ");
            WriteText("j");
            WriteText("\n");
        }

        /// <summary>
        /// Writes the enum's integer value as the operand of the PDF J operator, and writes nothing
        /// for BlendMode2.Default.
        /// </summary>
        private void WriteStrokeStyle(BlendMode2 mode)
        {
            if (mode == BlendMode2.Default)
                return;

            WriteText(((int)mode).ToString());
            WriteText(" ");
            WriteText("J");
            WriteText("\n");
        }

        /// <summary>
        /// Writes the PDF w operator. WriteTextRun calls it with 0.55 to set the stroke width for
        /// simulated bold.
        /// </summary>
        private void WriteFloatOperator(float value)
        {
            if (value == ViewerSettings2.DefaultIndex())
                return;

            float rounded = RoundValue(value);
            WriteText(ConversionHelper.FormatNumber(rounded));
            WriteText(" ");
            WriteText("w");
            WriteText("\n");
        }

        /// <summary>
        /// Each option value passes to its own helper, so any value at its default writes no
        /// operator. A null options object writes nothing at all.
        /// </summary>
        private void WriteGraphicsState(IPdfWriterOptions options)
        {
            if (options == null)
                return;

            WriteScaledValue(options.Depth());
            WriteFloatValue(options.Height());
            WriteSingle(options.Offset());
            WriteNumberEntry(options.Ratio());
            WriteCharCode(options.Target());
            WriteScaledFloat(options.Angle());
        }

        // Writes a block of text at the given position, line by line
        private void WriteTextRun(float x, float y, string text, FontInfo font, IPdfWriterOptions options, bool transformPosition)
        {
            if (text == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
            if (font == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));

            string fullText = text;
            string[] lines = TextShaper.WrapLines(text, font, options, false);
            string[] words = null;
            float spaceWidth = font.GetCharWidth(' ');
            spaceWidth = ConversionHelper.RoundCoordinate(spaceWidth);

            bool isReady = options != null ? options.Ready() : false;
            PointF position = transformPosition ? TransformPoint(x, y) : new PointF(x, y);

            if (options != null)
                DumpDiagnostics();

            if (lines.Length > 1)
            {
                // Split with a null separator array breaks the text on whitespace. WriteTextRun
                // then uses the words only to measure how far each line after the first is moved.
                words = text.Split((char[])null);
                if (isReady)
                    words = TextShaper.ReverseRuns(words);
            }

            WriteNewline();
            WriteObject(font);
            SynchronizedFont syncFont = font as SynchronizedFont;
            bool isEmbedded = syncFont.GetInnerFontLocked() is EmbeddedFont;

            if (isEmbedded && syncFont.GetInnerFontLocked().IsItalic())
            {
                // simulate italic by skewing the text matrix
                TransformBuilder builder = new TransformBuilder();
                builder.Translate(position.X, position.Y);
                // The 12 is the skew angle that WritePositioned would otherwise replace with a
                // plain translation to the position.
                builder.Skew(0f, 12f);
                WriteOperator(builder);
            }
            else
            {
                WritePositioned(position.X, position.Y, options);
            }

            if (options != null && isEmbedded && syncFont.GetInnerFontLocked().IsBold())
            {
                // simulate bold by filling and stroking the glyphs
                options.Target(CharCode.FillStroke);
                WriteContent(options, options.Foreground());
                WriteFloatOperator(0.55f);
            }

            bool isCjk = syncFont.GetInnerFontLocked() is CjkFont;
            float lineHeight = GetElementHeight(options);

            for (int i = 0; i < lines.Length; i++)
            {
                if (i != 0)
                {
                    // Each later line is moved horizontally only, by the previous word's width
                    // plus the spacing. For example, with spaceWidth 2.5, height 0 and depth 1 the
                    // spacing is 3.5. A lineHeight of 2 doubles it to 7, so a word 20 wide gives
                    // WritePoint(27, 0).
                    SizeF wordSize = MeasureWrappedText(words[i - 1], font, options);
                    float height = options != null ? options.Height() : 0f;
                    float depth = options != null ? options.Depth() : 0f;
                    float spacing = spaceWidth + height + depth;
                    if (lineHeight != ViewerSettings2.DefaultIndex())
                        spacing *= lineHeight;
                    WritePoint(wordSize.Width + spacing, 0f);
                }

                WriteTextBlock(lines[i], options, isEmbedded, isCjk);
                Flush();
            }

            WriteBreak();
            if (options != null)
                ReportWarning();
            Flush();

            if (!transformPosition)
            {
                // When the position was not transformed on input, the inverse mapping converts x
                // and y for the underline and text-line drawing below.
                position = InversePoint(x, y);
                x = position.X;
                y = position.Y;
            }

            if (options == null)
                options = CreateLayoutContext();

            float previousSpacing = options.Spacing();
            // Spacing is set to one twentieth of the font size, for example 0.6 for a 12-point
            // font, only while DrawUnderline and DrawTextLine run. The previous value is restored
            // afterwards.
            options.Spacing(font.FontSize() / 20f);
            DrawUnderline(x, y, fullText, font, options);
            DrawTextLine(x, y, fullText, font, options);
            options.Spacing(previousSpacing);
            Flush();
        }
    }
}
