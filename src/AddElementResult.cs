using System.Drawing;

namespace EvoPdf
{
	/// <summary>
	/// The result of adding an element to a PDF page: the page where the element rendering ended and the element bounds on that page
	/// </summary>
	public class AddElementResult
	{
		private int endPageIndex;
		private PdfPage endPdfPage;
		private RectangleF endPageBounds;

		/// <summary>
		/// Only library code creates results. The three values are set here and never change
		/// afterwards, so a result always describes the one render call that produced it.
		/// </summary>
		internal AddElementResult(int endPageIndex, PdfPage endPdfPage, RectangleF endPageBounds)
		{
			this.endPageIndex = endPageIndex;
			this.endPdfPage = endPdfPage;
			this.endPageBounds = endPageBounds;
		}

		/// <summary>
		/// The index of the PDF page where the element rendering ended
		/// </summary>
		public int EndPageIndex
		{
			get { return this.endPageIndex; }
		}

		/// <summary>
		/// The PDF page where the element rendering ended
		/// </summary>
		public PdfPage EndPdfPage
		{
			get { return this.endPdfPage; }
		}

		/// <summary>
		/// The bounds of the element on the last page where it was rendered, in points
		/// </summary>
		public RectangleF EndPageBounds
		{
			get { return this.endPageBounds; }
		}
	}
}
