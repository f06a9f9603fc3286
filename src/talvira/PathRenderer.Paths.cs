/*
 * Replays recorded drawing commands against a GDI device handle while also building System.Drawing
 * paths and outlines on the canvas. Each handler reads a structure from the record pointer,
 * forwards it to the matching GDI call, and updates shared canvas state: current position, current
 * path and the has-path flag. Path records depend on order: BeginPathRecord creates the
 * GraphicsPath and sets the flag, line and polygon records then only append to it, and
 * EndPathRecord or AbortPathRecord clears the flag. Outside a path, lines and polygons are skipped
 * when their bounds hit a resource region; otherwise drawing is wrapped in
 * DrawShapes/DrawLines/DrawPaths calls that are reset with null afterwards.
 */
namespace talvira
{
	internal partial class PathRenderer : GraphicsHandleBase
	{
		private void SetWindowExtent(nint record)
		{
			PointData extent = ((SizeRecord)ReadStructure(record, typeof(SizeRecord))).Size;
			// GDI writes the old extent here; the value is not read afterwards.
			PointData previous = default(PointData);
			GdiNative.SetWindowExtEx(GetCanvas().DeviceHandle(), extent.X, extent.Y, ref previous);
		}

		private void SetViewportOrigin(nint record)
		{
			NativePoint origin = ((PointRecord)ReadStructure(record, typeof(PointRecord))).Point;
			NativePoint previous = default(NativePoint);
			GdiNative.SetViewportOrgEx(GetCanvas().DeviceHandle(), origin.X, origin.Y, ref previous);
		}

		private void SetViewportExtent(nint record)
		{
			PointData extent = ((SizeRecord)ReadStructure(record, typeof(SizeRecord))).Size;
			PointData previous = default(PointData);
			GdiNative.SetViewportExtEx(GetCanvas().DeviceHandle(), extent.X, extent.Y, ref previous);
		}

		private void ScaleViewportExtent(nint record)
		{
			ScaleRecord scale = (ScaleRecord)ReadStructure(record, typeof(ScaleRecord));
			PointData previous = default(PointData);
			// Only the two scale handlers pass the GDI result through CheckResult; the set
			// handlers ignore it.
			CheckResult(GdiNative.ScaleViewportExtEx(GetCanvas().DeviceHandle(), scale.XNumerator, scale.XDenominator, scale.YNumerator, scale.YDenominator, ref previous));
		}

		private void ScaleWindowExtent(nint record)
		{
			ScaleRecord scale = (ScaleRecord)ReadStructure(record, typeof(ScaleRecord));
			PointData previous = default(PointData);
			CheckResult(GdiNative.ScaleWindowExtEx(GetCanvas().DeviceHandle(), scale.XNumerator, scale.XDenominator, scale.YNumerator, scale.YDenominator, ref previous));
		}

		private void BeginPathRecord(nint record)
		{
			CheckResult(GdiNative.BeginPath(GetCanvas().DeviceHandle()));
			System.Drawing.Drawing2D.FillMode fillMode = GetCanvas().PolygonFillMode();
			// The new path takes the canvas's current polygon fill mode, so later fills and clips
			// of this path use that rule.
			GetCanvas().SetCurrentPath(new System.Drawing.Drawing2D.GraphicsPath(fillMode));
			GetCanvas().SetHasPath(true);
			// One marker is consumed per path start when enhanced quality is on, keeping the
			// marker sequence in step with the records.
			if (context.Actions().EnhancedGraphicsQuality)
			{
				context.Actions().Markers().Next();
			}
		}

		private void PlayMoveTo(nint record)
		{
			NativePoint point = ((PointHolder)ReadStructure(record, typeof(PointHolder))).Point;
			// The position is updated even when no path exists, because PlayLineTo reads it as the
			// start of the next segment.
			GetCanvas().SetCurrentPosition(NativePoint.ToPointF(point));
			if (GetCanvas().CurrentPath() == null)
			{
				return;
			}
			// A new figure is started only after the path already has points, so a later segment
			// is not joined to the earlier ones.
			if (GetCanvas().CurrentPath().PointCount <= 0)
			{
				return;
			}
			GetCanvas().CurrentPath().StartFigure();
		}

