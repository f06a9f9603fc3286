/*
 * Four values from 0 to 3, each with a second name; for example, MacRoman equals Custom.
 */
namespace talvira
{
	internal enum BorderStyle2
	{
		Fit = 0,
		Fill = 1,
		Actual = 2,
		Custom = 3,
		Unknown = Fit,
		Symbol = Fill,
		Unicode = Actual,
		MacRoman = Custom
	}
}
