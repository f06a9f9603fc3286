/*
 * Three handlers each read a shape record from a native pointer, move its rectangle and points
 * into device space, and build a rounded rectangle, a chord or a pie. When the canvas already
 * holds an open path, the shape is only appended to that path. Otherwise the handler tests the
 * shape's bounds against context.Resources(), which can cancel drawing. If drawing goes ahead, it
 * passes the context's collections for that area to DrawShapes, DrawLines and DrawPaths, draws
 * with the canvas brush and pen, and then calls the same three methods again with null. Every
 * bounds Y value is offset by context.Rotation() before these queries.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace talvira
{
	internal partial class PathRenderer:GraphicsHandleBase
	{
		private void RenderRoundedRectangle(IntPtr recordPtr)
		{
			RoundedShape shape = (RoundedShape)ReadStructure(recordPtr, typeof(RoundedShape));
			float radiusX = shape.ᜁ.ᜀ / 2f;
			float radiusY = shape.ᜁ.ᜁ / 2f;
			RectangleF rect = RectangleConverter.ᜉ(shape.ᜀ);
			GraphicsPath path = new GraphicsPath();
			radiusX = ConvertWidth(radiusX);
			radiusY = ConvertHeight(radiusY);
			rect = TransformRectangle(rect);

			// The outline starts on the left edge and goes up, then takes the corners in the order
			// top-left, top-right, bottom-right and bottom-left, joined by straight edges. With
			// rect (0,0,100,50) and radii 10 and 5, this line runs from (0,45) to (0,5), and the
			// first corner box is (0,0,20,10).
			path.AddLine(rect.X, rect.Bottom - radiusY, rect.X, rect.Y + radiusY);
			RectangleF corner = RectangleF.Empty;
			corner.Location = rect.Location;
			// The corner box uses the full stored size converted, which is twice the radius, so
			// each 90 degree arc spans exactly one radius in each direction.
			corner.Width = ConvertWidth(shape.ᜁ.ᜀ);
			corner.Height = ConvertHeight(shape.ᜁ.ᜁ);
			path.AddArc(corner, 180f, 90f);

			path.AddLine(rect.X + radiusX, rect.Y, rect.Right - radiusX, rect.Y);
			corner.X = rect.Right - corner.Width;
			corner.Y = rect.Y;
			path.AddArc(corner, -90f, 90f);

			path.AddLine(rect.Right, rect.Y + radiusY, rect.Right, rect.Bottom - radiusY);
			corner.X = rect.Right - corner.Width;
			corner.Y = rect.Bottom - corner.Height;
			path.AddArc(corner, 0f, 90f);

			path.AddLine(rect.Right - radiusX, rect.Bottom, rect.X + radiusX, rect.Bottom);
			corner.X = rect.X;
			corner.Y = rect.Bottom - corner.Height;
			path.AddArc(corner, 90f, 90f);

			if (GetCanvas().HasPath())
			{
				GetCanvas().CurrentPath().AddPath(path, false);
			}
			else
			{
				// The bounds include the current world transform of the graphics, so the region
				// queries below see where the shape lands on the page.
				RectangleF bounds = path.GetBounds(GetGraphics().Transform);
				bool skip = false;
				// The skip test runs only when the count is positive. With a zero count the shape
				// is always drawn.
				if (context.Resources().ᜁ() > 0)
				{
					skip = context.Resources().ᜂ(bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
				}
				if (!skip)
				{
					if (isAdvanced)
					{
						RectangleF shapeBounds = path.GetBounds(GetGraphics().Transform);
						Slot[] slots = context.Catalog().ᜁ(context.Rotation() + shapeBounds.Y, context.Actions().PageIndex, shapeBounds.Height);
						DrawShapes(slots);
					}
					if (context.Trailer().ᜂ() > 0)
					{
						Cell[] cells = context.Trailer().ᜂ(context.Actions().PageIndex, bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
						DrawLines(cells);
					}
					if (context.Info().ᜂ() > 0)
					{
						Tile[] tiles = context.Info().ᜂ(context.Actions().PageIndex, bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
						DrawPaths(tiles);
					}
					// The brush is used only when the context is also Editable. The pen is used
					// whenever one is set.
					if (GetCanvas().FillBrush() != null && context.Editable())
					{
						base.GetGraphics().ឍ(GetCanvas().FillBrush(), path);
					}
					if (GetCanvas().OutlinePen() != null)
					{
						base.GetGraphics().ង(GetCanvas().OutlinePen(), path);
					}
					// These null calls come after the shape has been drawn and match the calls
					// made with query results above.
					if (isAdvanced)
					{
						DrawShapes(null);
					}
					DrawLines(null);
					DrawPaths(null);
				}
			}
			// The path is disposed on both branches, after it has been appended or drawn.
			path.Dispose();
		}
		
		private void RenderChord(IntPtr recordPtr)
		{
			ArcShape shape = (ArcShape)ReadStructure(recordPtr, typeof(ArcShape));
			RectangleF rect = TransformRectangle(RectangleConverter.ᜉ(shape.ᜀ));
			float centerX = (rect.Left + rect.Right) / 2f;
			float centerY = (rect.Top + rect.Bottom) / 2f;
			PointF startPoint = ToDevicePoint(NativePoint.ᜂ(shape.ᜁ));
			PointF endPoint = ToDevicePoint(NativePoint.ᜂ(shape.ᜂ));
			float startAngle = ComputeAngle(centerX, centerY, startPoint.X, startPoint.Y);
			float sweepAngle = ComputeAngle(centerX, centerY, endPoint.X, endPoint.Y);
			// The sweep is made negative. A difference of 0 or more has 360 subtracted. For start
			// 30 and end 90, the difference is 60 and the sweep becomes -300. For start 90 and end
			// 30, the sweep stays -60. Equal angles give -360, the full ellipse.
			sweepAngle -= startAngle;
			float sweep;
			if (sweepAngle < 0f)
			{
				sweep = sweepAngle;
			}
			else
			{
				sweep = sweepAngle - 360f;
			}
			sweepAngle = sweep;

			GraphicsPath path = new GraphicsPath();
			path.AddArc(rect, startAngle, sweepAngle);
			// Closing the figure joins the arc's two ends with a straight segment, which forms the
			// chord.
			path.CloseFigure();

			if (GetCanvas().HasPath())
			{
				GetCanvas().CurrentPath().AddPath(path, false);
			}
			else
			{
				RectangleF bounds = path.GetBounds(GetGraphics().Transform);
				bool skip = false;
				if (context.Resources().ᜁ() > 0)
				{
					skip = context.Resources().ᜂ(bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
				}
				if (!skip)
				{
					if (isAdvanced)
					{
						RectangleF shapeBounds = path.GetBounds(GetGraphics().Transform);
						Slot[] slots = context.Catalog().ᜁ(context.Rotation() + shapeBounds.Y, context.Actions().PageIndex, shapeBounds.Height);
						DrawShapes(slots);
					}
					if (context.Trailer().ᜂ() > 0)
					{
						Cell[] cells = context.Trailer().ᜂ(context.Actions().PageIndex, bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
						DrawLines(cells);
					}
					if (context.Info().ᜂ() > 0)
					{
						Tile[] tiles = context.Info().ᜂ(context.Actions().PageIndex, bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
						DrawPaths(tiles);
					}
					if (GetCanvas().FillBrush() != null && context.Editable())
					{
						base.GetGraphics().ឍ(GetCanvas().FillBrush(), path);
					}
					if (GetCanvas().OutlinePen() != null)
					{
						base.GetGraphics().ង(GetCanvas().OutlinePen(), path);
					}
					if (isAdvanced)
					{
						DrawShapes(null);
					}
					DrawLines(null);
					DrawPaths(null);
				}
			}
			path.Dispose();
		}
		
		private void RenderPie(IntPtr recordPtr)
		{
			ArcShape shape = (ArcShape)ReadStructure(recordPtr, typeof(ArcShape));
			// The rectangle is truncated to integers, and the center is computed from the
			// truncated values.
			Rectangle rect = Rectangle.Truncate(TransformRectangle(RectangleConverter.ᜉ(shape.ᜀ)));
			float centerX = (rect.Left + rect.Right) / 2f;
			float centerY = (rect.Top + rect.Bottom) / 2f;
			PointF startPoint = ToDevicePoint(NativePoint.ᜂ(shape.ᜁ));
			PointF endPoint = ToDevicePoint(NativePoint.ᜂ(shape.ᜂ));
			float startAngle = ComputeAngle(centerX, centerY, startPoint.X, startPoint.Y);
			float sweepAngle = ComputeAngle(centerX, centerY, endPoint.X, endPoint.Y);
			sweepAngle -= startAngle;
			float sweep;
			if (sweepAngle < 0f)
			{
				sweep = sweepAngle;
			}
			else
			{
				sweep = sweepAngle - 360f;
			}
			sweepAngle = sweep;

			// In path mode the pie is added directly to the canvas path, and the method returns
			// without drawing.
			if (GetCanvas().HasPath())
			{
				GetCanvas().CurrentPath().AddPie(rect, startAngle, sweepAngle);
				return;
			}

			// Unlike the other two handlers, the bounds here are the truncated rectangle itself,
			// not path bounds under the graphics transform.
			RectangleF bounds = rect;
			bool skip = false;
			if (context.Resources().ᜁ() > 0)
			{
				skip = context.Resources().ᜂ(bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
			}
			// A skip result ends the method at once, so none of the draw calls and none of the
			// null calls below run.
			if (skip)
			{
				return;
			}
			if (isAdvanced)
			{
				RectangleF shapeBounds = rect;
				Slot[] slots = context.Catalog().ᜁ(context.Rotation() + shapeBounds.Y, context.Actions().PageIndex, shapeBounds.Height);
				DrawShapes(slots);
			}
			if (context.Trailer().ᜂ() > 0)
			{
				Cell[] cells = context.Trailer().ᜂ(context.Actions().PageIndex, bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
				DrawLines(cells);
			}
			if (context.Info().ᜂ() > 0)
			{
				Tile[] tiles = context.Info().ᜂ(context.Actions().PageIndex, bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
				DrawPaths(tiles);
			}
			if (GetCanvas().FillBrush() != null && context.Editable())
			{
				base.GetGraphics().ណ(GetCanvas().FillBrush(), rect.X, rect.Y, rect.Width, rect.Height, startAngle, sweepAngle);
			}
			if (GetCanvas().OutlinePen() != null)
			{
				base.GetGraphics().ឆ(GetCanvas().OutlinePen(), (RectangleF)rect, startAngle, sweepAngle);
			}
			if (isAdvanced)
			{
				DrawShapes(null);
			}
			DrawLines(null);
			DrawPaths(null);
		}
	}
}
