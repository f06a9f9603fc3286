namespace talvira
{
	internal enum RotationOffset
	{
		None = -1,
		Auto = 0,
		Fixed = 4,
		Stretch = 6
	}
}
