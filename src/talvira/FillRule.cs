/*
 * Two values: LeftToRight and UseNone equal Normal (0), and RightToLeft and UseOutline equal
 * Multiply (1).
 */
namespace talvira
{
	internal enum FillRule
	{
		Normal = 0,
		Multiply = 1,
		LeftToRight = Normal, UseNone = Normal, RightToLeft = Multiply, UseOutline = Multiply
	}
}
