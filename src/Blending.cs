namespace EvoPdf
{
	/// <summary>
	/// Blending modes
	/// </summary>
	public enum Blending
	{
		/// <summary>
		/// Normal blending mode
		/// </summary>
		Normal = 0,
		/// <summary>
		/// Multiply blending mode
		/// </summary>
		Multiply = 1,
		/// <summary>
		/// Screen blending mode
		/// </summary>
		Screen = 2,
		/// <summary>
		/// Overlay blending mode
		/// </summary>
		Overlay = 3,
		/// <summary>
		/// Darken blending mode
		/// </summary>
		Darken = 4,
		/// <summary>
		/// Lighten blending mode
		/// </summary>
		Lighten = 5,
		/// <summary>
		/// Color dodge blending mode
		/// </summary>
		ColorDodge = 6,
		/// <summary>
		/// Color burn blending mode
		/// </summary>
		ColorBurn = 7,
		/// <summary>
		/// Hard light blending mode
		/// </summary>
		HardLight = 8,
		/// <summary>
		/// Soft light blending mode
		/// </summary>
		SoftLight = 9,
		/// <summary>
		/// Difference blending mode
		/// </summary>
		Difference = 10,
		/// <summary>
		/// Exclusion blending mode
		/// </summary>
		Exclusion = 11,
		/// <summary>
		/// Hue blending mode
		/// </summary>
		Hue = 12,
		/// <summary>
		/// Saturation blending mode
		/// </summary>
		Saturation = 13,
		/// <summary>
		/// Color blending mode
		/// </summary>
		Color = 14,
		/// <summary>
		/// Luminosity blending mode
		/// </summary>
		Luminosity = 15
	}
}
