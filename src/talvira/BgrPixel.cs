using System.Runtime.InteropServices;

namespace talvira
{
	//one pixel of a 32 bpp bitmap as it lies in memory
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct BgrPixel
	{
		/// <summary>
		/// Field order matches the byte order in memory. Pack = 1 keeps the struct exactly four
		/// bytes.
		/// </summary>
		public byte Blue;

		public byte Green;

		public byte Red;

		public byte Alpha;
	}
}
