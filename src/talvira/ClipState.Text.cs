/*
 * Draws rectangle outlines and text on a graphics context that can send each draw to several
 * targets. Each drawing method checks its arguments, converts the pen or brush into writer options
 * through PdfGraphicsConverter, and calls Render. It then passes the same call to the Renderer, or
 * to each entry of glyphRuns when centerWindow is set, and afterwards to every entry of fillParts
 * and capSegments. DrawFormattedString hands all its work to BuildLayout.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal partial class ClipState : IGraphicsContext
	{
		/// <summary>
		/// Draws the outlines of the given rectangles with the specified pen.
		/// </summary>
		/// <param name="penToDrawPath"></param>
		/// <param name="areRectangles"></param>
		public void DrawRectangles(Pen penToDrawPath, RectangleF[] areRectangles)
		{
			IPdfWriterOptions graphicsForPath;
			RectangleF firstOrEmptyRectangle = RectangleF.Empty;

			// A null pen or null array throws a plain Exception whose message comes from
			// DecryptString, and nothing is drawn.
			if (penToDrawPath == null) throw new Exception(EvoPdf.ViewerPreferences.DecryptString("○", 18));
			if (areRectangles == null) throw new Exception(EvoPdf.ViewerPreferences.DecryptString("○", 18));

			// A transparent pen makes the whole call do nothing, before any conversion or Render.
			if (PdfGraphicsConverter.IsPenTransparent(this, penToDrawPath))
			{
				return;
			}

			graphicsForPath = PdfGraphicsConverter.ConvertPen(this, penToDrawPath);
			// The call also returns early when the converted options have a container whose sb()
			// is zero; null options or a null container do not stop the drawing.
			if (graphicsForPath != null && graphicsForPath.Container() != null && graphicsForPath.Container().sb() == 0)
			{
				return;
			}

			// Render runs once before the loop, so it still runs for an empty array, which then
			// draws nothing.
			this.Render();

			int rectIndex = 0;
			// Rectangles are visited in array order, and every target gets one before the next.
			// With two rectangles, one fillParts entry and centerWindow false, the Renderer and
			// that shape both get rectangle 0, then both get rectangle 1.
			do{
				if(rectIndex >= areRectangles.Length)
					break;

				firstOrEmptyRectangle = areRectangles[rectIndex];

				// With centerWindow true and glyphRuns null or empty, only fillParts and
				// capSegments draw.
				if (!this.centerWindow)
				{
					this.Renderer().ᠹ(firstOrEmptyRectangle, graphicsForPath, this.GetClipBounds());
				}
				else if(this.glyphRuns != null && this.glyphRuns.Length != 0){
					foreach(Slot glyph in this.glyphRuns){
						glyph.Shape().ᠹ(firstOrEmptyRectangle, graphicsForPath, this.GetClipBounds());
					}
				}

				if(this.fillParts != null){
					foreach(Cell path in this.fillParts){
						path.Shape().ᠹ(firstOrEmptyRectangle, graphicsForPath, this.GetClipBounds());
					}
				}

				if(this.capSegments != null){
					foreach(Tile text in this.capSegments){
						text.Shape().ᠹ(firstOrEmptyRectangle, graphicsForPath, this.GetClipBounds());
					}
				}

				++rectIndex;
			}
			while(true);
		}

		/// <summary>
		/// Draws the text in the given rectangle
		/// </summary>
		public void DrawString(string vText, Font vFont, Brush vBrush, RectangleF vRect)
		{
			if (vText == null) throw new Exception(EvoPdf.ViewerPreferences.DecryptString("○", 14));
			if (vFont == null) throw new Exception(EvoPdf.ViewerPreferences.DecryptString("○", 14));
			if (vBrush == null) throw new Exception(EvoPdf.ViewerPreferences.DecryptString("○", 14));

			IPdfWriterOptions formatting = PdfGraphicsConverter.ConvertBrush(this, vBrush);
			// The outline size is passed through ᢌ on the target chosen below; when centerWindow
			// is set, only the first glyphRuns entry adjusts it.
			ActionSet drawMetrics = this.GetTextOutline(vText, vFont);

			int graphicsPathIndex;
			Slot[] glyphGraphicsPaths;
			if (!this.centerWindow)
			{
				drawMetrics.Size = this.Renderer().ᢌ(drawMetrics.Size, this.Renderer().ny(), BlendMode.ᜅ);
			}
			else if (this.glyphRuns != null && this.glyphRuns.Length != 0)
			{
				glyphGraphicsPaths = this.glyphRuns;
				drawMetrics.Size = glyphGraphicsPaths[0].Shape().ᢌ(drawMetrics.Size, glyphGraphicsPaths[0].Shape().ny(), BlendMode.ᜅ);
			}

			// RenderTextBlock gets vRect before its Width is overwritten on the next line.
			this.RenderTextBlock(vText, drawMetrics, vRect, formatting);
			vRect.Width = 2.1474836E+09f;

			ColorValue drawStates = formatting.Background();
			// A set background colour becomes the foreground and the background is reset to
			// ColorValue.DefaultValue.
			if (!drawStates.IsUnset)
			{
				formatting.Foreground(formatting.Background());
				formatting.Background(ColorValue.DefaultValue);
			}
			this.Render();

			// A rectangle with a zero dimension gets its Size from pr on the same target used for
			// drawing.
			if (vRect.Width == 0f || vRect.Height == 0f)
			{
				if (!this.centerWindow)
				{
					vRect.Size = this.Renderer().pr(vText, drawMetrics, null);
				}
				else if (this.glyphRuns != null && this.glyphRuns.Length != 0)
				{
					glyphGraphicsPaths = this.glyphRuns;
					vRect.Size = glyphGraphicsPaths[0].Shape().pr(vText, drawMetrics, null);
				}
			}

			if (!this.centerWindow)
			{
				this.Renderer().nt(vRect, vText, drawMetrics, formatting, this.GetClipBounds());
			}
			else if (this.glyphRuns != null && this.glyphRuns.Length != 0)
			{
				glyphGraphicsPaths = this.glyphRuns;
				for (graphicsPathIndex = 0; graphicsPathIndex < glyphGraphicsPaths.Length; graphicsPathIndex++)
				{
					glyphGraphicsPaths[graphicsPathIndex].Shape().nt(vRect, vText, drawMetrics, formatting, this.GetClipBounds());
				}
			}

			// fillParts and capSegments get the text after the main target, with the same
			// rectangle, metrics and options.
			if (this.fillParts != null)
			{
				foreach (Cell path in this.fillParts)
				{
					path.Shape().nt(vRect, vText, drawMetrics, formatting, this.GetClipBounds());
				}
			}

			if (this.capSegments != null)
			{
				foreach (Tile text in this.capSegments)
				{
					text.Shape().nt(vRect, vText, drawMetrics, formatting, this.GetClipBounds());
				}
			}
		}

		public void DrawFormattedString(string vText, Font vFont, Brush vBrush, RectangleF vRect, StringFormat vStringFormat)
		{
			// The remaining BuildLayout parameters get fixed values, with RectangleF.Empty as the
			// last.
			this.BuildLayout(vText, null, false, vFont, null, false, vBrush, vRect, vStringFormat, 0f, true, RectangleF.Empty);
		}
	}
}
