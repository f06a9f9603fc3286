/*
 * Measures text and blocks for a content writer. The public methods check their arguments and
 * leave line breaking to LayoutLines. They build heights from the line height given by
 * MeasureContentHeight plus padding from the two Vector4 values returned by GetNodeSibling and
 * GetNodeOwner. Results pass through RoundValue and ClampToBounds. The short overloads forward
 * null options, and MeasureWrappedText combines CountTextLines with MeasureBlockHeight. The
 * remaining members are small factories and unit or point converters.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace talvira
{
    partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
    {
        /// <summary>
        /// Returns the line count from LayoutLines and discards the widest-line width it also
        /// reports.
        /// </summary>
        public int CountTextLines(float width, string text, ActionSet font, IPdfWriterOptions options)
        {
            if (text == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
            }
            if (font == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
            }
                float x;
            
            return this.LayoutLines(width, text, font, options, out x);
        }

        public int CountTextLinesSimple(float width, string text, ActionSet font)
        {
            if (text == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
            }
            return CountTextLines(width, text, font, null);
        }

        /// <summary>
        /// Divides the gap measured for the given height by one line height and rounds up. For
        /// example, a gap of 100 with a line height of 12 gives 8.33, so 9.
        /// </summary>
        public int CountPages(float height, ActionSet font, IPdfWriterOptions options)
        {
            if (font == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
            }
            double x = this.MeasureContentHeight(font, options);
            return (int)Math.Ceiling(this.MeasureGap(height, font, options) / x);
        }

        
        public int CountPagesSimple(float height, ActionSet font)
        {
            if (font == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
            }
            return this.CountPages(height, font, null);
        }

        /// <summary>
        /// The height is lineCount times the line height plus the rounded Z and W of both padding
        /// vectors. For example, 3 lines of 12 with paddings 2, 2, 1 and 1 give 36 + 6 = 42 before
        /// clamping.
        /// </summary>
        public float MeasureBlockHeight(int lineCount, ActionSet font, IPdfWriterOptions options)
        {
            if (font == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
            }
                Vector4 sibling = GetNodeSibling(options);
                Vector4 owner = GetNodeOwner(options);
                float x = this.MeasureContentHeight(font, options);
                float y = lineCount * x + (this.RoundValue(sibling.Z) + this.RoundValue(sibling.W) + this.RoundValue(owner.W) + this.RoundValue(owner.Z));
                
            return this.ClampToBounds(y);
        }

        public float ComputeAvailableWidth(float width)
        {
            return this.ComputeAvailableWidthInContext(width, null);
        }

        /// <summary>
        /// Returns the space left after the rounded input. With SkipPagination, page height minus
        /// the context top, the outline Z and the input is used. Otherwise it is content height
        /// minus the input, minus the sibling Z+W, minus half of the owner W+Z. For example, 800 -
        /// 100 - (10+10) - (4+4)/2 = 676. DrawLayout passes a vertical position here.
        /// </summary>
        public float ComputeAvailableWidthInContext(float width, IPdfWriterOptions options)
        {
                Vector4 sibling = GetNodeSibling(options);
                Vector4 owner = GetNodeOwner(options);
                width = this.RoundValue(width);
                float x = 0f;
                if (options != null && options.Actions() != null && options.Actions().SkipPagination)
                {
                    x = GetPageHeight() - this.context.Top() - this.context.Outline().Z - width;
                }
                else
                {
                    x = GetContentHeight() - width - (this.RoundValue(sibling.Z) + this.RoundValue(sibling.W)) - (this.RoundValue(owner.W) + this.RoundValue(owner.Z)) / 2f;
                }
                
            return this.ClampToBounds(x);
        }

        public SizeF MeasureText(string text, ActionSet font)
        {
            return MeasureWrappedText(text, font, null);
        }

        public SizeF MeasureWrappedText(string text, ActionSet font, IPdfWriterOptions options)
        {
            if (text == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
            }
            if (font == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
            }
                SizeF x = SizeF.Empty;
                // Each "\n"-separated line is measured on its own, and empty lines add nothing to
                // the width.
                string[] array = text.Split("\n".ToCharArray());
                float num = 0f;
                float num2 = 0f;
                SynchronizedFont syncFont = font as SynchronizedFont;
                int num3 = 0;
                int num4 = array.Length;
                while (num3 < num4)
                {
                    string line = array[num3];
                    if (line != null && line.Length > 0)
                    {
                        float lineWidth = syncFont.GetStringWidth(line);
                        // The font's line gap is removed on both sides before MeasureTextWidth and
                        // added back once below. The raw maximum in num2 becomes the wrap width
                        // for the line count.
                        lineWidth -= 2f * syncFont.GetLineGap();
                        float num5 = this.MeasureTextWidth(line, lineWidth, font, options);
                        num = Math.Max(num, num5);
                        num2 = Math.Max(num2, lineWidth);
                    }
                    num3++;
                }
                Vector4 sibling = GetNodeSibling(options);
                Vector4 owner = GetNodeOwner(options);
                // Horizontal padding is added only when options are given; Underlined counts the
                // owner X and Y in full, while otherwise only half of them is added.
                if (options != null)
                {
                    if (options.Underlined())
                    {
                        num += this.RoundValue(sibling.X) + this.RoundValue(sibling.Y) + this.RoundValue(owner.X) + this.RoundValue(owner.Y);
                    }
                    else
                    {
                        num += this.RoundValue(sibling.X) + this.RoundValue(sibling.Y) + this.RoundValue(owner.Y) / 2f + this.RoundValue(owner.X) / 2f;
                    }
                }
                num += 2f * syncFont.GetLineGap();
                x.Width = num;
                // The height is recomputed by wrapping the whole text at the widest line, so it
                // includes any extra lines LayoutLines produces.
                int num6 = CountTextLines(num2, text, font, options);
                x.Height = this.MeasureBlockHeight(num6, font, options);
                x.Width = this.ClampToBounds(x.Width);
                
            return x;
        }

        /// <summary>
        /// Text is required only when not measuring glyphs, and glyphs only when measuring them.
        /// The width comes from the string or the glyph array, and the height is always one line.
        /// </summary>
        public SizeF MeasureGlyphRun(string text, ushort[] glyphs, bool useGlyphs, ActionSet font, IPdfWriterOptions options)
        {
                SizeF x = default;
                if (text == null && !useGlyphs) {
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
                }
                if (glyphs == null && useGlyphs) {
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
                }
                SynchronizedFont obj;
                float num;
                if (font == null) {
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
                }
                x = SizeF.Empty;
                obj = font as SynchronizedFont;
                if (!useGlyphs)
                {
                    num = this.ClampToBounds(obj.GetStringWidth(text));
                }
                else
                {
                    num = this.ClampToBounds(obj.GetGlyphsWidth(glyphs));
                }
                x.Width = num;
                x.Height = this.MeasureBlockHeight(1, font, options);
            
            return x;
        }

        /// <summary>
        /// Unlike MeasureWrappedText, this wraps at the caller's width and takes the width that
        /// LayoutLines reports.
        /// </summary>
        public SizeF MeasureTextBlock(string text, ActionSet font, float width, IPdfWriterOptions options)
        {
            if (font == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
            }
            if (text == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
            }
                SizeF x = SizeF.Empty;
                float measuredWidth;
                int num = this.LayoutLines(width, text, font, options, out measuredWidth);
                x.Height = this.MeasureBlockHeight(num, font, options);
                x.Width = this.ClampToBounds(measuredWidth);
            
            return x;
        }

        /// <summary>
        /// Each call returns a new default object, so callers never share layout state.
        /// </summary>
        public IPdfWriterOptions CreateLayoutContext()
        {
            return new ViewerSettings2();
        }

        public IImageSettings CreateRun()
        {
            return new DisplaySettings();
        }

        public IImageSettings CreateIndexedRun(int index)
        {
            return new DisplaySettings(index);
        }

        public IImageSettings CreateStyledRun(int index, IStyle style)
        {
            return new DisplaySettings(index, style);
        }

        public IImageItem WrapImage(Image image)
        {
            if (image == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
            }
            return talvira.ViewerFactory.Wrap(image);
        }

        /// <summary>
        /// Converts the value between the units named by the two BlendMode arguments through
        /// ConversionHelper.
        /// </summary>
        public float ComputeSpacing(float value, BlendMode from, BlendMode to)
        {
            return talvira.ConversionHelper.ConvertUnits(value, from, to);
        }
        /// <summary>
        /// Transforms the array in place, overwriting the caller's points.
        /// </summary>
        internal static void TransformPoints(Matrix matrix, PointF[] points)
        {
            if (matrix == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
            }
            if (points == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
            }
            matrix.TransformPoints(points);
        }
    }
}
