/*
 * Replays single drawing records onto a managed graphics surface while keeping a native device
 * context in step. Each method reads its record struct from the pointer argument with
 * ReadStructure. It then either updates canvas state (clip, background mode, text alignment and
 * colors, world transform), registers a pen in the canvas resources under the record's id, or
 * draws. The drawing methods add geometry to the canvas's current path when one is open. Otherwise
 * they stroke or fill directly, wrapping each draw in DrawShapes, DrawLines and DrawPaths calls
 * fed by queries over the shape's page area.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace talvira
{
    internal partial class PathRenderer: GraphicsHandleBase
    {
        /// <summary>
        /// Builds a clip from the record bytes in A_0, with the header read from A_1, and combines
        /// it into the graphics clip; a record too short for a header, or a non-positive header
        /// value, can instead fall through to an unlimited clip.
        /// </summary>
        private void SelectClipRegion(byte[] A_0, nint A_1)
        {
            if (A_0 == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
            }
            Type headerType = typeof(RecordHeader);
            int headerSize = Marshal.SizeOf(headerType);
            // A byte array smaller than RecordHeader cannot be parsed, so it is treated as a
            // request to reset the clip.
            bool resetClip = A_0.Length < headerSize;
            ClipMode mode = ClipMode.None2;
            if (!resetClip)
            {
                RecordHeader header = (RecordHeader)this.ReadStructure(A_1, headerType);
                // A non-positive value here means no rectangles follow: the header's mode is kept
                // and the reset block below runs only when that mode is None2, so any other mode
                // leaves the clip untouched.
                if (header.ᜀ <= 0)
                {
                    mode = (ClipMode)header.ᜁ;
                    resetClip = true;
                }
                else
                {
                    int count = header.ᜂ.ᜀ.ᜂ;
                    int offset = headerSize;
                    // Clamped to the bytes actually left after the header, so a header that claims
                    // more data than A_0 holds cannot make ReadIntRect read past the array.
                    int length = Math.Min(count * GraphicsHandleBase.IntSize * 4, A_0.Length - offset);
                    int rectSize = Marshal.SizeOf(typeof(BoundingBox));
                    // Starts from an empty region so the result is exactly the union of the listed
                    // rectangles; with no rectangles the clip combines with nothing.
                    Region region = new Region(Rectangle.Empty);
                    for (int i = 0; i < length; i += rectSize)
                    {
                        // ReadIntRect advances offset by ref, so each pass reads the next
                        // rectangle while i only bounds the loop in steps of rectSize.
                        RectangleF rect = BoundingBox.ᜉ(this.ReadIntRect(A_0, ref offset));
                        rect = this.TransformRectangle(rect);
                        region.Union(rect);
                    }
                    ClipMode combine = (ClipMode)header.ᜁ;
                    // None2 maps to Replace; any other ClipMode is cast straight to CombineMode,
                    // so their numeric values must line up.
                    CombineMode combineMode = combine == ClipMode.None2 ? CombineMode.Replace : (CombineMode)combine;
                    base.GetGraphics().វ(region, combineMode);
                    region.Dispose();
                }
            }
            if (resetClip && mode == ClipMode.None2)
            {
                // A parameterless Region is infinite, so replacing the clip with it removes all
                // clipping.
                Region infinite = new Region();
                base.GetGraphics().វ(infinite, CombineMode.Replace);
                infinite.Dispose();
            }
        }
        private void ApplyBackgroundMode(nint A_0)
        {
            ClipRecord record = (ClipRecord)this.ReadStructure(A_0, typeof(ClipRecord));
            // The record's value goes straight to the native SetBkMode on the canvas's device
            // handle; nothing is mirrored on the managed side.
            PathNative.SetBkMode(this.GetCanvas().DeviceHandle(), record.ᜀ);
        }
        private void SetTextAlign(nint A_0)
        {
            BrushRecord alignment = (BrushRecord)((ClipRecord)this.ReadStructure(A_0, typeof(ClipRecord))).ᜀ;
            this.GetCanvas().SetTextAlignment(alignment);
        }
        private void ApplyTextColor(nint A_0)
        {
            // The record stores its color in BGR order, so ColorFromBgr converts it before the
            // canvas sees it.
            Color color = ColorHelper.ColorFromBgr(
                ((ColorRecord)this.ReadStructure(A_0, typeof(ColorRecord))).ᜀ);
            this.GetCanvas().SetTextColor(color);
        }
        private void SetBackgroundColor(nint A_0)
        {
            Color color = ColorHelper.ColorFromBgr(
                ((ColorRecord)this.ReadStructure(A_0, typeof(ColorRecord))).ᜀ);
            this.GetCanvas().SetBackColor(color);
        }
        private void ApplyWorldTransform(nint A_0)
        {
            ElementHandle transform =
                (ElementHandle)this.ReadStructure(A_0, typeof(ElementHandle));
            // Advanced graphics mode must be on before SetWorldTransform, since GDI rejects world
            // transforms in compatible mode.
            this.EnsureAdvancedGraphicsMode();
            GraphicsHandleBase.ᜃ(PathNative.SetWorldTransform(this.GetCanvas().DeviceHandle(),
                ref transform.Value));
        }
        private void ApplyPen(nint A_0)
        {
            ElementRecord record =
                (ElementRecord)this.ReadStructure(A_0, typeof(ElementRecord));
            // A style value of 5 yields a transparent pen, so later strokes with it leave no
            // visible mark.
            Pen pen = new Pen(record.Options.ᜀ == 5u ? Color.Transparent : ColorHelper.ColorFromBgr(record.Options.ᜂ));
            Point size = BezierPoints.ᜃ(record.Options.ᜁ);
            // An empty size falls back to a one-unit width; otherwise X is scaled by ConvertWidth.
            if (size.IsEmpty)
            {
                pen.Width = 1f;
            }
            else
            {
                pen.Width = this.ConvertWidth((float)size.X);
            }
            // A style value of 6 keeps the pen's default solid DashStyle; every other value is
            // cast to DashStyle directly.
            if (record.Options.ᜀ != 6u)
            {
                DashStyle dashStyle = (DashStyle)(int)record.Options.ᜀ;
                pen.DashStyle = dashStyle;
            }
            int id = record.Id;
            // The pen is stored under the record's id, where later records can select it by that
            // id.
            this.GetCanvas().Resources().ᜀ((object)pen, id);
        }
        private void PlayAngleArc(nint A_0)
        {
            ArcRecord record =
                (ArcRecord)this.ReadStructure(A_0, typeof(ArcRecord));
            // Bounds form the square around the circle: center (10, 20) with radius 5 gives X = 5,
            // Y = 15, Width = Height = 10.
            int radius = record.ᜁ;
            RectangleF bounds = RectangleF.Empty;
            bounds.X = (float)(record.ᜀ.ᜀ - radius);
            bounds.Y = (float)(record.ᜀ.ᜁ - radius);
            bounds.Width = (float)(2 * radius);
            bounds.Height = (float)(2 * radius);
            // start is read before and end after a native arc call with zero sweep, so the pair
            // spans from the previous position to where that call leaves the current position.
            PointF start = this.GetCanvas().CurrentPosition();
            GraphicsHandleBase.ᜃ(PathNative.AngleArc(
                this.GetCanvas().DeviceHandle(),
                record.ᜀ.ᜀ, record.ᜀ.ᜁ, record.ᜁ, record.ᜂ,
                0f));
            PointF end = this.GetCanvas().CurrentPosition();
            // Angles are negated because the managed arc APIs measure angles clockwise in y-down
            // space.
            float startAngle = -record.ᜂ;
            float sweepAngle = -record.ᜃ;
            bounds = this.TransformRectangle(bounds);
            start = this.ToDevicePoint(start);
            end = this.ToDevicePoint(end);
            // With a path open, the connecting line and the arc are only appended to it; nothing
            // is drawn here.
            if (this.GetCanvas().HasPath())
            {
                this.GetCanvas().CurrentPath().AddLine(start, end);
                this.GetCanvas().CurrentPath().AddArc(bounds, startAngle, sweepAngle);
            }
            else if (this.GetCanvas().OutlinePen() != null)
            {
                // Only the connecting line's two endpoints bound the first hidden-area test; the
                // arc itself is tested separately below with its bounds.
                PointF[] points = new PointF[] { start, end };
                float minX = float.MaxValue;
                float maxX = 0f;
                float minY = float.MaxValue;
                float maxY = 0f;
                for (int i = 0; i < points.Length; i++)
                {
                    PointF point = points[i];
                    if (point.Y < minY)
                    {
                        minY = point.Y;
                    }
                    if (point.X < minX)
                    {
                        minX = point.X;
                    }
                    if (point.Y > maxY)
                    {
                        maxY = point.Y;
                    }
                    if (point.X > maxX)
                    {
                        maxX = point.X;
                    }
                }
                RectangleF area = new RectangleF(minX, minY, maxX - minX, maxY - minY);
                bool hidden = false;
                // The hidden test runs only when the first count is positive; a true result skips
                // this line but not the arc.
                if (this.context.Resources().ᜁ() > 0)
                {
                    hidden = this.context.Resources().ᜂ(area.X, this.context.Rotation() + area.Y, area.Width, area.Height);
                }
                if (!hidden)
                {
                    if (this.isAdvanced)
                    {
                        float top = Math.Min(start.Y, end.Y);
                        float height = Math.Abs(start.Y - end.Y);
                        // Unlike the later queries, this one takes the top and height of the
                        // segment directly rather than the computed area.
                        Slot[] slots = this.context.Catalog().ᜁ((double)(this.context.Rotation() + top), this.context.Actions().PageIndex, (double)height);
                        this.DrawShapes(slots);
                    }
                    if (this.context.Trailer().ᜂ() > 0)
                    {
                        Cell[] cells = this.context.Trailer().ᜂ(this.context.Actions().PageIndex, (double)area.X, (double)(this.context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
                        this.DrawLines(cells);
                    }
                    if (this.context.Info().ᜂ() > 0)
                    {
                        Tile[] tiles = this.context.Info().ᜂ(this.context.Actions().PageIndex, (double)area.X, (double)(this.context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
                        this.DrawPaths(tiles);
                    }
                    // The connecting line is drawn between the first
                    // DrawShapes/DrawLines/DrawPaths calls, which are fed query results, and the
                    // null calls after it, which close that pairing in the same order.
                    base.GetGraphics().ឃ(this.GetCanvas().OutlinePen(), points);
                    if (this.isAdvanced)
                    {
                        this.DrawShapes((Slot[])null);
                    }
                    this.DrawLines((Cell[])null);
                    this.DrawPaths((Tile[])null);
                }
                // The arc gets its own hidden test and query pass over its transformed bounds,
                // independent of the line's outcome.
                area = bounds;
                hidden = false;
                if (this.context.Resources().ᜁ() > 0)
                {
                    hidden = this.context.Resources().ᜂ(area.X, this.context.Rotation() + area.Y, area.Width, area.Height);
                }
                if (!hidden)
                {
                    if (this.isAdvanced)
                    {
                        Slot[] slots = this.context.Catalog().ᜁ((double)(this.context.Rotation() + bounds.Y), this.context.Actions().PageIndex, (double)bounds.Height);
                        this.DrawShapes(slots);
                    }
                    if (this.context.Trailer().ᜂ() > 0)
                    {
                        Cell[] cells = this.context.Trailer().ᜂ(this.context.Actions().PageIndex, (double)area.X, (double)(this.context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
                        this.DrawLines(cells);
                    }
                    if (this.context.Info().ᜂ() > 0)
                    {
                        Tile[] tiles = this.context.Info().ᜂ(this.context.Actions().PageIndex, (double)area.X, (double)(this.context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
                        this.DrawPaths(tiles);
                    }
                    base.GetGraphics().adg(this.GetCanvas().OutlinePen(), bounds, startAngle, sweepAngle);
                    if (this.isAdvanced)
                    {
                        this.DrawShapes((Slot[])null);
                    }
                    this.DrawLines((Cell[])null);
                    this.DrawPaths((Tile[])null);
                }
            }
            // Replays the arc with its full sweep on the device context so the native current
            // position ends where the arc ends, whichever branch ran above.
            PathNative.AngleArc(this.GetCanvas().DeviceHandle(), record.ᜀ.ᜀ, record.ᜀ.ᜁ, radius, record.ᜂ, record.ᜃ);
        }
        private void RenderEllipse(nint A_0)
        {
            EllipseRecord record =
                (EllipseRecord)this.ReadStructure(A_0, typeof(EllipseRecord));
            RectangleF y = this.TransformRectangle(BoundingBox.ᜉ(record.ᜀ));
            // With a path open the ellipse is only added to it and the method returns without any
            // hidden test or drawing.
            if (this.GetCanvas().HasPath())
            {
                this.GetCanvas().CurrentPath().AddEllipse(y);
                return;
            }
            RectangleF area = y;
            bool hidden = false;
            if (this.context.Resources().ᜁ() > 0)
            {
                hidden = this.context.Resources().ᜂ(area.X, this.context.Rotation() + area.Y, area.Width, area.Height);
            }
            // A hidden ellipse is neither filled nor stroked, and no
            // DrawShapes/DrawLines/DrawPaths calls are made.
            if (hidden)
            {
                return;
            }
            if (this.isAdvanced)
            {
                Slot[] slots = this.context.Catalog().ᜁ((double)(this.context.Rotation() + y.Y), this.context.Actions().PageIndex, (double)y.Height);
                this.DrawShapes(slots);
            }
            if (this.context.Trailer().ᜂ() > 0)
            {
                Cell[] cells = this.context.Trailer().ᜂ(this.context.Actions().PageIndex, (double)area.X, (double)(this.context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
                this.DrawLines(cells);
            }
            if (this.context.Info().ᜂ() > 0)
            {
                Tile[] tiles = this.context.Info().ᜂ(this.context.Actions().PageIndex, (double)area.X, (double)(this.context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
                this.DrawPaths(tiles);
            }
            // Filling needs both a fill brush and context.Editable(); the outline below depends
            // only on the pen.
            if (this.GetCanvas().FillBrush() != null && this.context.Editable())
            {
                base.GetGraphics().ឌ(this.GetCanvas().FillBrush(), y);
            }

            if (this.GetCanvas().OutlinePen() != null)
            {
                base.GetGraphics().adk(this.GetCanvas().OutlinePen(), y);
            }

            // These null calls follow the fill and outline, matching the query-fed calls made
            // before them.
            if (this.isAdvanced)
            {
                this.DrawShapes((Slot[])null);
            }
            this.DrawLines((Cell[])null);
            this.DrawPaths((Tile[])null);
        }
    }
}
