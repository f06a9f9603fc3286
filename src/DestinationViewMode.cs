namespace EvoPdf
{
	/// <summary>
	/// The navigation view when a PDF navigated using this link is displayed.
	/// </summary>
	public enum DestinationViewMode
	{
		/// <summary>
		/// Zoom is specified with the left, top and zoomPercentage parameters.
		/// </summary>
		XYZ = 0,
		/// <summary>
		/// Fits a page to the size of the display window.
		/// </summary>
		Fit = 1,
		/// <summary>
		/// Fits a page horizontally to the size of the display window.
		/// </summary>
		FitH = 2,
		/// <summary>
		/// Fits a page vertically to the size of the display window.
		/// </summary>
		FitV = 3,
		/// <summary>
		/// Fits a bounding box of a page to the size of the display window.
		/// </summary>
		FitB = 4,
		/// <summary>
		/// Fits a bounding box of a page horizontally to the size of the display window.
		/// </summary>
		FitBH = 5,
		/// <summary>
		/// Fits a bounding box of a page vertically to the size of the display window.
		/// </summary>
		FitBV = 6
	}
}
