/*
 * Plays individual metafile records onto two targets kept in step: the GDI device context behind
 * the canvas's DeviceHandle, and the graphics object from GetGraphics. Byte-array records are read
 * with BitConverter and offset cursors, while pointer records go through ReadStructure into fixed
 * structs. Pens and brushes created by records enter the canvas resource table under the record's
 * index, where select and delete records look them up. Save and restore records must stay paired
 * across the DC, the graphics state and the canvas. PlayPolyPolygon builds polygons and consults
 * the context's region indexes before painting them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace talvira
{
	internal partial class PathRenderer : GraphicsHandleBase
	{
		/// <summary>
		/// Reads past the two bounds rectangles at the record's start, sets the device mapping mode
		/// to 8 and starts a frame on the graphics object. The page background is filled only when
		/// a context exists and reports Printable.
		/// </summary>
		private void PlayHeader(byte[] record)
		{
			if (record == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("╟щлштыфЬЭДpдДОДДМаДТДТДD]ДXДJ", 10));

			int offset = 0;
			RectangleConverter.ToRectangleF(this.ReadIntRect(record, ref offset));
			RectangleConverter.ToRectangleF(this.ReadIntRect(record, ref offset));
			GdiNative.SetMapMode(this.GetCanvas().DeviceHandle(), 8);
			base.GetGraphics().Initialize();

			if (this.context == null)
				return;
			if (!this.context.Printable())
				return;

			// A failure while filling the background is swallowed, so the mapping mode and frame
			// already set stay in place and playback continues.
			try
			{
				this.FillPageBackground();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Ends the frame that PlayHeader began.
		/// </summary>
		private void ResetPlayback()
		{
			base.GetGraphics().Reset();
		}

		private void PlaySaveState(byte[] record)
		{
			if (record == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("╟щлштыфЬДcДlДiДlДi}тДжДдДKgДnДnДs╥", 9));

			// Saves in three places, in this order: the GDI DC, the graphics state (stored on the
			// canvas) and the canvas's own state. PlayRestoreState undoes all three.
			GdiNative.SaveDC(this.GetCanvas().DeviceHandle());
			this.GetCanvas().SetSavedGraphicsState(base.GetGraphics().Save());
			this.GetCanvas().SaveState();
		}

		private void PlayRestoreState(byte[] record)
		{
			if (record == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("╟щлштыфЬЪДСДИДself.Spacer = (int)1292;iДrДnД}Д iДnД8Д╘", 18));

			// The record's first int goes to both RestoreDC and the canvas's RestoreStates, so GDI
			// and the canvas unwind by the same value. The graphics object restores whatever state
			// the canvas last stored.
			int savedState = BitConverter.ToInt32(record, 0);
			GdiNative.RestoreDC(this.GetCanvas().DeviceHandle(), savedState);
			base.GetGraphics().Restore(this.GetCanvas().SavedGraphicsState());
			this.GetCanvas().RestoreStates(savedState);
		}

		private void PlayMiterLimit(nint record)
		{
			MiterLimitData data = (MiterLimitData)this.ReadStructure(record, typeof(MiterLimitData));
			float previousLimit;
			// GDI's previous limit is not used. EnsureSuccess reports a failed call before the pen
			// is changed.
			GraphicsHandleBase.EnsureSuccess(GdiNative.SetMiterLimit(this.GetCanvas().DeviceHandle(), data.Limit, out previousLimit));

			if (this.GetCanvas().OutlinePen() == null)
				return;

			// Only the currently selected outline pen takes the new limit, scaled through
			// ConvertX.
			this.GetCanvas().OutlinePen().MiterLimit = this.ConvertX((float)data.Limit);
		}

		private void PlayWorldTransform(nint record)
		{
			TransformData data = (TransformData)this.ReadStructure(record, typeof(TransformData));
			// ModifyWorldTransform needs the device in advanced graphics mode, so that mode is
			// switched on first.
			this.EnsureAdvancedGraphicsMode();
			GraphicsHandleBase.EnsureSuccess(GdiNative.ModifyWorldTransform(this.GetCanvas().DeviceHandle(), ref data.Transform, (int)data.Mode));
		}

		private void PlayExtCreatePen(nint record)
		{
			PenData data = (PenData)this.WriteStructure(record, default(PenData));

			// When the 0xF0000 field of the style equals 0x10000, the width goes through
			// ConvertWidth. Any other value keeps the record's raw width.
			float width = data.Width;
			if ((data.Style & 0xF0000) == 0x10000)
				width = this.ConvertWidth(width);

			Pen pen = new Pen(ColorHelper.ColorFromBgr(data.Color), width);

			float miterLimit;
			// The pen takes the DC's current miter limit when it can be read; otherwise it keeps
			// the Pen default.
			if (GdiNative.GetMiterLimit(this.GetCanvas().DeviceHandle(), out miterLimit))
				pen.MiterLimit = miterLimit;

			// The low four style bits choose the dash. Values 0 to 4 cast straight onto DashStyle
			// (Solid through DashDotDot), Null makes the pen transparent, and any other value
			// leaves the Pen default.
			DashStyleKind dash = (DashStyleKind)(data.Style & 0xF);
			if ((int)dash < 5)
				pen.DashStyle = (DashStyle)dash;
			else if (dash == DashStyleKind.Null)
				pen.Color = Color.Transparent;

			// Value 0 means round for both caps and joins. Unmatched values keep the Pen defaults,
			// and both ends are always given the same cap.
			PenEndKind endCap = (PenEndKind)(data.Style & 0xF00);
			if ((int)endCap == 0)
			{
				pen.EndCap = LineCap.Round;
				pen.StartCap = pen.EndCap;
			}
			else if (endCap == PenEndKind.Square)
			{
				pen.EndCap = LineCap.Square;
				pen.StartCap = pen.EndCap;
			}
			else if (endCap == PenEndKind.Flat)
			{
				pen.EndCap = LineCap.Flat;
				pen.StartCap = pen.EndCap;
			}

			PenStyleKind join = (PenStyleKind)(data.Style & 0xF000);
			if ((int)join == 0)
				pen.LineJoin = LineJoin.Round;
			else if (join == PenStyleKind.Bevel)
				pen.LineJoin = LineJoin.Bevel;
			else if (join == PenStyleKind.Miter)
				pen.LineJoin = LineJoin.Miter;

			// Stored under the record's object index so that PlaySelectObject and PlayDeleteObject
			// can find it.
			this.GetCanvas().Resources().Add(pen, data.Index);
		}

		private void PlaySelectObject(byte[] record)
		{
			if (record == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("╟щлштыфЬ□oЙ,;tЙ,;tЙ,;q/", 3));

			// The record's first int is the table index, and the object found there becomes
			// current on the canvas.
			int index = BitConverter.ToInt32(record, 0);
			object selected = this.GetCanvas().Resources().Get(index);
			this.GetCanvas().SelectObject(selected);
		}

		private void PlayDeleteObject(byte[] record)
		{
			if (record == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("╟щлштыфЬ□oЙ,;tЙ,;tЙ,;q/", 0));

			int index = BitConverter.ToInt32(record, 0);
			// The object is removed from the table first, then handed to the canvas to release.
			object removed = this.GetCanvas().Resources().Remove(index);
			this.GetCanvas().ReleaseObject(removed);
		}

		private void PlayCreateBrush(nint record)
		{
			BrushData data = (BrushData)this.ReadStructure(record, typeof(BrushData));
			Brush brush = null;
			Color color = ColorHelper.ColorFromBgr(data.LogBrush.Color);
			BrushStyle style = data.LogBrush.Style;

			// Only solid, null and hatched styles produce a brush. The null brush is a SolidBrush
			// of Color.Empty. A hatch's background is the DC's background colour at the moment the
			// brush is created.
			switch (style)
			{
				case BrushStyle.Solid:
					brush = new SolidBrush(color);
					break;
				case BrushStyle.Null:
					brush = new SolidBrush(Color.Empty);
					break;
				case BrushStyle.Hatched:
					Color backColor = ColorHelper.ColorFromBgr(GdiNative.GetBkColor(this.GetCanvas().DeviceHandle()));
					brush = new HatchBrush((HatchStyle)data.LogBrush.Hatch, color, backColor);
					break;
			}

			// Any other style leaves nothing stored under the record's index.
			if (brush == null)
				return;

			this.GetCanvas().Resources().Add(brush, data.Index);
		}

		private void PlayFillMode(nint record)
		{
			// The record's value is one more than the FillMode: 1 gives Alternate and 2 gives
			// Winding.
			FillMode fillMode = (FillMode)(((ClipRecord)this.ReadStructure(record, typeof(ClipRecord))).Value - 1);
			this.GetCanvas().SetPolygonFillMode(fillMode);
		}

		private void PlayPolyPolygon(byte[] record, bool compactPoints)
		{
			if (record == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("╟щлштыфЬYДРДНДЮДЭДРДe`Д6SД0BДDД8МДOДKДHДIДJqД/System.Drawing.Pen", 17));

			int offset = 0;
			int intSize = GraphicsHandleBase.IntSize;
			// The record starts with a bounds rectangle, which is skipped, followed by the polygon
			// count and the total point count.
			this.ReadIntRect(record, ref offset);
			int polygonCount = BitConverter.ToInt32(record, offset);
			offset += intSize;
			int pointCount = BitConverter.ToInt32(record, offset);
			offset += intSize;
			long remaining = (long)record.Length - offset;
			// Both counts are checked against the bytes left before any array is read. Each
			// polygon size takes one int, and each point takes the width chosen by compactPoints.
			// Casting to long keeps the products from overflowing.
			if (polygonCount < 0 || pointCount < 0 || polygonCount > remaining / intSize
				|| pointCount > (remaining - (long)polygonCount * intSize) / (compactPoints ? 2 * intSize : intSize))
				throw new ArgumentOutOfRangeException("record");
			int[] polygonSizes = this.ReadIntArray(record, polygonCount, ref offset);
			Point[] points = this.ReadPointArray(record, pointCount, ref offset, compactPoints);

			int start = 0;
			// The path adopts the canvas's current polygon fill mode when it is constructed.
			GraphicsPath path = new GraphicsPath(this.GetCanvas().PolygonFillMode());

			for (int polygon = 0; polygon < polygonCount; polygon++)
			{
				int size = polygonSizes[polygon];
				// Each size must fit within the points not yet used. For example, sizes 3 and 4
				// over 7 points take points 0 to 2, then 3 to 6.
				if (size < 0 || size > points.Length - start)
					throw new ArgumentOutOfRangeException("record");
				PointF[] polygonPoints = new PointF[size];
				int count = 0;
				bool hasDistinctPoints = false;
				int end = start + size;

				for (int source = start; source < end; source++)
				{
					PointF point = points[source];
					polygonPoints[count] = point;
					// A polygon whose consecutive points are all equal, including a single-point
					// polygon, is never added to the path.
					if (count > 0 && polygonPoints[count - 1] != point)
						hasDistinctPoints = true;
					count++;
				}

				start += count;

				if (hasDistinctPoints)
				{
					path.AddPolygon(polygonPoints);
					path.CloseFigure();
				}
			}

			// Inside an open path bracket, the polygons join the canvas's current path and nothing
			// is painted yet.
			if (this.GetCanvas().HasPath())
			{
				this.GetCanvas().CurrentPath().AddPath(path, false);
				path.Dispose();
				return;
			}

			RectangleF bounds = path.GetBounds(this.GetGraphics().Transform);
			bool excluded = false;
			// Bounds are taken through the graphics transform, and the context's Rotation value is
			// added to Y before each region test. A hit in the resources region drops the polygon.
			if (this.context.Resources().Count() > 0)
				excluded = this.context.Resources().Contains(bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);

			if (excluded)
			{
				path.Dispose();
				return;
			}

			// Region items are drawn before the fill and stroke, and the same Draw calls run again
			// with null afterwards, so this order around the painting has to stay.
			if (this.isAdvanced)
			{
				RectangleF transformedBounds = path.GetBounds(this.GetGraphics().Transform);
				Slot[] slots = this.context.Catalog().Find(this.context.Rotation() + transformedBounds.Y, this.context.Actions().PageIndex, transformedBounds.Height);
				this.DrawShapes(slots);
			}

			if (this.context.Trailer().Count() > 0)
			{
				Cell[] cells = this.context.Trailer().Find(this.context.Actions().PageIndex, bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
				this.DrawLines(cells);
			}

			if (this.context.Info().Count() > 0)
			{
				Tile[] tiles = this.context.Info().Find(this.context.Actions().PageIndex, bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
				this.DrawPaths(tiles);
			}

			// The fill needs both a fill brush and an Editable context; the outline needs only a
			// selected pen.
			if (this.GetCanvas().FillBrush() != null && this.context.Editable())
				base.GetGraphics().FillPath(this.GetCanvas().FillBrush(), path);

			if (this.GetCanvas().OutlinePen() != null)
				base.GetGraphics().DrawPath(this.GetCanvas().OutlinePen(), path);

			if (this.isAdvanced)
				this.DrawShapes(null);

			this.DrawLines(null);
			this.DrawPaths(null);

			path.Dispose();
		}

		private void PlayMapMode(nint record)
		{
			ClipRecord data = (ClipRecord)this.ReadStructure(record, typeof(ClipRecord));
			// The mapping mode value is passed to GDI unchanged.
			GdiNative.SetMapMode(this.GetCanvas().DeviceHandle(), data.Value);
		}

		private void PlayWindowOrigin(nint record)
		{
			PointData origin = ((SizeRecord)this.ReadStructure(record, typeof(SizeRecord))).Origin;
			NativePoint previousOrigin = default(NativePoint);
			// The previous window origin that GDI writes back is not used.
			GdiNative.SetWindowOrgEx(this.GetCanvas().DeviceHandle(), origin.X, origin.Y, ref previousOrigin);
		}
	}
}
