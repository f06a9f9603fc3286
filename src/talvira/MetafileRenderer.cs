/*
 * Replays an EMF+ metafile: GetEnumerateProc hands PlayRecord to GDI+ metafile enumeration, and
 * PlayRecord copies each record's unmanaged bytes into a managed array and dispatches on the
 * record type. Object records are decoded into pens, brushes, paths, regions, images, fonts or
 * string formats and stored in the resource cache under the id in the low byte of the flags. Later
 * drawing and clipping records look those objects up by id and pass them, with geometry read from
 * their own bytes, to the object returned by base.ᜄ(). Save and the two container-begin records
 * store their results in the cache's secondary slots under an index from the record, so Restore
 * and EndContainer only find something if an earlier record used the same index. An object too
 * large for one record is gathered in pendingObject across several Object records before it is
 * decoded.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace talvira
{
    /// <summary>
    /// Every field is read little-endian through BitConverter or ReadColor, with widths taken from
    /// GraphicsHandleBase.IntSize, FloatSize and ShortSize rather than literal sizes, so each
    /// reader's offset arithmetic depends on those members. State flows in one direction: Object
    /// records fill the cache, and every later record only reads from it.
    /// </summary>
    internal class MetafileRenderer : GraphicsHandleBase
    {
        /// <summary>
        /// Holds two kinds of entries: decoded drawing objects keyed by object id
        /// (SetPrimary/GetPrimary, plus the typed GetFont and GetBrush lookups) and saved states or
        /// containers keyed by a stack index (SetSecondary/GetSecondary). It lives as long as the
        /// renderer and is released only in Dispose.
        /// </summary>
        private GraphicsResourceCache resourceCache = new GraphicsResourceCache();

        /// <summary>
        /// Non-null only while a multi-record object is being assembled. While it is non-null,
        /// every Object record is treated as a further part of that object, whether or not its
        /// continuation bit is set.
        /// </summary>
        private MemoryStream pendingObject;

        /// <summary>
        /// Total byte count of the object being assembled, taken from the first four bytes of its
        /// first part; assembly ends once pendingObject holds at least this many bytes.
        /// </summary>
        private int pendingSize;

        private GraphicsResourceCache ResourceCache
        {
            get { return resourceCache; }
        }

        /// <summary>
        /// Releases only the resource cache; a partly assembled pendingObject is simply dropped
        /// with the renderer.
        /// </summary>
        public override void Dispose()
        {
            this.ResourceCache.Release();
        }

        /// <summary>
        /// The delegate wraps this instance's PlayRecord, so every record of one enumeration shares
        /// this renderer's cache and pending-object state.
        /// </summary>
        protected override Graphics.EnumerateMetafileProc GetEnumerateProc()
        {
            return new Graphics.EnumerateMetafileProc(this.PlayRecord);
        }

        /// <summary>
        /// Dispatches one record and always returns true, so enumeration continues past records
        /// that fail or that have no handler. The callbackData argument is ignored.
        /// </summary>
        bool PlayRecord(EmfPlusRecordType recordType, int flags, int dataSize, IntPtr dataPointer, PlayRecordCallback callbackData)
        {
            // The array always exists with dataSize entries; when the pointer is zero it stays all
            // zeros. Because of that, the null-data checks in the handlers never fire on this
            // path; short data shows up as exceptions from BitConverter or array reads instead.
            byte[] data = new byte[dataSize];
            if (dataPointer != IntPtr.Zero)
            {
                Marshal.Copy(dataPointer, data, 0, dataSize);
            }
            // Any exception from a handler, such as too few bytes or an out-of-range count from
            // CheckCount, abandons only the current record. Effects the handler already applied
            // before throwing, such as BeginPlayback in ProcessEmfHeader, remain in place.
            try
            {
                switch (recordType)
                {
                    case EmfPlusRecordType.EmfHeader:
                        this.ProcessEmfHeader(data);
                        break;
                    case EmfPlusRecordType.Header:
                        this.ProcessHeader(data, flags);
                        break;
                    // EndOfFile is the only record that calls EndPlayback; the EMF header record
                    // calls BeginPlayback.
                    case EmfPlusRecordType.EndOfFile:
                        this.EndPlayback();
                        break;
                    // Object records must arrive before the drawing records that refer to their
                    // id; a draw that finds no object of the right type returns without drawing.
                    case EmfPlusRecordType.Object:
                        this.ProcessObject(data, flags);
                        break;
                    case EmfPlusRecordType.Clear:
                        this.Clear(data);
                        break;
                    case EmfPlusRecordType.FillRects:
                        this.FillRects(data, flags);
                        break;
                    case EmfPlusRecordType.DrawRects:
                        this.DrawRects(data, flags);
                        break;
                    case EmfPlusRecordType.FillPolygon:
                        this.FillPolygon(data, flags);
                        break;
                    case EmfPlusRecordType.DrawLines:
                        this.DrawLines(data, flags);
                        break;
                    case EmfPlusRecordType.FillEllipse:
                        this.FillEllipse(data, flags);
                        break;
                    case EmfPlusRecordType.DrawEllipse:
                        this.DrawEllipse(data, flags);
                        break;
                    case EmfPlusRecordType.FillPie:
                        this.FillPie(data, flags);
                        break;
                    case EmfPlusRecordType.DrawPie:
                        this.DrawPie(data, flags);
                        break;
                    case EmfPlusRecordType.DrawArc:
                        this.DrawArc(data, flags);
                        break;
                    case EmfPlusRecordType.FillRegion:
                        this.FillRegion(data, flags);
                        break;
                    case EmfPlusRecordType.FillPath:
                        this.FillPath(data, flags);
                        break;
                    case EmfPlusRecordType.DrawPath:
                        this.DrawPath(data, flags);
                        break;
                    case EmfPlusRecordType.FillClosedCurve:
                        this.FillClosedCurve(data, flags);
                        break;
                    case EmfPlusRecordType.DrawClosedCurve:
                        this.DrawClosedCurve(data, flags);
                        break;
                    case EmfPlusRecordType.DrawCurve:
                        this.DrawCurve(data);
                        break;
                    case EmfPlusRecordType.DrawBeziers:
                        this.DrawBeziers(data, flags);
                        break;
                    case EmfPlusRecordType.DrawImage:
                        this.DrawImage(data, flags);
                        break;
                    case EmfPlusRecordType.DrawImagePoints:
                        this.DrawImagePoints(data, flags);
                        break;
                    case EmfPlusRecordType.DrawString:
                        this.DrawString(data, flags);
                        break;
                    case EmfPlusRecordType.SetRenderingOrigin:
                        this.SetRenderingOrigin(data);
                        break;
                    case EmfPlusRecordType.SetAntiAliasMode:
                        this.SetAntiAliasMode(data, flags);
                        break;
                    case EmfPlusRecordType.SetTextRenderingHint:
                        this.SetTextRenderingHint(flags);
                        break;
                    case EmfPlusRecordType.SetTextContrast:
                        this.SetTextContrast(flags);
                        break;
                    case EmfPlusRecordType.SetInterpolationMode:
                        this.SetInterpolationMode(data, flags);
                        break;
                    case EmfPlusRecordType.SetPixelOffsetMode:
                        this.SetPixelOffsetMode(data, flags);
                        break;
                    case EmfPlusRecordType.SetCompositingMode:
                        this.SetCompositingMode(data, flags);
                        break;
                    case EmfPlusRecordType.SetCompositingQuality:
                        this.SetCompositingQuality(data, flags);
                        break;
                    case EmfPlusRecordType.Save:
                        this.Save(data);
                        break;
                    case EmfPlusRecordType.Restore:
                        this.Restore(data);
                        break;
                    case EmfPlusRecordType.BeginContainer:
                        this.BeginContainer(data, flags);
                        break;
                    case EmfPlusRecordType.BeginContainerNoParams:
                        this.BeginContainerNoParams(data);
                        break;
                    case EmfPlusRecordType.EndContainer:
                        this.EndContainer(data);
                        break;
                    case EmfPlusRecordType.SetWorldTransform:
                        this.SetWorldTransform(data);
                        break;
                    case EmfPlusRecordType.ResetWorldTransform:
                        this.ResetWorldTransform(data);
                        break;
                    case EmfPlusRecordType.MultiplyWorldTransform:
                        this.MultiplyWorldTransform(data, flags);
                        break;
                    case EmfPlusRecordType.TranslateWorldTransform:
                        this.TranslateWorldTransform(data, flags);
                        break;
                    case EmfPlusRecordType.ScaleWorldTransform:
                        this.ScaleWorldTransform(data, flags);
                        break;
                    case EmfPlusRecordType.RotateWorldTransform:
                        this.RotateWorldTransform(data, flags);
                        break;
                    case EmfPlusRecordType.SetPageTransform:
                        this.SetPageTransform(data, flags);
                        break;
                    case EmfPlusRecordType.ResetClip:
                        this.ResetClip(data);
                        break;
                    case EmfPlusRecordType.SetClipRect:
                        this.SetClipRect(data, flags);
                        break;
                    case EmfPlusRecordType.SetClipPath:
                        this.SetClipPath(data, flags);
                        break;
                    case EmfPlusRecordType.SetClipRegion:
                        this.SetClipRegion(data, flags);
                        break;
                    case EmfPlusRecordType.OffsetClip:
                        this.OffsetClip(data);
                        break;
                    // Record types not listed, including any values beyond these cases, are
                    // skipped without effect.
                    default:
                        break;
                }
            }
            catch
            {
            }
            // Returning false here would stop GDI+ from enumerating the remaining records.
            return true;
        }

        /// <summary>
        /// The EMF+ header record is accepted but neither its data nor its flags are read.
        /// </summary>
        void ProcessHeader(byte[] data, int flags)
        {
        }

        /// <summary>
        /// Starts playback, then maps the header's first rectangle to the origin: it appends a
        /// translation by the negated X and Y, widens the third and fourth fields by one minus the
        /// origin, and replaces the clip with the result. For fields 10, 20, 100, 50 the
        /// translation is (-10, -20) and the clip rectangle becomes X 10, Y 20, width 100 - 10 + 1
        /// = 91, height 50 - 20 + 1 = 31.
        /// </summary>
        void ProcessEmfHeader(byte[] data)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏡⭥ⱝ⤫⡹⑷⡰₩⩵⭎⁭ⱦ⦵≩ⱥ⧷╶┮╫ₕ╿⍪⋧⩟⩲", 11));
            }
            // Playback begins before any field is parsed, so a header too short to parse has still
            // begun it even though the transform and clip below are never applied.
            this.BeginPlayback();
            int intSize = GraphicsHandleBase.IntSize;
            int offset = 0;
            Rectangle rectangle = this.ReadRectangle(data, ref offset);
            // Only the first rectangle is used; this second one and the ten integers that follow
            // are read and discarded. They still advance through the data, so a record shorter
            // than two rectangles plus ten integers throws before the transform is set.
            this.ReadRectangle(data, ref offset);
            BitConverter.ToInt32(data, offset);
            offset += intSize;
            BitConverter.ToInt32(data, offset);
            offset += intSize;
            BitConverter.ToInt32(data, offset);
            offset += intSize;
            BitConverter.ToInt32(data, offset);
            offset += intSize;
            BitConverter.ToInt32(data, offset);
            offset += intSize;
            BitConverter.ToInt32(data, offset);
            offset += intSize;
            BitConverter.ToInt32(data, offset);
            offset += intSize;
            BitConverter.ToInt32(data, offset);
            offset += intSize;
            BitConverter.ToInt32(data, offset);
            offset += intSize;
            BitConverter.ToInt32(data, offset);
            offset += intSize;
            // Appending puts the shift after any transform already present, so header coordinates
            // at the rectangle's corner land at the origin.
            base.ᜄ().ឣ(-rectangle.X, -rectangle.Y, MatrixOrder.Append);
            rectangle.Width += -rectangle.X + 1;
            rectangle.Height += -rectangle.Y + 1;
            // Replace discards any earlier clip rather than intersecting with it.
            base.ᜄ().ល((RectangleF)rectangle, CombineMode.Replace);
        }

        /// <summary>
        /// Called only from ProcessEmfHeader, and always before that method reads any header field.
        /// </summary>
        void BeginPlayback()
        {
            base.ᜄ().ឤ();
        }

        /// <summary>
        /// Reached only through the EndOfFile record.
        /// </summary>
        void EndPlayback()
        {
            base.ᜄ().ឥ();
        }

        /// <summary>
        /// Reads a destination rectangle, a source rectangle and a stack index, with both
        /// rectangles always at float width regardless of the compressed-coordinate bit. The entire
        /// flags value is cast to GraphicsUnit, and the container returned by ade is stored under
        /// the stack index so a later EndContainer with the same index can close it.
        /// </summary>
        void BeginContainer(byte[] data, int flags)
        {
            int startIndex = 18;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            int offset = 0;
            int floatSize = GraphicsHandleBase.FloatSize;
            RectangleF destRect = this.ReadRectangleF(data, ref offset, floatSize);
            RectangleF srcRect = this.ReadRectangleF(data, ref offset, floatSize);
            GraphicsUnit unit = (GraphicsUnit)flags;
            GraphicsContainer graphicsContainer = base.ᜄ().ade(destRect, srcRect, unit);
            // ReadInt32 does not move offset, but offset already sits past both rectangles, so
            // this reads the integer after the second rectangle.
            int stackIndex = this.ReadInt32(data, ref offset);
            this.ResourceCache.SetSecondary(stackIndex, graphicsContainer);
        }

        /// <summary>
        /// The container is obtained from adc before the index is read, so a record whose first
        /// four bytes cannot be read still calls adc but stores nothing.
        /// </summary>
        void BeginContainerNoParams(byte[] data)
        {
            int startIndex = 10;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            GraphicsContainer graphicsContainer = base.ᜄ().adc();
            int offset = 0;
            int stackIndex = this.ReadInt32(data, ref offset);
            this.ResourceCache.SetSecondary(stackIndex, graphicsContainer);
        }

        /// <summary>
        /// The only payload is one colour in ReadColor's blue-green-red-alpha byte order, which is
        /// passed to adf.
        /// </summary>
        void Clear(byte[] data)
        {
            int startIndex = 2;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            int offset = 0;
            Color color = this.ReadColor(data, ref offset);
            base.ᜄ().adf(color);
        }

        /// <summary>
        /// The pen comes from the cache under the flags' object id; if the id is missing or holds
        /// something other than a Pen, the arc is skipped. The two angles are always float-width,
        /// while the rectangle that follows uses the width chosen by the compressed-coordinate bit.
        /// </summary>
        void DrawArc(byte[] data, int flags)
        {
            int startIndex = 4;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏡⭥ⱝ⤫⡹⑷⡰₩⩵⭎⁭ⱦ⦵≩ⱥ⧷╶┮╫ₕ╿⍪⋧⩟⩲", startIndex));
            }
            Pen pen = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as Pen;
            if (pen == null)
            {
                return;
            }
            int size = GraphicsHandleBase.FloatSize;
            int start = 0;
            float startAngle = this.ᜃ(data, start, size);
            start += size;
            float sweepAngle = this.ᜃ(data, start, size);
            start += size;
            // From here on the field width switches: with bit 0x4000 set each rectangle field is
            // ShortSize wide, otherwise FloatSize.
            size = this.GetCoordinateSize(flags);
            RectangleF rectangle = this.ReadRectangleF(data, ref start, size);
            base.ᜄ().adg(pen, rectangle, startAngle, sweepAngle);
        }

        /// <summary>
        /// Layout is a point count followed by that many points; ReadPoints validates the count
        /// against the remaining bytes before allocating, so a negative or oversized count throws
        /// instead of drawing.
        /// </summary>
        void DrawBeziers(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));
            }
            Pen pen = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as Pen;
            if (pen == null)
            {
                return;
            }
            int offset = 0;
            int count = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            PointF[] points = this.ReadPoints(data, ref offset, count, this.GetCoordinateSize(flags));
            base.ᜄ().adh(pen, points);
        }

        /// <summary>
        /// The fill mode is fixed at Winding here; the flags supply only the pen id and the point
        /// width.
        /// </summary>
        void DrawClosedCurve(byte[] data, int flags)
        {
            Pen pen = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as Pen;
            int start = 0;
            // The tension field is read at IntSize width and the offset advances by IntSize before
            // the point count.
            float tension = this.ᜃ(data, start, GraphicsHandleBase.IntSize);
            start += GraphicsHandleBase.IntSize;
            int count = BitConverter.ToInt32(data, start);
            start += GraphicsHandleBase.IntSize;
            PointF[] points = this.ReadPoints(data, ref start, count, this.GetCoordinateSize(flags));
            FillMode fillMode = FillMode.Winding;
            base.ᜄ().adi(pen, points, tension, fillMode);
        }

        void DrawCurve(byte[] data)
        {
            int startIndex = 0;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
        }

        /// <summary>
        /// Payload is a single bounding rectangle whose field width follows the
        /// compressed-coordinate bit.
        /// </summary>
        void DrawEllipse(byte[] data, int flags)
        {
            int startIndex = 4;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏡⭥ⱝ⤫⡹⑷⡰₩⩵⭎⁭ⱦ⦵≩ⱥ⧷╶┮╫ₕ╿⍪⋧⩟⩲", startIndex));
            }
            Pen pen = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as Pen;
            if (pen == null)
            {
                return;
            }
            int start = 0;
            int size = this.GetCoordinateSize(flags);
            RectangleF rectangle = this.ReadRectangleF(data, ref start, size);
            base.ᜄ().adk(pen, rectangle);
        }

        /// <summary>
        /// Layout after the image id in the flags: an attributes id, a GraphicsUnit, a float-width
        /// source rectangle, then a destination rectangle whose width follows the
        /// compressed-coordinate bit. The source rectangle selects the part of the image drawn into
        /// the destination.
        /// </summary>
        void DrawImage(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
            }
            Image image = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as Image;
            if (image == null)
            {
                return;
            }
            int offset = 0;
            int size = GraphicsHandleBase.IntSize;
            int attributesId = BitConverter.ToInt32(data, offset);
            // Only a non-negative id leads to a cache lookup; a negative id is stepped over
            // together with the rest of its field.
            if (attributesId >= 0)
            {
                this.ResourceCache.GetPrimary(attributesId);
            }
            offset += size;
            GraphicsUnit unit = (GraphicsUnit)BitConverter.ToInt32(data, offset);
            offset += size;
            size = GraphicsHandleBase.FloatSize;
            RectangleF srcRect = this.ReadRectangleF(data, ref offset, size);
            size = this.GetCoordinateSize(flags);
            RectangleF destRect = this.ReadRectangleF(data, ref offset, size);
            base.ᜄ().adl(image, destRect, srcRect, unit);
        }

        /// <summary>
        /// Same leading fields as DrawImage, but the destination is a point count and a list of
        /// points instead of a rectangle; the points and source rectangle go to ក together with the
        /// unit.
        /// </summary>
        void DrawImagePoints(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
            }
            Image image = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as Image;
            if (image == null)
            {
                return;
            }
            int offset = 0;
            int size = GraphicsHandleBase.IntSize;
            int attributesId = BitConverter.ToInt32(data, offset);
            offset += size;
            if (attributesId >= 0)
            {
                this.ResourceCache.GetPrimary(attributesId);
            }
            GraphicsUnit unit = (GraphicsUnit)BitConverter.ToInt32(data, offset);
            offset += size;
            size = GraphicsHandleBase.FloatSize;
            RectangleF srcRect = this.ReadRectangleF(data, ref offset, size);
            int count = BitConverter.ToInt32(data, offset);
            // The step after the point count uses the current size, which at this point is
            // FloatSize.
            offset += size;
            size = this.GetCoordinateSize(flags);
            PointF[] points = this.ReadPoints(data, ref offset, count, size);
            base.ᜄ().ក(image, points, srcRect, unit);
        }

        /// <summary>
        /// A count followed by points, all joined into one polyline by the single pen from the
        /// flags.
        /// </summary>
        void DrawLines(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 18));
            }
            Pen pen = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as Pen;
            if (pen == null)
            {
                return;
            }
            int offset = 0;
            int count = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            PointF[] points = this.ReadPoints(data, ref offset, count, this.GetCoordinateSize(flags));
            base.ᜄ().ឃ(pen, points);
        }

        /// <summary>
        /// Two cache lookups are needed: the pen id is the first integer of the data and the path
        /// id is the flags' low byte. If either id is missing or holds the wrong type, nothing is
        /// drawn.
        /// </summary>
        void DrawPath(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
            }
            int penId = BitConverter.ToInt32(data, 0);
            Pen pen = this.ResourceCache.GetPrimary(penId) as Pen;
            GraphicsPath path = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as GraphicsPath;
            if (pen == null || path == null)
            {
                return;
            }
            base.ᜄ().ង(pen, path);
        }

        /// <summary>
        /// Same layout as DrawArc: two float-width angles, then a rectangle at the flagged
        /// coordinate width, drawn with the pen from the flags.
        /// </summary>
        void DrawPie(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
            }
            Pen pen = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as Pen;
            if (pen == null)
            {
                return;
            }
            int offset = 0;
            int size = GraphicsHandleBase.FloatSize;
            float startAngle = this.ᜃ(data, offset, size);
            offset += size;
            float sweepAngle = this.ᜃ(data, offset, size);
            offset += size;
            size = this.GetCoordinateSize(flags);
            RectangleF rectangle = this.ReadRectangleF(data, ref offset, size);
            base.ᜄ().ឆ(pen, rectangle, startAngle, sweepAngle);
        }

        /// <summary>
        /// CheckCount runs before allocation, so a count whose rectangles need more bytes than
        /// remain throws instead of allocating. For example, 3 rectangles at float width need 3 × 4
        /// × FloatSize bytes after the count.
        /// </summary>
        void DrawRects(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 2));
            }
            Pen pen = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as Pen;
            if (pen == null)
            {
                return;
            }
            int offset = 0;
            int count = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            int size = this.GetCoordinateSize(flags);
            CheckCount(data, offset, count, size * 4);
            RectangleF[] rectangles = new RectangleF[count];
            for (int i = 0; i < count; i++)
            {
                rectangles[i] = this.ReadRectangleF(data, ref offset, size);
            }
            base.ᜄ().ជ(pen, rectangles);
        }

        /// <summary>
        /// Layout: a brush (an inline colour or a brush id, chosen by bit 0x8000), a string-format
        /// id, a character count, a float-width layout rectangle, then the text as UTF-16, two
        /// bytes per character. Everything is parsed before the font check, so a short record
        /// throws even when the font is missing.
        /// </summary>
        void DrawString(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 12));
            }
            int offset = 0;
            int floatSize = GraphicsHandleBase.FloatSize;
            Font font = this.ResourceCache.GetFont(this.GetObjectId(flags));
            Brush brush = this.ReadBrush(data, ref offset, flags);
            int formatId = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            StringFormat format = null;
            // A negative format id means no format; a non-negative id that is missing or holds
            // something else also ends up null, and the string is then drawn with ឈ instead of ញ.
            if (formatId >= 0)
            {
                format = this.ResourceCache.GetPrimary(formatId) as StringFormat;
            }
            int length = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            RectangleF layout = this.ReadRectangleF(data, ref offset, floatSize);
            // A count of 5 reads 10 bytes starting right after the layout rectangle.
            string text = new string(Encoding.Unicode.GetChars(data, offset, length * 2));
            if (font == null)
            {
                return;
            }
            if (format != null)
            {
                base.ᜄ().ញ(text, font, brush, layout, format);
            }
            else
            {
                base.ᜄ().ឈ(text, font, brush, layout);
            }
        }

        /// <summary>
        /// The first integer names the secondary slot filled by BeginContainer or
        /// BeginContainerNoParams; if that slot holds no GraphicsContainer, the as-cast passes null
        /// to ដ.
        /// </summary>
        void EndContainer(byte[] data)
        {
            int startIndex = 2;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            base.ᜄ().ដ(this.ResourceCache.GetSecondary(BitConverter.ToInt32(data, 0)) as GraphicsContainer);
        }

        /// <summary>
        /// Bit 0x2000 selects Winding over Alternate, and the same flags also choose between an
        /// inline colour and a brush id. After the brush come a float-width tension, a point count
        /// and the points.
        /// </summary>
        void FillClosedCurve(byte[] data, int flags)
        {
            FillMode fillMode = this.GetFillMode(flags);
            int offset = 0;
            Brush brush = this.ReadBrush(data, ref offset, flags);
            float tension = this.ᜃ(data, offset, GraphicsHandleBase.FloatSize);
            offset += GraphicsHandleBase.FloatSize;
            int count = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            int size = this.GetCoordinateSize(flags);
            PointF[] points = this.ReadPoints(data, ref offset, count, size);
            base.ᜄ().ឋ(brush, points, fillMode, tension);
        }

        /// <summary>
        /// A brush followed by the bounding rectangle; unlike the pen draws there is no
        /// missing-object check, so a brush id with no cache entry still reaches ឌ with whatever
        /// GetBrush returns.
        /// </summary>
        void FillEllipse(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));
            }
            int offset = 0;
            Brush brush = this.ReadBrush(data, ref offset, flags);
            int size = this.GetCoordinateSize(flags);
            RectangleF rectangle = this.ReadRectangleF(data, ref offset, size);
            base.ᜄ().ឌ(brush, rectangle);
        }

        /// <summary>
        /// The brush is parsed before the path check, so with an inline colour a SolidBrush is
        /// created even when no path is found and nothing is drawn.
        /// </summary>
        void FillPath(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
            }
            GraphicsPath path = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as GraphicsPath;
            int offset = 0;
            Brush brush = this.ReadBrush(data, ref offset, flags);
            if (path == null)
            {
                return;
            }
            base.ᜄ().ឍ(brush, path);
        }

        /// <summary>
        /// The rectangle is passed as four separate components rather than as a RectangleF.
        /// </summary>
        void FillPie(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
            }
            int offset = 0;
            Brush brush = this.ReadBrush(data, ref offset, flags);
            int size = GraphicsHandleBase.FloatSize;
            float startAngle = this.ᜃ(data, offset, size);
            offset += size;
            float sweepAngle = this.ᜃ(data, offset, size);
            offset += size;
            size = this.GetCoordinateSize(flags);
            RectangleF rectangle = this.ReadRectangleF(data, ref offset, size);
            base.ᜄ().ណ(brush, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, startAngle, sweepAngle);
        }

        /// <summary>
        /// A brush, a point count, then the polygon points at the flagged coordinate width.
        /// </summary>
        void FillPolygon(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));
            }
            int offset = 0;
            Brush brush = this.ReadBrush(data, ref offset, flags);
            int count = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            int size = this.GetCoordinateSize(flags);
            PointF[] points = this.ReadPoints(data, ref offset, count, size);
            base.ᜄ().ត(brush, points);
        }

        /// <summary>
        /// Same rectangle-list layout as DrawRects, with a brush in front of the count instead of a
        /// pen id in the flags.
        /// </summary>
        void FillRects(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
            }
            int offset = 0;
            Brush brush = this.ReadBrush(data, ref offset, flags);
            int count = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            int size = this.GetCoordinateSize(flags);
            CheckCount(data, offset, count, size * 4);
            RectangleF[] rectangles = new RectangleF[count];
            for (int i = 0; i < count; i++)
            {
                rectangles[i] = this.ReadRectangleF(data, ref offset, size);
            }
            base.ᜄ().ថ(brush, rectangles);
        }

        /// <summary>
        /// The flags carry both the brush kind (bit 0x8000) and the region id (low byte); only the
        /// region is required to be found.
        /// </summary>
        void FillRegion(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
            }
            int offset = 0;
            Brush brush = this.ReadBrush(data, ref offset, flags);
            Region region = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as Region;
            if (region == null)
            {
                return;
            }
            base.ᜄ().ទ(brush, region);
        }

        /// <summary>
        /// Six float-width matrix values; bit 0x2000 selects appending over prepending the matrix
        /// to the current transform.
        /// </summary>
        void MultiplyWorldTransform(byte[] data, int flags)
        {
            int startIndex = 6;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            int start = 0;
            int floatSize = GraphicsHandleBase.FloatSize;
            Matrix matrix = this.ReadMatrix(data, ref start, floatSize);
            MatrixOrder matrixOrder = this.GetMatrixOrder(flags);
            base.ᜄ().ធ(matrix, matrixOrder);
        }

        /// <summary>
        /// Decodes an object definition and stores it under the id in the flags' low byte,
        /// replacing nothing when decoding yields null.
        /// </summary>
        void ProcessObject(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
            }
            // Assembly starts when the continuation bit 0x8000 is set and goes on as long as a
            // partial object is pending, so a final part that arrives without the bit is still
            // appended.
            if ((flags & 0x8000) != 0 || this.pendingObject != null)
            {
                // an object larger than one record comes in parts, each after the 4-byte total size
                if (this.pendingObject == null)
                {
                    this.pendingObject = new MemoryStream();
                    // Only the first part supplies the total size; later parts' leading integers
                    // are not re-read as sizes.
                    this.pendingSize = BitConverter.ToInt32(data, 0);
                }
                // Four leading bytes are stripped when the continuation bit is set, or when
                // dropping them makes the part exactly fill the remaining space. Example: total
                // 100, 60 bytes stored, and a final 44-byte part without the bit gives 44 - 4 = 40
                // = 100 - 60, so 4 bytes are skipped.
                int skip = (flags & 0x8000) != 0 || data.Length - 4 == this.pendingSize - this.pendingObject.Length ? 4 : 0;
                this.pendingObject.Write(data, skip, data.Length - skip);
                // Completion is tested with "less than", so a part that overshoots the total still
                // completes the object with the extra bytes included.
                if (this.pendingObject.Length < this.pendingSize)
                {
                    return;
                }
                // The assembled bytes replace the record data, and clearing pendingObject makes
                // the next Object record start a fresh assembly.
                data = this.pendingObject.ToArray();
                this.pendingObject = null;
            }
            // The type is bits 8 to 14 of the flags, kept in place rather than shifted, and
            // compared with the ZoomLevel members. A value that matches none of them leaves obj
            // null.
            ZoomLevel objectType = (ZoomLevel)(flags & 0x7F00);
            int objectId = this.GetObjectId(flags);
            int offset = 0;
            object obj = null;
            switch (objectType)
            {
                case ZoomLevel.Zoom1:
                    obj = this.ReadBrushObject(data, ref offset);
                    break;
                case ZoomLevel.Zoom2:
                    obj = this.ReadPen(data, ref offset);
                    break;
                case ZoomLevel.Zoom3:
                    obj = this.ReadPath(data, ref offset);
                    break;
                case ZoomLevel.Zoom4:
                    obj = this.ReadRegion(data, ref offset);
                    break;
                case ZoomLevel.Zoom5:
                    obj = this.ReadImage(data, ref offset);
                    break;
                case ZoomLevel.Zoom6:
                    obj = this.ReadFont(data, ref offset);
                    break;
                case ZoomLevel.Zoom7:
                    obj = this.ReadStringFormat(data, ref offset);
                    break;
            }
            // A null result leaves any object already cached under this id untouched, such as when
            // ReadImage returns null for an image kind of 0.
            if (obj != null)
            {
                this.ResourceCache.SetPrimary(objectId, obj);
            }
        }

        /// <summary>
        /// Two float-width offsets passed to ន; no flags are read.
        /// </summary>
        void OffsetClip(byte[] data)
        {
            int startIndex = 9;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            int offset = 0;
            int floatSize = GraphicsHandleBase.FloatSize;
            float dx = this.ᜃ(data, offset, floatSize);
            offset += floatSize;
            float dy = this.ᜃ(data, offset, floatSize);
            offset += floatSize;
            base.ᜄ().ន(dx, dy);
        }

        /// <summary>
        /// No payload is read; the null check is the only use of data.
        /// </summary>
        void ResetClip(byte[] data)
        {
            int startIndex = 4;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            base.ᜄ().ប();
        }

        /// <summary>
        /// Like ResetClip, this takes no values from the record.
        /// </summary>
        void ResetWorldTransform(byte[] data)
        {
            int startIndex = 3;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            base.ᜄ().ផ();
        }

        /// <summary>
        /// The first integer names a slot filled by an earlier Save record; a missing slot, or one
        /// holding a container instead of a GraphicsState, passes null to ព.
        /// </summary>
        void Restore(byte[] data)
        {
            int startIndex = 15;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏡⭥ⱝ⤫⡹⑷⡰₩⩵⭎⁭ⱦ⦵≩ⱥ⧷╶┮╫ₕ╿⍪⋧⩟⩲", startIndex));
            }
            int stateIndex = BitConverter.ToInt32(data, 0);
            base.ᜄ().ព(this.ResourceCache.GetSecondary(stateIndex) as GraphicsState);
        }

        /// <summary>
        /// One float-width angle; bit 0x2000 picks append versus prepend, as in the other
        /// world-transform records.
        /// </summary>
        void RotateWorldTransform(byte[] data, int flags)
        {
            int startIndex = 5;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            int start = 0;
            float angle = this.ᜃ(data, start, GraphicsHandleBase.FloatSize);
            MatrixOrder matrixOrder = this.GetMatrixOrder(flags);
            base.ᜄ().ភ(angle, matrixOrder);
        }

        /// <summary>
        /// Stores whatever ម returns under the index from the record, so a later Restore with the
        /// same index can fetch it.
        /// </summary>
        void Save(byte[] data)
        {
            int startIndex = 10;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            int stateIndex = BitConverter.ToInt32(data, 0);
            this.ResourceCache.SetSecondary(stateIndex, base.ᜄ().ម());
        }

        /// <summary>
        /// Two float-width scale factors, then the order from bit 0x2000.
        /// </summary>
        void ScaleWorldTransform(byte[] data, int flags)
        {
            int startIndex = 6;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            int start = 0;
            int floatSize = GraphicsHandleBase.FloatSize;
            float sx = this.ᜃ(data, start, floatSize);
            start += floatSize;
            float sy = this.ᜃ(data, start, floatSize);
            start += floatSize;
            MatrixOrder matrixOrder = this.GetMatrixOrder(flags);
            base.ᜄ().យ(sx, sy, matrixOrder);
        }

        void SetAntiAliasMode(byte[] data, int flags)
        {
            int startIndex = 4;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
        }

        /// <summary>
        /// Combine mode and path id share the flags: flags 0x0105 give mode 1 (Intersect) from bits
        /// 8 to 15 and path id 5 from the low byte. A missing path leaves the clip unchanged.
        /// </summary>
        void SetClipPath(byte[] data, int flags)
        {
            int startIndex = 8;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏡⭥ⱝ⤫⡹⑷⡰₩⩵⭎⁭ⱦ⦵≩ⱥ⧷╶┮╫ₕ╿⍪⋧⩟⩲", startIndex));
            }
            CombineMode combineMode = this.GetCombineMode(flags);
            GraphicsPath path = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as GraphicsPath;
            if (path == null)
            {
                return;
            }
            base.ᜄ().រ(path, combineMode);
        }

        /// <summary>
        /// The clip rectangle is always float-width; the compressed-coordinate bit is not consulted
        /// here.
        /// </summary>
        void SetClipRect(byte[] data, int flags)
        {
            int startIndex = 19;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            int offset = 0;
            int floatSize = GraphicsHandleBase.FloatSize;
            RectangleF rectangle = this.ReadRectangleF(data, ref offset, floatSize);
            CombineMode combineMode = this.GetCombineMode(flags);
            base.ᜄ().ល(rectangle, combineMode);
        }

        /// <summary>
        /// Same flag split as SetClipPath, but the cached object must be a Region.
        /// </summary>
        void SetClipRegion(byte[] data, int flags)
        {
            int startIndex = 6;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏡⭥ⱝ⤫⡹⑷⡰₩⩵⭎⁭ⱦ⦵≩ⱥ⧷╶┮╫ₕ╿⍪⋧⩟⩲", startIndex));
            }
            CombineMode combineMode = this.GetCombineMode(flags);
            Region region = this.ResourceCache.GetPrimary(this.GetObjectId(flags)) as Region;
            if (region == null)
            {
                return;
            }
            base.ᜄ().វ(region, combineMode);
        }

        void SetCompositingMode(byte[] data, int flags)
        {
        }

        void SetCompositingQuality(byte[] data, int flags)
        {
        }

        void SetInterpolationMode(byte[] data, int flags)
        {
        }

        /// <summary>
        /// The whole flags value is cast to the page unit, and the first four bytes are taken as
        /// the page scale; the unit goes to adr before the scale goes to adp.
        /// </summary>
        void SetPageTransform(byte[] data, int flags)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
            }
            GraphicsUnit unit = (GraphicsUnit)flags;
            float scale = BitConverter.ToSingle(data, 0);
            base.ᜄ().adr(unit);
            base.ᜄ().adp(scale);
        }

        void SetPixelOffsetMode(byte[] data, int flags)
        {
        }

        /// <summary>
        /// Two integers, X then Y, passed as a Point to អ.
        /// </summary>
        void SetRenderingOrigin(byte[] data)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
            }
            int offset = 0;
            int intSize = GraphicsHandleBase.IntSize;
            int x = BitConverter.ToInt32(data, offset);
            offset += intSize;
            int y = BitConverter.ToInt32(data, offset);
            base.ᜄ().អ(new Point(x, y));
        }

        void SetTextContrast(int flags)
        {
        }

        void SetTextRenderingHint(int flags)
        {
        }

        /// <summary>
        /// Reads six float-width values and passes the resulting Matrix to adn; no order bit is
        /// read, unlike the multiply, translate, scale and rotate records.
        /// </summary>
        void SetWorldTransform(byte[] data)
        {
            int offset = 0;
            int floatSize = GraphicsHandleBase.FloatSize;
            Matrix matrix = this.ReadMatrix(data, ref offset, floatSize);
            base.ᜄ().adn(matrix);
        }

        /// <summary>
        /// Two float-width offsets, then the order from bit 0x2000, passed to ឣ.
        /// </summary>
        void TranslateWorldTransform(byte[] data, int flags)
        {
            int startIndex = 1;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            int start = 0;
            int floatSize = GraphicsHandleBase.FloatSize;
            float dx = this.ᜃ(data, start, floatSize);
            start += floatSize;
            float dy = this.ᜃ(data, start, floatSize);
            start += floatSize;
            MatrixOrder matrixOrder = this.GetMatrixOrder(flags);
            base.ᜄ().ឣ(dx, dy, matrixOrder);
        }

        /// <summary>
        /// Skips two leading integers, reads the pen flags, skips one more integer, then reads the
        /// width. Each set flag bit adds one field in ascending bit order, and the brush object
        /// comes last. The checks must stay in this order: with flags 0x22 the start cap integer is
        /// read first and then the dash style, and reordering would read each from the other's
        /// bytes.
        /// </summary>
        Pen ReadPen(byte[] data, ref int offset)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
            }
            offset += GraphicsHandleBase.IntSize;
            offset += GraphicsHandleBase.IntSize;
            int floatSize = GraphicsHandleBase.FloatSize;
            int penFlags = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            offset += GraphicsHandleBase.IntSize;
            // The pen starts with Color.Empty because its appearance comes from the brush assigned
            // at the end.
            Pen result = new Pen(Color.Empty, this.ᜃ(data, offset, floatSize));
            offset += floatSize;
            if ((penFlags & 1) != 0)
            {
                result.Transform = this.ReadMatrix(data, ref offset, GraphicsHandleBase.FloatSize);
            }
            if ((penFlags & 2) != 0)
            {
                result.StartCap = (LineCap)BitConverter.ToInt32(data, offset);
                offset += GraphicsHandleBase.IntSize;
            }
            if ((penFlags & 4) != 0)
            {
                result.EndCap = (LineCap)BitConverter.ToInt32(data, offset);
                offset += GraphicsHandleBase.IntSize;
            }
            if ((penFlags & 8) != 0)
            {
                result.LineJoin = (LineJoin)BitConverter.ToInt32(data, offset);
                offset += GraphicsHandleBase.IntSize;
            }
            if ((penFlags & 16) != 0)
            {
                result.MiterLimit = BitConverter.ToSingle(data, offset);
                offset += GraphicsHandleBase.FloatSize;
            }
            if ((penFlags & 32) != 0)
            {
                result.DashStyle = (DashStyle)BitConverter.ToInt32(data, offset);
                offset += GraphicsHandleBase.IntSize;
            }
            if ((penFlags & 64) != 0)
            {
                result.DashCap = (DashCap)BitConverter.ToInt32(data, offset);
                offset += GraphicsHandleBase.IntSize;
            }
            if ((penFlags & 128) != 0)
            {
                result.DashOffset = BitConverter.ToSingle(data, offset);
                offset += GraphicsHandleBase.FloatSize;
            }
            if ((penFlags & 256) != 0)
            {
                result.DashPattern = this.ReadFloatArray(data, ref offset, GraphicsHandleBase.FloatSize);
            }
            if ((penFlags & 512) != 0)
            {
                result.Alignment = (PenAlignment)BitConverter.ToInt32(data, offset);
                offset += GraphicsHandleBase.IntSize;
            }
            if ((penFlags & 1024) != 0)
            {
                result.CompoundArray = this.ReadFloatArray(data, ref offset, GraphicsHandleBase.FloatSize);
            }
            // Custom start-cap data is skipped by its length prefix without being decoded; bit
            // 4096 below does the same for the end cap.
            if ((penFlags & 2048) != 0)
            {
                int capDataSize = BitConverter.ToInt32(data, offset);
                offset += GraphicsHandleBase.IntSize;
                offset += capDataSize;
            }
            if ((penFlags & 4096) != 0)
            {
                int capDataSize = BitConverter.ToInt32(data, offset);
                offset += GraphicsHandleBase.IntSize;
                offset += capDataSize;
            }
            // The brush follows every optional field, so a bit set without its field shifts this
            // read onto the wrong bytes.
            result.Brush = this.ReadBrushObject(data, ref offset);
            return result;
        }

        /// <summary>
        /// After a skipped leading integer, a kind of 0 returns null and nothing is cached. Kind ᜁ
        /// holds either raw pixels (width, height, stride, pixel format, and one skipped integer)
        /// or, when any of those three sizes is zero, an encoded image in the rest of the data.
        /// Kind ᜂ has one skipped integer and a byte length before the encoded bytes.
        /// </summary>
        Image ReadImage(byte[] data, ref int offset)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏪⭪Ⱛ⤐⡦⑸⡚₭⩈⭑", 11));
            }
            offset += GraphicsHandleBase.IntSize;
            int intSize = GraphicsHandleBase.IntSize;
            Image image = null;
            ImageKind kind = (ImageKind)BitConverter.ToInt32(data, offset);
            offset += intSize;
            if ((int)kind == 0)
            {
                return image;
            }
            bool isRawBitmap = false;
            int length = 0;
            if (kind == ImageKind.ᜁ)
            {
                int width = BitConverter.ToInt32(data, offset);
                offset += intSize;
                int height = BitConverter.ToInt32(data, offset);
                offset += intSize;
                int stride = BitConverter.ToInt32(data, offset);
                offset += intSize;
                PixelFormat format = (PixelFormat)BitConverter.ToInt32(data, offset);
                offset += intSize;
                isRawBitmap = width != 0 && height != 0 && stride != 0;
                offset += GraphicsHandleBase.IntSize;
                if (isRawBitmap)
                {
                    // Minimum bytes per row, rounded up to whole bytes: width 10 at 24 bits per
                    // pixel gives (240 + 7) / 8 = 30, so the stride must be at least 30. Long
                    // arithmetic keeps the products from wrapping.
                    long rowBytes = ((long)width * Image.GetPixelFormatSize(format) + 7) / 8;
                    if (width < 0 || height < 0 || stride < rowBytes || (long)stride * height > data.Length - offset)
                    {
                        throw new ArgumentOutOfRangeException("stride");
                    }
                    length = stride * height;
                    byte[] pixels = new byte[length];
                    Array.Copy(data, offset, pixels, 0, length);
                    // A Bitmap built from scan0 reads from that caller-owned memory, so the pixels
                    // are placed in unmanaged memory and cloned into a bitmap with its own storage
                    // before the buffer is freed.
                    IntPtr scan0 = Marshal.AllocHGlobal(length);
                    Marshal.Copy(pixels, 0, scan0, length);
                    using (Bitmap view = new Bitmap(width, height, stride, format, scan0))
                        image = view.Clone(new Rectangle(0, 0, width, height), format);
                    Marshal.FreeHGlobal(scan0);
                }
                else
                {
                    length = data.Length - offset;
                }
            }
            else if (kind == ImageKind.ᜂ)
            {
                offset += GraphicsHandleBase.IntSize;
                length = BitConverter.ToInt32(data, offset);
                offset += GraphicsHandleBase.IntSize;
            }
            // Any other non-zero kind reaches this with length 0, and the resulting exception
            // drops the whole record in PlayRecord. The stream stays open, which Image.FromStream
            // needs for as long as the image is used.
            if (!isRawBitmap)
            {
                image = Image.FromStream(new MemoryStream(data, offset, length));
            }
            return image;
        }

        /// <summary>
        /// Skips a leading integer, then reads the point count and the path flags; bit 0x2000 of
        /// the path flags sets Winding and bit 0x4000 sets short coordinates. A count of zero or
        /// less yields an empty path with only its fill mode set.
        /// </summary>
        GraphicsPath ReadPath(byte[] data, ref int offset)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", 15));
            }
            offset += GraphicsHandleBase.IntSize;
            GraphicsPath result;
            int count = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            int pathFlags = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            FillMode fillMode = this.GetFillMode(pathFlags);
            if (count <= 0)
            {
                result = new GraphicsPath();
            }
            else
            {
                int coordinateSize = this.GetCoordinateSize(pathFlags);
                PointF[] points = this.ReadPoints(data, ref offset, count, coordinateSize);
                // One type byte per point follows the points; the copy throws if the data ends
                // early.
                byte[] types = new byte[count];
                Array.Copy(data, offset, types, 0, count);
                result = new GraphicsPath(points, types);
                offset += count;
                // The type bytes are padded to a four-byte boundary: 5 points use 5 type bytes
                // plus 3 padding bytes, so the offset lands on the next field.
                int remainder = count % 4;
                if (remainder > 0)
                {
                    offset += 4 - remainder;
                }
            }
            result.FillMode = fillMode;
            return result;
        }

        /// <summary>
        /// Skips a leading integer and a node count, then reads the region as a tree of nodes
        /// starting at the root.
        /// </summary>
        Region ReadRegion(byte[] data, ref int offset)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", 14));
            }
            Region region = null;
            offset += GraphicsHandleBase.IntSize;
            int intSize = GraphicsHandleBase.IntSize;
            int count = BitConverter.ToInt32(data, offset);
            offset += intSize;
            region = this.ReadRegionNode(data, ref offset, intSize);
            return region;
        }

        /// <summary>
        /// After a skipped leading integer the layout is em size, unit, style, one skipped integer,
        /// the family name's length in characters, and the name as UTF-16. A length of 12 reads 24
        /// bytes.
        /// </summary>
        Font ReadFont(byte[] data, ref int offset)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 18));
            }
            offset += GraphicsHandleBase.IntSize;
            int floatSize = GraphicsHandleBase.FloatSize;
            float emSize = this.ᜃ(data, offset, floatSize);
            offset += floatSize;
            GraphicsUnit unit = (GraphicsUnit)BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            FontStyle style = (FontStyle)BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            offset += GraphicsHandleBase.IntSize;
            int length = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            int byteCount = length << 1;
            char[] familyName = Encoding.Unicode.GetChars(data, offset, byteCount);
            offset += byteCount;
            return new Font(new string(familyName), emSize, style, unit);
        }

        /// <summary>
        /// After a skipped leading integer, fields appear in a fixed order: format flags, a skipped
        /// integer, alignment, line alignment, digit substitution, digit language, first tab
        /// offset, hotkey prefix, 12 skipped bytes, trimming, tab-stop count and range count. The
        /// tab stops and character ranges follow in that order.
        /// </summary>
        StringFormat ReadStringFormat(byte[] data, ref int offset)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 18));
            }
            offset += GraphicsHandleBase.IntSize;
            int intSize = GraphicsHandleBase.IntSize;
            int formatFlags = BitConverter.ToInt32(data, offset);
            offset += intSize;
            StringFormat format = new StringFormat((StringFormatFlags)formatFlags);
            offset += intSize;
            format.Alignment = (StringAlignment)BitConverter.ToInt32(data, offset);
            offset += intSize;
            format.LineAlignment = (StringAlignment)BitConverter.ToInt32(data, offset);
            offset += intSize;
            StringDigitSubstitute digitSubstitute = (StringDigitSubstitute)BitConverter.ToInt32(data, offset);
            offset += intSize;
            // Only the low 16 bits are kept as the language identifier; the upper half is dropped.
            int digitLanguage = BitConverter.ToInt32(data, offset) & 65535;
            offset += intSize;
            format.SetDigitSubstitution(digitLanguage, digitSubstitute);
            float firstTabOffset = BitConverter.ToSingle(data, offset);
            offset += GraphicsHandleBase.FloatSize;
            format.HotkeyPrefix = (HotkeyPrefix)BitConverter.ToInt32(data, offset);
            offset += intSize;
            offset += 12;
            format.Trimming = (StringTrimming)BitConverter.ToInt32(data, offset);
            offset += intSize;
            int tabStopCount = BitConverter.ToInt32(data, offset);
            offset += intSize;
            int rangeCount = BitConverter.ToInt32(data, offset);
            offset += intSize;
            if (tabStopCount > 0)
            {
                CheckCount(data, offset, tabStopCount, GraphicsHandleBase.FloatSize);
                float[] tabStops = new float[tabStopCount];
                for (int i = 0; i < tabStopCount; i++)
                {
                    tabStops[i] = BitConverter.ToSingle(data, offset);
                    offset += GraphicsHandleBase.FloatSize;
                }
                format.SetTabStops(firstTabOffset, tabStops);
            }
            if (rangeCount > 0)
            {
                CheckCount(data, offset, rangeCount, GraphicsHandleBase.IntSize * 2);
                CharacterRange[] ranges = new CharacterRange[rangeCount];
                for (int i = 0; i < rangeCount; i++)
                {
                    int first = BitConverter.ToInt32(data, offset);
                    offset += GraphicsHandleBase.IntSize;
                    int last = BitConverter.ToInt32(data, offset);
                    offset += GraphicsHandleBase.IntSize;
                    // Each range is stored as first and last positions and converted to a start
                    // and a length: first 2 and last 7 give a range starting at 2 with length 5.
                    ranges[i] = new CharacterRange(first, last - first);
                }
                format.SetMeasurableCharacterRanges(ranges);
            }
            return format;
        }

        /// <summary>
        /// Skips a leading integer, then picks a decoder from the kind value; a kind matching no
        /// ShapeKind member returns null. A Pen whose brush decodes to null then gets a null brush
        /// assigned.
        /// </summary>
        Brush ReadBrushObject(byte[] data, ref int offset)
        {
            offset += GraphicsHandleBase.IntSize;
            ShapeKind kind = (ShapeKind)BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            Brush brush = null;
            switch (kind)
            {
                case ShapeKind.Shape0:
                    brush = new SolidBrush(this.ReadColor(data, ref offset));
                    break;
                case ShapeKind.Shape1:
                    brush = this.ReadHatchBrush(data, ref offset);
                    break;
                case ShapeKind.Shape2:
                    brush = this.ReadTextureBrush(data, ref offset);
                    break;
                case ShapeKind.Shape3:
                    brush = this.ReadPathGradientBrush(data, ref offset);
                    break;
                case ShapeKind.Shape4:
                    brush = this.ReadLinearGradientBrush(data, ref offset);
                    break;
            }
            return brush;
        }

        /// <summary>
        /// Layout is the hatch style, then the foreground and background colours, each in
        /// ReadColor's byte order.
        /// </summary>
        Brush ReadHatchBrush(byte[] data, ref int offset)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 2));
            }
            int hatchStyle = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            Color foreColor = this.ReadColor(data, ref offset);
            Color backColor = this.ReadColor(data, ref offset);
            return new HatchBrush((HatchStyle)hatchStyle, foreColor, backColor);
        }

        /// <summary>
        /// Reads gradient flags, wrap mode, a float-width rectangle and four colours; the brush is
        /// built from the first two colours at angle 0, and the other two only advance the offset.
        /// The optional parts then follow in data order: transform (bit 2), blend (bit 8), colour
        /// blend (bit 4), with bit 128 turning on gamma correction.
        /// </summary>
        Brush ReadLinearGradientBrush(byte[] data, ref int offset)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 18));
            }
            int colorCount = 4;
            GradientFlags gradientFlags = this.ReadGradientFlags(data, ref offset);
            WrapMode wrapMode = this.ReadWrapMode(data, ref offset);
            int floatSize = GraphicsHandleBase.FloatSize;
            RectangleF rectangle = this.ReadRectangleF(data, ref offset, floatSize);
            Color[] colors = new Color[colorCount];
            for (int i = 0; i < colorCount; i++)
            {
                colors[i] = this.ReadColor(data, ref offset);
            }
            LinearGradientBrush brush = new LinearGradientBrush(rectangle, colors[0], colors[1], 0f);
            brush.WrapMode = wrapMode;
            if (((int)gradientFlags & 2) > 0)
            {
                brush.Transform = this.ReadMatrix(data, ref offset, floatSize);
            }
            if (((int)gradientFlags & 8) > 0)
            {
                float[] positions, factors;
                offset = this.ReadBlend(data, offset, GraphicsHandleBase.FloatSize, out positions, out factors);
                brush.Blend = new Blend { Factors = factors, Positions = positions };
            }
            // The colour blend is read only while bytes remain, so a set bit at the very end of
            // the data is ignored instead of throwing.
            if (((int)gradientFlags & 4) > 0 && offset < data.Length)
            {
                brush.InterpolationColors = this.ReadColorBlend(data, ref offset, GraphicsHandleBase.FloatSize);
            }
            brush.GammaCorrection = ((int)gradientFlags & 128) > 0;
            return brush;
        }

        /// <summary>
        /// Layout: gradient flags, wrap mode, centre colour, centre point, a surround-colour count
        /// and colours, a skipped integer, and a boundary path whose points define the brush.
        /// Optional transform, blend, colour blend and focus scales follow, each controlled by its
        /// own GradientFlags member.
        /// </summary>
        Brush ReadPathGradientBrush(byte[] data, ref int offset)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
            }
            GradientFlags gradientFlags = this.ReadGradientFlags(data, ref offset);
            WrapMode wrapMode = this.ReadWrapMode(data, ref offset);
            Color centerColor = this.ReadColor(data, ref offset);
            PointF centerPoint = this.ReadPoint(data, ref offset, GraphicsHandleBase.FloatSize);
            int surroundCount = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            // Each surround colour is four bytes, so the check uses an element size of 4.
            CheckCount(data, offset, surroundCount, 4);
            Color[] surroundColors = new Color[surroundCount];
            for (int i = 0; i < surroundCount; i++)
            {
                surroundColors[i] = this.ReadColor(data, ref offset);
            }
            offset += GraphicsHandleBase.IntSize;
            // ReadPath skips its own leading integer as well, after the one skipped just above;
            // only the path's points reach the brush, not its point types.
            PathGradientBrush brush = new PathGradientBrush(this.ReadPath(data, ref offset).PathPoints, wrapMode);
            brush.CenterColor = centerColor;
            brush.CenterPoint = centerPoint;
            brush.SurroundColors = surroundColors;
            if ((gradientFlags & GradientFlags.ᜁ) != 0)
            {
                brush.Transform = this.ReadMatrix(data, ref offset, GraphicsHandleBase.FloatSize);
            }
            if ((gradientFlags & GradientFlags.ᜃ) != 0)
            {
                float[] positions, factors;
                offset = this.ReadBlend(data, offset, GraphicsHandleBase.FloatSize, out positions, out factors);
                brush.Blend = new Blend { Factors = factors, Positions = positions };
            }
            if ((gradientFlags & GradientFlags.ᜂ) != 0)
            {
                brush.InterpolationColors = this.ReadColorBlend(data, ref offset, GraphicsHandleBase.FloatSize);
            }
            // An integer is skipped before the focus-scale pair is read.
            if ((gradientFlags & GradientFlags.ᜄ) != 0)
            {
                offset += GraphicsHandleBase.IntSize;
                brush.FocusScales = this.ReadPoint(data, ref offset, GraphicsHandleBase.FloatSize);
            }
            return brush;
        }

        /// <summary>
        /// The transform, if bit 2 is set, comes before the image in the data but is applied after
        /// the brush exists. A null image from ReadImage makes the TextureBrush constructor throw,
        /// which drops the record.
        /// </summary>
        Brush ReadTextureBrush(byte[] data, ref int offset)
        {
            int brushFlags = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            bool hasTransform = (brushFlags & 2) != 0;
            WrapMode wrapMode = this.ReadWrapMode(data, ref offset);
            Matrix transform = null;
            if (hasTransform)
            {
                transform = this.ReadMatrix(data, ref offset, GraphicsHandleBase.FloatSize);
            }
            TextureBrush brush = new TextureBrush(this.ReadImage(data, ref offset), wrapMode);
            if (hasTransform)
            {
                brush.Transform = transform;
            }
            return brush;
        }

        /// <summary>
        /// Bit 0x4000 marks compressed coordinates. Every geometry reader passes this width to ᜃ,
        /// so the same record layout is read at either width.
        /// </summary>
        private int GetCoordinateSize(int flags)
        {
            if ((flags & 16384) != 0)
            {
                return GraphicsHandleBase.ShortSize;
            }
            return GraphicsHandleBase.FloatSize;
        }

        WrapMode ReadWrapMode(byte[] data, ref int offset)
        {
            int wrapMode = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            return (WrapMode)wrapMode;
        }

        GradientFlags ReadGradientFlags(byte[] data, ref int offset)
        {
            int gradientFlags = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            return (GradientFlags)gradientFlags;
        }

        /// <summary>
        /// Unlike the ref readers, this returns the new offset and leaves the caller to store it.
        /// All positions come first and then all factors: a count of 3 reads 3 positions and then 3
        /// factors, 6 values in total, after the count.
        /// </summary>
        int ReadBlend(byte[] data, int offset, int size, out float[] positions, out float[] factors)
        {
            int position = offset;
            int count = BitConverter.ToInt32(data, position);
            position += GraphicsHandleBase.IntSize;
            CheckCount(data, position, count, GraphicsHandleBase.FloatSize * 2);
            positions = new float[count];
            factors = new float[count];
            for (int i = 0; i < count; i++)
            {
                positions[i] = this.ᜃ(data, position, GraphicsHandleBase.FloatSize);
                position += GraphicsHandleBase.FloatSize;
            }
            for (int i = 0; i < count; i++)
            {
                factors[i] = this.ᜃ(data, position, GraphicsHandleBase.FloatSize);
                position += GraphicsHandleBase.FloatSize;
            }
            return position;
        }

        /// <summary>
        /// Positions come first, then colours, and the check allows size + 4 bytes per entry
        /// because each colour takes four bytes.
        /// </summary>
        ColorBlend ReadColorBlend(byte[] data, ref int offset, int size)
        {
            int count = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            CheckCount(data, offset, count, size + 4);
            float[] positions = new float[count];
            for (int i = 0; i < count; i++)
            {
                positions[i] = this.ᜃ(data, offset, size);
                offset += size;
            }
            Color[] colors = new Color[count];
            for (int i = 0; i < count; i++)
            {
                colors[i] = this.ReadColor(data, ref offset);
            }
            return new ColorBlend(count) { Positions = positions, Colors = colors };
        }

        /// <summary>
        /// The size is per coordinate, so each point needs size * 2 bytes; a count of 0 gives an
        /// empty array.
        /// </summary>
        PointF[] ReadPoints(byte[] data, ref int offset, int count, int size)
        {
            CheckCount(data, offset, count, size * 2);
            PointF[] points = new PointF[count];
            for (int i = 0; i < count; i++)
            {
                points[i] = this.ReadPoint(data, ref offset, size);
            }
            return points;
        }

        /// <summary>
        /// X is read before Y, and offset moves past both coordinates.
        /// </summary>
        PointF ReadPoint(byte[] data, ref int offset, int size)
        {
            float x = this.ᜃ(data, offset, size);
            offset += size;
            float y = this.ᜃ(data, offset, size);
            offset += size;
            return new PointF(x, y);
        }

        /// <summary>
        /// Fields are read in X, Y, width, height order at the given width, and offset advances by
        /// four times that width.
        /// </summary>
        RectangleF ReadRectangleF(byte[] data, ref int offset, int size)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
            }
            float x = this.ᜃ(data, offset, size);
            offset += size;
            float y = this.ᜃ(data, offset, size);
            offset += size;
            float width = this.ᜃ(data, offset, size);
            offset += size;
            float height = this.ᜃ(data, offset, size);
            offset += size;
            return new RectangleF(x, y, width, height);
        }

        /// <summary>
        /// The offset is not advanced, so a caller that reads further fields must add IntSize
        /// itself.
        /// </summary>
        int ReadInt32(byte[] data, ref int offset)
        {
            return BitConverter.ToInt32(data, offset);
        }

        /// <summary>
        /// Bytes are stored blue, green, red, alpha: 0x10, 0x20, 0x30, 0xFF give alpha 255, red
        /// 0x30, green 0x20, blue 0x10.
        /// </summary>
        Color ReadColor(byte[] data, ref int offset)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
            }
            byte blue = data[offset];
            offset += 1;
            byte green = data[offset];
            offset += 1;
            byte red = data[offset];
            offset += 1;
            byte alpha = data[offset];
            offset += 1;
            return Color.FromArgb(alpha, red, green, blue);
        }

        /// <summary>
        /// The six values map to the Matrix constructor's m11, m12, m21, m22, dx, dy in that order.
        /// </summary>
        Matrix ReadMatrix(byte[] data, ref int offset, int size)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 15));
            }
            float[] elements = new float[6];
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = this.ᜃ(data, offset, size);
                offset += size;
            }
            return new Matrix(elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);
        }

        /// <summary>
        /// The mode is bits 8 to 15 of the flags: 0x0300 gives 3, which is CombineMode.Xor.
        /// </summary>
        private CombineMode GetCombineMode(int flags)
        {
            return (CombineMode)(flags >> 8 & 255);
        }

        /// <summary>
        /// Bit 0x2000 is the same bit GetFillMode tests; its meaning depends on the record type.
        /// </summary>
        private MatrixOrder GetMatrixOrder(int flags)
        {
            if ((flags & 8192) != 0)
            {
                return MatrixOrder.Append;
            }
            return MatrixOrder.Prepend;
        }

        /// <summary>
        /// A count followed by that many values of the given width; a count of 0 returns an empty
        /// array.
        /// </summary>
        float[] ReadFloatArray(byte[] data, ref int offset, int size)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏪⭪Ⱛ⤐⡦⑸⡚₭⩈⭑", 10));
            }
            int count = BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            CheckCount(data, offset, count, size);
            float[] array = new float[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = this.ᜃ(data, offset, size);
                offset += size;
            }
            return array;
        }

        /// <summary>
        /// The integer in front of the path is read and discarded, and ReadPath then skips a
        /// further integer of its own.
        /// </summary>
        private GraphicsPath ReadPathNode(byte[] data, ref int offset, int size)
        {
            int startIndex = 6;
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", startIndex));
            }
            BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            return this.ReadPath(data, ref offset);
        }

        /// <summary>
        /// Reads a kind value, then either a leaf (rectangle, path, empty or infinite region) or,
        /// for any other value, two child nodes, left then right, which are combined using the kind
        /// value itself cast to CombineMode. Nesting follows the data, so each combining node
        /// consumes both of its subtrees before returning.
        /// </summary>
        private Region ReadRegionNode(byte[] data, ref int offset, int size)
        {
            if (data == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏲⭤ⱞ⤈⡴⑱⡛₯⩐⭅⁦", 8));
            }
            Region region = null;
            RegionKind kind = (RegionKind)BitConverter.ToInt32(data, offset);
            offset += GraphicsHandleBase.IntSize;
            switch (kind)
            {
                case RegionKind.ᜀ:
                    region = new Region(this.ReadRectangleF(data, ref offset, size));
                    break;
                case RegionKind.ᜁ:
                    {
                        GraphicsPath path = this.ReadPathNode(data, ref offset, size);
                        if (path != null)
                        {
                            // A null path leaves the region null, and a combining parent then
                            // throws in CombineRegions.
                            region = new Region(path);
                        }
                        break;
                    }
                case RegionKind.ᜂ:
                    region = new Region(RectangleF.Empty);
                    region.MakeEmpty();
                    break;
                case RegionKind.ᜃ:
                    region = new Region();
                    region.MakeInfinite();
                    break;
                default:
                    region = this.CombineRegions(this.ReadRegionNode(data, ref offset, size), this.ReadRegionNode(data, ref offset, size), (CombineMode)kind);
                    break;
            }
            return region;
        }

        /// <summary>
        /// Replace returns a clone of the second region; the other modes modify the first region in
        /// place and return it. A mode with no case returns the first region unchanged.
        /// </summary>
        private Region CombineRegions(Region region, Region other, CombineMode combineMode)
        {
            if (region == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏡⭥ⱝ⤫⡹⑷⡰₩⩵⭎⁭ⱦ⦵≩ⱥ⧷╶┮╫ₕ╿⍪⋧⩟⩲", 11));
            }
            if (other == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⏡⭥ⱝ⤫⡹⑷⡰₩⩵⭎⁭ⱦ⦵≩ⱥ⧷╶┮╫ₕ╿⍪⋧⩟⩲", 11));
            }
            switch (combineMode)
            {
                case CombineMode.Replace:
                    region = other.Clone();
                    break;
                case CombineMode.Intersect:
                    region.Intersect(other);
                    break;
                case CombineMode.Union:
                    region.Union(other);
                    break;
                case CombineMode.Xor:
                    region.Xor(other);
                    break;
                case CombineMode.Exclude:
                    region.Exclude(other);
                    break;
                case CombineMode.Complement:
                    region.Complement(other);
                    break;
            }
            return region;
        }

        /// <summary>
        /// The object id is the low byte of the flags: 0x4203 gives id 3, so at most 256 ids exist
        /// at once.
        /// </summary>
        private int GetObjectId(int flags)
        {
            return flags & 255;
        }

        /// <summary>
        /// Guards each count-driven read before allocation. The product is computed as a long, so a
        /// count of 0x40000000 with element size 8 gives 8,589,934,592 and throws instead of
        /// wrapping to a small int.
        /// </summary>
        private static void CheckCount(byte[] data, int offset, int count, int elementSize)
        {
            if (count < 0 || offset < 0 || offset > data.Length || (long)count * elementSize > data.Length - offset)
            {
                throw new ArgumentOutOfRangeException("count");
            }
        }

        /// <summary>
        /// Bit 0x8000 is the same bit ProcessObject treats as the continuation marker; in drawing
        /// records it means the brush is an inline colour.
        /// </summary>
        private bool IsColorBrush(int flags)
        {
            return (flags & 32768) > 0;
        }

        /// <summary>
        /// Used both on record flags and on path flags, with 0x2000 meaning Winding in each.
        /// </summary>
        private FillMode GetFillMode(int flags)
        {
            if ((flags & 8192) != 0)
            {
                return FillMode.Winding;
            }
            return FillMode.Alternate;
        }

        /// <summary>
        /// With bit 0x8000 set, four colour bytes are read inline; otherwise an integer brush id is
        /// read and looked up through GetBrush. Either way the offset ends just past the brush
        /// field.
        /// </summary>
        private Brush ReadBrush(byte[] data, ref int offset, int flags)
        {
            Brush result;
            if (this.IsColorBrush(flags))
            {
                result = new SolidBrush(this.ReadColor(data, ref offset));
            }
            else
            {
                int brushId = BitConverter.ToInt32(data, offset);
                offset += GraphicsHandleBase.IntSize;
                result = this.ResourceCache.GetBrush(brushId);
            }
            return result;
        }

        /// <summary>
        /// Fields are read as integers in X, Y, width, height order; only ProcessEmfHeader uses
        /// this.
        /// </summary>
        private Rectangle ReadRectangle(byte[] data, ref int offset)
        {
            int size = GraphicsHandleBase.IntSize;
            int x = BitConverter.ToInt32(data, offset);
            offset += size;
            int y = BitConverter.ToInt32(data, offset);
            offset += size;
            int width = BitConverter.ToInt32(data, offset);
            offset += size;
            int height = BitConverter.ToInt32(data, offset);
            offset += size;
            return new Rectangle(x, y, width, height);
        }
    }
}
