/*
 * Turns drawing requests into content-stream output for the partial ContentStreamWriter. DrawPath
 * is the main entry: it checks its point and type arrays, writes option-driven state, then the
 * path points, then the painting step, and ends with Flush. CalculateArcPoints splits an
 * elliptical arc into cubic Bézier segments of at most 90 degrees each, and DrawCurveSegment
 * writes one such segment. MeasureTextWidth adjusts a given width for character spacing, word
 * spacing and horizontal scaling taken from the options. Several helpers fall back to the writer's
 * bounds or page values when an argument is empty or absent.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using EvoPdf;

namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		private void DrawContent(IPdfWriterOptions options)
		{
			// A null options still reaches WriteStrokePath, with both colours replaced by
			// ColorValue.DefaultValue.
			if (options != null)
			{
				this.WriteStrokePath(options.Foreground(), options.Background(), options);
				return;
			}
			this.WriteStrokePath(ColorValue.DefaultValue, ColorValue.DefaultValue, options);
		}

		private void DrawBorder(IPdfWriterOptions options)
		{
			// Same fallback as DrawContent: null options gives default colours for both arguments.
			if (options != null)
			{
				this.WriteFillPath(options.Foreground(), options.Background(), options);
				return;
			}
			this.WriteFillPath(ColorValue.DefaultValue, ColorValue.DefaultValue, options);
		}

		private void DrawQuad(PointF start, PointF control1, PointF control2, PointF end, IPdfWriterOptions options)
		{
			this.DrawCurveSegment(start.X, start.Y, control1.X, control1.Y, control2.X, control2.Y, end.X, end.Y, options);
		}

		private void DrawCurveSegment(float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3, IPdfWriterOptions options)
		{
			// The start point is written first, then the optional count, then the three remaining
			// curve points; Flush closes the segment.
			this.WriteOffset(x0, y0);
			if (options != null)
			{
				this.WriteIntValue(options.Count());
			}
			this.WriteCurveOperands(x1, y1, x2, y2, x3, y3);
			this.Flush();
		}

		/// <summary>
		/// Returns one float[8] per segment, holding start point, two control points and end point
		/// as x,y pairs.
		/// </summary>
		private ArrayList CalculateArcPoints(float x1, float y1, float x2, float y2, float startAngle, float sweepAngle)
		{
			float sweep = sweepAngle;
			ArrayList curves = new ArrayList();
			if (x1 > x2)
			{
				float swap = x1;
				x1 = x2;
				x2 = swap;
			}
			// After these swaps x1 <= x2 and y1 >= y2, so radiusX is never negative and radiusY is
			// never positive; subtracting radiusY times a sine then moves points toward larger y
			// as the sine grows.
			if (y2 > y1)
			{
				float swap = y1;
				y1 = y2;
				y2 = swap;
			}
			float segmentSweep;
			int segmentCount;
			// A sweep of 270 gives 3 segments of 90; a sweep of -200 gives ceil(200/90) = 3
			// segments of about -66.67, so no segment exceeds 90 degrees.
			if (Math.Abs(sweep) <= 90f)
			{
				segmentSweep = sweep;
				segmentCount = 1;
			}
			else
			{
				segmentCount = (int)Math.Ceiling((double)(Math.Abs(sweep) / 90f));
				segmentSweep = sweep / segmentCount;
			}
			float centerX = (x1 + x2) / 2f;
			float centerY = (y1 + y2) / 2f;
			float radiusX = (x2 - x1) / 2f;
			float radiusY = (y2 - y1) / 2f;
			// The factor is pi/360, so halfSweep is half the segment angle in radians.
			float halfSweep = segmentSweep * 0.008726646f;
			// This is 4/3 * tan(segment/4), the usual control-point distance for a Bézier arc; for
			// a 90-degree segment it is about 0.5523.
			float kappa = (float)Math.Abs(1.3333333730697632 * (1.0 - Math.Cos((double)halfSweep)) / Math.Sin((double)halfSweep));
			for (int i = 0; i < segmentCount; i++)
			{
				// The factor is pi/180, turning degrees into radians.
				float angleStart = (startAngle + i * segmentSweep) * 0.017453292f;
				float angleEnd = (startAngle + (i + 1) * segmentSweep) * 0.017453292f;
				float sinStart = (float)Math.Sin((double)angleStart);
				float sinEnd = (float)Math.Sin((double)angleEnd);
				float cosStart = (float)Math.Cos((double)angleStart);
				float cosEnd = (float)Math.Cos((double)angleEnd);
				float[] points;
				// kappa is taken as an absolute value, so for a negative sweep the signs of the
				// control offsets are flipped here instead.
				if (segmentSweep > 0f)
				{
					points = new float[]
					{
						centerX + radiusX * cosStart,
						centerY - radiusY * sinStart,
						centerX + radiusX * (cosStart - kappa * sinStart),
						centerY - radiusY * (sinStart + kappa * cosStart),
						centerX + radiusX * (cosEnd + kappa * sinEnd),
						centerY - radiusY * (sinEnd - kappa * cosEnd),
						centerX + radiusX * cosEnd,
						centerY - radiusY * sinEnd
					};
				}
				else
				{
					points = new float[]
					{
						centerX + radiusX * cosStart,
						centerY - radiusY * sinStart,
						centerX + radiusX * (cosStart + kappa * sinStart),
						centerY - radiusY * (sinStart - kappa * cosStart),
						centerX + radiusX * (cosEnd - kappa * sinEnd),
						centerY - radiusY * (sinEnd + kappa * cosEnd),
						centerX + radiusX * cosEnd,
						centerY - radiusY * sinEnd
					};
				}
				curves.Add(points);
			}
			return curves;
		}

		private RectangleF ClipRectangle(RectangleF rectangle)
		{
			RectangleF empty = RectangleF.Empty;
			// An empty rectangle is replaced by the writer's bounds, unless those are empty too.
			if (GetBounds() != empty && rectangle == empty)
			{
				return GetBounds();
			}
			return rectangle;
		}

		private bool HasContentArea(RectangleF rectangle)
		{
			RectangleF empty = RectangleF.Empty;
			// True when either the writer's bounds or the given rectangle is non-empty.
			if (!(GetBounds() != empty))
			{
				return rectangle != empty;
			}
			return true;
		}

		private bool IsVisibleIn(RectangleF rectangle, IPdfWriterOptions options)
		{
			if (!this.HasContentArea(rectangle))
			{
				// With no content area, non-null options alone count as visible.
				return options != null;
			}
			return true;
		}

		private float AdjustForScrollbar(float value)
		{
			if (!this.HasSubscriber())
			{
				return value;
			}
			return value - GetPageTop();
		}

		private float MeasureTextWidth(string text, float width, ActionSet font, IPdfWriterOptions options)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 3));
			}
			float result = width;
			if (options == null)
			{
				return (float)Math.Round((double)result, 3);
			}
			// Example, if Depth and Height round to 1 and 2: "a b c" (5 chars, 2 spaces) adds 4*1
			// for characters and 2*2 for spaces, +8; with an embedded glyph font the spaces are
			// left out of the character count, (5-1-2)*1 + 4 = +6.
			if (options.Depth() != 0f)
			{
				int spaceCount = 0;
				if (options.Height() != 0f)
				{
					spaceCount = this.CountOccurrences(text, ' ');
				}
				if ((font as SynchronizedFont).GetGlyphFont() is EmbeddedFont)
				{
					float spacing = (text.Length - 1 - spaceCount) * this.RoundValue(options.Depth());
					if (spacing > 0f)
					{
						result += spacing;
					}
				}
				else
				{
					result += (text.Length - 1) * this.RoundValue(options.Depth());
				}
			}
			if (options.Height() != 0f)
			{
				int wordCount = this.CountOccurrences(text, ' ');
				result += wordCount * this.RoundValue(options.Height());
			}
			// An Offset of 50, when it differs from the default index, halves the result.
			if (options.Offset() != ViewerSettings2.DefaultIndex())
			{
				result *= options.Offset() / 100f;
			}
			return (float)Math.Round((double)result, 3);
		}

		private int CountOccurrences(string text, char character)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 9));
			}
			int count = 0;
			int index = 0;
			while (true)
			{
				// Counting resumes one past each hit; an empty string returns 0 because IndexOf
				// gives -1.
				index = text.IndexOf(character, index);
				if (index == -1)
				{
					return count;
				}
				count++;
				index++;
				if (index == text.Length)
				{
					return count;
				}
			}
		}

		private float GetFreeHeight(IPlaceableElement element)
		{
			return GetPageHeight() - (this.context.Top() + this.context.Bottom());
		}

		private PageItem CreateLine(PageBox pageBox, RectangleF bounds)
		{
			if (pageBox == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			}
			PageItem item = document.CreatePageItem(bounds);
			item.Mode(pageBox.Mode());
			return item;
		}

		private PointF ToLocalPoint(PointF point, RectangleF bounds, PageBox pageBox)
		{
			float pageTop = GetPageHeight() - GetPageRight();
			float distance = pageTop - bounds.Location.Y;
			// Example: page height 800 and page right 0 give 800; bounds Y 100 gives distance 700;
			// a box height of 300 gives pageIndex 2, so y becomes 700 - 600 = 100, then the box
			// origin Y is subtracted.
			int pageIndex = (int)(distance / pageBox.Size().Height);
			float currentTop = GetPageHeight() - GetPageRight();
			float y = currentTop - bounds.Location.Y - pageIndex * pageBox.Size().Height;
			y -= pageBox.Origin().Y;
			point.Y = y;
			point.X = point.X - pageBox.Origin().X + GetPageLeft();
			return point;
		}

		internal void DrawPath(PointF[] points, PathPointType[] types, IPdfWriterOptions options, RectangleF clip, RectangleF bounds)
		{
			if (points == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			}
			if (types == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			}
			// Every point needs a matching type, so the arrays must be the same length.
			if (points.Length != types.Length)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			}
			// Option state and the clip are written before the points, and DrawBorder and
			// ProcessSegment come after them, so painting applies to the path just appended.
			this.WriteRectangle(options, bounds);
			this.WriteLayout(options, bounds);
			this.PaintElement(options, clip);
			this.DrawContent(options);
			this.AppendPath(points, types);
			this.DrawBorder(options);
			this.ProcessSegment(options);
			this.Flush();
		}

		internal void WriteContent(IPdfWriterOptions options, ColorValue color)
		{
			this.AppendOperator(options, color, GetLabelText());
		}

		internal void WriteBody(IPdfWriterOptions options, ColorValue color)
		{
			this.WriteElement(options, color, GetLabelText());
		}

		internal void AppendOperator(IPdfWriterOptions options, ColorValue color, StringBuilder builder)
		{
			if (builder == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 12));
			}
			// Null options or an unset colour writes nothing and returns without error.
			if (options == null || color.IsUnset)
			{
				return;
			}
			// FitWidth zoom forces a round line cap into options; otherwise a non-default document
			// line cap is copied in, so this call can change the options it is given.
			if (document.GetZoomMode() == ZoomMode2.FitWidth)
			{
				options.Font(LineCapStyle2.Round);
			}
			else if (document.GetLineCapStyle() != default(LineCapStyle2))
			{
				options.Font(document.GetLineCapStyle());
			}
			// The formatted colour is followed by a newline so the next operator starts on its own
			// line.
			string colorText = color.FormatAs(options.Font(), true);
			this.AppendText(colorText, builder);
			this.AppendText("\n", builder);
		}
	}
}
