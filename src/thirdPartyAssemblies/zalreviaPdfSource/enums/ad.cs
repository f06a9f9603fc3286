namespace talvira
{
	internal enum TextAlignment
	{
		Horizontal = 0,
		Vertical = 1,
		Diagonal = 2
	}
}
