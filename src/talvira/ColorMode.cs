/*
 * Four values from 0 to 3 with many extra names: Fill is 0, Rgb, Path and Stroke are 1, and Single
 * is 3.
 */
namespace talvira
{
	internal enum ColorMode
	{
		Unknown = 0,
		Low = 1,
		Medium = 2,
		High = 3,
		ᜁ = 1, Rgb = 1, Path = 1, Stroke = 1, Text = 2, Image = 3,
		Paginated = Text, Single = Image, Fill = Unknown
	}
}
