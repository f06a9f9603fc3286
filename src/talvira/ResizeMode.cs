/*
 * Three values from 0 to 2, and On is another name for NoBorder (2).
 */
namespace talvira
{
	internal enum ResizeMode
	{
		Fixed3D = 0,
		FixedSingle = 1,
		NoBorder = 2,
		On = NoBorder
	}
}
