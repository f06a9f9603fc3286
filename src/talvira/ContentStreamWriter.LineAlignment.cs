/*
 * Lays out and emits text for a PDF content stream: ReadToken cuts a string into width-limited
 * tokens, LayoutLine aligns a measured line and writes it, and MeasureTextHeight gives a block's
 * vertical offset. The text-state operators Tr, Tz and Ts are formatted and appended through
 * WriteText to the GetLabelText buffer, while AppendAltText fills the GetPageText buffer.
 * ResetBuffers empties both buffers and clears the surface.
 */
using System;
using System.Text;
using System.Drawing;
using EvoPdf;

namespace talvira
{
 internal partial class ContentStreamWriter: IPdfGraphics, IGraphicsContext2
    {

        /// <summary>
        /// With null options nothing is written; otherwise the four option values are emitted in
        /// this fixed order.
        /// </summary>
        private void WriteLayout(IPdfWriterOptions A_0, System.Drawing.RectangleF A_1)
        {
            if(A_0 != null)
            {
                WriteFloatOperator(A_0.Spacing());
                WriteStrokeStyle(A_0.Alignment());
                WriteFillRule(A_0.Direction());
                WriteObjectValue(A_0.Source());
            }
        }

        /// <summary>
        /// Every operator written in this file reaches the label buffer through here, and null is
        /// rejected with an exception.
        /// </summary>
        private void WriteText(string A_0)
        {
            if(A_0 == null)
                throw new System.Exception(ViewerPreferences.DecryptString(
 "遜難謰譳␶购贃蹰譶̸", 11));
            GetLabelText().Append(A_0);
        }

        /// <summary>
        /// Unlike WriteText, the caller supplies the target buffer, and both arguments must be
        /// non-null.
        /// </summary>
        private void AppendText(string A_0, System.Text.StringBuilder A_1)
        {
            if(A_0 == null)
                throw new System.Exception(ViewerPreferences.DecryptString(
 "員載輓䜶䠘䠎䠆", 5));
            if(A_1 == null)
                throw new System.Exception(ViewerPreferences.DecryptString("", 5));
            A_1.Append(A_0);
        }

        private void AppendAltText(string A_0)
        {
            if(A_0 == null)
                throw new System.Exception(ViewerPreferences.DecryptString(
 "鎿鐿鼿鼏鮏鎯酶麑酅鐭醆鮏鏖醆醴", 18));
            GetPageText().Append(A_0);
        }

        /// <summary>
        /// Setting Length to 0 empties each StringBuilder while keeping its capacity.
        /// </summary>
        private void ResetBuffers()
        {
            GetLabelText().Length = 0;
            GetPageText().Length = 0;
            SetSurface((IStreamState)null);
        }

        /// <summary>
        /// Scans A_1 from index A_0 and returns one token. Leading spaces are kept, and the token
        /// ends before a line break, before a space that follows a non-space character, or before
        /// the character that pushes the width past A_3. For example, "ab cd" from 0 with no limit
        /// yields "ab", length 2.
        /// </summary>
        private TextStyle ReadToken(int A_0, string A_1, ActionSet A_2, float A_3, IPdfWriterOptions A_4)
        {
            bool sx, sy;
            float x, y;
            int sw;
            int by;
            string ty;
            bool last;
            int i, len;
            char c;
            int out_i;
            string out_str;
            
            if(A_1 == null)
                throw new System.Exception(ViewerPreferences.DecryptString(
 "瓓瓯瓣瓉璁瓯璫璚琥瓮琬琥璬瓰瓥璚瓴琬", 3));
            if(A_2 == null)
                throw new System.Exception(ViewerPreferences.DecryptString("", 3));

            // sw counts break characters to skip and stays 0 unless the break sits at A_0; sy
            // records whether a non-space character has been seen.
            sw = 0;
            last = false;
            y = 0.0f;
            by = A_1.Length - A_0;
            sy = false;
            len = A_1.Length;
            for(i = A_0; i < len; i++)
            {
                int pos = i - A_0;
                c = A_1[i];
                if(ConversionHelper.IsLineBreak(c))
                {
                    by = pos;
                    // A break after other characters ends the token without consuming it, so the
                    // next call starts on the break and reports it with last set.
                    last = (i == A_0);
                    if(last)
                    {
                        // CR followed by LF counts as one two-character break; any other break
                        // counts as one.
                        if(c == '\r' && i < A_1.Length - 1 && A_1[i+1] == '\n')
                            sw = 2;
                        else
                            sw = 1;
                    }
                    break;
                }

                sx = ConversionHelper.IsSpace(c);
                if(sx && sy)
                {
                    by = pos;
                    break;
                }
                if(!sx)
                    sy = true;

                out_i = pos + 1;
                out_str = A_1.Substring(A_0, out_i);

                // An A_3 equal to int.MaxValue means no limit, so the token is measured once after
                // the loop instead of per character.
                if(A_3 != int.MaxValue)
                {
                    x = A_2.GetStringWidth(out_str);
                    // A non-space character gets a 0.0001 tolerance against the limit, while a
                    // space does not. If the very first character is already too wide, the length
                    // is forced to 1, so callers always advance.
                    if((sx ? x : x - 0.0001f) > A_3)
                    {
                        by = pos == 0 ? 1 : pos;
                        break;
                    }
                    // y keeps the width of the longest prefix that fit.
                    y = x;
                }

                by = out_i;
            }

            ty = A_1.Substring(A_0, by);
            if(A_3 == int.MaxValue)
                y = A_2.GetStringWidth(ty);

            y = ConversionHelper.RoundCoordinate(y);
            return new TextStyle(last, sw, y, by, ty);
        }

