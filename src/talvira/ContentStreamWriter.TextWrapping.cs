/*
 * Wraps text into lines that fit a box and writes each line into the content stream. WrapText
 * reads tokens from the string and adds them to a line buffer until the measured width would
 * exceed the box width. It passes each finished line to a LayoutLine overload and stops once
 * another line would no longer fit the box height, returning the text it did not place. LayoutLine
 * splits its text on CR and LF and writes one run per non-empty piece. When the options give a
 * nonzero Gap, TryAddPoint first writes a translate-and-rotate transform.
 */
using System;
using System.Drawing;
using System.Text;
using EvoPdf;

namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		private void LayoutLine(float A_0, float A_1, string A_2, ActionSet A_3, IPdfWriterOptions A_4)
		{
			if (A_2 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 3));
			}
			if (A_3 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 3));
			}
			SynchronizedFont font = A_3 as SynchronizedFont;
			// For a CjkFont with ready options and non-empty text, x moves left by the width of
			// the first character.
			if (font.GetInnerFontLocked() is CjkFont && A_2.Length > 0 && A_4 != null && A_4.Ready())
			{
				A_0 -= font.GetCharWidth(A_2[0]);
			}
			A_0 = this.RoundValue(A_0);
			A_1 = this.RoundValue(A_1);
			float lineHeight = this.MeasureContentHeight(A_3, A_4);
			// Null options count as closed, so the ascent rather than the descent sets the
			// baseline offset.
			bool closed = A_4 == null || A_4.Closed();
			float offset = this.AdjustOffset(0f, closed ? font.GetAscent() : font.GetDescent());
			// Once a rotation has been written, coordinates are relative to the translated origin,
			// so x resets to 0 and y to -2 times offset, and later lines step by subtracting
			// lineHeight instead of adding it.
			bool transformed = this.TryAddPoint(A_0, A_1, true, A_4);
			if (transformed)
			{
				this.DumpDiagnostics();
				A_0 = 0f;
				A_1 = -2f * offset;
			}
			A_1 += offset;
			A_0 += font.GetLineGap();
			// CR and LF are split on separately, so "a\r\nb" yields "a", "", "b"; the empty entry
			// is skipped, giving two runs.
			string[] lines = A_2.Split("\r\n".ToCharArray());
			for (int i = 0; i < lines.Length; i++)
			{
				if (lines[i].Length == 0)
				{
					continue;
				}
				string line = lines[i];
				if (transformed)
				{
					this.WriteTextRun(A_0, A_1, line, A_3, A_4, false);
					A_1 -= lineHeight;
				}
				else
				{
					this.WriteTextRun(A_0, A_1, line, A_3, A_4, true);
					A_1 += lineHeight;
				}
			}
			if (transformed)
			{
				this.ReportWarning();
			}
		}

		/// <summary>
		/// Returns false and writes nothing when options are null or Gap is 0; otherwise the point,
		/// transformed when A_2 is true, becomes a translation followed by a rotation by Gap.
		/// </summary>
		private bool TryAddPoint(float A_0, float A_1, bool A_2, IPdfWriterOptions A_3)
		{
			bool flag = false;
			if (A_3 == null || A_3.Gap() == 0f)
			{
				return flag;
			}
			PointF point = A_2 ? this.TransformPoint(A_0, A_1) : new PointF(A_0, A_1);
			TransformBuilder builder = new TransformBuilder();
			builder.Translate(point.X, point.Y);
			builder.Rotate(A_3.Gap());
			this.WriteValue(builder);
			flag = true;
			return flag;
		}

		private string WrapText(float A_0, float A_1, float A_2, float A_3, string A_4, ActionSet A_5, IPdfWriterOptions A_6)
		{
			if (A_4 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 12));
			}
			if (A_5 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 12));
			}
			A_1 += this.MeasureTextHeight(A_2, A_3, A_4, A_5, A_6);
			SynchronizedFont font = A_5 as SynchronizedFont;
			float lineGap = font.GetLineGap();
			// The usable width loses one line gap on each side; callers of LayoutLine get it back
			// as A_2 + 2 * lineGap.
			A_2 -= 2f * lineGap;
			A_2 = ConversionHelper.RoundCoordinate(A_2);
			A_3 = ConversionHelper.RoundCoordinate(A_3);
			if (font.GetInnerFontLocked() is CjkFont && A_4.Length > 0 && A_6 != null && A_6.Ready())
			{
				A_0 -= font.GetCharWidth(A_4[0]);
			}
			// A box with zero or negative width or height places nothing and returns the whole
			// text.
			if (A_2 <= 0f || A_3 <= 0f)
			{
				return A_4;
			}
			float lineHeight = this.MeasureContentHeight(A_5, A_6);
			bool closed = A_6 == null || A_6.Closed();
			float baseline = closed ? font.GetAscent() : font.GetDescent();
			PointF origin = this.TransformPoint(A_0 + lineGap, A_1 + baseline);
			float lineX = origin.X;
			int position = 0;
			float spaceWidth = ConversionHelper.RoundCoordinate((float)A_5.GetCharWidth(' '));
			StringBuilder stringBuilder = new StringBuilder(100);
			float lineWidth = 0f;
			int lineCount = 0;
			A_1 = origin.Y;
			bool allFit = true;
			// Checks whether one more line fits the height: with lineHeight 12 and height 30,
			// lineCount 0 gives 12 and 1 gives 24, both fitting, while 2 gives 36 and fails.
			bool fits = ConversionHelper.RoundCoordinate((lineCount + 1) * lineHeight) <= A_3;
			while (position < A_4.Length && (fits | allFit))
			{
				TextStyle token = this.ReadToken(position, A_4, A_5, A_2, A_6);
				string text = token.Label;
				float width = ConversionHelper.RoundCoordinate(lineWidth + token.Size);
				string candidate = stringBuilder.ToString() + text;
				bool overflow = false;
				// This width is treated as unbounded, so no measuring is done and overflow stays
				// false.
				if (A_2 != 2.14748365E+09f)
				{
					width = this.MeasureTextWidth(candidate, width, A_5, A_6);
					overflow = width > A_2;
				}
				// A visible token or an overflow flushes the buffered text as a finished line
				// before the token is handled.
				if (token.Visible | overflow)
				{
					if (overflow && !(fits && allFit))
					{
						break;
					}
					CountedText line = new CountedText(stringBuilder.ToString(), lineWidth);
					if (token.Visible)
					{
						line.Enabled = true;
						position += token.Level;
					}
					this.LayoutLine(lineX, A_1, A_2 + 2f * lineGap, line, A_5, A_6);
					lineCount++;
					fits = ConversionHelper.RoundCoordinate((lineCount + 1) * lineHeight) <= A_3;
					A_1 = this.ComputeOffsetX(A_1, lineHeight);
					stringBuilder.Length = 0;
					lineWidth = 0f;
					allFit &= fits;
					if (overflow && !(fits && allFit))
					{
						break;
					}
				}
				if (token.Visible)
				{
					continue;
				}
				if (overflow)
				{
					int length = text.Length;
					// On a new line after an overflow, leading spaces are dropped and the token
					// size shrinks by their count times spaceWidth.
					text = text.TrimStart(" ".ToCharArray());
					int trimmed = length - text.Length;
					token.Size = token.Size - trimmed * spaceWidth;
				}
				if (A_2 != 2.14748365E+09f)
				{
					width = ConversionHelper.RoundCoordinate(lineWidth + token.Size);
					candidate = stringBuilder.ToString() + text;
					width = this.MeasureTextWidth(candidate, width, A_5, A_6);
					overflow = width > A_2;
				}
				// If the token still overflows, it is not appended and position stays on it.
				if (!overflow)
				{
					lineWidth += token.Size;
					stringBuilder.Append(text);
					lineWidth = ConversionHelper.RoundCoordinate(lineWidth);
					position += token.Index + token.Level;
				}
				// At the end of the input, whatever is buffered is written as the last line and
				// flagged Enabled.
				if (position < A_4.Length)
				{
					continue;
				}
				CountedText lastLine = new CountedText(stringBuilder.ToString(), lineWidth);
				lastLine.Enabled = true;
				this.LayoutLine(lineX, A_1, A_2 + 2f * lineGap, lastLine, A_5, A_6);
				lineCount++;
				stringBuilder.Length = 0;
				lineWidth = 0f;
				break;
			}
			if (position >= A_4.Length)
			{
				return string.Empty;
			}
			return A_4.Substring(position, A_4.Length - position);
		}

		private string LayoutParagraph(float A_0, float A_1, float A_2, float A_3, string A_4, ushort[] A_5, bool A_6, ActionSet A_7, IPdfWriterOptions A_8, bool A_9)
		{
			// A_6 picks the input: the ushort array A_5 when true, the string A_4 otherwise; only
			// the chosen one must be non-null.
			if (!A_6 && A_4 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 16));
			}
			if (A_6 && A_5 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 16));
			}
			if (A_7 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 16));
			}
			SynchronizedFont font = A_7 as SynchronizedFont;
			// With A_9 set, y is used as given; otherwise it moves down by the ascent. The method
			// always returns an empty string.
			float ascent = A_9 ? 0f : font.GetAscent();
			PointF pointF = this.TransformPoint(A_0, A_1 + ascent);
			this.LayoutText(pointF.X, pointF.Y, A_4, A_5, A_6, A_7, A_8, false);
			return string.Empty;
		}

		protected internal PointF ResolvePoint(float A_0, float A_1)
		{
			A_0 = this.RoundValue(A_0);
			A_1 = this.RoundValue(A_1);
			return this.TransformPoint(A_0, A_1);
		}

		protected internal void MoveToNextLine(ref RectangleF A_0)
		{
			// The rectangle moves down by its own height only when the zoom mode is 0.
			if ((int)this.GetZoomMode() == 0)
			{
				A_0.Y += A_0.Height;
			}
		}
	}
}
