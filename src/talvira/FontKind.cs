/*
 * Four font kinds numbered 0 to 3, with Standard as the zero default.
 */
namespace talvira
{
	internal enum FontKind
	{
		Standard = 0,
		TrueType = 1,
		TrueTypeEmbedded = 2,
		Cjk = 3
	}
}
