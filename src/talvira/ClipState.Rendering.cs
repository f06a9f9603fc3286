/*
 * Renders the graphics state into one or more PDF drawing targets: either the single Renderer()
 * or, when centerWindow is set, one shape per slot, plus shapes of trailer cells and info tiles.
 * Render applies the canvas transform to every target, draws paths only when that transform is
 * identity, then resets each target's transform and clears isDirty. RenderLineCaps draws a round
 * or triangular cap at a path end onto the same kind of target set. RenderTextBlock measures text
 * and passes a percentage scale to the options when the text is too wide.
 */
using EvoPdf;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace talvira
{
	internal partial class ClipState : IGraphicsContext
	{
		private void Render()
		{
			// Nothing is redrawn until something has marked the state dirty.
			if (!this.isDirty)
			{
				return;
			}
			// isDirty2 suppresses exactly one RenderSegments pass and is cleared here, so the next
			// dirty render runs it again.
			if (this.isDirty2)
			{
				this.isDirty2 = false;
			}
			else
			{
				this.RenderSegments();
			}
			this.ResetItems();
			// One builder is shared by every target so all shapes get the same canvas transform.
			TransformBuilder builder = new TransformBuilder();
			builder.Transform(this.Canvas().Transform);
			Slot[] array;
			if (this.centerWindow)
			{
				array = this.geometry.Catalog().GetSlots();
				if (array != null && array.Length != 0)
				{
					for (int i = 0; i < array.Length; i++)
					{
						array[i].Shape().SetTransform(builder);
					}
				}
			}
			else
			{
				this.Renderer().SetTransform(builder);
			}
			Cell[] array2 = this.geometry.Trailer().GetCells();
			if (array2 != null)
			{
				for (int j = 0; j < array2.Length; j++)
				{
					array2[j].Shape().SetTransform(builder);
				}
			}
			Tile[] array3 = this.geometry.Info().GetTiles();
			if (array3 != null)
			{
				for (int k = 0; k < array3.Length; k++)
				{
					array3[k].Shape().SetTransform(builder);
				}
			}
			// Paths are drawn only under an identity transform; the transforms below are reset
			// whether or not anything was drawn.
			if (this.Canvas().Transform.IsIdentity)
			{
				this.DrawPaths();
			}
			// Slots are fetched again from the catalog rather than reusing the earlier array.
			if (this.centerWindow)
			{
				array = this.geometry.Catalog().GetSlots();
				if (array != null && array.Length != 0)
				{
					for (int i = 0; i < array.Length; i++)
					{
						array[i].Shape().ResetTransform();
					}
				}
			}
			else
			{
				this.Renderer().ResetTransform();
			}
			if (array2 != null)
			{
				for (int j = 0; j < array2.Length; j++)
				{
					array2[j].Shape().ResetTransform();
				}
			}
			if (array3 != null)
			{
				for (int k = 0; k < array3.Length; k++)
				{
					array3[k].Shape().ResetTransform();
				}
			}
			// Cleared last, so an exception above leaves the state dirty for the next call.
			this.isDirty = false;
		}

		private void RenderLineCaps(LineCap A_0, PointF[] A_1, int A_2, int A_3, float A_4, IPdfWriterOptions A_5)
		{
			Slot[] array = null;
			Cell[] array2 = null;
			Tile[] array3 = null;
			PointF[] array4 = null;
			if (A_0 == LineCap.Round)
			{
				if (!this.centerWindow)
				{
					// A_4 is the stroke width, so the circle radius is half of it, centred on the
					// end point A_1[A_3].
					this.Renderer().DrawCircle(A_1[A_3], A_4 / 2f, 0f, 0f, A_5);
				}
				else if (this.glyphRuns != null && this.glyphRuns.Length != 0)
				{
					array = this.glyphRuns;
					for (int i = 0; i < array.Length; i++)
					{
						array[i].Shape().DrawCircle(A_1[A_3], A_4 / 2f, 0f, 0f, A_5);
					}
				}
				if (this.fillParts != null)
				{
					array2 = this.fillParts;
					for (int j = 0; j < array2.Length; j++)
					{
						array2[j].Shape().DrawCircle(A_1[A_3], A_4 / 2f, 0f, 0f, A_5);
					}
				}
				if (this.capSegments == null)
				{
					return;
				}
				array3 = this.capSegments;
				for (int k = 0; k < array3.Length; k++)
				{
					array3[k].Shape().DrawCircle(A_1[A_3], A_4 / 2f, 0f, 0f, A_5);
				}
				return;
			}
			if (A_0 != LineCap.Triangle)
			{
				return;
			}
			// A_3 is the end point and A_2 its neighbour; their difference gives the direction the
			// cap points.
			PointF pointF = A_1[A_3];
			PointF pointF2 = A_1[A_2];
			float x = pointF.X;
			float y = pointF.Y;
			float num = x - pointF2.X;
			float num2 = y - pointF2.Y;
			// If both points coincide the length is zero and every coordinate below becomes NaN.
			float num3 = (float)Math.Sqrt(num * num + num2 * num2);
			float num4 = num / num3;
			float num5 = num2 / num3 * A_4;
			float num6 = num4 * A_4;
			// Worked case: end (10,0), neighbour (0,0), width 2 gives base corners (10,-2) and
			// (10,2) and tip (12,0), one full width past the end.
			float x2 = x - num5;
			float y2 = y + num6;
			float x3 = x + num5;
			float y3 = y - num6;
			float x4 = x + num6;
			float y4 = y + num5;
			array4 = new PointF[3]
			{
				new PointF(x3, y3),
				new PointF(x4, y4),
				new PointF(x2, y2)
			};
			if (!this.centerWindow)
			{
				this.Renderer().FillPolygon(array4, A_5);
			}
			else if (this.glyphRuns != null && this.glyphRuns.Length != 0)
			{
				array = this.glyphRuns;
				for (int i = 0; i < array.Length; i++)
				{
					array[i].Shape().FillPolygon(array4, A_5);
				}
			}
			if (this.fillParts != null)
			{
				array2 = this.fillParts;
				for (int j = 0; j < array2.Length; j++)
				{
					array2[j].Shape().FillPolygon(array4, A_5);
				}
			}
			if (this.capSegments == null)
			{
				return;
			}
			array3 = this.capSegments;
			for (int k = 0; k < array3.Length; k++)
			{
				array3[k].Shape().FillPolygon(array4, A_5);
			}
		}

		private void RenderTextBlock(string A_0, ActionSet A_1, RectangleF A_2, IPdfWriterOptions A_3)
		{
			if (A_0 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 19));
			}
			if (A_1 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 19));
			}
			if (A_3 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 19));
			}
			SizeF sizeF = SizeF.Empty;
			if (!this.centerWindow)
			{
				sizeF = this.Renderer().MeasureText(A_0, A_1, A_3);
			}
			else if (this.glyphRuns != null && this.glyphRuns.Length != 0)
			{
				sizeF = this.glyphRuns[0].Shape().MeasureText(A_0, A_1, A_3);
			}
			// A zero, negative or NaN width leaves the options untouched.
			if (!(A_2.Width > 0f))
			{
				return;
			}
			// Widths at or above about int.MaxValue are treated as unbounded and never force a
			// scale.
			if (A_2.Width < 2.1474836E+09f)
			{
				if (sizeF.Width > A_2.Width)
				{
					// Example: text measured at 200 in a box 150 wide gives a scale of 75, rounded
					// before it is applied.
					float num = A_2.Width / sizeF.Width * 100f;
					num = ConversionHelper.RoundCoordinate(num);
					A_3.Offset(num);
				}
			}
		}
	}
}