        /// <summary>
        /// Measures the line, stores the width in A_3.Scale, and shifts x when it is narrower than
        /// A_2. Center adds half the spare width and Right adds all of it, so width 60 in 100 moves
        /// x by 20 or 40. Justify right-aligns when A_3.Enabled is set and Ready() is true, and
        /// otherwise spreads the spare width over word gaps.
        /// </summary>
        internal void LayoutLine(float A_0, float A_1, float A_2, CountedText A_3, 
        ActionSet A_4, IPdfWriterOptions A_5)
        {
            if(A_4 == null)
                throw new System.Exception(ViewerPreferences.DecryptString("", 10));

            float width, span;
            LineCap2 align = GetLengthValue(A_5);
            width = A_3.Scale;
            // Height is saved because justification adds word spacing to it for this run only.
            if(A_5 != null)
                span = A_5.Height();
            else
                span = 0f;
            width = MeasureTextWidth(A_3.Text, width, A_4, A_5);
            A_3.Scale = width;
            bool first_in_line = A_5 != null ? A_5.Ready() : false;
            if(width < A_2)
            {
                switch(align)
                {
                    case LineCap2.Center2:
                        A_0 += (A_2 - width) / 2;
                        break;
                    case LineCap2.Right2:
                        A_0 += (A_2 - width);
                        break;
                    case LineCap2.Justify2:
                        if(A_3.Enabled)
                        {
                            if(first_in_line)
                                A_0 += (A_2 - width);
                        }
                        else
                        {
                            float interword_space = ComputeWordSpacing(A_3, A_2);
                            if(A_5 == null)
                                A_5 = CreateLayoutContext();
                            A_5.Height(A_5.Height() + interword_space);
                        }
                        break;
                }
            }
            WriteTextRun(A_0, A_1, A_3.Text, A_4, A_5, false);
            // Restoring Height keeps the added spacing from leaking into later runs.
            if(A_5 != null)
                A_5.Height(span);
        }

        /// <summary>
        /// For example, 80 units of text in 100 with 5 words gives 20 / 4 = 5 per gap. A single
        /// word or a full-width line gives 0, which also avoids dividing by zero.
        /// </summary>
        private float ComputeWordSpacing(CountedText A_0, float A_1)
        {
            float interword_space = 0;
            if(A_0.Scale < A_1 && A_0.WordCount > 1)
                interword_space = (A_1 - A_0.Scale) / (A_0.WordCount - 1);
            return interword_space;
        }

        /// <summary>
        /// Returns the offset of a block of measured height within A_1: half the spare space for
        /// Center, all of it for Far, and 0 otherwise or when the block is too tall. For example,
        /// height 30 in 50 centred gives 10.
        /// </summary>
        private float MeasureTextHeight(float A_0, float A_1, string A_2, 
        ActionSet A_3, IPdfWriterOptions A_4)
        {
            TextRenderMode horz_align;
            float spare_width;
            if(A_3 == null)
                throw new System.Exception(ViewerPreferences.DecryptString(
 "瓓瓯瓣瓉璁瓯璫璚琥瓮琬琥璬瓰瓥璚瓴琬", 0));
            if(A_2 == null)
                throw new System.Exception(ViewerPreferences.DecryptString(
 "䵔弚崹异夁弤弚崦", 0));

            spare_width = 0;
            horz_align = GetExtentValue(A_4);
            float choice_width = MeasureTextBlock(A_2, A_3, A_0, A_4).Height;

            if(choice_width > A_1)
                return 0;

            switch(horz_align)
            {
                case TextRenderMode.Center:
                    spare_width = (A_1 - choice_width) / 2;
                    break;
                case TextRenderMode.Far:
                    spare_width = A_1 - choice_width;
                    break;
            }
            return spare_width;
        }

		/// <summary>
		/// Writes the Tr (text rendering mode) operator, skipping 0, the PDF default.
		/// </summary>
		private void WriteCharCode(TargetRef A_0)
		{
			if((int)A_0 != 0)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				sb.Append((int)A_0);
				sb.Append(" ");
				sb.Append("Tr");
				sb.Append("\n");
				WriteText(sb.ToString());
			}
		}

		/// <summary>
		/// Writes the Tz (horizontal scaling) operator only when the value differs from
		/// DefaultIndex().
		/// </summary>
		private void WriteSingle(float A_0)
		{
			if(A_0 != talvira.ViewerSettings2.DefaultIndex())
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				sb.Append(talvira.ConversionHelper.FormatNumber(A_0));
				sb.Append(" ");
				sb.Append("Tz");
				sb.Append("\n");
				WriteText(sb.ToString());
			}
		}

		/// <summary>
		/// Writes Ts (text rise) with the value passed through RoundValue, but the comparison with
		/// DefaultIndex() uses the unrounded value.
		/// </summary>
		private void WriteScaledFloat(float A_0)
		{
			if(A_0 != talvira.ViewerSettings2.DefaultIndex())
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				float w = RoundValue(A_0);

				sb.Append(talvira.ConversionHelper.FormatNumber(w));
				sb.Append(" ");
				sb.Append("Ts");
				sb.Append("\n");
				WriteText(sb.ToString());
			}
		}
	}
}
