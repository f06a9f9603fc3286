/*
 * Replays path-drawing and bitmap-transfer records from unmanaged memory onto a managed graphics
 * surface. The two path handlers take the canvas's current path, set its fill mode and measure its
 * transformed bounds. Unless a resource check on those bounds reports a skip, they pass up to
 * three context lookups to DrawShapes, DrawLines and DrawPaths, draw the path, then call those
 * methods again with null. Both handlers always end with the matching PathNative call and clear
 * the current path. The three bitmap handlers locate a BitmapHeader inside the record, build and
 * transform two rectangles and hand everything to RenderGlyphs.
 */
using System;
using System.Drawing;

namespace talvira
{
    internal partial class PathRenderer : GraphicsHandleBase
    {
        /// <summary>
        /// process stroke and fill path record
        /// </summary>
        /// <param name="recordPointer">pointer to the structure</param>
        private void StrokeAndFillPath(nint recordPointer)
        {
            ReadStructure(recordPointer, typeof(FigureRecord));
            // Managed drawing runs only when a current path exists and HasPath reports false;
            // otherwise only the native call and path reset at the end take place.
            if (this.GetCanvas().CurrentPath() != null && !this.GetCanvas().HasPath())
            {
                // we set both pen and brush 
                //  also set the path fill mode from the current state
                this.GetCanvas().CurrentPath().CloseAllFigures();
                // The fill mode is read from the canvas when this record plays, so a mode change
                // made by an earlier record applies to this path.
                this.GetCanvas().CurrentPath().FillMode = this.GetCanvas().PolygonFillMode();
                // Bounds are measured under the current graphics transform, and the same X, Y,
                // width and height feed every lookup below.
                RectangleF bounds = this.GetCanvas().CurrentPath().GetBounds(this.GetGraphics().Transform);
                bool skipped = false;
                // With a resource count of zero the check is not made, skipped stays false and the
                // path is drawn.
                if (this.context.Resources().ᜁ() > 0)
                {
                    // Y is shifted by Rotation() here and in each lookup below; a bounds Y of 40
                    // with Rotation() of 100 is checked at 140.
                    skipped = this.context.Resources().ᜂ(bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
                }
                // A true result skips all managed drawing, but the native call at the end still
                // runs.
                if (!skipped)
                {
                    if (isAdvanced)
                    {
                        RectangleF pathBounds = this.GetCanvas().CurrentPath().GetBounds(this.GetGraphics().Transform);
                        // Only the shifted Y, the height and the page index are passed, so this
                        // lookup ignores X and width.
                        Slot[] slots = this.context.Catalog().ᜁ((this.context.Rotation() + pathBounds.Y), this.context.Actions().PageIndex, pathBounds.Height);
                        // Each Draw* call made with lookup results is matched by a call with null
                        // after the path is drawn, so the path is painted between the two.
                        this.DrawShapes(slots);
                    }
                    if (this.context.Trailer().ᜂ() > 0)
                    {
                        Cell[] cells = this.context.Trailer().ᜂ(this.context.Actions().PageIndex, bounds.X, (this.context.Rotation() + bounds.Y), bounds.Width, bounds.Height);
                        this.DrawLines(cells);
                    }
                    if (this.context.Info().ᜂ() > 0)
                    {
                        Tile[] tiles = this.context.Info().ᜂ(this.context.Actions().PageIndex, bounds.X, (this.context.Rotation() + bounds.Y), bounds.Width, bounds.Height);
                        this.DrawPaths(tiles);
                    }
                    // This step needs both a fill brush and an editable context; the pen step
                    // below does not depend on Editable.
                    if (this.GetCanvas().FillBrush() != null && this.context.Editable())
                    {
                        base.GetGraphics().ឍ(this.GetCanvas().FillBrush(), this.GetCanvas().CurrentPath());
                    }
                    if (this.GetCanvas().OutlinePen() != null)
                    {
                        base.GetGraphics().ង(this.GetCanvas().OutlinePen(), this.GetCanvas().CurrentPath());
                    }
                    if (isAdvanced)
                    {
                        // DrawShapes gets its null call only in advanced mode, while DrawLines and
                        // DrawPaths get null even when their lookups were skipped for a zero
                        // count.
                        this.DrawShapes(null);
                    }
                    this.DrawLines(null);
                    this.DrawPaths(null);
                }
            }
            // Runs whether or not managed drawing happened, using the canvas device handle.
            PathNative.StrokeAndFillPath(this.GetCanvas().DeviceHandle());
            // With the current path cleared, the guard above fails for later records until a new
            // path is set.
            this.GetCanvas().SetCurrentPath(null);
        }

        /// <summary>
        /// Implementation for stroke path
        /// </summary>
        /// <param name="recordPointer">pointer to the structure</param>
        private void StrokePath(nint recordPointer)
        {
            ReadStructure(recordPointer, typeof(FigureRecord));
            // Unlike StrokeAndFillPath, this also requires an outline pen, does not close figures
            // and has no brush step.
            if (this.GetCanvas().CurrentPath() != null && !this.GetCanvas().HasPath() && this.GetCanvas().OutlinePen() != null)
            {
                this.GetCanvas().CurrentPath().FillMode = this.GetCanvas().PolygonFillMode();
                RectangleF bounds = this.GetCanvas().CurrentPath().GetBounds(this.GetGraphics().Transform);
                bool skipped = false;
                if (this.context.Resources().ᜁ() > 0)
                {
                    skipped = this.context.Resources().ᜂ(bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
                }
                if (!skipped)
                {
                    if (isAdvanced)
                    {
                        RectangleF pathBounds = this.GetCanvas().CurrentPath().GetBounds(this.GetGraphics().Transform);
                        Slot[] slots = this.context.Catalog().ᜁ((this.context.Rotation() + pathBounds.Y), this.context.Actions().PageIndex, pathBounds.Height);
                        this.DrawShapes(slots);
                    }
                    if (this.context.Trailer().ᜂ() > 0)
                    {
                        Cell[] cells = this.context.Trailer().ᜂ(this.context.Actions().PageIndex, bounds.X, (this.context.Rotation() + bounds.Y), bounds.Width, bounds.Height);
                        this.DrawLines(cells);
                    }
                    if (this.context.Info().ᜂ() > 0)
                    {
                        Tile[] tiles = this.context.Info().ᜂ(this.context.Actions().PageIndex, bounds.X, (this.context.Rotation() + bounds.Y), bounds.Width, bounds.Height);
                        this.DrawPaths(tiles);
                    }
                    // The pen is known to be non-null from the guard, and this is the only drawing
                    // call between the paired Draw* calls.
                    base.GetGraphics().ង(this.GetCanvas().OutlinePen(), this.GetCanvas().CurrentPath());
                    if (isAdvanced)
                    {
                        this.DrawShapes(null);
                    }
                    this.DrawLines(null);
                    this.DrawPaths(null);
                }
            }
            PathNative.StrokePath(this.GetCanvas().DeviceHandle());
            this.GetCanvas().SetCurrentPath(null);
        }

        /// <summary>
        /// Implementation for a stretched bitmap transfer
        /// </summary>
        /// <param name="recordPointer">pointer to the structure</param>
        private void PlayStretchDIBits(System.IntPtr recordPointer)
        {
            DrawRectRecord record = (DrawRectRecord)this.ReadStructure(recordPointer, typeof(DrawRectRecord));
            int offset = record.ᜇ;
            // The field is an offset counted from 2 * IntSize bytes before recordPointer; with a
            // field of 80 and an IntSize of 4 the header is read at recordPointer + 72.
            offset -= 2 * GraphicsHandleBase.IntSize;
            System.IntPtr ptr = new System.IntPtr(recordPointer.ToInt64() + offset);
            this.ReadStructure(ptr, typeof(BitmapHeader));
            int usage = record.ᜉ;
            uint operation = record.ᜊ;
            // The two rectangles take their sizes from different fields, so source and destination
            // areas can differ in size.
            System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(record.ᜃ, record.ᜄ, record.ᜅ, record.ᜆ);
            System.Drawing.Rectangle rectangle2 = new System.Drawing.Rectangle(record.ᜁ, record.ᜂ, record.ᜍ, record.ᜎ);
            // Each rectangle goes through TransformRectangle and is then truncated toward zero, so
            // a transformed X of 12.9 becomes 12 and -3.7 becomes -3.
            rectangle2 = System.Drawing.Rectangle.Truncate(this.TransformRectangle(rectangle2));
            rectangle = System.Drawing.Rectangle.Truncate(this.TransformRectangle(rectangle));
            // rectangle2 is passed before rectangle, and both the record pointer and the header
            // pointer are handed on.
            this.RenderGlyphs(usage, operation, recordPointer, ptr, rectangle2, rectangle, (BlendMode)record.ᜌ, record.ᜋ);
        }

        /// <summary>
        /// Implementation for a bitmap transfer
        /// </summary>
        /// <param name="recordPointer">pointer to the structure</param>
        private void PlayBitBlt(System.IntPtr recordPointer)
        {
            BitmapRecord record = (BitmapRecord)this.ReadStructure(recordPointer, typeof(BitmapRecord));
            // Unless NoSizeElements is set, a record whose ᜀ member returns a negative value from
            // either ᜋ() or ᜊ() is dropped before anything is read or drawn.
            if (!this.context.Actions().NoSizeElements && (record.ᜀ.ᜋ() < 0 || record.ᜀ.ᜊ() < 0))
            {
                return;
            }
            // Same offset rule as in PlayStretchDIBits: the header starts 2 * IntSize bytes before
            // recordPointer plus this field.
            int offset = record.ᜋ;
            offset -= 2 * GraphicsHandleBase.IntSize;
            System.IntPtr ptr = new System.IntPtr(recordPointer.ToInt64() + offset);
            this.ReadStructure(ptr, typeof(BitmapHeader));
            int usage = record.ᜍ;
            uint operation = record.ᜎ;
            // Both rectangles share the width and height fields ᜃ and ᜄ and differ only in
            // position, so the record gives no size change between them.
            System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(record.ᜆ, record.ᜇ, record.ᜃ, record.ᜄ);
            System.Drawing.Rectangle rectangle2 = new System.Drawing.Rectangle(record.ᜁ, record.ᜂ, record.ᜃ, record.ᜄ);
            rectangle2 = System.Drawing.Rectangle.Truncate(this.TransformRectangle(rectangle2));
            rectangle = System.Drawing.Rectangle.Truncate(this.TransformRectangle(rectangle));
            this.RenderGlyphs(usage, operation, recordPointer, ptr, rectangle2, rectangle, record.ᜅ, record.ᜊ);
        }

        /// <summary>
        /// Implementation for a bitmap transfer with its own source size
        /// </summary>
        /// <param name="recordPointer">pointer to the structure</param>
        private void PlayStretchBlt(System.IntPtr recordPointer)
        {
            TextRecord record = (TextRecord)this.ReadStructure(recordPointer, typeof(TextRecord));
            if (!this.context.Actions().NoSizeElements && (record.ᜀ.ᜋ() < 0 || record.ᜀ.ᜊ() < 0))
            {
                return;
            }
            // The header is located with the same offset rule as the other bitmap handlers.
            int offset = record.ᜋ;
            offset -= 2 * GraphicsHandleBase.IntSize;
            System.IntPtr ptr = new System.IntPtr(recordPointer.ToInt64() + offset);
            this.ReadStructure(ptr, typeof(BitmapHeader));
            int usage = record.ᜍ;
            uint operation = record.ᜎ;
            // Unlike PlayBitBlt, this rectangle takes its width and height from its own fields, so
            // it can differ in size from rectangle2.
            System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(record.ᜆ, record.ᜇ, record.ᜏ, record.ᜐ);
            System.Drawing.Rectangle rectangle2 = new System.Drawing.Rectangle(record.ᜁ, record.ᜂ, record.ᜃ, record.ᜄ);
            rectangle2 = System.Drawing.Rectangle.Truncate(this.TransformRectangle(rectangle2));
            rectangle = System.Drawing.Rectangle.Truncate(this.TransformRectangle(rectangle));
            this.RenderGlyphs(usage, operation, recordPointer, ptr, rectangle2, rectangle, record.ᜅ, record.ᜊ);
        }
    }
}