		private void PlayLineTo(nint record)
		{
			NativePoint target = ((PointHolder)ReadStructure(record, typeof(PointHolder))).Point;
			System.Drawing.PointF start = GetCanvas().CurrentPosition();
			System.Drawing.PointF end = new System.Drawing.PointF((float)target.X, (float)target.Y);
			bool isClosed = false;
			// Both endpoints are converted to device space before they are compared with the
			// recorded coordinates or drawn.
			start = ToDevicePoint(start);
			end = ToDevicePoint(end);
			if (context.Actions().EnhancedGraphicsQuality)
			{
				// Four coordinates are consumed for every line, even when they are not used, so
				// the sequence stays aligned with the records.
				double startX = context.Actions().Coordinates().Next();
				double startY = context.Actions().Coordinates().Next();
				double endX = context.Actions().Coordinates().Next();
				double endY = context.Actions().Coordinates().Next();
				// The recorded values replace the computed ones only when all four lie within one
				// unit. For example, a computed end of (10.3, 20.0) and a recorded (10.25, 19.6)
				// pass the test, so the recorded values are used.
				if (System.Math.Abs(endX - end.X) < 1d && System.Math.Abs(endY - end.Y) < 1d && System.Math.Abs(startX - start.X) < 1d && System.Math.Abs(startY - start.Y) < 1d)
				{
					start = new System.Drawing.PointF((float)startX, (float)startY);
					end = new System.Drawing.PointF((float)endX, (float)endY);
				}
			}
			// GDI receives the raw record coordinates, not the converted points.
			CheckResult(GdiNative.LineTo(GetCanvas().DeviceHandle(), target.X, target.Y));
			// Inside a path, the segment is only appended and is drawn later through the path.
			if (GetCanvas().HasPath())
			{
				GetCanvas().CurrentPath().AddLine(start, end);
				return;
			}
			if (GetCanvas().OutlinePen() == null)
			{
				return;
			}
			System.Drawing.PointF[] points = new System.Drawing.PointF[] { start, end };
			System.Drawing.RectangleF bounds = new System.Drawing.RectangleF(System.Math.Min(start.X, end.X), System.Math.Min(start.Y, end.Y), System.Math.Abs(start.X - end.X), System.Math.Abs(start.Y - end.Y));
			bool hidden = false;
			// The hit test uses bounds whose Y is shifted by context.Rotation(), the same shift
			// used by the Catalog, Trailer and Info lookups below.
			if (context.Resources().Count() > 0)
			{
				hidden = context.Resources().Contains(bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
			}
			if (hidden)
			{
				return;
			}
			if (isAdvanced)
			{
				float top = System.Math.Min(start.Y, end.Y);
				float height = System.Math.Abs(start.Y - end.Y);
				// The Catalog lookup uses only the vertical span (shifted top and height) on the
				// current page.
				Slot[] slots = context.Catalog().Find((double)(context.Rotation() + top), context.Actions().PageIndex, (double)height);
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
			((ClipState)base.GetGraphics()).DrawSegments(GetCanvas().OutlinePen(), points, !isClosed);
			// Passing null after the segment is drawn ends the bracket that the earlier lookups
			// opened.
			if (isAdvanced)
			{
				DrawShapes(null);
			}
			DrawLines(null);
			DrawPaths(null);
		}

		private void EndPathRecord(nint record)
		{
			CheckResult(GdiNative.EndPath(GetCanvas().DeviceHandle()));
			// The path is kept after EndPath, so SelectClipPath can still use it.
			GetCanvas().CurrentPath();
			GetCanvas().SetHasPath(false);
		}

		private void AbortPathRecord(nint record)
		{
			CheckResult(GdiNative.AbortPath(GetCanvas().DeviceHandle()));
			// Aborting discards the path, so a later SelectClipPath does nothing.
			if (GetCanvas().CurrentPath() != null)
			{
				GetCanvas().SetCurrentPath(null);
			}
			GetCanvas().SetHasPath(false);
		}

		private void SelectClipPath(nint record)
		{
			ClipRecord clipRecord = (ClipRecord)ReadStructure(record, typeof(ClipRecord));
			System.Drawing.Drawing2D.GraphicsPath path = GetCanvas().CurrentPath();
			if (path == null)
			{
				return;
			}
			ClipMode mode = (ClipMode)clipRecord.Mode;
			// None2 maps to Replace. Any other mode is cast directly, so its numeric value must
			// match a CombineMode member.
			System.Drawing.Drawing2D.CombineMode combineMode = mode == ClipMode.None2 ? System.Drawing.Drawing2D.CombineMode.Replace : (System.Drawing.Drawing2D.CombineMode)mode;
			base.GetGraphics().SetClipPath(path, combineMode);
		}

		private void RenderPolygon16(nint record)
		{
			PolygonRecord polygon = (PolygonRecord)WriteStructure(record, default(PolygonRecord));
			System.Drawing.PointF[] points = ToPointFArray(polygon.Points);
			try
			{
				if (GetCanvas().HasPath())
				{
					GetCanvas().CurrentPath().AddPolygon(points);
					return;
				}
				// A temporary path is built only to draw this polygon, and it is disposed once
				// drawing ends.
				System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath(GetCanvas().PolygonFillMode());
				path.AddPolygon(points);
				// The bounds include the current graphics transform, so the hidden test and the
				// lookups work in transformed coordinates.
				System.Drawing.RectangleF bounds = path.GetBounds(GetGraphics().Transform);
				bool hidden = false;
				if (context.Resources().Count() > 0)
				{
					hidden = context.Resources().Contains(bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
				}
				if (!hidden)
				{
					if (isAdvanced)
					{
						System.Drawing.RectangleF pathBounds = path.GetBounds(GetGraphics().Transform);
						Slot[] slots = context.Catalog().Find((double)(context.Rotation() + pathBounds.Y), context.Actions().PageIndex, (double)pathBounds.Height);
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
					// Filling needs both a brush and an editable context; outlining needs only a
					// pen.
					if (GetCanvas().FillBrush() != null && context.Editable())
					{
						base.GetGraphics().FillPath(GetCanvas().FillBrush(), path);
					}
					if (GetCanvas().OutlinePen() != null)
					{
						base.GetGraphics().DrawPath(GetCanvas().OutlinePen(), path);
					}
					if (isAdvanced)
					{
						DrawShapes(null);
					}
					DrawLines(null);
					DrawPaths(null);
				}
				path.Dispose();
			}
			catch
			{
			}
		}

		private void SetIcmMode(nint record)
		{
			// The ClipRecord layout is reused here, and its Mode field is passed to GDI as the ICM
			// mode.
			ClipRecord modeRecord = (ClipRecord)ReadStructure(record, typeof(ClipRecord));
			GdiNative.SetICMMode(GetCanvas().DeviceHandle(), modeRecord.Mode);
		}
	}
}
