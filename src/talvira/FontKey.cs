global using StandardFont = talvira.FontKey;

namespace talvira
{
	internal enum FontKey
	{
		Helvetica,
		HelveticaBold,
		HelveticaOblique,
		HelvetivaBoldOblique,
		Courier,
		CourierBold,
		CourierOblique,
		CourierBoldOblique,
		TimesRoman,
		TimesBold,
		TimesItalic,
		TimesBoldItalic,
		Symbol,
		ZapfDingbats,
		Custom,
		HelveticaBoldOblique = HelvetivaBoldOblique
	}
}
