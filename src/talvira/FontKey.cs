/*
 * The fourteen standard PDF fonts plus Custom; StandardFont aliases this enum project-wide, and
 * the last member duplicates HelveticaBoldOblique.
 */
global using StandardFont = talvira.FontKey;

namespace talvira
{
	internal enum FontKey
	{
		Helvetica,
		HelveticaBold,
		HelveticaOblique,
		HelveticaBoldOblique,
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
		HelvetivaBoldOblique = HelveticaBoldOblique
	}
}
