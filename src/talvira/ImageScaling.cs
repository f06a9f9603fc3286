/*
 * Off is 0 and On is 1, and two further names repeat these values.
 */
namespace talvira
{
	internal enum ImageScaling
	{
		Off = 0,
		On = 1,
		ᜀ = 0, ᜁ = 1
	}
}
