/*
 * Sparse values -1, 0, 4 and 6; Format0 equals None (-1), not 0, and Format4 equals Fixed (4).
 */
namespace talvira
{
	internal enum RotationOffset
	{
		None = -1,
		Auto = 0,
		Fixed = 4,
		Stretch = 6,
		Format0 = None,
		Format4 = Fixed
	}
}
