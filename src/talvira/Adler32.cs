namespace talvira
{
	/// <summary>
	/// Adler-32 checksum of zlib streams (RFC 1950).
	/// </summary>
	internal static class Adler32
	{
		internal static void Update(ref long checksum, byte[] buffer, int offset, int length)
		{
			long a = checksum & 0xFFFF;
			long b = (checksum >> 16) & 0xFFFF;
			for (int i = offset; i < offset + length; i++)
			{
				a = (a + buffer[i]) % 65521;
				b = (b + a) % 65521;
			}
			checksum = (b << 16) | a;
		}
	}
}
