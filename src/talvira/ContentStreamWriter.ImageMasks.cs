using System;
using System.Drawing;

namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		/// <summary>
		/// Draws an image together with a soft mask. The mask's data is stored under the image's
		/// "SMask" key, a per-pixel alpha in PDF. The method returns the image data that was
		/// written, or null when LayoutPair takes over the drawing.
		/// </summary>
		public IImageItem RenderShape(PointF A_0, SizeF A_1, IImageItem A_2, IImageItem A_3, IPdfWriterOptions A_4, RectangleF A_5)
		{
			ImageProxy image = null;
			ImageProxy mask = null;
			EncodedImage imageData;
			EncodedImage maskData;
			// Both items must be non-null, and either one being null throws before any layout or
			// state change. They must also be ImageProxy instances, or the GetSource calls below
			// fail.
			if (A_2 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			if (A_3 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			// When LayoutPair reports true, nothing is written here and callers get null.
			if (LayoutPair(A_0, A_1, A_2, A_3, A_4, A_5))
			{
				return null;
			}
			image = A_2 as ImageProxy;
			mask = A_3 as ImageProxy;
			imageData = image.GetSource();
			maskData = mask.GetSource();
			imageData.SetHasFrames(false);
			maskData.SetHasFrames(false);
			// A source with no name value is swapped for the proxy returned by document.lw().ᨽ, so
			// image or mask may now refer to a different object.
			if (ViewerPreference.AreEqual(imageData.GetNameValue(), null))
			{
				image = document.lw().ᨽ(image) as ImageProxy;
			}
			if (ViewerPreference.AreEqual(maskData.GetNameValue(), null))
			{
				mask = document.lw().ᨽ(mask) as ImageProxy;
			}
			// The data is re-read after the possible swap, so the SMask entry, rendering and the
			// final registration all use the proxy actually kept.
			imageData = image.GetSource();
			A_0 = RoundPoint(A_0);
			A_1 = RoundSize(A_1);
			maskData = mask.GetSource();
			ViewerPreference maskKey = new ViewerPreference("SMask");
			imageData.Add(maskKey, new Wrapper(maskData));
			imageData.SetBitsFromFormat(imageData.GetFormat());
			if (A_4 != null)
			{
				// The color type comes from the options only when options are given; otherwise the
				// image keeps its current setting.
				imageData.SetColorType(A_4.Font());
			}
			maskData.SetBitsFromFormat(maskData.GetFormat());
			maskData.SetHasAlpha(true);
			maskData.SetColorType(LineCapStyle2.ᜂ);
			// Both sources are rendered into the document here only when the options are signed,
			// or when this writer is both visible and locked.
			if ((A_4 != null && A_4.Signed()) || (GetIsVisible() && GetIsLocked()))
			{
				imageData.Render(document);
				maskData.Render(document);
			}
			// Defaulting the options after the render check keeps the Signed test above tied to
			// what the caller passed.
			if (A_4 == null)
			{
				A_4 = CreateLayoutContext();
			}
			WriteRectangle(A_4, A_5);
			// A non-positive width or height falls back to the main image's own dimension,
			// converted between the two BlendMode units. The mask's size is never consulted.
			if (A_1.Width <= 0f)
			{
				A_1.Width = ConversionHelper.ConvertUnits((float)A_2.GetWidth(), BlendMode.ᜅ, BlendMode.ᜆ);
			}
			if (A_1.Height <= 0f)
			{
				A_1.Height = ConversionHelper.ConvertUnits((float)A_2.GetHeight(), BlendMode.ᜅ, BlendMode.ᜆ);
			}
			// The height is subtracted after transforming so the translation targets the
			// lower-left corner. For example, a transformed point (100, 700) with height 50 gives
			// a translation of (100, 650). The image is then scaled by width and height, because a
			// PDF image fills the unit square.
			A_0 = TransformPointF(A_0);
			A_0.Y -= A_1.Height;
			TransformBuilder transform = new TransformBuilder();
			transform.Translate(A_0.X, A_0.Y);
			transform.Scale(A_1.Width, A_1.Height);
			WriteValue(transform);
			ValidateKind(imageData.GetNameValue());
			ProcessSegment(A_4);
			Flush();
			context.Offset().ᜮ(image);
			return imageData;
		}

		/// <summary>
		/// Clones both images, so the wrappers do not hold the caller's instances. It then draws
		/// them as a stencil-masked pair through RenderOutlinedShape and throws if either image is
		/// null.
		/// </summary>
		public IImageItem RenderImageShape(PointF A_0, SizeF A_1, Image A_2, Image A_3, IPdfWriterOptions A_4, RectangleF A_5, bool A_6)
		{
			if (A_2 != null && A_3 != null)
			{
				Image image = (Image)A_2.Clone();
				Image image2 = (Image)A_3.Clone();
				IImageItem imgtrans = ViewerFactory.Wrap(image);
				IImageItem imgmask = ViewerFactory.Wrap(image2);
				return RenderOutlinedShape(A_0, A_1, imgtrans, imgmask, A_4, A_5, A_6);
			}
			throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
		}

		/// <summary>
		/// Follows the same steps as RenderShape, but attaches the mask under "Mask" as a 1-bit,
		/// compressed stencil, with flipping set from A_6. There is no LayoutPair exit, so it never
		/// returns null.
		/// </summary>
		public IImageItem RenderOutlinedShape(PointF A_0, SizeF A_1, IImageItem A_2, IImageItem A_3, IPdfWriterOptions A_4, RectangleF A_5, bool A_6)
		{
			ImageProxy image = null;
			ImageProxy mask = null;
			EncodedImage imageData;
			EncodedImage maskData;
			if (A_2 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 15));
			}
			if (A_3 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 15));
			}
			image = A_2 as ImageProxy;
			mask = A_3 as ImageProxy;
			imageData = image.GetSource();
			maskData = mask.GetSource();
			imageData.SetHasFrames(false);
			maskData.SetHasFrames(false);
			if (ViewerPreference.AreEqual(imageData.GetNameValue(), null))
			{
				image = document.lw().ᨽ(image) as ImageProxy;
			}
			if (ViewerPreference.AreEqual(maskData.GetNameValue(), null))
			{
				mask = document.lw().ᨽ(mask) as ImageProxy;
			}
			imageData = image.GetSource();
			A_0 = RoundPoint(A_0);
			A_1 = RoundSize(A_1);
			maskData = mask.GetSource();
			ViewerPreference maskKey = new ViewerPreference("Mask");
			imageData.Add(maskKey, new Wrapper(maskData));
			imageData.SetBitsFromFormat(imageData.GetFormat());
			if (A_4 != null)
			{
				imageData.SetColorType(A_4.Font());
			}
			maskData.SetBitsPerComponent(1);
			maskData.SetIsCompressed(true);
			maskData.SetIsFlipped(A_6);
			maskData.SetColorType(LineCapStyle2.ᜂ);
			if ((A_4 != null && A_4.Signed()) || (GetIsVisible() && GetIsLocked()))
			{
				imageData.Render(document);
				maskData.Render(document);
			}
			if (A_4 == null)
			{
				A_4 = CreateLayoutContext();
			}
			WriteRectangle(A_4, A_5);
			if (A_1.Width <= 0f)
			{
				A_1.Width = ConversionHelper.ConvertUnits((float)A_2.GetWidth(), BlendMode.ᜅ, BlendMode.ᜆ);
			}
			if (A_1.Height <= 0f)
			{
				A_1.Height = ConversionHelper.ConvertUnits((float)A_2.GetHeight(), BlendMode.ᜅ, BlendMode.ᜆ);
			}
			A_0 = TransformPointF(A_0);
			A_0.Y -= A_1.Height;
			TransformBuilder transform = new TransformBuilder();
			transform.Translate(A_0.X, A_0.Y);
			transform.Scale(A_1.Width, A_1.Height);
			WriteValue(transform);
			ValidateKind(imageData.GetNameValue());
			ProcessSegment(A_4);
			Flush();
			context.Offset().ᜮ(image);
			return imageData;
		}

		public void DrawQuad(PointF A_0, PointF A_1, PointF A_2, PointF A_3)
		{
			DrawPathCore(A_0, A_1, A_2, A_3, null, RectangleF.Empty);
		}

		public void DrawQuadWithStyle(PointF A_0, PointF A_1, PointF A_2, PointF A_3, IPdfWriterOptions A_4)
		{
			DrawPathCore(A_0, A_1, A_2, A_3, A_4, RectangleF.Empty);
		}

		public void DrawPathCore(PointF A_0, PointF A_1, PointF A_2, PointF A_3, IPdfWriterOptions A_4, RectangleF A_5)
		{
			// When LayoutQuad reports true, the quad is handled there and nothing is written.
			if (LayoutQuad(A_0, A_1, A_2, A_3, A_4, A_5))
			{
				return;
			}
			// IsVisibleIn is tested both before and after drawing, so the opening rectangle and
			// layout step are paired with the closing ProcessSegment.
			if (IsVisibleIn(A_5, A_4))
			{
				WriteRectangle(A_4, A_5);
				if (A_4 != null)
				{
					WriteIntValue(A_4.Count());
					WriteLayout(A_4, A_5);
				}
			}
			// Points are rounded before being transformed, the same order used by the image
			// methods.
			A_0 = RoundPoint(A_0);
			A_1 = RoundPoint(A_1);
			A_2 = RoundPoint(A_2);
			A_3 = RoundPoint(A_3);
			A_0 = TransformPointF(A_0);
			A_1 = TransformPointF(A_1);
			A_2 = TransformPointF(A_2);
			A_3 = TransformPointF(A_3);
			// The content is written first, then the quad path, then the border.
			DrawContent(A_4);
			DrawQuad(A_0, A_1, A_2, A_3, A_4);
			DrawBorder(A_4);
			if (IsVisibleIn(A_5, A_4))
			{
				ProcessSegment(A_4);
			}
			Flush();
		}

		public void DrawQuadCoords(float A_0, float A_1, float A_2, float A_3, float A_4, float A_5, float A_6, float A_7)
		{
			DrawPathCore(new PointF(A_0, A_1), new PointF(A_2, A_3), new PointF(A_4, A_5), new PointF(A_6, A_7), null, RectangleF.Empty);
		}

		public void DrawQuadCoordsStyled(float A_0, float A_1, float A_2, float A_3, float A_4, float A_5, float A_6, float A_7, IPdfWriterOptions A_8)
		{
			DrawPathCore(new PointF(A_0, A_1), new PointF(A_2, A_3), new PointF(A_4, A_5), new PointF(A_6, A_7), A_8, RectangleF.Empty);
		}

		public void DrawQuadCoordsClipped(float A_0, float A_1, float A_2, float A_3, float A_4, float A_5, float A_6, float A_7, IPdfWriterOptions A_8, RectangleF A_9)
		{
			DrawPathCore(new PointF(A_0, A_1), new PointF(A_2, A_3), new PointF(A_4, A_5), new PointF(A_6, A_7), A_8, A_9);
		}

		/// <summary>
		/// Returns the page count a text block reaches and the height of the part on its last page.
		/// For example, with 25 lines, 10 fitting the first page and 8 fitting each later page, the
		/// first step gives page 2 with 15 lines left. The next gives page 3 with 7 lines left, so
		/// the result is (3, height of 7 lines).
		/// </summary>
		public ScoredItem LayoutText(float A_0, float A_1, string A_2, ActionSet A_3, IPdfWriterOptions A_4)
		{
			if (A_2 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
			}
			if (A_3 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
			}
			A_0 = RoundValue(A_0);
			// The first page's usable height is derived from the content height and the rounded
			// start position A_0.
			float firstHeight = ComputeOffsetX(GetContentHeight(), A_0);
			int lines = CountTextLines(A_1, A_2, A_3, A_4);
			int firstLines = CountPages(firstHeight, A_3, A_4);
			int pageLines = CountPages(GetPageHeight(), A_3, A_4);
			int index = 1;
			// Text that fits within the first page leaves the index at 1.
			if (lines > firstLines)
			{
				index++;
				lines -= firstLines;
			}
			while (lines > pageLines)
			{
				index++;
				lines -= pageLines;
			}
			float num = MeasureBlockHeight(lines, A_3, A_4);
			return new ScoredItem(index, num);
		}

		/// <summary>
		/// Repeats LayoutText's null checks and then lays out the text with no options.
		/// </summary>
		public ScoredItem LayoutTextSimple(float A_0, float A_1, string A_2, ActionSet A_3)
		{
			if (A_2 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
			}
			if (A_3 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
			}
			return LayoutText(A_0, A_1, A_2, A_3, null);
		}
	}
}
