/*
 * Replays recorded drawing records, read from unmanaged memory at a record pointer, onto the
 * current graphics target. The records are an image transfer with a blend mode and two kinds of
 * Bézier curve. Each method reads its structure and converts its coordinates, then may stop early
 * or append to an open path. Otherwise it works out a page rectangle and skips the record if the
 * context's resources report that area as hidden. It then hands overlapping items from the
 * context's catalog, trailer and info collections to DrawShapes, DrawLines and DrawPaths, draws,
 * and calls those three again with null.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal partial class PathRenderer : GraphicsHandleBase
	{
		/// <summary>
		/// Reads a ShapeRecord and draws its source rectangle into its destination rectangle, using
		/// bitmap bits stored inside the record when the canvas has no surface.
		/// </summary>
		private void PlayAlphaBlend(IntPtr recordPointer)
		{
			ShapeRecord record = (ShapeRecord)ReadStructure(recordPointer, typeof(ShapeRecord));
			// Unless the NoSizeElements action is set, a record whose ᜀ reports a negative ᜋ() or
			// ᜊ() is dropped without drawing.
			if (!this.context.Actions().NoSizeElements)
			{
				if (record.ᜀ.ᜋ() < 0 || record.ᜀ.ᜊ() < 0)
				{
					return;
				}
			}
			if (this.GetCanvas().Surface() == null)
			{
				// The bits lie inside the record, at ᜋ bytes from its start less two ints. For
				// example, with ᜋ = 100 and a four-byte IntSize, they begin 92 bytes past
				// recordPointer.
				int bitsOffset = record.ᜋ;
				bitsOffset -= 2 * GraphicsHandleBase.IntSize;
				nint bitsPointer = new IntPtr(recordPointer.ToInt64() + bitsOffset);
				_ = (BitmapHeader)ReadStructure(bitsPointer, typeof(BitmapHeader));
				int imageFormat = record.ᜍ;
				uint imageFlags = (uint)record.ᜎ;
				Rectangle sourceRect = new Rectangle(record.ᜆ, record.ᜇ, record.ᜏ, record.ᜐ);
				Rectangle destinationRect = new Rectangle(record.ᜁ, record.ᜂ, record.ᜃ, record.ᜄ);
				// Both rectangles go through TransformRectangle, and Rectangle.Truncate then drops
				// the fractional parts, so the bitmap path works in whole units.
				destinationRect = Rectangle.Truncate(this.TransformRectangle(destinationRect));
				sourceRect = Rectangle.Truncate(this.TransformRectangle(sourceRect));
				this.RenderGlyphsWithBitmap(imageFormat, imageFlags, recordPointer, bitsPointer, destinationRect, sourceRect, (BlendMode)(uint)record.ᜅ, record.ᜊ, true, (Bitmap)null, false);
				return;
			}
			// With a surface present, each source and destination component is converted
			// separately, as positions with ConvertX/ConvertY and as sizes with
			// ConvertWidth/ConvertHeight.
			RectangleF source = Rectangle.Empty;
			source.X = this.ConvertX((float)record.ᜆ);
			source.Y = this.ConvertY((float)record.ᜇ);
			source.Width = this.ConvertWidth((float)record.ᜏ);
			source.Height = this.ConvertHeight((float)record.ᜐ);
			RectangleF destination = Rectangle.Empty;
			destination.X = this.ConvertX((float)record.ᜁ);
			destination.Y = this.ConvertY((float)record.ᜂ);
			destination.Width = this.ConvertWidth((float)record.ᜃ);
			destination.Height = this.ConvertHeight((float)record.ᜄ);
			bool hidden = false;
			// The hidden-area test runs only when the resources report a positive count.
			// Rotation() is added to every Y passed to the context lookups.
			if (this.context.Resources().ᜁ() > 0)
			{
				hidden = this.context.Resources().ᜂ(destination.X, this.context.Rotation() + destination.Y, destination.Width, destination.Height);
			}
			if (hidden)
			{
				return;
			}
			// Catalog items are fetched by vertical band only, from destination.Y over
			// destination.Height, and only when isAdvanced is set.
			if (isAdvanced)
			{
				Slot[] slots = this.context.Catalog().ᜁ((double)(this.context.Rotation() + destination.Y), this.context.Actions().PageIndex, (double)destination.Height);
				this.DrawShapes(slots);
			}
			if (this.context.Trailer().ᜂ() > 0)
			{
				Cell[] cells = this.context.Trailer().ᜂ(this.context.Actions().PageIndex, (double)destination.X, (double)(this.context.Rotation() + destination.Y), (double)destination.Width, (double)destination.Height);
				this.DrawLines(cells);
			}
			if (this.context.Info().ᜂ() > 0)
			{
				Tile[] tiles = this.context.Info().ᜂ(this.context.Actions().PageIndex, (double)destination.X, (double)(this.context.Rotation() + destination.Y), (double)destination.Width, (double)destination.Height);
				this.DrawPaths(tiles);
			}
			// The converted rectangles and the canvas page unit go to adl, which draws the
			// surface.
			base.GetGraphics().adl(this.GetCanvas().Surface(), destination, source, this.GetCanvas().Canvas().PageUnit);
			// Each set-up call made before the draw is paired with a null call after it.
			if (isAdvanced)
			{
				this.DrawShapes((Slot[])null);
			}
			this.DrawLines((Cell[])null);
			this.DrawPaths((Tile[])null);
		}

		/// <summary>
		/// Reads a GlyphCurve record and either adds its points as Béziers to the open path or
		/// strokes them with the outline pen.
		/// </summary>
		private void PlayPolyBezier(nint recordPointer)
		{
			GlyphCurve record = default(GlyphCurve);
			record = (GlyphCurve)this.WriteStructure(recordPointer, (ValueType)record);
			PointF[] points = this.ToPointFArrayFromPoints(record.ᜂ);
			// While a path is open, the curve becomes part of that path and is not drawn here.
			if (this.GetCanvas().HasPath())
			{
				this.GetCanvas().CurrentPath().AddBeziers(points);
				return;
			}
			// With no path and no outline pen, the record has no visible effect.
			if (this.GetCanvas().OutlinePen() == null)
			{
				return;
			}
			// The bounds start with right and bottom at 0 rather than float.MinValue. For points
			// (-5,-3) and (-1,-2), left is -5 and right stays 0, so the width is 5. With no
			// points, the width is 0 - float.MaxValue.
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
			RectangleF rect = new RectangleF(left, top, right - left, bottom - top);
			bool hidden = false;
			if (this.context.Resources().ᜁ() > 0)
			{
				hidden = this.context.Resources().ᜂ(rect.X, this.context.Rotation() + rect.Y, rect.Width, rect.Height);
			}
			if (hidden)
			{
				return;
			}
			if (isAdvanced)
			{
				// Unlike the rectangle bottom, this Y extent starts fresh for the catalog query,
				// which takes a start Y and a height rather than a rectangle.
				float minY = float.MaxValue;
				float maxY = 0f;
				for (int i = 0; i < points.Length; i++)
				{
					PointF point = points[i];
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
				Slot[] slots = this.context.Catalog().ᜁ((double)(this.context.Rotation() + minY), this.context.Actions().PageIndex, (double)height);
				this.DrawShapes(slots);
			}
			if (this.context.Trailer().ᜂ() > 0)
			{
				Cell[] cells = this.context.Trailer().ᜂ(this.context.Actions().PageIndex, (double)rect.X, (double)(this.context.Rotation() + rect.Y), (double)rect.Width, (double)rect.Height);
				this.DrawLines(cells);
			}
			if (this.context.Info().ᜂ() > 0)
			{
				Tile[] tiles = this.context.Info().ᜂ(this.context.Actions().PageIndex, (double)rect.X, (double)(this.context.Rotation() + rect.Y), (double)rect.Width, (double)rect.Height);
				this.DrawPaths(tiles);
			}
			// adh strokes the same converted points that were measured above.
			base.GetGraphics().adh(this.GetCanvas().OutlinePen(), points);
			if (isAdvanced)
			{
				this.DrawShapes((Slot[])null);
			}
			this.DrawLines((Cell[])null);
			this.DrawPaths((Tile[])null);
		}

		/// <summary>
		/// Matches PlayPolyBezier, except that it reads a BezierRecord and converts its points with
		/// ToPointFArray.
		/// </summary>
		private void PlayPolyBezier16(nint recordPointer)
		{
			BezierRecord record = default(BezierRecord);
			record = (BezierRecord)this.WriteStructure(recordPointer, (ValueType)record);
			PointF[] points = this.ToPointFArray(record.ᜂ);
			if (this.GetCanvas().HasPath())
			{
				this.GetCanvas().CurrentPath().AddBeziers(points);
				return;
			}
			if (this.GetCanvas().OutlinePen() == null)
			{
				return;
			}
			// The same bounding rule applies here, with right and bottom starting at 0.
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
			RectangleF rect = new RectangleF(left, top, right - left, bottom - top);
			bool hidden = false;
			if (this.context.Resources().ᜁ() > 0)
			{
				hidden = this.context.Resources().ᜂ(rect.X, this.context.Rotation() + rect.Y, rect.Width, rect.Height);
			}
			if (hidden)
			{
				return;
			}
			// The catalog band again runs from the smallest Y over the Y extent, offset by
			// Rotation().
			if (isAdvanced)
			{
				float minY = float.MaxValue;
				float maxY = 0f;
				for (int i = 0; i < points.Length; i++)
				{
					PointF point = points[i];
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
				Slot[] slots = this.context.Catalog().ᜁ((double)(this.context.Rotation() + minY), this.context.Actions().PageIndex, (double)height);
				this.DrawShapes(slots);
			}
			if (this.context.Trailer().ᜂ() > 0)
			{
				Cell[] cells = this.context.Trailer().ᜂ(this.context.Actions().PageIndex, (double)rect.X, (double)(this.context.Rotation() + rect.Y), (double)rect.Width, (double)rect.Height);
				this.DrawLines(cells);
			}
			if (this.context.Info().ᜂ() > 0)
			{
				Tile[] tiles = this.context.Info().ᜂ(this.context.Actions().PageIndex, (double)rect.X, (double)(this.context.Rotation() + rect.Y), (double)rect.Width, (double)rect.Height);
				this.DrawPaths(tiles);
			}
			// Strokes the curve with the outline pen; the three null calls that follow undo the
			// set-up made before it.
			base.GetGraphics().adh(this.GetCanvas().OutlinePen(), points);
			if (isAdvanced)
			{
				this.DrawShapes((Slot[])null);
			}
			this.DrawLines((Cell[])null);
			this.DrawPaths((Tile[])null);
		}
	}
}
