using System.Runtime.InteropServices;

namespace talvira
{
	//the colour part of one pixel of a 48 or 64 bpp bitmap as it lies in memory
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct RgbaPixel
	{
		/// <summary>
		/// Sixteen-bit channels; Pack = 1 keeps the size at six bytes.
		/// </summary>
		public short Blue;

		public short Green;

		public short Red;
	}
}
