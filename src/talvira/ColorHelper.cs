/*
 * Unpacks red from the low byte, green next, blue third; the top byte is ignored.
 */
using System.Drawing;
using System.Drawing.Imaging;


namespace talvira
{
	internal class ColorHelper
	{
		public static Color ColorFromBgr(int packedRGB)
		{
			return Color.FromArgb(packedRGB & 255, (packedRGB & 65280) >> 8, (packedRGB & 16711680) >> 16);
		}
	}
}
