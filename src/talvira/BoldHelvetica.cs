/*
 * Describes the bold standard Helvetica font for PDF output. It hands the StandardFont value to
 * the base class, names the PDF subtype, supplies the bold width table, and scales each vertical
 * metric by the base font size. A bold Arial font serves as its System.Drawing counterpart.
 */
using EvoPdf;
using System.Drawing;

namespace talvira
{
	internal class BoldHelvetica : FontBase
	{
		public BoldHelvetica() : base(StandardFont.HelveticaBold)
		{
		}

		/// <summary>
		/// Each call builds a new disposable Font, which the caller owns.
		/// </summary>
		public override System.Drawing.Font GetSystemFont()
		{
			int length = 3;
			return new System.Drawing.Font("Arial", this.FontSize(), System.Drawing.FontStyle.Bold);
		}

		public override float LineHeight()
		{
			// At size 10 this gives 11.9, which equals ascent 9.62 plus the 2.28 depth of the
			// descent.
			return 1.19f * this.FontSize();
		}

		public override int[] Widths()
		{
			return FontWidths.Bold;
		}

		public override string Subtype()
		{
			int length = 2;
			return "Helvetica-Bold";
		}

		protected internal override float Ascent()
		{
			return 0.962f * this.FontSize();
		}

		protected internal override float Descent()
		{
			return -0.228f * this.FontSize();
		}

		protected internal override float CapHeight()
		{
			return 0f;
		}
	}
}
