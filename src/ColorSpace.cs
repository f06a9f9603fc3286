namespace EvoPdf
{
	/// <summary>
	/// Available color spaces
	/// </summary>
	public enum ColorSpace
	{
		/// <summary>
		/// Red-Green-Blue color space
		/// </summary>
		RGB = 0,
		/// <summary>
		/// Cyan, Magenta, Yellow and Black color space
		/// </summary>
		CMYK = 1,
		/// <summary>
		/// Gray color space
		/// </summary>
		Gray = 2
	}
}
