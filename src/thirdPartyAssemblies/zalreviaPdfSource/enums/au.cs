namespace talvira
{
	internal enum ViewMode
	{
		Fixed = 1,
		Fit = 2
	}
}
