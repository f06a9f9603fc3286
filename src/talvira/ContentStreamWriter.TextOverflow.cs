/*
 * Handles drawing operations that run past the bottom of the current area and continues them on a
 * following page or content area, alongside writing a color and placing an image. Each Layout
 * method returns false when nothing overflowed or the canvas is a path element. It returns true
 * without drawing when the canvas is neither a text nor an image element. Otherwise it resolves
 * the next page and redraws there through that page's Metadata() writer. During that redraw the
 * canvas Theme is switched to ColorMode.Rgb and then restored.
 */
using System;
using System.Drawing;
using System.Text;

namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		internal void WriteElement(IPdfWriterOptions currentCanvas, ColorValue color, StringBuilder output)
		{
			if (output == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
			// A null canvas or an unset color writes nothing, but a null output throws first.
			if (currentCanvas == null || color.IsUnset)
				return;

			// FitWidth zoom forces the canvas Font to LineCapStyle2.Round; otherwise a nonzero
			// document LineCap is copied onto it, and zero leaves the canvas value as it was.
			if (document.ZoomMode() == ZoomMode2.FitWidth)
				currentCanvas.Font(LineCapStyle2.Round);
			else if ((int)document.LineCap() != 0)
				currentCanvas.Font(document.LineCap());

			color.AppendTo(output, currentCanvas.Font(), false);
			this.AppendText("\n", output);
		}

		/// <summary>
		/// Draws an image
		/// </summary>
		private void ArrangeBlock(PointF position, SizeF size,
			IBoundedElement image, IPdfWriterOptions currentCanvas, RectangleF usedElementBounds)
		{
			if (image == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));

			BoxElement img = image as BoxElement;
			this.context.Offset().AddImage(img);
			// The returned size is not used, so this line changes no local state.
			this.RoundSize(image.Size());

			position = this.RoundPoint(position);
			size = this.RoundSize(size);
			position = this.TransformPointF(position);
			// The point is moved down by the drawn height so the translation below starts from the
			// other vertical edge of the box.
			position.Y -= size.Height;

			if (currentCanvas == null)
				currentCanvas = this.CreateLayoutContext();
			this.WriteRectangle(currentCanvas, usedElementBounds);

			TransformBuilder el = new TransformBuilder();
			el.Translate(position.X, position.Y);
			// The scale maps the image's own size onto the requested size, e.g. a 200x100 image
			// drawn at 100x100 gives factors 0.5 and 1.
			el.Scale(size.Width / image.Size().Width,
						size.Height / image.Size().Height);
			this.WriteValue(el);

			this.ValidateKind(img.GetTextRun());
			this.ProcessSegment(currentCanvas);
			this.Flush();
		}

		private float GetElementHeight(IPdfWriterOptions clientInfo)
		{
			// The default is kept unless the client's Offset differs from it; an Offset of 150
			// then yields 1.5.
			float height = ViewerSettings2.DefaultIndex();
			if (clientInfo != null && clientInfo.Offset() != ViewerSettings2.DefaultIndex())
				height = clientInfo.Offset() / 100f;
			return height;
		}

		/// <summary>
		/// <para>Draws a string </para>
		/// </summary>
		protected bool LayoutText(RectangleF usedElement, string text,
			dw renderingProperties, IPdfWriterOptions currentCanvas,
			RectangleF clientData)
		{
			if (renderingProperties == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 12));
			if (text == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 12));
			if (currentCanvas == null)
				return false;
			if (text == string.Empty)
				return false;

			bool result = false;
			if (IsPathElement(currentCanvas))
				return result;

			bool exceeds = this.RectangleExceedsBottom(usedElement);
			// For canvases that are neither text nor image, the overflow is only reported, not
			// redrawn.
			if (!IsTextElement(currentCanvas) && !IsImageElement(currentCanvas))
			{
				if (exceeds)
					result = true;
				return result;
			}
			if (!exceeds)
				return result;

			IPlaceableElement fontCalculator = null;
			// Holds the whole original height still to be placed; the chunks placed on each page
			// are subtracted from it.
			float remaining = usedElement.Height;
			// Image canvases restart at the top of a resolved page with its full free height,
			// while text canvases keep their Y and get the space left below it.
			if (!IsTextElement(currentCanvas))
			{
				fontCalculator = this.ResolvePage();
				usedElement.Y = 0;
				usedElement.Height = this.GetFreeHeight(fontCalculator);
			}
			else
			{
				fontCalculator = this.context;
				usedElement.Height = this.ComputeAvailableWidth(usedElement.Y);
			}

			ColorMode alignment = currentCanvas.Theme();
			currentCanvas.Theme(ColorMode.Rgb);
			while (true)
			{
				// The chunk height is subtracted before rendering, so remaining already excludes
				// what this pass will draw.
				remaining -= usedElement.Height;
				// RenderText returns the part of the text that did not fit in the chunk, which
				// feeds the next pass.
				text = fontCalculator.Metadata().RenderText(usedElement, text, renderingProperties, currentCanvas, clientData);
				if (text.Length != 0 || remaining > 0f)
				{
					fontCalculator = this.ResolvePageContent(fontCalculator);
					usedElement.Y = 0;
					// Leading spaces and line breaks are trimmed so a continued block does not
					// open with blank lines on the new page.
					text = text.TrimStart(" \r\n".ToCharArray());
					SizeF size = MeasureTextBlock(text, renderingProperties, usedElement.Width, currentCanvas);
					remaining = Math.Max(remaining, size.Height);
					// The next chunk is capped by the new page's free space. For example, 300
					// total with a first chunk of 100 leaves 200. With 500 free, the next chunk is
					// 200, remaining reaches 0, and the loop ends once the text is empty.
					usedElement.Height = Math.Min(remaining, this.GetFreeHeight(fontCalculator));
				}
				// The loop continues while either text is left or height is still owed, so an
				// empty string can still consume pages.
				if (text.Length == 0 && !(remaining > 0f))
					break;
			}
			result = true;
			currentCanvas.Theme(alignment);
			return result;
		}

		protected bool LayoutTextAt(PointF position, string text,
			dw renderingProperties, IPdfWriterOptions currentCanvas,
			RectangleF clientData)
		{
			if (renderingProperties == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 15));
			if (currentCanvas == null)
				return false;

			bool result = false;
			if (IsPathElement(currentCanvas))
				return result;

			// Overflow is judged from the measured size of the text at the given point.
			bool exceeds = this.HeightExceedsLimit(position, this.MeasureText(text, renderingProperties));
			if (!exceeds)
				return result;
			if (!IsTextElement(currentCanvas))
				return true;

			IPlaceableElement font = this.ResolvePage();
			ColorMode alignment = currentCanvas.Theme();
			currentCanvas.Theme(ColorMode.Rgb);
			// The Y coordinate is reset so the text starts at the top of the resolved page.
			position = this.ResetPointYOrigin(position);
			font.Metadata().DrawTextInBounds(position, text, renderingProperties, currentCanvas, clientData);
			result = true;
			currentCanvas.Theme(alignment);
			return result;
		}

		/// <summary>
		/// <para>Draws a line </para>
		/// </summary>
		protected bool LayoutInline(RectangleF usedElement, float from, float to,
			IPdfWriterOptions currentCanvas,
			RectangleF clientInfo)
		{
			bool result = false;
			if (currentCanvas == null)
				return false;
			if (IsPathElement(currentCanvas))
				return result;

			bool exceeds = this.RectangleExceedsBottom(usedElement);
			if (!exceeds)
				return result;
			if (!IsTextElement(currentCanvas))
				return true;

			IPlaceableElement font = this.ResolvePage();
			ColorMode alignment = currentCanvas.Theme();
			currentCanvas.Theme(ColorMode.Rgb);
			usedElement = this.ResetRectangleTop(usedElement);
			font.Metadata().LayoutLines(usedElement, from, to, currentCanvas, clientInfo);
			result = true;
			currentCanvas.Theme(alignment);
			return result;
		}

		protected bool LayoutQuad(PointF from, PointF to, PointF controlPoint1, PointF controlPoint2,
			IPdfWriterOptions currentCanvas, RectangleF clientInfo)
		{
			bool result = false;
			if (currentCanvas == null)
				return false;
			if (IsPathElement(currentCanvas))
				return result;

			// The curve counts as overflowing if any one of its four points exceeds the limit.
			bool exceeds = this.AnyExceedsLimit(from, to, controlPoint1, controlPoint2);
			if (!exceeds)
				return result;
			if (!IsTextElement(currentCanvas))
				return true;

			IPlaceableElement font = this.ResolvePage();
			ColorMode alignment = currentCanvas.Theme();
			currentCanvas.Theme(ColorMode.Rgb);
			// All four points are shifted by the same vertical rule so the curve keeps its shape
			// on the new page.
			this.NormalizeVerticalOffsetsAll(ref from, ref to, ref controlPoint1, ref controlPoint2);
			font.Metadata().DrawPathCore(from, to, controlPoint1, controlPoint2, currentCanvas, clientInfo);
			result = true;
			currentCanvas.Theme(alignment);
			return result;
		}

		protected bool LayoutPair(PointF position, SizeF size, IImageItem image,
			IImageItem currentCanvas, IPdfWriterOptions clientInfo, RectangleF usedElementBounds)
		{
			if (image == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
			if (currentCanvas == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
			if (clientInfo == null)
				return false;

			bool result = false;
			if (IsPathElement(clientInfo))
				return result;

			// Overflow is judged from the given size, not the image's own size.
			bool exceeds = this.HeightExceedsLimit(position, size);
			if (!exceeds)
				return result;
			if (!IsTextElement(clientInfo))
				return true;

			IPlaceableElement font = this.ResolvePage();
			ColorMode alignment = clientInfo.Theme();
			clientInfo.Theme(ColorMode.Rgb);
			position = this.ResetPointYOrigin(position);
			font.Metadata().LayoutCore(position, size, image, currentCanvas, clientInfo, usedElementBounds);
			result = true;
			clientInfo.Theme(alignment);
			return result;
		}
	}
}
