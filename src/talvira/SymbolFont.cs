/*
 * Describes the standard Symbol font. Unlike the Helvetica variants, its constructor sets
 * FontEncoding.NoEncoding and it overrides AddEncodingEntry with an empty body, so no encoding
 * entry is added. Its metrics scale with FontSize(), and the System.Drawing counterpart is the
 * Windows "Symbol" font.
 */
using EvoPdf;
using System.Drawing;

namespace talvira
{
	internal class SymbolFont : FontBase
	{
		public SymbolFont() : base(StandardFont.Symbol)
		{
			this.SetEncoding(FontEncoding.NoEncoding);
		}

		public override System.Drawing.Font GetSystemFont()
		{
			int length = 11;
			return new System.Drawing.Font("Symbol", this.FontSize(), System.Drawing.FontStyle.Regular);
		}

		public override float LineHeight()
		{
			// At size 10 this gives 13.03, which is ascent 10.1 plus descent depth 2.93.
			return 1.303f * this.FontSize();
		}

		public override int[] Widths()
		{
			return FontWidths.Symbol;
		}

		public override string Subtype()
		{
			int length = 9;
			return "Symbol";
		}

		protected internal override float Ascent()
		{
			// The factor exceeds 1, so glyphs rise above the nominal font size.
			return 1.01f * this.FontSize();
		}

		protected internal override float Descent()
		{
			return -0.293f * this.FontSize();
		}

		protected internal override float CapHeight()
		{
			return 0f;
		}

		/// <summary>
		/// Left empty so that nothing is written for the encoding, in keeping with the NoEncoding
		/// set in the constructor.
		/// </summary>
		protected override void AddEncodingEntry()
		{
		}
	}
}
