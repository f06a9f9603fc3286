/*
 * Bit flags; Italic | Bold gives 3.
 */
using System;

namespace talvira
{
	[Flags]
	internal enum NativeBookmarkStyle
	{
		None = 0,
		Italic = 1,
		Bold = 2
	}
}
