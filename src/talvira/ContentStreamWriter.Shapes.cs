/*
 * Shape drawing for the content stream writer. Overloads for paths, lines, rectangles, circles,
 * dots and text turn their arguments into points, rectangles or a bounding box and pass them to a
 * few full methods. DrawLineFull and DrawRectangleFull first offer the shape to RenderSpan or
 * RenderRectangle and stop if that returns true. Otherwise they may write clip setup, round and
 * then transform the coordinates, write the geometry between DrawContent and DrawBorder, and end
 * with Flush. Circles become a bounding box passed to LayoutLines, and the short overloads supply
 * null options and an empty clip.
 */
using System;
using System.Drawing;
namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		public void DrawShape(float x, float y, Triangle2[] segments, IPdfWriterOptions options)
		{
			// A null segment array is rejected before any output is written; an empty array is not
			// checked here and goes on to DrawPathSegments.
			if (segments == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("Nq_b", 9));
			}
			this.DrawPathSegments(new PointF(x, y), segments, options, RectangleF.Empty);
		}
		public void DrawShapeClipped(float x, float y, Triangle2[] segments, RectangleF clip)
		{
			if (segments == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("Nq_b", 9));
			}
			// Options are passed as null here, so only the clip rectangle is given to the path
			// drawing.
			this.DrawPathSegments(new PointF(x, y), segments, null, clip);
		}
		public void DrawShapeWithBounds(float x, float y, Triangle2[] segments, IPdfWriterOptions options, RectangleF clip)
		{
			if (segments == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("Nq_b", 10));
			}
			this.DrawPathSegments(new PointF(x, y), segments, options, clip);
		}
		public void DrawLine(PointF start, PointF end)
		{
			this.DrawLineFull(start, end, null, RectangleF.Empty);
		}
		public void DrawLineStyled(PointF start, PointF end, IPdfWriterOptions options)
		{
			this.DrawLineFull(start, end, options, RectangleF.Empty);
		}
		public void DrawLineFull(PointF start, PointF end, IPdfWriterOptions options, RectangleF clip)
		{
			// If RenderSpan returns true, it has handled the line, and nothing below runs, not
			// even the final Flush.
			if (this.RenderSpan(start, end, options, clip))
			{
				return;
			}
			// The same visibility check is made again after the geometry, so the clip setup
			// written here is matched by the ProcessSegment call below only when both checks give
			// the same answer.
			if (this.IsVisibleIn(clip, options))
			{
				this.WriteRectangle(options, clip);
				this.WriteLayout(options, clip);
			}
			// Rounding comes before the transform, so the transform works on rounded input
			// coordinates.
			start = this.RoundPoint(start);
			end = this.RoundPoint(end);
			start = this.TransformPointF(start);
			end = this.TransformPointF(end);
			this.DrawContent(options);
			// The start point goes through WritePointRelative and the end point through
			// WritePoint, giving a two-point segment between DrawContent and DrawBorder.
			this.WritePointRelative(start);
			this.WritePoint(end);
			this.DrawBorder(options);
			if (this.IsVisibleIn(clip, options))
			{
				this.ProcessSegment(options);
			}
			this.Flush();
		}
		public void DrawLineCoords(float x1, float y1, float x2, float y2)
		{
			PointF start = new PointF(x1, y1);
			PointF end = new PointF(x2, y2);
			this.DrawLineFull(start, end, null, RectangleF.Empty);
		}
		public void DrawLineCoordsStyled(float x1, float y1, float x2, float y2, IPdfWriterOptions options)
		{
			PointF start = new PointF(x1, y1);
			PointF end = new PointF(x2, y2);
			this.DrawLineFull(start, end, options, RectangleF.Empty);
		}
		public void DrawLineCoordsFull(float x1, float y1, float x2, float y2, IPdfWriterOptions options, RectangleF clip)
		{
			PointF start = new PointF(x1, y1);
			PointF end = new PointF(x2, y2);
			this.DrawLineFull(start, end, options, clip);
		}
		public void DrawRectangleCoords(float x, float y, float width, float height)
		{
			this.DrawRectangleCoordsFull(x, y, width, height, null, RectangleF.Empty);
		}
		public void DrawRectangleCoordsStyled(float x, float y, float width, float height, IPdfWriterOptions options)
		{
			this.DrawRectangleCoordsFull(x, y, width, height, options, RectangleF.Empty);
		}
		public void DrawRectangleCoordsFull(float x, float y, float width, float height, IPdfWriterOptions options, RectangleF clip)
		{
			this.DrawRectangleFull(new RectangleF(x, y, width, height), options, clip);
		}
		public void DrawRectangleBox(RectangleF rect)
		{
			this.DrawRectangleFull(rect, null, RectangleF.Empty);
		}
		public void DrawRectangleBoxStyled(RectangleF rect, IPdfWriterOptions options)
		{
			this.DrawRectangleFull(rect, options, RectangleF.Empty);
		}
		public void DrawRectangleFull(RectangleF rect, IPdfWriterOptions options, RectangleF clip)
		{
			// Only a width of exactly zero returns early; a zero height or a negative width still
			// goes on to be drawn.
			if (rect.Width == 0f)
			{
				return;
			}
			if (this.RenderRectangle(rect, options, clip))
			{
				return;
			}
			// When options are given and Spacing returns exactly 0, PaintClipped takes the
			// rectangle, and none of the clip, paint, rounding or Flush steps below run.
			if (options != null && options.Spacing() == 0f)
			{
				this.PaintClipped(rect, options);
				return;
			}
			// Visibility is computed once and reused for both the setup and the closing
			// ProcessSegment, so the two always match here, unlike in DrawLineFull, which checks
			// twice.
			bool visible = this.IsVisibleIn(clip, options);
			if (visible)
			{
				this.WriteRectangle(options, clip);
				this.WriteLayout(options, clip);
			}
			// PaintElement receives the rectangle before rounding and transforming, while
			// WriteRectangleOperator receives the rounded and transformed one.
			this.PaintElement(options, rect);
			rect = this.RoundRectangle(rect);
			rect = this.TransformRectangle(rect);
			this.DrawContent(options);
			this.WriteRectangleOperator(rect);
			this.DrawBorder(options);
			if (visible)
			{
				this.ProcessSegment(options);
			}
			this.Flush();
		}
		public void DrawSizedRect(PointF location, SizeF size)
		{
			// This overload goes through DrawRectangleBoxStyled rather than DrawSizedRectFull, but
			// both paths end in DrawRectangleFull with null options and an empty clip.
			this.DrawRectangleBoxStyled(new RectangleF(location, size), null);
		}
		public void DrawSizedRectStyled(PointF location, SizeF size, IPdfWriterOptions options)
		{
			this.DrawSizedRectFull(location, size, options, RectangleF.Empty);
		}
		public void DrawSizedRectFull(PointF location, SizeF size, IPdfWriterOptions options, RectangleF clip)
		{
			this.DrawRectangleFull(new RectangleF(location, size), options, clip);
		}
		public void DrawCircleAt(PointF center, float radius, float extraX, float extraY)
		{
			this.DrawCircleFull(center, radius, extraX, extraY, null, RectangleF.Empty);
		}
		public void DrawCircleStyled(PointF center, float radius, float extraX, float extraY, IPdfWriterOptions options)
		{
			this.DrawCircleFull(center, radius, extraX, extraY, options, RectangleF.Empty);
		}
		public void DrawCircleFull(PointF center, float radius, float extraX, float extraY, IPdfWriterOptions options, RectangleF clip)
		{
			if (this.RenderLine(center, radius, extraX, extraY, options, clip))
			{
				return;
			}
			RectangleF bounds = RectangleF.Empty;
			// The box grows by extraX on the left and right and by extraY on the top and bottom.
			// For center (10, 20), radius 5, extraX 2 and extraY 0, it is X 3, Y 15, width 14,
			// height 10.
			bounds.X = center.X - radius - extraX;
			bounds.Y = center.Y - radius - extraY;
			bounds.Width = 2f * (radius + extraX);
			bounds.Height = 2f * (radius + extraY);
			// Angles 0 and 360 are passed, covering a full turn of the box.
			this.LayoutLines(bounds, 0f, 360f, options, clip);
		}
		public void DrawEllipseAt(float x, float y, float radius, float extraX, float extraY)
		{
			PointF center = new PointF(x, y);
			this.DrawCircleFull(center, radius, extraX, extraY, null, RectangleF.Empty);
		}
		public void DrawEllipseStyled(float x, float y, float radius, float extraX, float extraY, IPdfWriterOptions options)
		{
			PointF center = new PointF(x, y);
			this.DrawCircleFull(center, radius, extraX, extraY, options, RectangleF.Empty);
		}
		public void DrawEllipseFull(float x, float y, float radius, float extraX, float extraY, IPdfWriterOptions options, RectangleF clip)
		{
			PointF center = new PointF(x, y);
			this.DrawCircleFull(center, radius, extraX, extraY, options, clip);
		}
		public void DrawDot(PointF center, float radius)
		{
			// A dot is drawn through DrawDiscCoords, DrawDotFull, DrawEllipseFull and then
			// DrawCircleFull. Along the way, extraX and extraY are set to 0, so the bounding box
			// is a square with sides twice the radius.
			this.DrawDiscCoords(center.X, center.Y, radius);
		}
		public void DrawDotStyled(PointF center, float radius, IPdfWriterOptions options)
		{
			this.DrawDotFull(center, radius, options, RectangleF.Empty);
		}
		public void DrawDotFull(PointF center, float radius, IPdfWriterOptions options, RectangleF clip)
		{
			this.DrawEllipseFull(center.X, center.Y, radius, 0f, 0f, options, clip);
		}
		public void DrawDiscCoords(float x, float y, float radius)
		{
			PointF center = new PointF(x, y);
			this.DrawDotFull(center, radius, null, RectangleF.Empty);
		}
		public void DrawDiscCoordsStyled(float x, float y, float radius, IPdfWriterOptions options)
		{
			PointF center = new PointF(x, y);
			this.DrawDotFull(center, radius, options, RectangleF.Empty);
		}
		public void DrawDiscCoordsFull(float x, float y, float radius, IPdfWriterOptions options, RectangleF clip)
		{
			PointF center = new PointF(x, y);
			this.DrawDotFull(center, radius, options, clip);
		}
		public IImageItem CreateText(PointF location, string text)
		{
			// Null and empty text are rejected by separate checks that make the same DecryptString
			// call; text that is only whitespace passes both.
			if (text == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("Nq_b", 8));
			}
			if (text == string.Empty)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("Nq_b", 8));
			}
			// An empty size, null options and an empty clip are passed, and the item returned by
			// DrawTextCore goes straight back to the caller.
			return this.DrawTextCore(location, text, SizeF.Empty, null, RectangleF.Empty);
		}
	}
}
