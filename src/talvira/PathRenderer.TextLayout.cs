/*
 * Measures fonts, builds string formats and draws text and glyph bitmaps for the path renderer
 * through GDI and GDI+. CreateNativeFont returns outline metrics, whose ascent BuildStringFormat
 * and DrawTextRun use to move the text to its baseline. BuildStringFormat reads the canvas
 * alignment flags and may move the position to the canvas current position. DrawTextRun either
 * adds text to an open path or draws it, rotated when the canvas angle is nonzero.
 * RenderGlyphsWithBitmap draws a DIB after checking the page elements its rectangle overlaps.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Resources;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Diagnostics.CodeAnalysis;
using talvira;

namespace talvira { 
internal partial class PathRenderer : GraphicsHandleBase
{
    /// <summary>
    /// Reads the outline text metrics of the specified font.
    /// </summary>
    /// <param name="fontInfo">The font to measure</param>
    /// <returns></returns>
    private FontFileInfo CreateNativeFont(Font fontInfo)
    {
        Bitmap bmp = null; //the bitmap is not used at rendering
        // The HFONT comes from Font.ToHfont and is deleted here once its metrics have been read.
        IntPtr myhfont = IntPtr.Zero;
        // Stays default when the font gives no outline metrics, so callers then see a zero ascent.
        FontFileInfo maxFontHeight = default(FontFileInfo);
        IntPtr idc = IntPtr.Zero;
        try
        {
            if (fontInfo == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("3063b3b452d496063bb92c2df37c97ca", 2));

            myhfont = fontInfo.ToHfont();

            // A 1x1 bitmap exists only to give a device context that the font can be selected
            // into.
            bmp = new Bitmap(1, 1);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                IntPtr hdc = g.GetHdc();
                IntPtr hOldFont = GdiNative.SelectObject(hdc, myhfont);
                // Outline metrics are read in two calls: with size zero and no buffer the call
                // returns the size needed, then a buffer of that size is filled. A zero return
                // from either call leaves the default result.
                int fontStruct = GdiNative.GetOutlineTextMetrics(hdc, 0, IntPtr.Zero);

                if (fontStruct != 0)
                {
                    idc = Marshal.AllocHGlobal(fontStruct);
                    fontStruct = GdiNative.GetOutlineTextMetrics(hdc, fontStruct, idc);
                    if (fontStruct != 0)
                        maxFontHeight = (FontFileInfo)ReadStructure(idc, typeof(FontFileInfo));
                    Marshal.FreeHGlobal(idc);
                }

                // The previous font is selected back before the HFONT is deleted, since a GDI
                // object should not be deleted while it is selected into a device context.
                GdiNative.SelectObject(hdc, hOldFont);
                GdiNative.DeleteObject(myhfont);

                // The HDC must be released before the Graphics is disposed by the using block.
                g.ReleaseHdc(hdc);
            }
        }
        finally
        {
            if (bmp != null)
                bmp.Dispose();
        }

        return maxFontHeight;
    }



    private StringFormat BuildStringFormat(string ch, FontFileInfo maxFontHeight, ref PointF pos, bool lineEndOrNewLineChar, ref bool imperfectTextRendering)
    {
        StringFormat charFormat;

        if (ch == null)
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("493a3c89256c330595e062d7ff9e4a43", 18));

        // Starts as true and is cleared only for center, right or bottom alignment.
        imperfectTextRendering = true;

        global::BrushRecord textOptions = GetCanvas().TextAlignment();

        // A clone is taken so the flags set below never change the shared GenericTypographic
        // instance.
        charFormat = StringFormat.GenericTypographic.Clone() as StringFormat;

        // start at the current position
        if (((int)textOptions & 1) > 0)
        {
            // When bit 1 of the alignment flags is set, the caller's position is replaced by the
            // canvas current position converted to device coordinates.
            pos = ToDevicePoint(GetCanvas().CurrentPosition());
        }

        // Masking with Center keeps the horizontal alignment field, which is then compared with
        // Center and with Right.
        global::BrushRecord alignmentOptions = (textOptions & global::BrushRecord.Center);
        if (alignmentOptions == global::BrushRecord.Center)
        {
            imperfectTextRendering = false;
        }
        else if (alignmentOptions == global::BrushRecord.Right)
        {
            imperfectTextRendering = false;
        }

        // Masking with Baseline keeps the vertical field, in which zero means top alignment.
        global::BrushRecord verticalAlignMask = (textOptions & global::BrushRecord.Baseline);
        if (verticalAlignMask != global::BrushRecord.Baseline)
        {
            if (verticalAlignMask == global::BrushRecord.Bottom)
            {
                imperfectTextRendering = false;
            }
            else if (verticalAlignMask == 0)
            {
                // align at top
                pos.Y = pos.Y + maxFontHeight.Ascent;
            }
        }

        if (((int)textOptions & 256) > 0)
        {
            // Bit 256 of the alignment flags turns on right-to-left drawing.
            charFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
        }

        return charFormat;
    }

    /// <summary>
    /// Draws a text run. Rotates the coord system if is needed.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="font"></param>
    /// <param name="glyphsFontInfo"></param>
    /// <param name="useDesignGlyphMetrics"></param>
    /// <param name="glyphArray"></param>
    /// <param name="isGlyphArray"></param>
    /// <param name="stringFormat"></param>
    /// <param name="rect"></param>
    /// <param name="maxFontHeight"></param>
    /// <param name="rotationAngle"></param>
    /// <param name="rotateCoord"></param>
    /// <param name="adjustedRect"></param>
    private void DrawTextRun(
        string text,
        Font font,
        FontSpec glyphsFontInfo,
        bool useDesignGlyphMetrics,
        ushort[] glyphArray,
        bool isGlyphArray,
        StringFormat stringFormat,
        RectangleF rect,
        FontFileInfo maxFontHeight,
        float rotationAngle,
        bool rotateCoord,
        RectangleF adjustedRect)
    {
        Brush brush;
        Matrix m2;

        if (!isGlyphArray && text == null)
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("3ec126f1dfbcf497cb7fc30066b70552", 9));

        if (isGlyphArray && glyphArray == null)
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("3ec126f1dfbcf497cb7fc30066b70552", 9));

        if (stringFormat == null)
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("3ec126f1dfbcf497cb7fc30066b70552", 9));

        // An empty glyph array draws nothing and does not throw.
        if (isGlyphArray && glyphArray.Length == 0)
            return;

        // A missing font or font spec also returns silently, unlike the checks above, which throw.
        if (!useDesignGlyphMetrics && font == null)
            return;

        if (useDesignGlyphMetrics && glyphsFontInfo == null)
            return;

        // while a path is open the text becomes part of the path
        if (!isGlyphArray && GetCanvas().HasPath())
        {
            if (useDesignGlyphMetrics)
            {
                // With design glyph metrics the path uses the Arial family, with the style and
                // size taken from the font spec.
                GetCanvas().CurrentPath().AddString(text, new FontFamily("Arial"), (int)glyphsFontInfo.Style(), glyphsFontInfo.Size(), rect.Location, stringFormat);
            }
            else
            {
                GetCanvas().CurrentPath().AddString(text, font.FontFamily, (int)font.Style, font.SizeInPoints, rect.Location, stringFormat);
            }
            // Text added to the path is not drawn here, and glyph arrays never enter this branch.
            return;
        }

        // The canvas Scale value is used as the rotation angle in degrees, and zero means no
        // rotation and no saved state.
        if (GetCanvas().Scale() != 0.0f)
        {
            GetCanvas().SetSavedGraphicsState(base.GetGraphics().Save2());
            m2 = new Matrix();

            if (rotateCoord)
            {
                PointF newPosition = new PointF(rect.X, rect.Y);
                // The translation moves the local origin to the rect corner, and RotateAt then
                // turns about that corner. Prepending the matrix applies it before the existing
                // page transform.
                m2.Translate(rect.X, rect.Y);
                m2.RotateAt(GetCanvas().Scale(), newPosition, MatrixOrder.Append);
                base.GetGraphics().MultiplyTransform2(m2, MatrixOrder.Prepend);

                // The text is then drawn at the local origin, which the matrix places at the
                // original rect corner.
                rect.Location = PointF.Empty;
            }
            else
            {
                // rotate around the baseline
                PointF newPosition = new PointF(rect.X, rect.Y + maxFontHeight.Ascent);
                m2.Translate(rect.X, rect.Y);
                m2.RotateAt(GetCanvas().Scale(), newPosition, MatrixOrder.Append);
                // The pivot lies one ascent below the rect corner and the result is moved up by
                // the ascent. For a 180-degree angle the local origin goes to (x, y), is turned to
                // (x, y + ascent) and comes back to (x, y).
                m2.Translate(0f, -maxFontHeight.Ascent, MatrixOrder.Append);
                base.GetGraphics().MultiplyTransform2(m2, MatrixOrder.Prepend);

                rect.Location = PointF.Empty;
            }
        }

        // The text color is read from the canvas each time, and the brush is disposed in the
        // finally block even if layout throws.
        brush = new SolidBrush(GetCanvas().TextColor());
        try
        {
            ((ClipState)base.GetGraphics()).BuildLayout(text, glyphArray, isGlyphArray, font, glyphsFontInfo, useDesignGlyphMetrics, brush, rect, stringFormat, rotationAngle, rotateCoord, adjustedRect);
        }
        finally
        {
            if (brush != null)
                brush.Dispose();
        }

        if (GetCanvas().Scale() != 0.0f)
        {
            // The restore relies on Scale giving the same nonzero answer as before the draw, since
            // the state was saved only under that condition.
            base.GetGraphics().Restore2(GetCanvas().SavedGraphicsState());
        }
    }

    /// <summary>
    /// Copies native memory into a new byte array.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="dataSize"></param>
    /// <returns></returns>
    private byte[] ReadNativeBytes(IntPtr data, int dataSize)
    {
        // With a zero pointer the result is a zero-filled array of dataSize bytes, and a negative
        // size throws when the array is created.
        byte[] arr = new byte[dataSize];
        if (data != IntPtr.Zero)
        {
            Marshal.Copy(data, arr, 0, dataSize);
        }
        return arr;
    }

    private void RenderGlyphs(int bitmapInfoSize, uint bitsSize, IntPtr bitmapInfo, IntPtr bits, RectangleF destRect, RectangleF srcRect, BlendMode rasterOperation, int usage)
    {
        // Forwards with draw set to false and no glyph mask.
        RenderGlyphsWithBitmap(bitmapInfoSize, bitsSize, bitmapInfo, bits, destRect, srcRect, rasterOperation, usage, false, null, false);
    }

    /// <summary>
    /// Draws a device independent bitmap, switching the overlapping page elements around it.
    /// </summary>
    private void RenderGlyphsWithBitmap(int bitmapInfoSize, uint bitsSize, IntPtr bitmapInfo, IntPtr bits, RectangleF destRect, RectangleF srcRect, BlendMode rasterOperation, int usage, bool draw, Bitmap glyphMaskBitmap, bool usingMask)
    {
        Bitmap bmp = null;
        // The bitmap is built only when both the header and bits sizes are positive, and otherwise
        // a null bitmap is passed on to the draw.
        if (bitmapInfoSize > 0 && bitsSize > 0u)
        {
            bmp = CreateBitmapFromDib(bitmapInfoSize, bitsSize, bitmapInfo, bits, usage);
        }

        RectangleF rect = destRect;
        bool isHidden = false;
        if (context.Resources().Count() > 0)
        {
            // The rect's Y is offset by the context Rotation value in this and every lookup below.
            // A hit here hides the whole image.
            isHidden = context.Resources().Intersects(rect.X, context.Rotation() + rect.Y, rect.Width, rect.Height);
        }

        if (!isHidden)
        {
            if (isAdvanced)
            {
                // Overlapping elements are looked up on the current page and handed to their draw
                // methods before the image is drawn.
                Slot[] slots = context.Catalog().Find(context.Rotation() + destRect.Y, context.Actions().PageIndex, destRect.Height);
                DrawShapes(slots);
            }

            if (context.Trailer().Count() > 0)
            {
                Cell[] cells = context.Trailer().Find(context.Actions().PageIndex, rect.X, context.Rotation() + rect.Y, rect.Width, rect.Height);
                DrawLines(cells);
            }

            if (context.Info().Count() > 0)
            {
                Tile[] tiles = context.Info().Find(context.Actions().PageIndex, rect.X, context.Rotation() + rect.Y, rect.Width, rect.Height);
                DrawPaths(tiles);
            }

            base.GetGraphics().DrawImageAttributes(bmp, GetCanvas().FillBrush(), destRect, srcRect, (uint)rasterOperation, draw, glyphMaskBitmap, usingMask);

            if (isAdvanced)
            {
                // After the image, each draw method gets null, although DrawLines and DrawPaths
                // get null even when their lookup did not run.
                DrawShapes((Slot[])null);
            }
            DrawLines((Cell[])null);
            DrawPaths((Tile[])null);
        }

        // The bitmap is disposed whether or not the image was hidden.
        if (bmp != null)
            bmp.Dispose();
    }
} }
