/*
 * Defines four FontBase subclasses for the bold, bold-italic, italic and roman Times variants.
 * Each one passes its own FontKey to the base constructor and returns a width table from
 * CharacterTable and a subtype name. Its vertical metrics are fixed fractions of FontSize(), and
 * it builds a matching Times New Roman System.Drawing Font in the corresponding style.
 */
namespace talvira;

using System.Drawing;

internal class BoldFont : FontBase
{
	/// <summary>
	/// The height is linear in FontSize(), so at size 10 this returns 11.53.
	/// </summary>
	public override float LineHeight()
	{
		return 1.153f * this.FontSize();
	}

	public override int[] Widths()
	{
		return CharacterTable.TimesBoldWidths;
	}

	public override string Subtype()
	{
		int text = 8;
		return "Times-Bold";
	}

	protected internal override float Ascent()
	{
		return 0.935f * this.FontSize();
	}

	protected internal override float Descent()
	{
		// The descent is negative, meaning below the baseline. For each variant, LineHeight equals
		// Ascent minus Descent, so a change to one factor needs the others kept in step: 0.935 +
		// 0.218 = 1.153.
		return -0.218f * this.FontSize();
	}

	protected internal override float CapHeight()
	{
		return 0f;
	}

	public BoldFont()
		: base(FontKey.TimesBold)
	{
	}

	/// <summary>
	/// Each call creates a new Font, which is IDisposable, so the caller owns it and should dispose
	/// it.
	/// </summary>
	public override Font GetSystemFont()
	{
		int text = 13;
		return new Font("Times New Roman", this.FontSize(), FontStyle.Bold);
	}
}
internal class BoldItalicFont : FontBase
{
	public override float LineHeight()
	{
		return 1.1389999f * this.FontSize();
	}

	public override int[] Widths()
	{
		return CharacterTable.TimesBoldItalicWidths;
	}

	public override string Subtype()
	{
		int text = 3;
		return "Times-BoldItalic";
	}

	protected internal override float Ascent()
	{
		return 0.921f * this.FontSize();
	}

	protected internal override float Descent()
	{
		return -0.218f * this.FontSize();
	}

	protected internal override float CapHeight()
	{
		return 0f;
	}

	public BoldItalicFont()
		: base(FontKey.TimesBoldItalic)
	{
	}

	public override Font GetSystemFont()
	{
		int text = 15;
		return new Font("Times New Roman", this.FontSize(), FontStyle.Bold | FontStyle.Italic);
	}
}
internal class ItalicFont : FontBase
{
	public override float LineHeight()
	{
		return 1.1f * this.FontSize();
	}

	public override int[] Widths()
	{
		return CharacterTable.TimesItalicWidths;
	}

	public override string Subtype()
	{
		int text = 17;
		return "Times-Italic";
	}

	protected internal override float Ascent()
	{
		return 0.883f * this.FontSize();
	}

	protected internal override float Descent()
	{
		// Italic uses 0.217 rather than 0.218, and 0.883 + 0.217 still gives its 1.1 line height.
		return -0.217f * this.FontSize();
	}

	protected internal override float CapHeight()
	{
		return 0f;
	}

	public ItalicFont()
		: base(FontKey.TimesItalic)
	{
	}

	public override Font GetSystemFont()
	{
		int text = 10;
		return new Font("Times New Roman", this.FontSize(), FontStyle.Italic);
	}
}
internal class RomanFont : FontBase
{
	public override float LineHeight()
	{
		return 1.1159999f * this.FontSize();
	}

	public override int[] Widths()
	{
		return CharacterTable.TimesRomanWidths;
	}

	public override string Subtype()
	{
		int text = 18;
		return "Times-Roman";
	}

	protected internal override float Ascent()
	{
		return 0.898f * this.FontSize();
	}

	protected internal override float Descent()
	{
		return -0.218f * this.FontSize();
	}

	protected internal override float CapHeight()
	{
		return 0f;
	}

	public RomanFont()
		: base(FontKey.TimesRoman)
	{
	}

	/// <summary>
	/// Regular style pairs with Times-Roman, just as Bold, Italic and their combination pair with
	/// the other variants above.
	/// </summary>
	public override Font GetSystemFont()
	{
		int text = 13;
		return new Font("Times New Roman", this.FontSize(), FontStyle.Regular);
	}
}
