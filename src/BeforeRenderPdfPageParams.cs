using System.Drawing;

namespace EvoPdf
{
    /// <summary>
    /// Parameters sent to BeforeRenderPdfPage event
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class BeforeRenderPdfPageParams
    {
        /// <summary>
        /// Gets the pdf page which will be rendered
        /// </summary>
        public PdfPage Page
        {
            get { return page; }
        }

        /// <summary>
        /// Gets the number of the PDF page which will be rendered
        /// </summary>
        public int PageNumber
        {
            // pageIndex is zero-based and PageNumber is one-based, so index 0 gives page 1. An
            // instance left at the -1 default would report page 0.
            get { return pageIndex + 1; }
        }

        /// <summary>
        /// Gets the number of PDF pages of the rendering, or -1 when it is not known yet
        /// </summary>
        public int PageCount
        {
            get { return pageCount; }
        }

        /// <summary>
        /// Gets the rectangle of the page, in points, where the HTML content will be rendered
        /// </summary>
        public RectangleF RenderRectangle
        {
            get { return renderRectangle; }
        }

        /// <summary>
        /// Gets the pdf document to which the PDF page belongs
        /// </summary>
        public Document PdfDocument
        {
            get
            {
                // A params object built with a null page reports no document instead of throwing.
                if (page != null)
                    return page.ParentDocument;
                else
                    return null;
            }
        }

        PdfPage page;
        int pageIndex = -1;
        RectangleF renderRectangle;
        /// <summary>
        /// -1 marks a page count that is not known yet, as the PageCount summary states.
        /// </summary>
        int pageCount = -1;

        internal BeforeRenderPdfPageParams(PdfPage page, int pageIndex, RectangleF renderRectangle, int pageCount)
        {
            this.page = page;
            this.pageIndex = pageIndex;
            this.renderRectangle = renderRectangle;
            this.pageCount = pageCount;
        }
    }
}
