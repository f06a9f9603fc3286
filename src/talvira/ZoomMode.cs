/*
 * Arabic is 1, Roman 2 and Letter 3; Default also equals 1, and no member is 0.
 */
namespace talvira
{
	internal enum ZoomMode
	{
		Arabic = 1,
		Roman = 2,
		Letter = 3,
		Default = 1
	}
}
