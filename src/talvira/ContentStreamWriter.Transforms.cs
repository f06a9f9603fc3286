/*
 * Writes page-content operators and converts coordinates for a content writer. It emits path
 * operators (l, m, S), text objects (BT, ET, Tj, Tf) and marked-content spans (BDC, EMC) carrying
 * ActualText. When GetZoomMode() is FillRule2.Default, coordinates are mapped from a top-left
 * layout space into the bottom-up page space. Otherwise they are only shifted by the page left and
 * right offsets. Transforms are written only when they are not the identity.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace talvira
{
	/// <summary>
	/// This class knows how to add objects to page contents
	/// </summary>
	internal partial class ContentStreamWriter:IPdfGraphics, IGraphicsContext2
	{
		private void WriteSeparator()
		{
			WriteText("S\n");
		}

		private void WritePoint(PointF A_0)
		{
			WriteCoordinates(A_0.X,A_0.Y);
		}

		/// <summary>
		/// Writes "x y l", a line segment to the point, in the number format of ConversionHelper.
		/// </summary>
		private void WriteCoordinates(float A_0, float A_1)
		{
			WriteText(talvira.ConversionHelper.FormatNumber(A_0));
			WriteText(" ");
			WriteText(talvira.ConversionHelper.FormatNumber(A_1));
			WriteText(" ");
			WriteText("l");
			WriteText("\n");
		}

		private void WriteNewline()
		{
			WriteText("BT\n");
		}

		/// <summary>
		/// Opens an ActualText span only when the option flag is set. Backslashes are doubled
		/// before parentheses are escaped; done the other way round, the backslash added before a
		/// parenthesis would itself be doubled. For example, a(b) becomes a\(b\).
		/// </summary>
		private void WriteElementContent(IPdfWriterOptions A_0)
		{
			if (A_0 != null)
			{
				ViewerSettings2 transformedShading = A_0 as ViewerSettings2;

				ViewerSettings2.OptionValue resultColors = transformedShading.Option();

				if (resultColors.Flag())
				{
					resultColors = transformedShading.Option();
					WriteText("/Span <</ActualText (" + resultColors.Text().Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ")>> BDC\n");
				}
			}
		}

		/// <summary>
		/// Checks the same flag as WriteElementContent, so an EMC is written only when a matching
		/// BDC was opened.
		/// </summary>
		private void WriteElementChildren(IPdfWriterOptions A_0)
		{
			if (A_0 != null)
			{
				ViewerSettings2.OptionValue resultColors = (A_0 as ViewerSettings2).Option();

				if (resultColors.Flag())
				{
					AppendAltText("EMC\n");
				}
			}
		}

		private void WriteBreak()
		{
			AppendAltText("ET\n");
		}

		/// <summary>
		/// Null text throws, but empty text returns before any colour or state is written. A_3
		/// selects hex format and either flag marks the string as escaped. The fill comes from
		/// Foreground only when the options have no Brush.
		/// </summary>
		private void WriteTextBlock(String A_0, IPdfWriterOptions A_1, bool A_2, bool A_3)
		{
			TextString outputColor;

			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
			}
			if (A_0 == string.Empty)
			{
				return;
			}
			if (A_1 != null)
			{
				if (A_1.Brush() == null)
				{
					WriteBody(A_1, A_1.Foreground());
				}
				WriteGraphicsState(A_1);
			}
			outputColor = new TextString(A_0);
			outputColor.IsEscaped = A_2 || A_3;
			outputColor.Format = A_3 ? TextString.ValueFormat.Hex : TextString.ValueFormat.Literal;
			outputColor.IsLoaded = false;
			SetSurface(outputColor);
			AppendAltText(" ");
			AppendAltText("Tj");
			AppendAltText("\n");
		}

		private void WriteObject(ActionSet A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("Пϔ", 11));
			}
			WriteObjectContent(A_0, GetLabelText());
			AppendText("\n", GetLabelText());
		}

		/// <summary>
		/// Writes "name size Tf". The font must be a SynchronizedFont over a FontBase, and it is
		/// added to the context resources before use so that its name resolves.
		/// </summary>
		internal void WriteObjectContent(ActionSet A_0, System.Text.StringBuilder A_1)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("АϏ", 10));
			}
			if (A_1 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("Аϯᜭऩण", 10));
			}

			SynchronizedFont shading = A_0 as SynchronizedFont;
			if (shading == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("АϳἬઉཝὯᑂнყѿŲŨᝧıĳ", 10));
			}

			FontBase shadingPattern = shading.GetInnerFontLocked() as FontBase;
			if (shadingPattern == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("АϳИඋ\u0d78бྴ\u1b14Ⴞক\u0ae2෣\u0dd6ޕ፩ࠥ৅ۡ\ue9e8ࡣ\ue5f9\ue980\ue979\ue8e9\ue897\ue97b⸭ぶዬး΂ޔᨕ\u08e9ગ\u0a92༳နԷ辱⇱ญๅ", 10));
			}
			shadingPattern.SetSymbolic(true);
			this.context.Offset().AddFont(shading);

			AppendText(shadingPattern.Keys().ToString(), A_1);
			AppendText(" ", A_1);
			AppendText(talvira.ConversionHelper.FormatNumber(A_0.Size), A_1);
			AppendText(" ", A_1);
			AppendText("Tf", A_1);
		}

		private void WritePositioned(float A_0, float A_1, IPdfWriterOptions A_2)
		{
			WritePoint(A_0, A_1);
		}

		/// <summary>
		/// Writes the transform from the options only when it is not the identity.
		/// </summary>
		protected internal void WriteAnchor(IPdfWriterOptions A_0)
		{
			if (A_0 != null)
			{
				TransformBuilder shadingTransformationMatrix = (A_0 as ViewerSettings2).Engine();

				if (!shadingTransformationMatrix.Transform().IsIdentity)
				{
					WriteState(shadingTransformationMatrix);
				}
			}
		}

		protected internal void WriteState(TransformBuilder A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("уϾὯӱⷁᅍഃ455ᙇๅᎼሻᛥ\u1878ẳṇȡǚக\u05f7$", 17));
			}

			bool flag = GetZoomMode() == FillRule2.Default;
			ApplyTransform(A_0, flag);
		}

		/// <summary>
		/// A_1 first converts the transform into page space; an identity result writes nothing.
		/// </summary>
		protected internal void ApplyTransform(TransformBuilder A_0, bool A_1)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));
			}
			if (A_1)
			{
				A_0 = CloneWithTransform(A_0);
			}
			if (!A_0.Transform().IsIdentity)
			{
				WriteValue(A_0);
			}
		}

		/// <summary>
		/// Returns C·M·C⁻¹. C = Translate(-left, top) then flip about the page height, which is the
		/// page-to-layout mapping also used by InversePoint. The result maps a page point to layout
		/// space, applies M there and maps back. The input matrix is cloned, and an identity input
		/// stays the identity.
		/// </summary>
		private TransformBuilder CloneWithTransform(TransformBuilder A_0)
		{
			TransformBuilder result;
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			if (this.GetZoomMode() == FillRule2.Default)
			{
				result = new TransformBuilder();
				float y = this.GetPageHeight();
				Matrix currentCtm = new Matrix(1f, 0f, 0f, -1f, 0f, y);
				Matrix matrix = A_0.Transform().Clone();
				
				currentCtm.Translate(-this.GetPageLeft(), this.GetPageTop());
				matrix.Multiply(currentCtm, MatrixOrder.Prepend);
				
				currentCtm.Invert();
				matrix.Multiply(currentCtm, MatrixOrder.Append);
				result.Transform(matrix);
			}
			else
			{
				result = A_0;
			}
			return result;
		}

		/// <summary>
		/// Writes "x y m " with a trailing space instead of a newline.
		/// </summary>
		private void WritePointRelative(PointF A_0)
		{
			WriteOffset(A_0.X,A_0.Y);
		}

		private void WriteOffset(float A_0, float A_1)
		{
			WriteText(talvira.ConversionHelper.FormatNumber(A_0));
			WriteText(" ");
			WriteText(talvira.ConversionHelper.FormatNumber(A_1));
			WriteText(" ");
			WriteText("m");
			WriteText(" ");
		}

		/// <summary>
		/// In Default mode the y axis is flipped, so the offset is subtracted; otherwise it is
		/// added.
		/// </summary>
		private float ComputeOffsetX(float A_0, float A_1)
		{
			if (GetZoomMode() != FillRule2.Default)
			{
				return A_0 + A_1;
			}
			return A_0 - A_1;
		}

		private float AdjustOffset(float A_0, float A_1)
		{
			if (GetZoomMode() != FillRule2.Default)
			{
				return A_0;
			}
			return A_0 + A_1;
		}

		/// <summary>
		/// In Default mode y is flipped. For example, with page height 842 and left and top both
		/// 36, (10,20) becomes (46,786). The other mode adds the page left and right offsets
		/// unchanged.
		/// </summary>
		protected internal PointF TransformPoint(float A_0, float A_1)
		{
			if (GetZoomMode() != FillRule2.Default)
			{
				return new PointF(A_0 + this.GetPageLeft(), A_1 + this.GetPageRight());
			}
			return new PointF(A_0 + this.GetPageLeft(), this.GetPageHeight() - A_1 - this.GetPageTop());
		}

		/// <summary>
		/// Point.Ceiling rounds both coordinates up.
		/// </summary>
		protected internal Point TransformPointInt(int A_0, int A_1)
		{
			return Point.Ceiling(this.TransformPoint((float)A_0, (float)A_1));
		}

		private PointF TransformPointF(PointF A_0)
		{
			return this.TransformPoint(A_0.X, A_0.Y);
		}

		private Point TransformPointRounded(Point A_0)
		{
			return this.TransformPointInt(A_0.X, A_0.Y);
		}

		/// <summary>
		/// The flipped Y also subtracts the height, because the rectangle's origin moves from its
		/// top edge to its bottom edge. For example, Y 20, height 100, page 842 and top 36 give
		/// 686.
		/// </summary>
		private RectangleF TransformRectangle(RectangleF A_0)
		{
			if (GetZoomMode() != FillRule2.Default)
			{
				return new RectangleF(A_0.X + this.GetPageLeft(), A_0.Y + this.GetPageRight(), A_0.Width, A_0.Height);
			}
			return new RectangleF(A_0.X + this.GetPageLeft(), this.GetPageHeight() - A_0.Y - this.GetPageTop() - A_0.Height, A_0.Width, A_0.Height);
		}

		/// <summary>
		/// In Default mode, h - (h - y - top) - top = y, so this undoes TransformPoint in y; x
		/// loses the page left again.
		/// </summary>
		private PointF InversePoint(float A_0, float A_1)
		{
			if (GetZoomMode() != FillRule2.Default)
			{
				return new PointF(A_0 - this.GetPageLeft(), A_1 - this.GetPageRight());
			}
			return new PointF(A_0 - this.GetPageLeft(), this.GetPageHeight() - A_1 - this.GetPageTop());
		}
	}
}
