namespace talvira
{
	internal enum ResizeMode
	{
		Unsigned = 0,
		Signed = 1,
		Invalid = 2
	}
}
