namespace talvira
{
	internal static class DeflateTables
	{
		/// <summary>Order in which the code lengths of the code length alphabet are stored (RFC 1951, 3.2.7).</summary>
		internal static readonly int[] CodeLengthOrder = new int[] { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };
	}
}
