/*
 * Horizontal is 0, Vertical 1 and Diagonal 2, and each value is repeated by a one-character name.
 */
namespace talvira
{
	internal enum TextAlignment
	{
		Horizontal = 0,
		Vertical = 1,
		Diagonal = 2,
		ᜀ = 0, ᜁ = 1, ᜂ = 2
	}
}
