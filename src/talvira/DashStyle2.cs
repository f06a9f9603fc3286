/*
 * Two values, with Solid as 0, so default(DashStyle2) is Solid.
 */
namespace talvira
{
	internal enum DashStyle2
	{
		Solid = 0,
		Outline = 1
	}
}
