using System;

namespace EvoPdf
{
	/// <summary>
	/// The styling applied to the bookmark title
	/// </summary>
	[Flags]
	public enum PdfBookmarkStyle
	{
		/// <summary>
		/// Normal font
		/// </summary>
		Normal = 0,
		/// <summary>
		/// Italic font
		/// </summary>
		Italic = 1,
		/// <summary>
		/// Bold font
		/// </summary>
		Bold = 2
	}
}
