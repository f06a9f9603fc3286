using EvoPdf;
using System.Drawing;

namespace talvira
{
	/// <summary>
	/// Describes the regular standard Helvetica font. The StandardFont value goes to the base
	/// class, each vertical metric is a fixed factor times FontSize(), and the regular width table
	/// and the "Helvetica" subtype describe its glyphs. A regular Arial font stands in for
	/// System.Drawing measuring.
	/// </summary>
	internal class RegularHelvetica : FontBase
	{
		public RegularHelvetica() : base(StandardFont.Helvetica)
		{
		}

		/// <summary>
		/// Each call returns a new disposable Font, which the caller owns.
		/// </summary>
		public override System.Drawing.Font GetSystemFont()
		{
			int length = 14;
			return new System.Drawing.Font("Arial", this.FontSize(), System.Drawing.FontStyle.Regular);
		}

		public override float LineHeight()
		{
			// At size 10 this gives 11.56, the sum of ascent 9.31 and descent depth 2.25.
			return 1.156f * this.FontSize();
		}

		public override int[] Widths()
		{
			return FontWidths.Regular;
		}

		public override string Subtype()
		{
			int length = 6;
			return "Helvetica";
		}

		protected internal override float Ascent()
		{
			return 0.931f * this.FontSize();
		}

		protected internal override float Descent()
		{
			return -0.225f * this.FontSize();
		}

		protected internal override float CapHeight()
		{
			return 0f;
		}
	}
}
