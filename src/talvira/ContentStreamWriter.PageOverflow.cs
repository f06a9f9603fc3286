using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using EvoPdf;

namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		#region Protected Methods

		/// <summary>
		/// Draws the image item through the page graphics when its size runs past the page limit
		/// </summary>
		/// <param name="location">The location of the item</param>
		/// <param name="image">The item to draw</param>
		/// <param name="size">The size of the item</param>
		/// <param name="options">The writer options</param>
		/// <param name="clipRectangle">The clip rectangle of the container page</param>
		/// <returns>true if the item was handled, false otherwise</returns>
		protected bool RenderBox(
			PointF location,
			IImageItem image,
			SizeF size,
			IPdfWriterOptions options,
			RectangleF clipRectangle)
		{
			// A null image is an error, but null options only mean the item is not handled here.
			if (image == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 4));
			}

			if (options == null)
			{
				return false;
			}

			// Secured options are never redrawn through the page graphics.
			if (options.Secured())
			{
				return false;
			}

			bool brushApplied = false;

			// Path elements are never handled here, whatever their size.
			if (IsPathElement(options))
			{
				return brushApplied;
			}

			// The limit test is done once, before the text check, because both branches below
			// depend on it.
			bool exceedsLimit = HeightExceedsLimit(location, size);

			if (IsTextElement(options))
			{
				if (exceedsLimit)
				{
					IPlaceableElement drawGraphics = ResolvePage();
					// The colour mode is forced to Rgb only for the page-graphics draw, then set
					// back so later items keep the caller's mode.
					ColorMode previousTheme = options.Theme();
					options.Theme(ColorMode.Rgb);
					// The Y origin is reset because the item is redrawn in the page's own
					// coordinates, not the container's.
					location = ResetPointYOrigin(location);
					drawGraphics.Metadata().DrawPdfImageCore(
						location,
						image,
						size,
						options,
						clipRectangle);
					brushApplied = true;
					options.Theme(previousTheme);
				}
			}
			else if (exceedsLimit)
			{
				// Non-text elements past the limit are reported as handled without anything being
				// drawn.
				brushApplied = true;
			}

			return brushApplied;
		}

		/// <summary>
		/// Draws the circle shape through the page graphics when it runs past the page limit
		/// </summary>
		/// <param name="center">The center of the circle</param>
		/// <param name="radiusX">The first extent of the circle</param>
		/// <param name="radiusY">The second extent of the circle</param>
		/// <param name="extent">The third extent of the circle</param>
		/// <param name="options">The writer options</param>
		/// <param name="clipRectangle">The clip rectangle of the container page</param>
		/// <returns>true if the shape was handled, false otherwise</returns>
		protected bool RenderLine(
			PointF center,
			float radiusX,
			float radiusY,
			float extent,
			IPdfWriterOptions options,
			RectangleF clipRectangle)
		{
			bool brushApplied = false;

			if (options == null)
			{
				return false;
			}

			if (IsPathElement(options))
			{
				return brushApplied;
			}

			// Only radiusX and extent feed the limit test; radiusY is passed through unchanged.
			bool exceedsLimit = SumExceedsLimit(center, radiusX, extent);

			if (IsTextElement(options))
			{
				if (exceedsLimit)
				{
					IPlaceableElement drawGraphics = ResolvePage();
					ColorMode previousTheme = options.Theme();
					options.Theme(ColorMode.Rgb);
					// The centre is moved with the same two values that were tested, so the shape
					// lands on the page it overflowed into.
					center = CenterVertically(center, radiusX, extent);
					drawGraphics.Metadata().DrawCircleFull(
						center,
						radiusX,
						radiusY,
						extent,
						options,
						clipRectangle);
					brushApplied = true;
					options.Theme(previousTheme);
				}
			}
			else if (exceedsLimit)
			{
				brushApplied = true;
			}

			return brushApplied;
		}

		/// <summary>
		/// Draws the rectangle shape through the page graphics when it runs past the page bottom
		/// </summary>
		/// <param name="rectangleToDraw">The rectangle to draw</param>
		/// <param name="options">The writer options</param>
		/// <param name="clipRectangle">The clip rectangle of the container page</param>
		/// <returns>true if the shape was handled, false otherwise</returns>
		protected bool RenderRectangle(
			RectangleF rectangleToDraw,
			IPdfWriterOptions options,
			RectangleF clipRectangle)
		{
			bool brushApplied = false;

			if (options == null)
			{
				return false;
			}

			if (IsPathElement(options))
			{
				return brushApplied;
			}

			bool exceedsLimit = RectangleExceedsBottom(rectangleToDraw);

			if (IsTextElement(options))
			{
				if (exceedsLimit)
				{
					IPlaceableElement drawGraphics = ResolvePage();
					ColorMode previousTheme = options.Theme();
					options.Theme(ColorMode.Rgb);
					// The top is reset before drawing, as for the other shapes; the width and
					// height are kept.
					rectangleToDraw = ResetRectangleTop(rectangleToDraw);
					drawGraphics.Metadata().DrawRectangleFull(
						rectangleToDraw,
						options,
						clipRectangle);
					brushApplied = true;
					options.Theme(previousTheme);
				}
			}
			else if (exceedsLimit)
			{
				brushApplied = true;
			}

			return brushApplied;
		}

		/// <summary>
		/// Draws the line described by startPoint and endPoint through the page graphics
		/// when it runs past the page limit
		/// </summary>
		/// <param name="startPoint">The start point of the line</param>
		/// <param name="endPoint">The end point of the line</param>
		/// <param name="options">The writer options</param>
		/// <param name="clipRectangle">The clip rectangle of the container page</param>
		/// <returns>true if the line was handled, false otherwise</returns>
		protected bool RenderSpan(
			PointF startPoint,
			PointF endPoint,
			IPdfWriterOptions options,
			RectangleF clipRectangle)
		{
			if (options == null)
			{
				return false;
			}

			bool brushApplied = false;

			if (IsPathElement(options))
			{
				return brushApplied;
			}

			bool exceedsLimit = ExceedsLimitPair(startPoint, endPoint);

			if (IsTextElement(options))
			{
				if (exceedsLimit)
				{
					IPlaceableElement drawGraphics = ResolvePage();
					ColorMode previousTheme = options.Theme();
					options.Theme(ColorMode.Rgb);
					// Both end points are shifted together so the line keeps its slope.
					NormalizeVerticalOffsets(ref startPoint, ref endPoint);
					drawGraphics.Metadata().DrawLineFull(
						startPoint,
						endPoint,
						options,
						clipRectangle);
					brushApplied = true;
					options.Theme(previousTheme);
				}
			}
			else if (exceedsLimit)
			{
				brushApplied = true;
			}

			return brushApplied;
		}

		/// <summary>
		/// Draws the path segments through the page graphics when they need a page break
		/// </summary>
		/// <param name="location">The location of the segments</param>
		/// <param name="segments">The segments to draw</param>
		/// <param name="options">The writer options</param>
		/// <param name="clipRectangle">The clip rectangle of the container page</param>
		/// <returns>true if the segments were handled, false otherwise</returns>
		protected bool RenderGlyphs(
			PointF location,
			Triangle2[] segments,
			IPdfWriterOptions options,
			RectangleF clipRectangle)
		{
			if (segments == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 4));
			}

			if (options == null)
			{
				return false;
			}

			bool brushApplied = false;

			if (IsPathElement(options))
			{
				return brushApplied;
			}

			bool needsBreak = NeedsPageBreak(location, segments);

			if (IsTextElement(options))
			{
				if (needsBreak)
				{
					IPlaceableElement drawGraphics = ResolvePage();
					ColorMode previousTheme = options.Theme();
					options.Theme(ColorMode.Rgb);
					// The offset is worked out from all segments, so one location moves the whole
					// group.
					location = ApplyOffsetToItems(location, segments);
					drawGraphics.Metadata().DrawPathSegments(
						location,
						segments,
						options,
						clipRectangle);
					brushApplied = true;
					options.Theme(previousTheme);
				}
			}
			else if (needsBreak)
			{
				brushApplied = true;
			}

			return brushApplied;
		}

		/// <summary>
		/// Draws the polyline described by polygonPoints through the page graphics
		/// when some of its points lie out of bounds
		/// </summary>
		/// <param name="polygonPoints">The points of the polyline</param>
		/// <param name="options">The writer options</param>
		/// <param name="clipRectangle">The clip rectangle of the container page</param>
		/// <returns>true if the polyline was handled, false otherwise</returns>
		protected bool RenderPolygon(
			PointF[] polygonPoints,
			IPdfWriterOptions options,
			RectangleF clipRectangle)
		{
			if (polygonPoints == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 5));
			}

			if (options == null)
			{
				return false;
			}

			bool brushApplied = false;

			if (IsPathElement(options))
			{
				return brushApplied;
			}

			bool outOfBounds = HasOutOfBoundsPoints(polygonPoints);

			if (IsTextElement(options))
			{
				if (outOfBounds)
				{
					IPlaceableElement drawGraphics = ResolvePage();
					ColorMode previousTheme = options.Theme();
					options.Theme(ColorMode.Rgb);
					// The array is replaced, not edited in place, so the drawn points are the
					// shifted ones.
					polygonPoints = ShiftPointsUp(polygonPoints);
					drawGraphics.Metadata().DrawPolylineInBounds(
						polygonPoints,
						options,
						clipRectangle);
					brushApplied = true;
					options.Theme(previousTheme);
				}
			}
			else if (outOfBounds)
			{
				brushApplied = true;
			}

			return brushApplied;
		}

		#endregion //Protected Methods

		/// <summary>
		/// Writes the clipped rectangle to the content stream
		/// </summary>
		/// <param name="region">The rectangle to write</param>
		/// <param name="options">The writer options</param>
		internal void LayoutRegion(RectangleF region, IPdfWriterOptions options)
		{
			// Clipping comes first; a region wholly outside the clip comes back empty, and nothing
			// is written or flushed.
			region = ClipRectangle(region);

			if (region == RectangleF.Empty)
			{
				return;
			}

			// Rounding is done before the transform, so the transform works on rounded
			// coordinates.
			region = RoundRectangle(region);
			region = TransformRectangle(region);
			WriteRectangleOperator(region);
			// "W n" makes the rectangle the clipping path and ends the path without painting it.
			WriteText("W");
			WriteText(" ");
			WriteText("n");
			WriteText("\n");
			Flush();
		}

		/// <summary>
		/// Writes the path described by pathPoints and pointTypes to the content stream
		/// </summary>
		/// <param name="pathPoints">The points of the path</param>
		/// <param name="pointTypes">The point types of the path</param>
		/// <param name="options">The writer options</param>
		internal void RenderPath(
			PointF[] pathPoints,
			PathPointType[] pointTypes,
			IPdfWriterOptions options)
		{
			if (pathPoints == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 12));
			}

			if (pointTypes == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 12));
			}

			AppendPath(pathPoints, pointTypes);

			// A non-zero handler selects the even-odd clip rule (W*); null options fall back to
			// nonzero winding (W).
			if (options != null && (int)options.Handler() != 0)
			{
				WriteText("W*");
			}
			else
			{
				WriteText("W");
			}

			WriteText(" ");
			WriteText("n");
			WriteText("\n");
			Flush();
		}

		internal void DumpDiagnostics()
		{
			// "q" pushes the graphics state and must be matched by a later "Q" from ReportWarning.
			WriteText("q\n");
		}

		internal void ReportWarning()
		{
			AppendAltText("Q\n");
		}

		/// <summary>
		/// Writes the viewer preference to the content stream
		/// </summary>
		/// <param name="state">The viewer preference to write</param>
		internal void ValidateKind(ViewerPreference state)
		{
			if (ViewerPreference.AreEqual(state, null))
			{
				throw new Exception(ViewerPreferences.DecryptString("", 14));
			}

			// Writes "<name> Do", which paints the XObject named by the state's string form.
			AppendAltText(state.ToString());
			AppendAltText(" ");
			AppendAltText("Do");
			AppendAltText("\n");
		}

		/// <summary>
		/// Records the current content as an element and resets the buffers
		/// </summary>
		internal void Flush()
		{
			// The buffers are read before ResetBuffers clears them; swapping these steps would
			// record empty content.
			ElementWrapper element = new ElementWrapper(
				GetLabelText().ToString(),
				GetSurface(),
				GetPageText().ToString());
			GetMetrics().AddElement(element);
			ResetBuffers();
		}
	}
}
