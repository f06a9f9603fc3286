/*
 * Replays recorded arc, close-figure and fill-path records against both a GDI+ surface and a
 * native device handle. Each handler reads its record from the native pointer and adds to the
 * canvas's current path while one is being built; otherwise it draws straight to the graphics when
 * a pen or brush is set. Direct drawing is skipped when the resources report the target area as
 * covered. Around each direct draw, the shape, line and path helpers get the items found for that
 * area, then null. Arc and fill records are then also sent to PathNative in the record's own
 * coordinates.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace talvira;

internal partial class PathRenderer : GraphicsHandleBase
{
	/// <summary>
	/// Builds the arc's device-space ellipse bounds and angles from the record. When lineTo is set,
	/// it also connects the current position to the arc's start before the arc.
	/// </summary>
	private void RenderArc(nint record, bool lineTo)
	{
		PathRecord arc = (PathRecord)ReadStructure(record, typeof(PathRecord));
		RectangleF bounds = TransformRectangle(BoundingBox.ToRectangleF(arc.Bounds));
		float centerX = (bounds.Left + bounds.Right) / 2f;
		float centerY = (bounds.Top + bounds.Bottom) / 2f;
		PointF startPoint = ToDevicePoint(BezierPoints.ToPointF(arc.Start));
		PointF endPoint = ToDevicePoint(BezierPoints.ToPointF(arc.End));
		float startAngle = ComputeAngle(centerX, centerY, startPoint.X, startPoint.Y);
		float sweepAngle = ComputeAngle(centerX, centerY, endPoint.X, endPoint.Y);
		// The sweep is the angle from start to end. Any result of zero or more is pushed below
		// zero, so the sweep always runs in the negative direction.
		sweepAngle -= startAngle;
		// For example, start 30 and end 90 gives 60, which becomes -300. Start 90 and end 30 stays
		// at -60. Equal angles give -360, a full ellipse.
		if (!(sweepAngle < 0f))
		{
			sweepAngle -= 360f;
		}
		PointF lineStart = PointF.Empty;
		PointF lineEnd = PointF.Empty;
		if (lineTo)
		{
			lineStart = ToDevicePoint(GetCanvas().CurrentPosition());
			// ArcEndPoint works in record coordinates, so its result is converted to device space
			// only afterwards.
			lineEnd = ArcEndPoint(BoundingBox.ToRectangle(arc.Bounds), BezierPoints.ToPoint(arc.Start));
			lineEnd = ToDevicePoint(lineEnd);
		}
		// While a path is being recorded, the line and arc only join the path and nothing is
		// stroked here.
		if (GetCanvas().HasPath())
		{
			if (lineTo)
			{
				GetCanvas().CurrentPath().AddLine(lineStart, lineEnd);
			}
			GetCanvas().CurrentPath().AddArc(bounds, startAngle, sweepAngle);
		}
		else if (GetCanvas().OutlinePen() != null)
		{
			RectangleF area;
			bool covered;
			if (lineTo)
			{
				// The connecting segment gets its own bounding box, so the covered test and the
				// lookups see only that segment, not the arc.
				PointF[] linePoints = new PointF[] { lineStart, lineEnd };
				float minX = float.MaxValue;
				float maxX = 0f;
				float minY = float.MaxValue;
				float maxY = 0f;
				for (int i = 0; i < linePoints.Length; i++)
				{
					PointF point = linePoints[i];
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
				area = new RectangleF(minX, minY, maxX - minX, maxY - minY);
				covered = false;
				if (context.Resources().Count() > 0)
				{
					// The covered test and all lookups use the Y value offset by
					// context.Rotation().
					covered = context.Resources().Contains(area.X, context.Rotation() + area.Y, area.Width, area.Height);
				}
				if (!covered)
				{
					if (isAdvanced)
					{
						float top = Math.Min(lineStart.Y, lineEnd.Y);
						float height = Math.Abs(lineStart.Y - lineEnd.Y);
						Slot[] slots = context.Catalog().FindSlots((double)(context.Rotation() + top), context.Actions().PageIndex, (double)height);
						DrawShapes(slots);
					}
					if (context.Trailer().Count() > 0)
					{
						Cell[] cells = context.Trailer().Find(context.Actions().PageIndex, (double)area.X, (double)(context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
						DrawLines(cells);
					}
					if (context.Info().Count() > 0)
					{
						Tile[] tiles = context.Info().Find(context.Actions().PageIndex, (double)area.X, (double)(context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
						DrawPaths(tiles);
					}
					// The helpers get the found items before the stroke and null after it, so
					// whatever they set up stays in effect only for this one draw.
					base.GetGraphics().DrawPolyline(GetCanvas().OutlinePen(), linePoints);
					if (isAdvanced)
					{
						DrawShapes(null);
					}
					DrawLines(null);
					DrawPaths(null);
				}
			}
			// The arc is tested and drawn on its own, whether or not the connecting line was drawn
			// or skipped.
			area = bounds;
			covered = false;
			if (context.Resources().Count() > 0)
			{
				covered = context.Resources().Contains(area.X, context.Rotation() + area.Y, area.Width, area.Height);
			}
			if (!covered)
			{
				if (isAdvanced)
				{
					RectangleF arcBounds = bounds;
					Slot[] slots = context.Catalog().FindSlots((double)(context.Rotation() + arcBounds.Y), context.Actions().PageIndex, (double)arcBounds.Height);
					DrawShapes(slots);
				}
				if (context.Trailer().Count() > 0)
				{
					Cell[] cells = context.Trailer().Find(context.Actions().PageIndex, (double)area.X, (double)(context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
					DrawLines(cells);
				}
				if (context.Info().Count() > 0)
				{
					Tile[] tiles = context.Info().Find(context.Actions().PageIndex, (double)area.X, (double)(context.Rotation() + area.Y), (double)area.Width, (double)area.Height);
					DrawPaths(tiles);
				}
				base.GetGraphics().DrawArcOutline(GetCanvas().OutlinePen(), bounds, startAngle, sweepAngle);
				if (isAdvanced)
				{
					DrawShapes(null);
				}
				DrawLines(null);
				DrawPaths(null);
			}
		}
		Point start = BezierPoints.ToPoint(arc.Start);
		Point end = BezierPoints.ToPoint(arc.End);
		if (lineTo)
		{
			// The native call receives the untransformed record coordinates and returns early, so
			// only one of ArcTo or Arc runs.
			PathNative.ArcTo(GetCanvas().DeviceHandle(), arc.Bounds.Left, arc.Bounds.Top, arc.Bounds.Right, arc.Bounds.Bottom, start.X, start.Y, end.X, end.Y);
			return;
		}
		PathNative.Arc(GetCanvas().DeviceHandle(), arc.Bounds.Left, arc.Bounds.Top, arc.Bounds.Right, arc.Bounds.Bottom, start.X, start.Y, end.X, end.Y);
	}

	private void ClosePathFigures(nint record)
	{
		if (GetCanvas().HasPath())
		{
			// The managed path and the native device close their figures together so that both
			// stay in step.
			GetCanvas().CurrentPath().CloseFigure();
			PathNative.CloseFigure(GetCanvas().DeviceHandle());
		}
	}

	private void RenderFillPath(nint record)
	{
		ReadStructure(record, typeof(FigureRecord));
		// Filling happens only when a path exists and recording has finished.
		if (GetCanvas().CurrentPath() != null && !GetCanvas().HasPath())
		{
			GetCanvas().CurrentPath().CloseAllFigures();
			if (GetCanvas().FillBrush() != null)
			{
				GetCanvas().CurrentPath().FillMode = GetCanvas().PolygonFillMode();
				RectangleF bounds = GetCanvas().CurrentPath().GetBounds(GetGraphics().Transform);
				bool degenerate = false;
				// A zero-area box or a path of two points or fewer counts as degenerate and is not
				// filled. For example, a single straight line has a bounds height or width of
				// zero.
				if (!(bounds.Height > 0f) || !(bounds.Width > 0f))
				{
					degenerate = true;
				}
				if (GetCanvas().CurrentPath().PointCount <= 2)
				{
					degenerate = true;
				}
				bool covered = false;
				if (context.Resources().Count() > 0)
				{
					covered = context.Resources().Contains(bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
				}
				if (!covered && !degenerate)
				{
					if (isAdvanced)
					{
						RectangleF area = GetCanvas().CurrentPath().GetBounds(GetGraphics().Transform);
						Slot[] slots = context.Catalog().FindSlots((double)(context.Rotation() + area.Y), context.Actions().PageIndex, (double)area.Height);
						DrawShapes(slots);
					}
					if (context.Trailer().Count() > 0)
					{
						Cell[] cells = context.Trailer().Find(context.Actions().PageIndex, (double)bounds.X, (double)(context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
						DrawLines(cells);
					}
					if (context.Info().Count() > 0)
					{
						Tile[] tiles = context.Info().Find(context.Actions().PageIndex, (double)bounds.X, (double)(context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
						DrawPaths(tiles);
					}
					// The managed fill only takes effect on an editable context, but the helper
					// set-up and reset still run.
					if (context.Editable())
					{
						base.GetGraphics().FillGraphicsPath(GetCanvas().FillBrush(), GetCanvas().CurrentPath());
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
		PathNative.FillPath(GetCanvas().DeviceHandle());
		// The native fill always runs, and the current path is then cleared so the next path
		// starts empty.
		GetCanvas().SetCurrentPath((GraphicsPath)null);
	}
}
