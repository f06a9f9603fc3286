namespace talvira
{
	internal enum ImageScaling
	{
		Off = 0,
		On = 1
	}
}
