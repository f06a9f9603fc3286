/*
 * Translates System.Drawing pens, brushes and string formats into IPdfWriterOptions objects taken
 * from the clip state's document. Each converter starts from CreateGraphics, which gets a fresh
 * options object from the document and sets its theme. Pens then receive width, colour, dash, join
 * and cap settings, and brushes receive gradient, texture or solid fill details. Opacity is
 * applied through a document-created settings object whenever the colour's alpha is below 255. The
 * transparency checks answer from alpha alone and build no state.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace talvira
{
	internal class PdfGraphicsConverter
	{
		public static IPdfWriterOptions CreateGraphics(ClipState clipState)
		{
			if (clipState == null)
			{
				throw new Exception("NullReference");
			}
			// Every converter goes through here, so each call yields a new options object from the
			// document rather than a shared one.
			IPdfWriterOptions pdfModifierState = clipState.Document().ᜭ();
			pdfModifierState.Theme(ColorMode.ᜁ);
			return pdfModifierState;
		}

		public static IPdfWriterOptions ConvertPen(ClipState clipState, System.Drawing.Pen pen)
		{
			if (clipState == null)
			{
				throw new Exception("NullReference");
			}
			if (pen == null)
			{
				throw new Exception("NullReference");
			}
			IPdfWriterOptions pdfModifierState = CreateGraphics(clipState);
			pdfModifierState.Spacing(pen.Width);
			pdfModifierState.Foreground(ColorValue.FromColor(pen.Color));
			// The dash step runs before the cap step because it may attach a Source, and the cap
			// is set only when no Source exists afterwards.
			ApplyDashPattern(pdfModifierState, pen);
			ApplyLineJoin(pdfModifierState, pen);

			if (pdfModifierState.Source() == null)
			{
				ApplyLineCap(pdfModifierState, pen);
			}
			ApplyOpacity(clipState, pdfModifierState.Foreground(), pdfModifierState);
			return pdfModifierState;
		}

		public static bool IsPenTransparent(ClipState clipState, System.Drawing.Pen pen)
		{
			if (clipState == null)
			{
				throw new Exception("NullReference");
			}
			if (pen == null)
			{
				throw new Exception("NullReference");
			}
			System.Drawing.Color color = pen.Color;
			// Only a fully transparent pen counts: alpha 0 returns true, while alpha 1 already
			// returns false.
			if (color.A != 0)
			{
				return false;
			}
			return true;
		}

		public static IPdfWriterOptions ConvertBrush(ClipState clipState, System.Drawing.Brush brush)
		{
			if (clipState == null)
			{
				throw new Exception("NullReference");
			}
			if (brush == null)
			{
				throw new Exception("NullReference");
			}
			IPdfWriterOptions pdfModifierState = CreateGraphics(clipState);
			SolidBrush solidBrush = brush as SolidBrush;
			TextureBrush textureBrush = brush as TextureBrush;
			LinearGradientBrush linearGradientBrush = brush as LinearGradientBrush;
			PathGradientBrush pathGradientBrush = brush as PathGradientBrush;
			Color[] array;
			
			// Linear gradients are checked before textures, solid brushes and path gradients; the
			// first matching type decides the result.
			if (linearGradientBrush != null)
			{
				try
				{
					// Reading the interpolation colours may throw, so the catch falls back to the
					// two linear colours.
					if (linearGradientBrush.InterpolationColors == null)
					{
						array = linearGradientBrush.LinearColors;
					}
					else
					{
						array = linearGradientBrush.InterpolationColors.Colors;
					}
				}
				catch (Exception)
				{
					array = linearGradientBrush.LinearColors;
				}
				// Only the first and last colours are used, so a red, green, blue blend becomes a
				// horizontal red-to-blue gradient with the brush's transform applied.
				if (array.Length >= 2)
				{
					pdfModifierState.Brush(clipState.Document().lm(array[0], array[array.Length - 1], LinearGradientMode.Horizontal));
					ApplyOpacity(clipState, pdfModifierState.Background(), pdfModifierState);
					(pdfModifierState.Brush() as GradientFill).SetTransform(linearGradientBrush.Transform);
					return pdfModifierState;
				}
			}
			else if (textureBrush != null)
			{
				System.Drawing.Image image = textureBrush.Image;
				// The texture image is drawn at the origin into a new holder of the image's own
				// size, and that holder becomes the fill.
				IAnnotationHolder pdfImage = clipState.Document().lm(image.Size);
				pdfImage.Metadata().DrawImage(System.Drawing.PointF.Empty, image);
				pdfModifierState.Brush(pdfImage);
				return pdfModifierState;
			}
			else if (solidBrush != null)
			{
				pdfModifierState.Background(ColorValue.FromColor(solidBrush.Color));
				ApplyOpacity(clipState, pdfModifierState.Background(), pdfModifierState);
				return pdfModifierState;
			}
			else if (pathGradientBrush != null)
			{
				ApplyOpacity(clipState, pdfModifierState.Background(), pdfModifierState);
				return pdfModifierState;
			}
			return pdfModifierState;
		}

		public static bool IsBrushTransparent(ClipState clipState, System.Drawing.Brush brush)
		{
			if (clipState == null)
			{
				throw new Exception("NullReference");
			}
			if (brush == null)
			{
				throw new Exception("NullReference");
			}
			SolidBrush solidBrush = brush as SolidBrush;
			// Any brush that is not a SolidBrush, such as a gradient or texture, is never reported
			// as transparent.
			if (solidBrush == null)
			{
				return false;
			}
			System.Drawing.Color color = solidBrush.Color;
			if (color.A != 0)
			{
				return false;
			}
			return true;
		}

		public static IPdfWriterOptions CreateTextGraphics(ClipState clipState, System.Drawing.Brush brush, System.Drawing.StringFormat format)
		{
			if (clipState == null)
			{
				throw new Exception("NullReference");
			}
			if (brush == null)
			{
				throw new Exception("NullReference");
			}
			IPdfWriterOptions pdfModifierState = ConvertBrush(clipState, brush);
			// The numeric values of the StringFormat alignments are cast straight to the target
			// enums without mapping.
			pdfModifierState.Layout((LineCap2)format.Alignment);
			pdfModifierState.Style((TextRenderMode)format.LineAlignment);
			return pdfModifierState;
		}

		private static void ApplyOpacity(ClipState clipState, ColorValue color, IPdfWriterOptions state)
		{
			if (clipState == null)
			{
				throw new Exception("NullReference");
			}
			if (state != null)
			{
				// Fully opaque colours (alpha 255) leave the state without an opacity setting.
				if (color.Alpha8 < 255)
				{
					// Integer division truncates, so alpha 128 gives 12800 / 255 = 50 and alpha 0
					// gives 0.
					int opacity = color.Alpha8 * 100 / 255;
					IImageSettings expression = clipState.Document().ln(opacity);
					state.Container(expression);
				}
				return;
			}
			throw new Exception("NullReference");
		}

		private static void ApplyLineCap(IPdfWriterOptions state, System.Drawing.Pen pen)
		{
			if (state == null)
			{
				throw new Exception("NullReference");
			}
			if (pen != null)
			{
				LineCap startCap = pen.StartCap;
				// Cap values other than Round, RoundAnchor, Square and Flat leave the state's
				// alignment unchanged.
				switch (startCap)
				{
					case LineCap.Round:
					case LineCap.RoundAnchor:
						state.Alignment(BlendMode2.ᜂ);
						break;
					case LineCap.Square:
						state.Alignment(BlendMode2.ᜃ);
						break;
					case LineCap.Flat:
						state.Alignment(BlendMode2.ᜁ);
						break;
				}
				return;
			}
			throw new Exception("cap");
		}

		private static void ApplyLineJoin(IPdfWriterOptions state, System.Drawing.Pen pen)
		{
			if (state == null)
			{
				throw new Exception("state");
			}
			if (pen != null)
			{
				LineJoin lineJoin = pen.LineJoin;
				switch (lineJoin)
				{
					// Miter and MiterClipped share one join value, and the four cases cover every
					// LineJoin member.
					case System.Drawing.Drawing2D.LineJoin.Miter:
					case System.Drawing.Drawing2D.LineJoin.MiterClipped:
						state.Direction(ShadingType.ᜁ);
						break;
					case System.Drawing.Drawing2D.LineJoin.Bevel:
						state.Direction(ShadingType.ᜃ);
						break;
					case System.Drawing.Drawing2D.LineJoin.Round:
						state.Direction(ShadingType.ᜂ);
						break;
				}
				return;
			}
			throw new Exception("pen");
		}

		private static void ApplyDashPattern(IPdfWriterOptions state, System.Drawing.Pen pen)
		{
			if (state == null)
			{
				throw new Exception("state");
			}
			if (pen != null)
			{
				// Solid pens return here without setting a Source, which lets ConvertPen go on to
				// apply the line cap.
				if (pen.DashStyle == DashStyle.Solid)
				{
					return;
				}
				float dashWidth = ConversionHelper.ScaleFromPoints(pen.Width, BlendMode.ᜆ);
				// A Custom style without a pattern falls through to the preset conversion below; a
				// custom pattern is scaled by the converted pen width and keeps the pen's
				// DashOffset.
				if (pen.DashStyle == DashStyle.Custom && pen.DashPattern != null)
				{
					float[] array = DashPattern.ScaleArray(pen.DashPattern, dashWidth);
					state.Source(DashPattern.Create(array, pen.DashOffset));
					return;
				}
				state.Source(DashPattern.FromDashStyle(pen.DashStyle, dashWidth));
			}
			else
			{
				throw new Exception("pen");
			}
		}
	}
}
