namespace talvira
{
	internal enum FillRule
	{
		Normal = 0,
		Multiply = 1
	}
}
