/*
 * Fixed is 1 and Fit is 2, also named Bits40 and Bits128; no member is 0.
 */
namespace talvira
{
	internal enum ViewMode
	{
		Fixed = 1,
		Fit = 2,
		Bits40 = Fixed, Bits128 = Fit
	}
}
