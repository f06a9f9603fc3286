/*
 * Draws text, polylines and segmented paths into a PDF content stream as part of the partial
 * ContentStreamWriter. The public overloads check for null input and pass their arguments to one
 * of three workers: DrawTextInBounds, DrawPolylineInBounds or DrawPathSegments. Each worker first
 * offers the draw to a hook such as RaiseRender, LayoutTextAt, RenderPolygon or RenderGlyphs, and
 * returns early if the hook handles it. Otherwise it writes clip and layout state, paints the
 * element over a computed rectangle, emits rounded and transformed coordinates, then finishes with
 * the border, ProcessSegment and Flush.
 */
using System;
using System.Collections;
using System.Drawing;
using EvoPdf;

namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		/// <summary>
		/// Draws with RectangleF.Empty as bounds; null text or font throws before any output.
		/// </summary>
		public void DrawText(PointF point, string text, ActionSet font, IPdfWriterOptions options)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("偆剈睊㚌媎椐琒渔沖渘椚㛜跞", 7));
			}
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("䦞垶㘸", 7));
			}
			this.DrawTextInBounds(point, text, font, options, RectangleF.Empty);
		}

		public void DrawTextInBounds(PointF point, string text, ActionSet font, IPdfWriterOptions options, RectangleF bounds)
		{
			SizeF size = default(SizeF);
			IRenderOptions renderOptions = default(IRenderOptions);
			ParameterBag args = default(ParameterBag);
			// Clearing Bounds and MaxWidth first means an early return below leaves them empty
			// rather than holding values from an earlier call.
			if (options != null)
			{
				options.Bounds(RectangleF.Empty);
				options.MaxWidth(-1);
			}
			// The arguments are packed into a ParameterBag tagged GlyphCode.Text; if a render
			// handler marks it dirty, the draw counts as done and nothing is written.
			args = new ParameterBag(ConversionHelper.RequireArgs(new object[]
			{
				point,
				text,
				font,
				options,
				bounds
			}), GlyphCode.Text);
			this.RaiseRender(args);
			if (args.IsDirty())
			{
				return;
			}
			// A true result from LayoutTextAt also ends the draw with no output here.
			if (this.LayoutTextAt(point, text, font, options, bounds))
			{
				return;
			}
			// These checks run only after the hooks above, so handlers can receive null text or
			// font.
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("偆剈睊㚌媎椐琒渔沖渘椚㛜跞", 13));
			}
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("䦞垶㘸", 13));
			}
			this.WriteElementContent(options);
			// The same IsVisibleIn test also gates ProcessSegment further down.
			if (this.IsVisibleIn(bounds, options))
			{
				this.WriteRectangle(options, bounds);
			}
			// The measured wrapped size, placed at point, becomes the painted rectangle and the
			// reported bounds.
			size = this.MeasureWrappedText(text, font, options);
			this.PaintElement(options, new RectangleF(point, size));
			if (options != null)
			{
				// The reported height is capped by ComputeAvailableWidth(point.Y); for example, a
				// height of 40 with a result of 25 reports 25.
				options.Bounds(new RectangleF(point.X, point.Y, size.Width, Math.Min(size.Height, this.ComputeAvailableWidth(point.Y))));
				// MaxWidth is updated only when the page info is an IRenderOptions; otherwise it
				// keeps the -1 set above.
				renderOptions = (this.GetPageInfo() as IRenderOptions);
				if (renderOptions != null)
				{
					options.MaxWidth(this.document.lu().te(renderOptions));
				}
			}
			this.LayoutLine(point.X, point.Y, text, font, options);
			if (this.IsVisibleIn(bounds, options))
			{
				this.ProcessSegment(options);
			}
			this.WriteElementChildren(options);
			this.Flush();
		}

		/// <summary>
		/// Passes null options, so no bounds or width are reported back to the caller.
		/// </summary>
		public void DrawTextAt(float x, float y, string text, ActionSet font)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("偆剈睊㚌媎椐琒渔沖渘椚㛜跞", 16));
			}
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("䦞垶㘸", 16));
			}
			this.DrawTextAtWithState(x, y, text, font, null);
		}

		public void DrawTextAtWithState(float x, float y, string text, ActionSet font, IPdfWriterOptions options)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("偆剈睊㚌媎椐琒渔沖渘椚㛜跞", 17));
			}
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("䦞垶㘸", 17));
			}
			PointF point = new PointF(x, y);
			this.DrawTextInBounds(point, text, font, options, RectangleF.Empty);
		}

		public void DrawTextAtInBounds(float x, float y, string text, ActionSet font, IPdfWriterOptions options, RectangleF bounds)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("偆剈睊㚌媎椐琒渔沖渘椚㛜跞", 11));
			}
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("䦞垶㘸", 11));
			}
			// Only this text overload calls ConversionHelper.ResolveCore on the font before
			// drawing.
			ConversionHelper.ResolveCore(font, true);
			PointF point = new PointF(x, y);
			this.DrawTextInBounds(point, text, font, options, bounds);
		}

		public void DrawPolyline(PointF[] points)
		{
			if (points == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("ⴈ媊昌䉎峐漒愔甖㙘缚検", 19));
			}
			this.DrawPolylineWithState(points, null);
		}

		/// <summary>
		/// Null points are rejected by DrawPolylineInBounds, not here.
		/// </summary>
		public void DrawPolylineWithState(PointF[] points, IPdfWriterOptions options)
		{
			this.DrawPolylineInBounds(points, options, RectangleF.Empty);
		}

		public void DrawPolylineInBounds(PointF[] points, IPdfWriterOptions options, RectangleF bounds)
		{
			if (points == null)
			{
				throw new Exception("The polygon has no points.");
			}
			if (this.RenderPolygon(points, options, bounds))
			{
				return;
			}
			this.WriteRectangle(options, bounds);
			this.WriteLayout(options, bounds);
			// The fill rectangle comes from the raw points, before rounding or transformation.
			RectangleF pathBounds = this.GetPathBounds(points);
			this.PaintElement(options, pathBounds);
			// The first point starts the figure through WritePointRelative; an empty array throws
			// IndexOutOfRangeException here if this line is reached.
			PointF pointF = points[0];
			pointF.X = this.RoundValue(pointF.X);
			pointF.Y = this.RoundValue(pointF.Y);
			pointF = this.TransformPointF(pointF);
			this.DrawContent(options);
			this.WritePointRelative(pointF);
			int num = 1;
			int length = points.Length;
			// Each later point is rounded per coordinate in input space, then transformed and
			// written with WritePoint.
			while (num < length)
			{
				PointF pointF2 = points[num];
				pointF2.X = this.RoundValue(pointF2.X);
				pointF2.Y = this.RoundValue(pointF2.Y);
				pointF2 = this.TransformPointF(pointF2);
				this.WritePoint(pointF2);
				num++;
			}
			// Polylines always get this separator, while paths get it only when options are dirty.
			this.WriteSeparator2();
			this.DrawBorder(options);
			this.ProcessSegment(options);
			this.Flush();
		}

		public void DrawPath(PointF point, Triangle2[] segments)
		{
			if (segments == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("皚睜䦞㲠渢癤䐦法", 0));
			}
			this.DrawPathSegments(point, segments, null, RectangleF.Empty);
		}

		public void DrawPathWithState(PointF point, Triangle2[] segments, IPdfWriterOptions options)
		{
			if (segments == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("皚睜䦞㲠渢癤䐦法", 8));
			}
			this.DrawPathSegments(point, segments, options, RectangleF.Empty);
		}

		public void DrawPathInBounds(PointF point, Triangle2[] segments, RectangleF bounds)
		{
			if (segments == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("皚睜䦞㲠渢癤䐦法", 19));
			}
			this.DrawPathSegments(point, segments, null, bounds);
		}

		public void DrawPathSegments(PointF point, Triangle2[] segments, IPdfWriterOptions options, RectangleF bounds)
		{
			if (segments == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("皚睜䦞㲠渢癤䐦法", 13));
			}
			if (this.RenderGlyphs(point, segments, options, bounds))
			{
				return;
			}
			this.WriteRectangle(options, bounds);
			this.WriteLayout(options, bounds);
			// The fill rectangle is built only when a brush is set. It starts from the start
			// point, then adds C for each Line segment and A, B and C for each Bezier segment, so
			// a Line followed by a Bezier yields 5 points.
			if (options != null && options.Brush() != null)
			{
				ArrayList arrayList = new ArrayList();
				arrayList.Add(point);
				for (int num = 0; num < segments.Length; num++)
				{
					if (segments[num].Kind == PageBoxType.Line)
					{
						arrayList.Add(segments[num].C);
					}
					else if (segments[num].Kind == PageBoxType.Bezier)
					{
						arrayList.Add(segments[num].A);
						arrayList.Add(segments[num].B);
						arrayList.Add(segments[num].C);
					}
				}
				PointF[] array = new PointF[arrayList.Count];
				arrayList.CopyTo(array);
				RectangleF pathBounds = this.GetPathBounds(array);
				this.PaintElement(options, pathBounds);
			}
			// The start point gets the same rounding and transformation as the segment points.
			point = this.RoundPoint(point);
			point = this.TransformPointF(point);
			this.DrawContent(options);
			this.WritePointRelative(point);
			int num5 = 0;
			int length = segments.Length;
			// Segments whose Kind is neither Line nor Bezier are skipped, both here and in the
			// bounds collection.
			while (num5 < length)
			{
				if (segments[num5].Kind == PageBoxType.Line)
				{
					PointF pointF = segments[num5].C;
					pointF.X = this.RoundValue(pointF.X);
					pointF.Y = this.RoundValue(pointF.Y);
					pointF = this.TransformPointF(pointF);
					this.WritePoint(pointF);
				}
				else if (segments[num5].Kind == PageBoxType.Bezier)
				{
					// Both control points and the end point are rounded and transformed
					// separately, then written as one curve.
					PointF pointF2 = segments[num5].A;
					pointF2.X = this.RoundValue(pointF2.X);
					pointF2.Y = this.RoundValue(pointF2.Y);
					PointF pointF3 = this.TransformPointF(pointF2);
					PointF pointF4 = segments[num5].B;
					pointF4.X = this.RoundValue(pointF4.X);
					pointF4.Y = this.RoundValue(pointF4.Y);
					PointF pointF5 = this.TransformPointF(pointF4);
					PointF pointF6 = segments[num5].C;
					pointF6.X = this.RoundValue(pointF6.X);
					pointF6.Y = this.RoundValue(pointF6.Y);
					PointF pointF7 = this.TransformPointF(pointF6);
					this.WriteCurveTo(pointF3, pointF5, pointF7);
				}
				num5++;
			}
			// Null options skip the separator, which also sets this worker apart from the polyline
			// worker.
			if (options != null && options.Dirty())
			{
				this.WriteSeparator2();
			}
			this.DrawBorder(options);
			this.ProcessSegment(options);
			this.Flush();
		}

		/// <summary>
		/// Draws at (x, y) with no options and empty bounds.
		/// </summary>
		public void DrawPathAt(float x, float y, Triangle2[] segments)
		{
			if (segments == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("皚睜䦞㲠渢癤䐦法", 15));
			}
			this.DrawPathSegments(new PointF(x, y), segments, null, RectangleF.Empty);
		}
	}
}
