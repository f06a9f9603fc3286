/*
 * Records the results of a page conversion: page count, content sizes in pixels and points, PDF
 * page size, width resize factor, the last page's index, page and rectangle, and per-page
 * rectangles. Only code in this assembly can build one, and afterwards only the three last-page
 * values can change.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace EvoPdf
{
	/// <summary>
	/// AutoDual exposes a generated dual class interface to COM, so adding or reordering public
	/// members changes that interface's layout.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ConversionSummary
	{
		/// <summary>
		/// The -1, Empty and 1f initializers below are always overwritten, because the only
		/// constructor assigns every field.
		/// </summary>
		private PdfPage lastPdfPage;

		private RectangleF[] renderedPagesRectangles;

		private int pdfPageCount = -1;

		private SizeF htmlContentSizePixels = SizeF.Empty;

		private SizeF htmlContentSizePoints = SizeF.Empty;

		private SizeF pdfPageSizePoints = SizeF.Empty;

		private float htmlContentWidthResizeFactor = 1f;

		private int lastPageIndex = -1;

		private RectangleF lastPageRectangle = RectangleF.Empty;

		/// <summary>
		/// Values are stored as passed, without validation, so a null page or null array stays
		/// null.
		/// </summary>
		internal ConversionSummary(int pdfPageCount, SizeF htmlContentSizePixels, SizeF htmlContentSizePoints, SizeF pdfPageSizePoints, float htmlContentWidthResizeFactor, int lastPageIndex, PdfPage lastPdfPage, RectangleF lastPageRectangle, RectangleF[] renderedPagesRectangles)
		{
			this.pdfPageCount = pdfPageCount;
			this.htmlContentSizePixels = htmlContentSizePixels;
			this.htmlContentSizePoints = htmlContentSizePoints;
			this.htmlContentWidthResizeFactor = htmlContentWidthResizeFactor;
			this.pdfPageSizePoints = pdfPageSizePoints;
			this.lastPageIndex = lastPageIndex;
			this.lastPdfPage = lastPdfPage;
			this.lastPageRectangle = lastPageRectangle;
			this.renderedPagesRectangles = renderedPagesRectangles;
		}

		public int PdfPageCount
		{
			get
			{
				return this.pdfPageCount;
			}
		}

		public SizeF HtmlContentSizePixels
		{
			get
			{
				return this.htmlContentSizePixels;
			}
		}

		public SizeF HtmlContentSizePoints
		{
			get
			{
				return this.htmlContentSizePoints;
			}
		}

		public SizeF PdfPageSizePoints
		{
			get
			{
				return this.pdfPageSizePoints;
			}
		}

		public float HtmlContentWidthResizeFactor
		{
			get
			{
				return this.htmlContentWidthResizeFactor;
			}
		}

		public int LastPageIndex
		{
			get
			{
				return this.lastPageIndex;
			}
			// The three last-page properties have setters, so their values can be replaced after
			// construction.
			set
			{
				this.lastPageIndex = value;
			}
		}

		public PdfPage LastPdfPage
		{
			get
			{
				return this.lastPdfPage;
			}
			set
			{
				this.lastPdfPage = value;
			}
		}

		public RectangleF LastPageRectangle
		{
			get
			{
				return this.lastPageRectangle;
			}
			set
			{
				this.lastPageRectangle = value;
			}
		}

		/// <summary>
		/// Returns the stored array itself, so element changes made by a caller are seen by every
		/// later reader.
		/// </summary>
		public RectangleF[] RenderedPagesRectangles
		{
			get
			{
				return this.renderedPagesRectangles;
			}
		}
	}
}
