/*
 * Enumeration of sixteen blend modes, numbered upward from Normal at zero.
 */
namespace talvira
{
	internal enum IStyle
	{
		Normal,
		Multiply,
		Screen,
		Overlay,
		Darken,
		Lighten,
		ColorDodge,
		ColorBurn,
		HardLight,
		SoftLight,
		Difference,
		Exclusion,
		Hue,
		Saturation,
		Color,
		Luminosity
	}
}
