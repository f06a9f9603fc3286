/*
 * Plays back polygon and polyline records, given as unmanaged pointers, onto the renderer's
 * Graphics surface. Each method copies the record at the pointer into a structure and converts its
 * points to PointF. While the canvas is collecting a path, the points are only appended to the
 * current path. Otherwise the method computes a bounding rectangle and skips the record when
 * Resources() reports that rectangle as contained. If not skipped, it queries Catalog, Trailer and
 * Info for the current page and passes the results to DrawShapes, DrawLines and DrawPaths before
 * the shape is drawn, then calls them again with null afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace talvira
{
    internal partial class PathRenderer : GraphicsHandleBase
    {
        private void RenderPolygon(IntPtr A_0)
        {
            // The record at A_0 is copied into a GlyphCurve through WriteStructure, and its Points
            // are converted by ToPointFArrayFromPoints.
            GlyphCurve record = default(GlyphCurve);
            record = (GlyphCurve)this.WriteStructure(A_0, record);
            PointF[] points = this.ToPointFArrayFromPoints(record.Points);
            // Any exception raised inside this block is caught and discarded, so a record that
            // fails draws nothing and the caller continues.
            try
            {
                // Inside an open path the polygon is only appended, closed as a figure by
                // AddPolygon, and nothing is drawn or queried.
                if (this.GetCanvas().InPath())
                {
                    this.GetCanvas().CurrentPath().AddPolygon(points);
                    return;
                }
                // The temporary path uses the canvas fill mode, so FillPath below honours the
                // record's winding or alternate setting.
                GraphicsPath graphicsPath = new GraphicsPath(this.GetCanvas().PolygonFillMode());
                graphicsPath.AddPolygon(points);
                // Bounds are taken through the current Graphics transform, so this rectangle is in
                // transformed coordinates, unlike the polyline methods, which use the raw points.
                RectangleF rectangleF = graphicsPath.GetBounds(this.GetGraphics().Transform);
                bool flag = false;
                if (this.context.Resources().Count() > 0)
                {
                    // Every Resources(), Trailer() and Info() query adds Rotation() to Y; for
                    // bounds Y 5 and Rotation() 100 the lookup uses Y 105.
                    flag = this.context.Resources().Contains(rectangleF.X, this.context.Rotation() + rectangleF.Y, rectangleF.Width, rectangleF.Height);
                }
                if (!flag)
                {
                    if (this.isAdvanced)
                    {
                        // The Catalog query uses only the vertical extent of the bounds (Y plus
                        // Rotation(), and Height) together with the page index, not X or Width.
                        RectangleF bounds = graphicsPath.GetBounds(this.GetGraphics().Transform);
                        Slot[] slots = this.context.Catalog().Query((double)(this.context.Rotation() + bounds.Y), this.context.Actions().PageIndex, (double)bounds.Height);
                        this.DrawShapes(slots);
                    }
                    if (this.context.Trailer().Count() > 0)
                    {
                        Cell[] cells = this.context.Trailer().Query(this.context.Actions().PageIndex, (double)rectangleF.X, (double)(this.context.Rotation() + rectangleF.Y), (double)rectangleF.Width, (double)rectangleF.Height);
                        this.DrawLines(cells);
                    }
                    if (this.context.Info().Count() > 0)
                    {
                        Tile[] tiles = this.context.Info().Query(this.context.Actions().PageIndex, (double)rectangleF.X, (double)(this.context.Rotation() + rectangleF.Y), (double)rectangleF.Width, (double)rectangleF.Height);
                        this.DrawPaths(tiles);
                    }
                    // A fill happens only when a brush is set and Editable() returns true; with a
                    // null brush the polygon is outlined only.
                    if (this.GetCanvas().Brush() != null && this.context.Editable())
                    {
                        base.GetGraphics().FillPath(this.GetCanvas().Brush(), graphicsPath);
                    }
                    // The outline is drawn after the fill, so it lies on top of the filled area.
                    if (this.GetCanvas().Pen() != null)
                    {
                        base.GetGraphics().DrawPath(this.GetCanvas().Pen(), graphicsPath);
                    }
                    // The null calls after drawing mirror the calls before it; DrawShapes is
                    // paired only under isAdvanced, while DrawLines and DrawPaths get null even
                    // when no query ran.
                    if (this.isAdvanced)
                    {
                        this.DrawShapes(null);
                    }
                    this.DrawLines(null);
                    this.DrawPaths(null);
                }
                // Disposal is reached on both the skipped and the drawn branches, but not on the
                // in-path branch, which returns before the path is created.
                graphicsPath.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws an open polyline from a GlyphCurve record with the canvas pen; unlike
        /// RenderPolygon it never fills and does not catch exceptions.
        /// </summary>
        private void PlayPolyline(IntPtr A_0)
        {
            GlyphCurve record = default(GlyphCurve);
            record = (GlyphCurve)this.WriteStructure(A_0, record);
            PointF[] points = this.ToPointFArrayFromPoints(record.Points);
            if (this.GetCanvas().InPath())
            {
                // AddLines adds connected segments without closing the figure.
                this.GetCanvas().CurrentPath().AddLines(points);
                return;
            }
            // Without a pen the record has nothing to draw, so it returns before any bounds or
            // queries are computed.
            if (this.GetCanvas().Pen() == null)
            {
                return;
            }
            // The loop builds the bounding box from raw point coordinates; for points (10,20),
            // (30,5) and (25,40) it gives left 10, right 30, top 5, bottom 40.
            float left = float.MaxValue;
            float right = 0f;
            float top = float.MaxValue;
            float bottom = 0f;
            for (int i = 0; i < points.Length; i++)
            {
                PointF point = points[i];
                if (point.Y < top)
                {
                    top = point.Y;
                }
                if (point.X < left)
                {
                    left = point.X;
                }
                if (point.Y > bottom)
                {
                    bottom = point.Y;
                }
                if (point.X > right)
                {
                    right = point.X;
                }
            }
            // With the example above, the rectangle is (10, 5, 20, 35).
            RectangleF rectangleF = new RectangleF(left, top, right - left, bottom - top);
            bool flag = false;
            if (this.context.Resources().Count() > 0)
            {
                flag = this.context.Resources().Contains(rectangleF.X, this.context.Rotation() + rectangleF.Y, rectangleF.Width, rectangleF.Height);
            }
            // A rectangle reported by Resources() as contained suppresses the whole record,
            // including the query and null-reset calls below.
            if (flag)
            {
                return;
            }
            if (this.isAdvanced)
            {
                // This loop yields the same vertical range as top and bottom; with the example,
                // minY 5 and height 35 are passed to Catalog().Query after Rotation() is added to
                // minY.
                float minY = float.MaxValue;
                float maxY = 0f;
                for (int j = 0; j < points.Length; j++)
                {
                    PointF point = points[j];
                    if (point.Y < minY)
                    {
                        minY = point.Y;
                    }
                    if (point.Y > maxY)
                    {
                        maxY = point.Y;
                    }
                }
                float height = maxY - minY;
                Slot[] slots = this.context.Catalog().Query((double)(this.context.Rotation() + minY), this.context.Actions().PageIndex, (double)height);
                this.DrawShapes(slots);
            }
            if (this.context.Trailer().Count() > 0)
            {
                Cell[] cells = this.context.Trailer().Query(this.context.Actions().PageIndex, (double)rectangleF.X, (double)(this.context.Rotation() + rectangleF.Y), (double)rectangleF.Width, (double)rectangleF.Height);
                this.DrawLines(cells);
            }
            if (this.context.Info().Count() > 0)
            {
                Tile[] tiles = this.context.Info().Query(this.context.Actions().PageIndex, (double)rectangleF.X, (double)(this.context.Rotation() + rectangleF.Y), (double)rectangleF.Width, (double)rectangleF.Height);
                this.DrawPaths(tiles);
            }
            // The polyline is drawn only after the queried shapes, lines and paths have been
            // handed over, and the null calls follow it.
            base.GetGraphics().DrawLines(this.GetCanvas().Pen(), points);
            if (this.isAdvanced)
            {
                this.DrawShapes(null);
            }
            this.DrawLines(null);
            this.DrawPaths(null);
        }

        /// <summary>
        /// Follows the same steps as PlayPolyline, but reads a BezierRecord and converts its points
        /// with ToPointFArray instead of ToPointFArrayFromPoints.
        /// </summary>
        private void PlayPolyline16(IntPtr A_0)
        {
            BezierRecord record = default(BezierRecord);
            record = (BezierRecord)this.WriteStructure(A_0, record);
            PointF[] points = this.ToPointFArray(record.Points);
            // Inside an open path the points are appended as connected segments and nothing is
            // drawn.
            if (this.GetCanvas().InPath())
            {
                this.GetCanvas().CurrentPath().AddLines(points);
                return;
            }
            if (this.GetCanvas().Pen() == null)
            {
                return;
            }
            // The bounding box is found the same way as in PlayPolyline; points (0,0) and (8,6)
            // give the rectangle (0, 0, 8, 6).
            float left = float.MaxValue;
            float right = 0f;
            float top = float.MaxValue;
            float bottom = 0f;
            for (int i = 0; i < points.Length; i++)
            {
                PointF point = points[i];
                if (point.Y < top)
                {
                    top = point.Y;
                }
                if (point.X < left)
                {
                    left = point.X;
                }
                if (point.Y > bottom)
                {
                    bottom = point.Y;
                }
                if (point.X > right)
                {
                    right = point.X;
                }
            }
            RectangleF rectangleF = new RectangleF(left, top, right - left, bottom - top);
            bool flag = false;
            if (this.context.Resources().Count() > 0)
            {
                flag = this.context.Resources().Contains(rectangleF.X, this.context.Rotation() + rectangleF.Y, rectangleF.Width, rectangleF.Height);
            }
            // A contained rectangle ends the method before any Catalog, Trailer or Info query.
            if (flag)
            {
                return;
            }
            if (this.isAdvanced)
            {
                float minY = float.MaxValue;
                float maxY = 0f;
                for (int j = 0; j < points.Length; j++)
                {
                    PointF point = points[j];
                    if (point.Y < minY)
                    {
                        minY = point.Y;
                    }
                    if (point.Y > maxY)
                    {
                        maxY = point.Y;
                    }
                }
                float height = maxY - minY;
                // The Catalog is queried with minY plus Rotation(), the page index and the
                // vertical height only.
                Slot[] slots = this.context.Catalog().Query((double)(this.context.Rotation() + minY), this.context.Actions().PageIndex, (double)height);
                this.DrawShapes(slots);
            }
            if (this.context.Trailer().Count() > 0)
            {
                Cell[] cells = this.context.Trailer().Query(this.context.Actions().PageIndex, (double)rectangleF.X, (double)(this.context.Rotation() + rectangleF.Y), (double)rectangleF.Width, (double)rectangleF.Height);
                this.DrawLines(cells);
            }
            if (this.context.Info().Count() > 0)
            {
                Tile[] tiles = this.context.Info().Query(this.context.Actions().PageIndex, (double)rectangleF.X, (double)(this.context.Rotation() + rectangleF.Y), (double)rectangleF.Width, (double)rectangleF.Height);
                this.DrawPaths(tiles);
            }
            // The points are stroked with the canvas pen between the query calls and the null
            // calls that follow.
            base.GetGraphics().DrawLines(this.GetCanvas().Pen(), points);
            if (this.isAdvanced)
            {
                this.DrawShapes(null);
            }
            this.DrawLines(null);
            this.DrawPaths(null);
        }
    }
}
