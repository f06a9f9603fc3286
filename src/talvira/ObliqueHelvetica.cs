using EvoPdf;
using System.Drawing;

namespace talvira
{
	/// <summary>
	/// Describes the oblique standard Helvetica font. It uses the regular width table and the same
	/// vertical factors as the upright regular font, with an italic Arial font as its
	/// System.Drawing counterpart. Only the subtype name and the base StandardFont value differ.
	/// </summary>
	internal class ObliqueHelvetica : FontBase
	{
		public ObliqueHelvetica() : base(StandardFont.HelveticaOblique)
		{
		}

		public override System.Drawing.Font GetSystemFont()
		{
			int length = 8;
			return new System.Drawing.Font("Arial", this.FontSize(), System.Drawing.FontStyle.Italic);
		}

		public override float LineHeight()
		{
			// At size 10 this gives 11.56, which is ascent 9.31 plus descent depth 2.25.
			return 1.156f * this.FontSize();
		}

		public override int[] Widths()
		{
			return FontWidths.Regular;
		}

		public override string Subtype()
		{
			int length = 17;
			return "Helvetica-Oblique";
		}

		protected internal override float Ascent()
		{
			return 0.931f * this.FontSize();
		}

		protected internal override float Descent()
		{
			// Negative because it measures below the baseline.
			return -0.225f * this.FontSize();
		}

		protected internal override float CapHeight()
		{
			return 0f;
		}
	}
}
