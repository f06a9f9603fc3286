/*
 * Draws one text record from a native record buffer through the wrapped Graphics, which carries
 * either a plain string or a glyph-index run. PaintText reads the record header, optionally
 * applies the device's world transform, and decodes the character bytes and any per-character
 * advances. It then resolves right-to-left order, computes extra spacing so the drawn run matches
 * the recorded advance total, and picks an optional clip rectangle. Before each fill or text draw,
 * the shapes, lines and paths under the target area are redrawn through DrawShapes, DrawLines and
 * DrawPaths. The Graphics state saved for a transform is restored in the outer finally, even on
 * the early returns.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Text;

namespace talvira
{
    internal partial class PathRenderer : GraphicsHandleBase
    {
        /// <summary>
        /// Reads everything from the record at the given pointer; unicode selects two bytes per
        /// character and the UTF-16 decoder, otherwise one byte and ASCII. Returns early, drawing
        /// no text, when the decoded text or glyph run is empty or the header's rectangle values
        /// fail the checks below.
        /// </summary>
        private void PaintText(IntPtr record, bool unicode)
        {
            // The header is copied into a managed struct; its string offset, advance offset,
            // character count, options and reference point are read below.
            BitmapInfo info = (BitmapInfo)this.ReadStructure(record, typeof(BitmapInfo));
            Font font = this.GetCanvas().ᜤ();
            FontSpec fontSpec = this.GetCanvas().ᜣ();
            // A canvas FontSpec is used only when no Font is set, so a Font always takes priority.
            bool useFontSpec = font == null && fontSpec != null;
            // bounds is the record's rectangle in the coordinates used for every background
            // redraw, fill and clip below.
            RectangleF bounds = BoundingBox.ᜉ(info.ᜀ);
            bool transformApplied = false;
            GraphicsState savedState = null;

            try
            {
                ElementState transform = default(ElementState);
                // Only the 2x2 part of the world transform is checked, so a transform that only
                // translates counts as identity and leaves transformApplied false.
                if (PathNative.GetWorldTransform(this.GetCanvas().ᜦ(), ref transform)
                    && !(transform.ᜀ == 1f && transform.ᜁ == 0f && transform.ᜂ == 0f && transform.ᜃ == 1f))
                {
                    try
                    {
                        // Saved so the outer finally can undo both the clip and the prepended
                        // matrix after this record.
                        savedState = base.GetGraphics().Save2();
                        // In advanced mode the background items come from the context for this
                        // page and for the band at Rotation() plus bounds.Y; otherwise the draw
                        // methods get null.
                        if (isAdvanced)
                        {
                            Slot[] shapes = this.context.Catalog().ᜁ((double)(this.context.Rotation() + bounds.Y), this.context.Actions().PageIndex, (double)bounds.Height);
                            this.DrawShapes(shapes);
                        }
                        else
                        {
                            this.DrawShapes((Slot[])null);
                        }

                        if (isAdvanced)
                        {
                            if (this.context.Trailer().ᜂ() > 0)
                            {
                                Cell[] lines = this.context.Trailer().ᜂ(this.context.Actions().PageIndex, (double)bounds.X, (double)(this.context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
                                this.DrawLines(lines);
                            }
                            if (this.context.Info().ᜂ() > 0)
                            {
                                Tile[] paths = this.context.Info().ᜂ(this.context.Actions().PageIndex, (double)bounds.X, (double)(this.context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
                                this.DrawPaths(paths);
                            }
                            // The clip is 5 units wider and taller than bounds, so glyphs slightly
                            // past the record's rectangle still show.
                            RectangleF clip = new RectangleF(bounds.X, bounds.Y, bounds.Width + 5f, bounds.Height + 5f);
                            base.GetGraphics().SetClipRect(clip, CombineMode.Intersect);
                            (base.GetGraphics() as ClipState).DrawPaths();
                        }
                        else
                        {
                            this.DrawLines((Cell[])null);
                            this.DrawPaths((Tile[])null);
                            // Prepending the device matrix lets the record's raw coordinates be
                            // drawn unconverted; transformApplied then skips ConvertWidth and
                            // ToDevicePoint below.
                            Matrix matrix = new Matrix(transform.ᜀ, transform.ᜁ, transform.ᜂ, transform.ᜃ, transform.ᜄ, transform.ᜅ);
                            base.GetGraphics().MultiplyTransform2(matrix, MatrixOrder.Prepend);
                            transformApplied = true;
                        }
                    }
                    catch
                    {
                    }
                }

                // Example: 6 characters with unicode true give 12 bytes, read from the record at
                // the adjusted offset.
                int charCount = info.ᜄ.ᜁ;
                // The stored string offset is reduced by two IntSize units before being added to
                // the record pointer; with an offset of 76 and an IntSize of 4 the bytes start 68
                // bytes in.
                int offset = info.ᜄ.ᜂ - 2 * GraphicsHandleBase.IntSize;
                int byteCount = unicode ? charCount * 2 : charCount;
                byte[] data = new byte[byteCount];
                Marshal.Copy(new IntPtr(record.ToInt64() + offset), data, 0, byteCount);

                float[] widths = null;
                float advanceSum = -1f;
                // A zero advance offset means there is no advance array, so widths stays null and
                // advanceSum stays -1.
                if (info.ᜄ.ᜅ > 0)
                {
                    offset = info.ᜄ.ᜅ - 2 * GraphicsHandleBase.IntSize;
                    int[] advances = new int[charCount];
                    Marshal.Copy(new IntPtr(record.ToInt64() + offset), advances, 0, charCount);
                    widths = new float[advances.Length];
                    advanceSum = 0f;
                    for (int i = 0; i < advances.Length; i++)
                    {
                        // Under the prepended matrix the raw advances are already in drawing
                        // units; otherwise each is converted on its own before being summed.
                        widths[i] = transformApplied ? advances[i] : this.ConvertWidth((float)advances[i]);
                        advanceSum += widths[i];
                    }
                }

                bool glyphMode = false;
                ushort[] glyphs = null;
                string text = string.Empty;
                bool hasWideChars = false;
                // The option bits are read twice: as TextFlags here for glyph and right-to-left
                // handling, and as a raw int further down for clip and fill.
                TextFlags flags = (TextFlags)info.ᜄ.ᜃ;
                bool rightToLeft = (flags & TextFlags.ᜅ) != 0;

                // Glyph mode also needs a Font or FontSpec, because the outline calls later need
                // one; without it the same bytes are decoded as text.
                if ((flags & TextFlags.ᜂ) != 0 && (font != null || fontSpec != null))
                {
                    glyphMode = true;
                    glyphs = this.DecodeUnicode(data);
                    if (glyphs == null || glyphs.Length == 0)
                    {
                        return;
                    }
                    hasWideChars = true;
                }
                else
                {
                    // Any character above 255 marks the text as wide, which later selects in-place
                    // bracket mirroring instead of full reversal.
                    text = unicode ? Encoding.Unicode.GetString(data) : Encoding.ASCII.GetString(data);
                    if (text == null || text.Length == 0)
                    {
                        return;
                    }
                    char[] chars = text.ToCharArray();
                    for (int i = 0; i < chars.Length; i++)
                    {
                        if (chars[i] > 255)
                        {
                            hasWideChars = true;
                            break;
                        }
                    }
                }

                // These two checks on the record's rectangle end the method before any font or
                // format is built; the outer finally still restores a saved state.
                if (info.ᜀ.ᜋ() < 0 && info.ᜀ.ᜊ() < 0)
                {
                    Point location = info.ᜀ.ᜉ();
                    if (location.X == 0 && info.ᜀ.ᜉ().Y == 0)
                    {
                        return;
                    }
                }
                if (info.ᜀ.ᜊ() == 0)
                {
                    return;
                }

                // The layout size, about 2.1e9 in each direction, is large enough that the layout
                // rectangle itself limits nothing; limiting is left to clipRect.
                RectangleF layout = new RectangleF(info.ᜀ.ᜀ, info.ᜀ.ᜁ, 2.1474836E+09f, 2.1474836E+09f);
                PointF reference = BezierPoints.ᜂ(info.ᜄ.ᜀ);
                // With the matrix applied the reference point stays in record units; otherwise it
                // is mapped to device coordinates.
                PointF devicePoint = transformApplied ? reference : this.ToDevicePoint(reference);

                FontFileInfo fontInfo = default(FontFileInfo);
                if (font != null)
                {
                    fontInfo = this.CreateNativeFont(font);
                }
                else if (useFontSpec)
                {
                    fontInfo = fontSpec.Entry().ᜄ();
                }

                PointF origin = devicePoint;
                bool useOrigin = true;
                // BuildStringFormat can move origin and clear useOrigin; the layout still moves to
                // origin when the transform is applied, whatever useOrigin holds.
                StringFormat format = this.BuildStringFormat(text, fontInfo, ref origin, glyphMode, ref useOrigin);
                if (useOrigin || transformApplied)
                {
                    layout.Location = origin;
                }

                int options = info.ᜄ.ᜃ;
                // Example: options 4 or 6 keep clipping on; options 0 turn on NoClip and NoWrap
                // and remove trimming so the run draws past the layout box in one line.
                if ((options & 6) != 0)
                {
                    format.FormatFlags &= ~StringFormatFlags.NoClip;
                }
                else
                {
                    format.FormatFlags |= StringFormatFlags.NoClip;
                    format.FormatFlags |= StringFormatFlags.NoWrap;
                    format.Trimming = StringTrimming.None;
                }

                // With bit 2 set, bounds is filled in the canvas colour from afj() before the
                // text, unless Resources reports the area as covered.
                if ((options & 2) != 0)
                {
                    using (Brush brush = new SolidBrush(this.GetCanvas().afj()))
                    {
                        RectangleF area = bounds;
                        bool covered = false;
                        // The covered test uses the same Rotation()-shifted Y as the background
                        // queries, so both look at the same area.
                        if (this.context.Resources().ᜁ() > 0)
                        {
                            covered = this.context.Resources().ᜂ(area.X, this.context.Rotation() + area.Y, area.Width, area.Height);
                        }
                        if (!covered)
                        {
                            if (isAdvanced)
                            {
                                Slot[] shapes = this.context.Catalog().ᜁ((double)(this.context.Rotation() + area.Y), this.context.Actions().PageIndex, (double)area.Height);
                                this.DrawShapes(shapes);
                            }
                            else
                            {
                                this.DrawShapes((Slot[])null);
                            }

                            if (isAdvanced)
                            {
                                if (this.context.Trailer().ᜂ() > 0)
                                {
                                    Cell[] lines = this.context.Trailer().ᜂ(this.context.Actions().PageIndex, (double)area.X, (double)(this.context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
                                    this.DrawLines(lines);
                                }
                                if (this.context.Info().ᜂ() > 0)
                                {
                                    Tile[] paths = this.context.Info().ᜂ(this.context.Actions().PageIndex, (double)area.X, (double)(this.context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
                                    this.DrawPaths(paths);
                                }
                            }
                            else
                            {
                                this.DrawLines((Cell[])null);
                                this.DrawPaths((Tile[])null);
                            }

                            // Filled after the background redraw, so the fill sits on top of the
                            // shapes, lines and paths in that area.
                            base.GetGraphics().FillRectangles(brush, new RectangleF[] { bounds });
                        }
                    }
                }

                if ((flags & TextFlags.ᜅ) != 0)
                {
                    format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }

                // Without advances this is Math.Abs(-1), giving 1, so the spacing block below
                // still runs.
                float totalAdvance = Math.Abs(advanceSum);

                // A single glyph has nothing to reorder, so it skips this block; a string of any
                // length enters it.
                if (rightToLeft && (!glyphMode || glyphs.Length > 1))
                {
                    // Example: advances 10, 20, 30 give totalAdvance 60; with layout.X 100 and the
                    // transform applied, left is 100 - (60 - 30) = 70.
                    float left = (!transformApplied && (glyphMode || bounds.Width > 0f))
                        ? bounds.X
                        : (widths == null ? layout.X : layout.X - (totalAdvance - Math.Abs(widths[widths.Length - 1])));
                    layout = new RectangleF(new PointF(left, layout.Y), new SizeF(2.1474836E+09f, 2.1474836E+09f));

                    if (glyphMode)
                    {
                        // Glyph indices are reversed with no mirroring, since brackets can't be
                        // recognised from glyph numbers.
                        ushort[] reversedGlyphs = new ushort[glyphs.Length];
                        for (int i = glyphs.Length - 1; i >= 0; i--)
                        {
                            reversedGlyphs[glyphs.Length - 1 - i] = glyphs[i];
                        }
                        glyphs = reversedGlyphs;
                    }
                    else if (!hasWideChars || useFontSpec)
                    {
                        // Reversing the string also swaps each paired bracket, so "(ab" becomes
                        // "ba)" and still opens toward the text.
                        char[] source = text.ToCharArray();
                        char[] reversed = new char[source.Length];
                        for (int i = source.Length - 1; i >= 0; i--)
                        {
                            int target = source.Length - 1 - i;
                            switch (source[i])
                            {
                                case '(': reversed[target] = ')'; break;
                                case ')': reversed[target] = '('; break;
                                case '<': reversed[target] = '>'; break;
                                case '>': reversed[target] = '<'; break;
                                case '[': reversed[target] = ']'; break;
                                case ']': reversed[target] = '['; break;
                                case '{': reversed[target] = '}'; break;
                                case '}': reversed[target] = '{'; break;
                                case '\u00AB': reversed[target] = '\u00BB'; break;
                                case '\u00BB': reversed[target] = '\u00AB'; break;
                                default: reversed[target] = source[i]; break;
                            }
                        }
                        text = new string(reversed);
                    }
                    else
                    {
                        // Wide text keeps its order and only mirrors brackets in place.
                        char[] source = text.ToCharArray();
                        char[] mirrored = new char[source.Length];
                        bool changed = false;
                        for (int i = 0; i < source.Length; i++)
                        {
                            switch (source[i])
                            {
                                case '(': mirrored[i] = ')'; changed = true; break;
                                case ')': mirrored[i] = '('; changed = true; break;
                                case '[': mirrored[i] = ']'; changed = true; break;
                                case ']': mirrored[i] = '['; changed = true; break;
                                case '{': mirrored[i] = '}'; changed = true; break;
                                case '}': mirrored[i] = '{'; changed = true; break;
                                case '\u00AB': mirrored[i] = '\u00BB'; break;
                                case '\u00BB': mirrored[i] = '\u00AB'; break;
                                case '<': mirrored[i] = '>'; break;
                                case '>': mirrored[i] = '<'; break;
                                default: mirrored[i] = source[i]; break;
                            }
                        }
                        // Only parentheses, square brackets and braces set changed, so "a<b" keeps
                        // its original text even though mirrored holds "a>b".
                        if (changed)
                        {
                            text = new string(mirrored);
                        }
                    }
                }

                float spacing = 0f;
                try
                {
                    // count is the number of gaps plus one, so a one-item run never gets spacing.
                    int count = glyphMode ? glyphs.Length : text.Length;
                    // The outline source follows the same priority as the font: FontSpec first,
                    // then glyphs, then text.
                    if (totalAdvance > 0f)
                    {
                        ActionSet outline;
                        if (useFontSpec)
                        {
                            outline = ((ClipState)base.GetGraphics()).GetObjectOutline(fontSpec);
                        }
                        else if (glyphMode)
                        {
                            outline = ((ClipState)base.GetGraphics()).GetGlyphOutline(glyphs, font);
                        }
                        else
                        {
                            outline = ((ClipState)base.GetGraphics()).GetTextOutline(text, font);
                        }

                        SizeF measured = isAdvanced
                            ? this.context.Catalog().ᜁ()[0].Shape().ᜅ(text, glyphs, glyphMode, outline, (IPdfWriterOptions)null)
                            : ((ClipState)base.GetGraphics()).Renderer().ᜅ(text, glyphs, glyphMode, outline, (IPdfWriterOptions)null);
                        float measuredWidth = ConversionHelper.ConvertUnits(measured.Width, BlendMode.ᜆ, BlendMode.ᜅ);
                        float slack = totalAdvance - measuredWidth;
                        // Example: totalAdvance 120 and a measured width of 100 over 5 characters
                        // give 20 / 4 = 5 extra units per gap; a negative slack tightens the run.
                        if (slack != 0f && count > 1)
                        {
                            spacing = slack / (count - 1);
                        }
                    }
                }
                catch
                {
                    spacing = 0f;
                }

                RectangleF clipRect = RectangleF.Empty;
                bool clipEnabled = true;
                // With no context or Actions, clipping stays enabled by default.
                if (this.context != null && this.context.Actions() != null)
                {
                    clipEnabled = this.context.Actions().ᜀ;
                }
                // No clip is set when the matrix was applied or when afm() is non-zero, and
                // right-to-left text needs glyph mode or a positive bounds width.
                if (clipEnabled && this.GetCanvas().afm() == 0f && !transformApplied && (!rightToLeft || glyphMode || bounds.Width > 0f))
                {
                    // The allowed gap between the advance total and bounds.Width is 25 units for
                    // right-to-left text and 15 otherwise.
                    bool widthMismatch = totalAdvance > 0f && Math.Abs(totalAdvance - bounds.Width) > (rightToLeft ? 25 : 15);
                    bool belowBounds = layout.Y > bounds.Bottom;
                    if (widthMismatch || belowBounds)
                    {
                        clipRect = bounds;
                        // Example: a width mismatch alone grows the clip by 1 in width and 5 in
                        // height; a layout below bounds alone grows it by 5 in width and 1 in
                        // height.
                        clipRect.Width = clipRect.Width + (widthMismatch ? 1 : 5);
                        clipRect.Height = clipRect.Height + (belowBounds ? 1 : 5);
                    }
                }

                try
                {
                    RectangleF area = bounds;
                    bool covered = false;
                    if (this.context.Resources().ᜁ() > 0)
                    {
                        covered = this.context.Resources().ᜂ(area.X, this.context.Rotation() + area.Y, area.Width, area.Height);
                    }
                    // The background is redrawn again before the text so the run is drawn over the
                    // shapes, lines and paths in its area.
                    if (!covered)
                    {
                        if (isAdvanced)
                        {
                            Slot[] shapes = this.context.Catalog().ᜁ((double)(this.context.Rotation() + area.Y), this.context.Actions().PageIndex, (double)area.Height);
                            this.DrawShapes(shapes);
                        }
                        else
                        {
                            this.DrawShapes((Slot[])null);
                        }

                        if (isAdvanced)
                        {
                            if (this.context.Trailer().ᜂ() > 0)
                            {
                                Cell[] lines = this.context.Trailer().ᜂ(this.context.Actions().PageIndex, (double)area.X, (double)(this.context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
                                this.DrawLines(lines);
                            }
                            if (this.context.Info().ᜂ() > 0)
                            {
                                Tile[] paths = this.context.Info().ᜂ(this.context.Actions().PageIndex, (double)area.X, (double)(this.context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
                                this.DrawPaths(paths);
                            }
                        }
                        else
                        {
                            this.DrawLines((Cell[])null);
                            this.DrawPaths((Tile[])null);
                        }

                        // Every value worked out above is passed here: order-adjusted text or
                        // glyphs, format, layout, spacing, useOrigin and the optional clipRect.
                        this.DrawTextRun(text, font, fontSpec, useFontSpec, glyphs, glyphMode, format, layout, fontInfo, spacing, useOrigin, clipRect);
                    }
                }
                catch
                {
                }
                finally
                {
                    // The StringFormat is disposed here whether or not drawing threw.
                    format.Dispose();
                }

                // When bit 1 of afg() is set, the record is also replayed on the canvas device
                // handle through the native ExtTextOut.
                if (((int)this.GetCanvas().afg() & 1) > 0)
                {
                    offset = info.ᜄ.ᜅ - 2 * GraphicsHandleBase.IntSize;
                    // A zero pointer is passed when the record has no advance array; the offset
                    // computed just above is used only when one exists.
                    IntPtr advancePointer = info.ᜄ.ᜅ > 0 ? new IntPtr(record.ToInt64() + offset) : IntPtr.Zero;
                    string recordText = unicode ? Encoding.Unicode.GetString(data) : Encoding.ASCII.GetString(data);
                    BezierPoints start = info.ᜄ.ᜀ;
                    GraphicsHandleBase.ᜃ(PathNative.ExtTextOut(this.GetCanvas().ᜦ(), start.ᜀ, start.ᜁ, info.ᜄ.ᜃ, ref info.ᜄ.ᜄ, recordText, charCount, advancePointer));
                }
            }
            finally
            {
                // Runs on every exit, including the early returns, so a transform or clip set for
                // this record never carries over to the next.
                if (savedState != null)
                {
                    base.GetGraphics().Restore2(savedState);
                }
            }
        }
    }
}
