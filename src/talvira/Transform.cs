namespace talvira
{
	//where a forced page break lies: before the element (at its top) or after it (at its bottom)
	internal enum Transform
	{
		Top,
		Bottom
	}
}
