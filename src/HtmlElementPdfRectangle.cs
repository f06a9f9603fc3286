using System.Drawing;
using System.Runtime.InteropServices;

#region EvoPdf.Net

namespace EvoPdf
{
    /// <summary>
    /// HtmlElementPdfRectangle class that represents a rectangle on the PDF where a HTML element 
    /// was created
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class HtmlElementPdfRectangle
    {
        private PdfPage pdfPage = null;
        /// <summary>
        /// The -1 and empty values are only defaults; the one constructor always overwrites all
        /// three fields.
        /// </summary>
        private int pageIndex = -1;
        private RectangleF rectangle = RectangleF.Empty;

        /// <summary>
        /// Get the index of the PDF page on which the HTML element was created
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
        }

        /// <summary>
        /// Get the PDF page on which the HTML element was created
        /// </summary>
        public PdfPage PdfPage
        {
            get { return pdfPage; }
        }

        /// <summary>
        /// Get the coordinates of the rectangle on the PDF page where the HTML element was created
        /// </summary>
        public RectangleF Rectangle
        {
            get { return rectangle; }
        }

        /// <summary>
        /// Internal, so only code in this assembly creates instances; with no setters, page, index
        /// and rectangle stay as built.
        /// </summary>
        internal HtmlElementPdfRectangle(int pageIndex, PdfPage pdfPage, RectangleF rectangle)
        {
            this.pageIndex = pageIndex;
            this.rectangle = rectangle;
            this.pdfPage = pdfPage;
        }
    }
}

#endregion
