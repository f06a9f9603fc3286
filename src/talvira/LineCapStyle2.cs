/*
 * Three values: Rgb and Solid2 share 0 with Start, Cmyk and Round share 1, and Gray shares 2.
 */
namespace talvira
{
	internal enum LineCapStyle2
	{
		Start = 0,
		Middle = 1,
		End = 2,
		Rgb = 0, Solid2 = 0, Cmyk = 1, Round = 1, Gray = 2, ᜂ = 2
	}
}
