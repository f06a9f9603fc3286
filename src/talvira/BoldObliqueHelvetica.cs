/*
 * Describes the bold oblique standard Helvetica font. It shares the bold width table and the
 * vertical metrics of the bold upright font, and differs only in its subtype name and its base
 * StandardFont value. A bold italic Arial font serves as its System.Drawing counterpart.
 */
using EvoPdf;
using System.Drawing;

namespace talvira
{
	internal class BoldObliqueHelvetica : FontBase
	{
		public BoldObliqueHelvetica() : base(StandardFont.HelvetivaBoldOblique)
		{
		}

		/// <summary>
		/// Each call creates a new disposable Font, which the caller owns.
		/// </summary>
		public override System.Drawing.Font GetSystemFont()
		{
			int length = 9;
			return new System.Drawing.Font("Arial", this.FontSize(), System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
		}

		public override float LineHeight()
		{
			// At size 12 this gives 14.28: ascent 11.544 plus descent depth 2.736.
			return 1.19f * this.FontSize();
		}

		public override int[] Widths()
		{
			return FontWidths.Bold;
		}

		public override string Subtype()
		{
			int length = 13;
			return "Helvetica-BoldOblique";
		}

		protected internal override float Ascent()
		{
			return 0.962f * this.FontSize();
		}

		protected internal override float Descent()
		{
			// Negative because the descent lies below the baseline.
			return -0.228f * this.FontSize();
		}

		protected internal override float CapHeight()
		{
			return 0f;
		}
	}
}
