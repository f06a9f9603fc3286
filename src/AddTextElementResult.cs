using System.Drawing;

namespace EvoPdf
{
	/// <summary>
	/// The result of adding a text element to a PDF page
	/// </summary>
	public class AddTextElementResult : AddElementResult
	{
		private string remainingText;

		/// <summary>
		/// remainingText is stored exactly as passed. It holds whatever text did not fit in the
		/// space given to the element.
		/// </summary>
		internal AddTextElementResult(string remainingText, int endPageIndex, PdfPage endPdfPage, RectangleF endPageBounds)
			: base(endPageIndex, endPdfPage, endPageBounds)
		{
			this.remainingText = remainingText;
		}

		/// <summary>
		/// The text that could not be rendered in the space given to the element
		/// </summary>
		public string RemainingText
		{
			get { return this.remainingText; }
		}
	}
}
