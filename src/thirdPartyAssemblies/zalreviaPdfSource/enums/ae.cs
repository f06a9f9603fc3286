namespace talvira
{
	internal enum LineCapStyle2
	{
		Start = 0,
		Middle = 1,
		End = 2
	}
}
