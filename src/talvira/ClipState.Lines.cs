/*
 * Strokes polylines, individual segments, paths, connected lines and ellipses with a Pen on this
 * clipping context. Each method rejects a null pen or geometry, returns early when the pen is
 * transparent or its converted options carry an empty container, and calls Render before any
 * drawing. Drawing goes to the main renderer when centerWindow is false, otherwise to every
 * glyphRuns shape; the fillParts and capSegments shapes are drawn in both cases, all with the
 * current clip bounds. DrawSegments also adds start and end caps afterwards using options built
 * from the pen color.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace talvira
{
	internal partial class ClipState : IGraphicsContext
	{
		/// <summary>
		/// Delegates to DrawSegments with spacing extension turned off.
		/// </summary>
		public void DrawPolyline(Pen pen, PointF[] points)
		{
			this.DrawSegments(pen, points, false);
		}

		/// <summary>
		/// Draws one line per consecutive pair of points, so four points give three segments; fewer
		/// than two points throws.
		/// </summary>
		public void DrawSegments(Pen pen, PointF[] points, bool extendSpacing)
		{
			if (pen == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 16));
			}
			if (points == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 16));
			}
			int count = points.Length;
			if (count < 2)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 16));
			}
			// A transparent pen draws nothing and skips Render entirely.
			if (PdfGraphicsConverter.IsPenTransparent(this, pen))
			{
				return;
			}
			IPdfWriterOptions options = PdfGraphicsConverter.ConvertPen(this, pen);
			// Only a spacing of at most 1 is widened, by the geometry width or by 0 without
			// geometry; for example spacing 1 with width 3 becomes 4.
			if (extendSpacing && options.Spacing() <= 1f)
			{
				float extra = this.geometry != null ? this.geometry.Width() : 0f;
				options.Spacing(options.Spacing() + extra);
			}
			// An empty container means there is nothing to stroke, so this returns before Render
			// is called.
			if (options != null && options.Container() != null && options.Container().Count() == 0)
			{
				return;
			}
			PointF previous = points[0];
			// Render runs once, before the first segment is drawn.
			this.Render();
			for (int i = 1; i < count; i++)
			{
				PointF current = points[i];
				// With centerWindow set and glyphRuns null or empty, no primary target receives
				// the segment, but fillParts and capSegments still do.
				if (!this.centerWindow)
				{
					this.Renderer().DrawLine(previous, current, options, this.GetClipBounds());
				}
				else if (this.glyphRuns != null && this.glyphRuns.Length != 0)
				{
					Slot[] slots = this.glyphRuns;
					for (int j = 0; j < slots.Length; j++)
					{
						slots[j].Shape().DrawLine(previous, current, options, this.GetClipBounds());
					}
				}
				if (this.fillParts != null)
				{
					Cell[] cells = this.fillParts;
					for (int j = 0; j < cells.Length; j++)
					{
						cells[j].Shape().DrawLine(previous, current, options, this.GetClipBounds());
					}
				}
				if (this.capSegments != null)
				{
					Tile[] tiles = this.capSegments;
					for (int j = 0; j < tiles.Length; j++)
					{
						tiles[j].Shape().DrawLine(previous, current, options, this.GetClipBounds());
					}
				}
				// The end of this segment becomes the start of the next, so the segments join.
				previous = current;
			}
			// Caps use fresh options holding only the pen color and default target, not the
			// converted pen options.
			IPdfWriterOptions capOptions = new ViewerSettings2();
			capOptions.Background(ColorValue.FromColor(pen.Color));
			capOptions.Target(TargetRef.Default);
			// Caps extend half the pen width from the endpoint, for example 2 for a width-4 pen.
			float halfWidth = pen.Width / 2f;
			LineCap cap = pen.EndCap;
			if (count > 1 || cap == LineCap.Round)
			{
				// The end cap is placed from the last two points; with five points these are
				// indices 3 and 4, while the start cap uses indices 0 and 1.
				this.RenderLineCaps(cap, points, count - 2, count - 1, halfWidth, capOptions);
			}
			cap = pen.StartCap;
			if (count > 1 || cap == LineCap.Round)
			{
				this.RenderLineCaps(cap, points, 0, 1, halfWidth, capOptions);
			}
		}

		/// <summary>
		/// After the same checks as the other methods, the path is handed to ApplyClip with the pen
		/// options instead of going through the per-target loops.
		/// </summary>
		public void DrawPath(Pen pen, GraphicsPath path)
		{
			if (pen == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 18));
			}
			if (path == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 18));
			}
			if (PdfGraphicsConverter.IsPenTransparent(this, pen))
			{
				return;
			}
			IPdfWriterOptions options = PdfGraphicsConverter.ConvertPen(this, pen);
			if (options != null && options.Container() != null && options.Container().Count() == 0)
			{
				return;
			}
			this.Render();
			this.ApplyClip(path, options);
		}

		/// <summary>
		/// Passes the whole point array in one call per target and adds no caps; the number of
		/// points is not checked here.
		/// </summary>
		public void DrawLines(Pen pen, PointF[] points)
		{
			if (pen == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
			}
			if (points == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
			}
			if (PdfGraphicsConverter.IsPenTransparent(this, pen))
			{
				return;
			}
			IPdfWriterOptions options = PdfGraphicsConverter.ConvertPen(this, pen);
			if (options != null && options.Container() != null && options.Container().Count() == 0)
			{
				return;
			}
			this.Render();
			if (!this.centerWindow)
			{
				this.Renderer().DrawLines(points, options, this.GetClipBounds());
			}
			else if (this.glyphRuns != null && this.glyphRuns.Length != 0)
			{
				Slot[] slots = this.glyphRuns;
				for (int i = 0; i < slots.Length; i++)
				{
					slots[i].Shape().DrawLines(points, options, this.GetClipBounds());
				}
			}
			if (this.fillParts != null)
			{
				Cell[] cells = this.fillParts;
				for (int i = 0; i < cells.Length; i++)
				{
					cells[i].Shape().DrawLines(points, options, this.GetClipBounds());
				}
			}
			if (this.capSegments != null)
			{
				Tile[] tiles = this.capSegments;
				for (int i = 0; i < tiles.Length; i++)
				{
					tiles[i].Shape().DrawLines(points, options, this.GetClipBounds());
				}
			}
		}

		/// <summary>
		/// Only the pen is checked for null; the offsets are negated before use, so offsets (5, -2)
		/// reach the renderers as (-5, 2).
		/// </summary>
		public void DrawEllipse(Pen pen, RectangleF bounds, float offsetX, float offsetY)
		{
			if (pen == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));
			}
			offsetX *= -1f;
			offsetY *= -1f;
			if (PdfGraphicsConverter.IsPenTransparent(this, pen))
			{
				return;
			}
			IPdfWriterOptions options = PdfGraphicsConverter.ConvertPen(this, pen);
			if (options != null && options.Container() != null && options.Container().Count() == 0)
			{
				return;
			}
			this.Render();
			if (!this.centerWindow)
			{
				this.Renderer().DrawEllipse(bounds, offsetX, offsetY, options, this.GetClipBounds());
			}
			else if (this.glyphRuns != null && this.glyphRuns.Length != 0)
			{
				Slot[] slots = this.glyphRuns;
				for (int i = 0; i < slots.Length; i++)
				{
					slots[i].Shape().DrawEllipse(bounds, offsetX, offsetY, options, this.GetClipBounds());
				}
			}
			if (this.fillParts != null)
			{
				Cell[] cells = this.fillParts;
				for (int i = 0; i < cells.Length; i++)
				{
					cells[i].Shape().DrawEllipse(bounds, offsetX, offsetY, options, this.GetClipBounds());
				}
			}
			if (this.capSegments != null)
			{
				Tile[] tiles = this.capSegments;
				for (int i = 0; i < tiles.Length; i++)
				{
					tiles[i].Shape().DrawEllipse(bounds, offsetX, offsetY, options, this.GetClipBounds());
				}
			}
		}
	}
}
