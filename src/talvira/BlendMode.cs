/*
 * Seven values from 0 to 6, and several later names repeat 5 and 6, so Pixel equals Center and
 * Point equals Right.
 */
namespace talvira
{
	internal enum BlendMode
	{
		Normal = 0,
		Wrap = 1,
		Clip = 2,
		Shrink = 3,
		Justify = 4,
		Center = 5,
		Right = 6,
		/// <summary>
		/// These names reuse 5 and 6, so a switch cannot list both Center and Pixel as cases, and
		/// ToString on 5 may return any of its names.
		/// </summary>
		ᜅ = 5, Pixel = 5, Mode5 = 5, ᜆ = 6, Point = 6, Default = 6
	}
}
