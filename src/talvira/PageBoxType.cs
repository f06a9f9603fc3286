/*
 * Solid and Line are 0, while Dashed, Bezier and Curve all equal 1.
 */
namespace talvira
{
	internal enum PageBoxType
	{
		Solid = 0,
		Dashed = 1,
		Line = 0, Bezier = 1, Curve = 1
	}
}
