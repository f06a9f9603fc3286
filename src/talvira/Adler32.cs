/*
 * Computes the Adler-32 checksum of zlib streams. The caller keeps the running value and passes it
 * back for each later buffer. A new checksum starts at 1.
 */
namespace talvira
{
	/// <summary>
	/// Adler-32 checksum of zlib streams (RFC 1950).
	/// </summary>
	internal static class Adler32
	{
		/// <summary>
		/// The low 16 bits hold the sum a, and the high 16 bits hold b, the sum of the successive a
		/// values. For example, starting from 1, the single byte 97 gives a = 98 and b = 98, so the
		/// result is 0x00620062.
		/// </summary>
		internal static void Update(ref long checksum, byte[] buffer, int offset, int length)
		{
			const long modulus = 65521;
			long a = checksum & 0xFFFF;
			long b = (checksum >> 16) & 0xFFFF;
			int end = offset + length;
			while (offset < end)
			{
				// Both sums are reduced modulo 65521 after every block of at most 3800 bytes,
				// which keeps a and b small between reductions.
				int block = System.Math.Min(end - offset, 3800);
				for (int i = 0; i < block; i++)
				{
					a += buffer[offset++];
					b += a;
				}
				a %= modulus;
				b %= modulus;
			}
			checksum = (b << 16) | a;
		}
	}
}
