/*
 * Replays polyline records and three clip-related records onto the canvas and its GDI+ Graphics.
 * The two PolylineTo variants read points from a record pointer and pass them to the native device
 * handle. They then add the lines to the canvas's open path if there is one, or otherwise stroke
 * them with the outline pen. PolyPolyline does the same from a byte buffer, building a single
 * GraphicsPath out of several figures. In advanced mode, each stroke first measures its bounds and
 * queries the context's Catalog, Resources, Trailer and Info collections at the current page
 * index. Those queries can hand data to DrawShapes, DrawLines and DrawPaths, or skip the stroke
 * altogether.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace talvira
{
	internal partial class PathRenderer : GraphicsHandleBase
	{
		private void PlayPolylineTo(IntPtr recordPtr)
		{
			ShapeData shapeData = default(ShapeData);
			shapeData = (ShapeData)this.WriteStructure(recordPtr, shapeData);
			PointF[] array = this.ToPointFArrayFromPoints(shapeData.Points);
			// The managed copy starts at the current point, since PolylineTo draws from the
			// current position rather than from the first listed point.
			PointF[] linePoints = this.PrependCurrentPoint(array);
			// GDI PolylineTo also moves the device context's current position to the last point,
			// so the native state tracks what the record would have done.
			GdiNative.PolylineTo(this.GetCanvas().DeviceHandle(), shapeData.Points, shapeData.Count);
			// While a path is open, the lines only extend the path and nothing is stroked.
			if (this.GetCanvas().HasPath())
			{
				this.GetCanvas().CurrentPath().AddLines(linePoints);
				return;
			}
			// Without an outline pen there is nothing to stroke.
			if (this.GetCanvas().OutlinePen() == null)
			{
				return;
			}
			if (this.isAdvanced)
			{
				// Finds the vertical extent only; for Y values 5, 20 and 12 this gives topY 5 and
				// height 15, and the query below runs at Rotation() + 5.
				float topY = float.MaxValue;
				float bottomY = 0f;
				for (int i = 0; i < linePoints.Length; i++)
				{
					PointF point = linePoints[i];
					if (point.Y < topY)
					{
						topY = point.Y;
					}
					if (point.Y > bottomY)
					{
						bottomY = point.Y;
					}
				}
				float height = bottomY - topY;
				Slot[] slots = this.context.Catalog().GetSlots((double)(this.context.Rotation() + topY), this.context.Actions().PageIndex, (double)height);
				this.DrawShapes(slots);
				// Second pass builds the full bounding box; for points (2,5), (9,20) and (4,12) it
				// is x 2, y 5, width 7, height 15.
				float minX = float.MaxValue;
				float maxX = 0f;
				float minY = float.MaxValue;
				float maxY = 0f;
				for (int i = 0; i < linePoints.Length; i++)
				{
					PointF point = linePoints[i];
					if (point.X < minX)
					{
						minX = point.X;
					}
					if (point.X > maxX)
					{
						maxX = point.X;
					}
					if (point.Y < minY)
					{
						minY = point.Y;
					}
					if (point.Y > maxY)
					{
						maxY = point.Y;
					}
				}
				RectangleF bounds = new RectangleF(minX, minY, maxX - minX, maxY - minY);
				bool contained = false;
				if (this.context.Resources().Count() > 0)
				{
					// Every collection query adds Rotation() to the Y coordinate but leaves X
					// unchanged.
					contained = this.context.Resources().Contains(bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
				}
				// A contained box returns before the stroke and before the null calls at the end.
				if (contained)
				{
					return;
				}
				if (this.context.Trailer().Count() > 0)
				{
					Cell[] cells = this.context.Trailer().GetCells(this.context.Actions().PageIndex, (double)bounds.X, (double)(this.context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
					this.DrawLines(cells);
				}
				if (this.context.Info().Count() > 0)
				{
					Tile[] tiles = this.context.Info().GetTiles(this.context.Actions().PageIndex, (double)bounds.X, (double)(this.context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
					this.DrawPaths(tiles);
				}
			}
			// Outside advanced mode this is reached directly after the pen check.
			base.GetGraphics().DrawPolyline(this.GetCanvas().OutlinePen(), linePoints);
			if (this.isAdvanced)
			{
				// All three helpers are called with null after the stroke, whether or not they
				// received data before it.
				this.DrawShapes(null);
			}
			this.DrawLines(null);
			this.DrawPaths(null);
		}

		private void PlayPolylineTo16(IntPtr recordPtr)
		{
			PolygonRecord polygonRecord = default(PolygonRecord);
			polygonRecord = (PolygonRecord)this.WriteStructure(recordPtr, polygonRecord);
			// The 16-bit record's points are converted twice: once to PointF for GDI+ drawing and
			// once to NativePoint for the native call.
			PointF[] array = this.ToPointFArray(polygonRecord.Points);
			PointF[] points = this.PrependCurrentPoint(array);
			NativePoint[] array2 = this.ToNativePoints(polygonRecord.Points);
			// Same steps as PlayPolylineTo from here on, using the converted native points.
			GdiNative.PolylineTo(this.GetCanvas().DeviceHandle(), array2, polygonRecord.Count);
			if (this.GetCanvas().HasPath())
			{
				this.GetCanvas().CurrentPath().AddLines(points);
				return;
			}
			if (this.GetCanvas().OutlinePen() == null)
			{
				return;
			}
			if (this.isAdvanced)
			{
				// Same Y-extent pass and bounds handling as in PlayPolylineTo.
				float topY = float.MaxValue;
				float bottomY = 0f;
				for (int i = 0; i < points.Length; i++)
				{
					PointF point = points[i];
					if (point.Y < topY)
					{
						topY = point.Y;
					}
					if (point.Y > bottomY)
					{
						bottomY = point.Y;
					}
				}
				float height = bottomY - topY;
				Slot[] slots = this.context.Catalog().GetSlots((double)(this.context.Rotation() + topY), this.context.Actions().PageIndex, (double)height);
				this.DrawShapes(slots);
				float minX = float.MaxValue;
				float maxX = 0f;
				float minY = float.MaxValue;
				float maxY = 0f;
				for (int i = 0; i < points.Length; i++)
				{
					PointF point = points[i];
					if (point.X < minX)
					{
						minX = point.X;
					}
					if (point.X > maxX)
					{
						maxX = point.X;
					}
					if (point.Y < minY)
					{
						minY = point.Y;
					}
					if (point.Y > maxY)
					{
						maxY = point.Y;
					}
				}
				RectangleF bounds = new RectangleF(minX, minY, maxX - minX, maxY - minY);
				bool contained = false;
				if (this.context.Resources().Count() > 0)
				{
					contained = this.context.Resources().Contains(bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
				}
				if (contained)
				{
					return;
				}
				if (this.context.Trailer().Count() > 0)
				{
					Cell[] cells = this.context.Trailer().GetCells(this.context.Actions().PageIndex, (double)bounds.X, (double)(this.context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
					this.DrawLines(cells);
				}
				if (this.context.Info().Count() > 0)
				{
					Tile[] tiles = this.context.Info().GetTiles(this.context.Actions().PageIndex, (double)bounds.X, (double)(this.context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
					this.DrawPaths(tiles);
				}
			}
			base.GetGraphics().DrawPolyline(this.GetCanvas().OutlinePen(), points);
			if (this.isAdvanced)
			{
				this.DrawShapes(null);
			}
			this.DrawLines(null);
			this.DrawPaths(null);
		}

		private void PlayPolyPolyline(byte[] data, bool compact)
		{
			if (data == null)
			{
				// A null buffer is rejected before any offset is read.
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("EJWStgVYiQDcWm8htKrToxpZ0nGu637j1ODo+K+h3+/r5wrc/j0cAMck818d1xpH", 19));
			}
			int index = 0;
			int intSize = GraphicsHandleBase.IntSize;
			// The leading integer rectangle is read only to advance index, and its value is
			// discarded.
			this.ReadIntRect(data, ref index);
			// The buffer holds the polygon count, then the total point count, then one count per
			// polygon, then all points in sequence.
			int polygonCount = BitConverter.ToInt32(data, index);
			index += intSize;
			int pointCount = BitConverter.ToInt32(data, index);
			index += intSize;
			int[] number_of_Points_in_each_Polygon = this.ReadIntArray(data, polygonCount, ref index);
			// The compact flag is passed through to decide how each point is stored.
			Point[] seq_of_Points_in_all_Polygon = this.ReadPointArray(data, pointCount, ref index, compact);
			int startIndex = 0;
			// The canvas's polygon fill mode is set on the combined path when it is created.
			GraphicsPath graphicsPath = new GraphicsPath(this.GetCanvas().PolygonFillMode());
			// Per-polygon counts slice the flat point list in order; counts [3,2] over five points
			// give figures from points 0–2 and 3–4.
			for (int i = 0; i < polygonCount; i++)
			{
				int polygonPoints = number_of_Points_in_each_Polygon[i];
				PointF[] array = new PointF[polygonPoints];
				int filled = 0;
				int endIndex = startIndex + polygonPoints;
				for (int j = startIndex; j < endIndex; j++)
				{
					PointF pointF = seq_of_Points_in_all_Polygon[j];
					array[filled] = pointF;
					filled++;
				}
				startIndex += filled;
				graphicsPath.AddLines(array);
				// Closing each figure keeps the polylines as separate subpaths instead of joined
				// lines.
				graphicsPath.CloseFigure();
			}
			if (this.GetCanvas().HasPath())
			{
				// Passing false to AddPath keeps the new figures unconnected to what is already in
				// the open path.
				this.GetCanvas().CurrentPath().AddPath(graphicsPath, false);
				return;
			}
			if (this.GetCanvas().OutlinePen() == null)
			{
				return;
			}
			if (this.isAdvanced)
			{
				// The bounds are taken under the Graphics world transform, so they are in
				// transformed coordinates and not record units.
				RectangleF pathBounds = graphicsPath.GetBounds(this.GetGraphics().Transform);
				Slot[] slots = this.context.Catalog().GetSlots((double)(this.context.Rotation() + pathBounds.Y), this.context.Actions().PageIndex, (double)pathBounds.Height);
				this.DrawShapes(slots);
				RectangleF bounds = graphicsPath.GetBounds(this.GetGraphics().Transform);
				bool contained = false;
				if (this.context.Resources().Count() > 0)
				{
					contained = this.context.Resources().Contains(bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
				}
				if (contained)
				{
					// The path is disposed on this early return.
					graphicsPath.Dispose();
					return;
				}
				if (this.context.Trailer().Count() > 0)
				{
					Cell[] cells = this.context.Trailer().GetCells(this.context.Actions().PageIndex, (double)bounds.X, (double)(this.context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
					this.DrawLines(cells);
				}
				if (this.context.Info().Count() > 0)
				{
					Tile[] tiles = this.context.Info().GetTiles(this.context.Actions().PageIndex, (double)bounds.X, (double)(this.context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
					this.DrawPaths(tiles);
				}
			}
			// The whole multi-figure path is stroked in a single DrawPath call.
			base.GetGraphics().DrawPath(this.GetCanvas().OutlinePen(), graphicsPath);
			if (this.isAdvanced)
			{
				this.DrawShapes(null);
			}
			this.DrawLines(null);
			this.DrawPaths(null);
		}

		private void ExcludeClipRect(IntPtr recordPtr)
		{
			// The clip bounds are converted to a Rectangle and then passed through
			// TransformRectangle.
			ClipData clipData = (ClipData)this.ReadStructure(recordPtr, typeof(ClipData));
			RectangleF rectangleF = this.TransformRectangle(RectangleConverter.ToRectangle(clipData.Bounds));
			// SetClip replaces the current clip; Truncate drops fractions, so a width of 10.7
			// becomes 10.
			base.GetGraphics().SetClip(Rectangle.Truncate(rectangleF));
		}

		private void IntersectClipRect(IntPtr recordPtr)
		{
			ClipData clipData = (ClipData)this.ReadStructure(recordPtr, typeof(ClipData));
			RectangleF rect = this.TransformRectangle(RectangleConverter.ToRectangle(clipData.Bounds));
			// IntersectClip keeps only the area shared with the existing clip and uses the float
			// rectangle as it is.
			base.GetGraphics().IntersectClip(rect);
		}

		private void OffsetClip(IntPtr recordPtr)
		{
			ViewportData viewportData = (ViewportData)this.ReadStructure(recordPtr, typeof(ViewportData));
			// The record's point goes through ConvertX and ConvertY before being passed to MoveTo.
			float x = this.ConvertX((float)viewportData.Point.X);
			float y = this.ConvertY((float)viewportData.Point.Y);
			base.GetGraphics().MoveTo(x, y);
		}
	}
}
