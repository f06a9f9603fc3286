using System;
using System.Runtime.InteropServices;
using talvira;

namespace EvoPdf
{
	/// <summary>
	/// Provides convert unit functions between points and pixels
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class UnitsConverter
	{
		/// <summary>
		/// Convert points to pixels at 96 dpi
		/// </summary>
		/// <param name="points">The points value to be converted</param>
		/// <returns>Pixels value</returns>
		public static float PointsToPixels(float points)
		{
			return UnitConverter.ScaleHorizontal(points, BlendMode.Default);
		}

		/// <summary>
		/// Convert pixels to points at 96 dpi
		/// </summary>
		/// <param name="pixels">The pixels value to be converted</param>
		/// <returns>Points value</returns>
		public static float PixelsToPoints(float pixels)
		{
			return UnitConverter.ScaleVertical(pixels, BlendMode.Default);
		}
	}
}
