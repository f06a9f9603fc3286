namespace EvoPdf
{
	/// <summary>
	/// Describes border types
	/// </summary>
	public enum PdfBorderStyle
	{
		/// <summary>
		/// Default value
		/// </summary>
		Default = -1,
		/// <summary>
		/// No border
		/// </summary>
		NoBorder = 0,
		/// <summary>
		/// Single border
		/// </summary>
		FixedSingle = 1,
		/// <summary>
		/// 3D border
		/// </summary>
		Fixed3D = 2
	}
}
