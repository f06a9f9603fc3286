namespace talvira
{
	internal enum PageBoxType
	{
		Solid = 0,
		Dashed = 1
	}
}
