/*
 * Four members numbered 0 to 3 in declaration order, with MY as the zero default.
 */
namespace talvira
{
	internal enum LinkTarget
	{
		MY = 0,
		ROOT = 1,
		CA = 2,
		SPC = 3
	}
}
