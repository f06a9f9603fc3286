namespace EvoPdf
{
	/// <summary>
	/// The text alignment in HTML area
	/// </summary>
	public enum HorizontalTextAlign
	{
		/// <summary>
		/// Default align
		/// </summary>
		Default = 0,
		/// <summary>
		/// Left align
		/// </summary>
		Left = 1,
		/// <summary>
		/// Center align
		/// </summary>
		Center = 2,
		/// <summary>
		/// Right align
		/// </summary>
		Right = 3,
		/// <summary>
		/// Justified text
		/// </summary>
		Justify = 4
	}
}
