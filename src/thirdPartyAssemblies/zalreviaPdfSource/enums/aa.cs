namespace talvira
{
	internal enum ColorMode
	{
		Unknown = 0,
		Low = 1,
		Medium = 2,
		High = 3
	}
}
