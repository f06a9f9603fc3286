namespace EvoPdf
{
	/// <summary>
	/// Color profiles used for conversion from RGB to CMYK color space.
	/// </summary>
	public enum ColorProfile
	{
		/// <summary>
		/// Eci-collab2-v2 color profile. 
		/// </summary>
		Default = 0,
		/// <summary>
		/// Adobe Color Management System color profile. 
		/// </summary>
		Custom = 1,
		/// <summary>
		/// No color profile, the device colors are used.
		/// </summary>
		DevicePDF = 2
	}
}
