/*
 * Uses the same names and values as the public StandardCJKFont, so casting MonotypeHeiMedium (4)
 * keeps its name.
 */
namespace talvira
{
	internal enum StandardCJKFontName
	{
		HanyangSystemsGothicMedium = 2,
		HanyangSystemsShinMyeongJoMedium = 3,
		HeiseiKakuGothicW5 = 0,
		HeiseiMinchoW3 = 1,
		MonotypeHeiMedium = 4,
		MonotypeSungLight = 5,
		SinoTypeSongLight = 6
	}
}
