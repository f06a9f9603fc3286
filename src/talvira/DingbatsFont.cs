/*
 * Describes the ZapfDingbats font with fixed metrics, each vertical one a constant fraction of the
 * current font size, and draws it with Wingdings as the system font.
 */
using System.Drawing;

namespace talvira
{
	internal class DingbatsFont : FontBase
	{
		[System.Runtime.CompilerServices.SpecialName]
		public override float LineHeight()
		{
			// For a 10-point size this gives a line height of 9.63.
			return 0.963f * base.FontSize();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override int[] Widths()
		{
			return CharacterTable.DingbatsWidths;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override string Subtype()
		{
			return "ZapfDingbats";
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected internal override float Ascent()
		{
			return 0.82f * base.FontSize();
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected internal override float Descent()
		{
			// Negative because the descent lies below the baseline, so 10 points gives -1.43.
			return -0.143f * base.FontSize();
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected internal override float CapHeight()
		{
			return 0f;
		}

		public DingbatsFont() : base(FontKey.ZapfDingbats)
		{
			this.SetEncoding(FontEncoding.NoEncoding);
		}

		public override Font GetSystemFont()
		{
			return new Font("Wingdings", base.FontSize(), FontStyle.Regular);
		}
	}
}
