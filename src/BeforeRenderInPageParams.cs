using System.Runtime.InteropServices;

namespace EvoPdf
{
    /// <summary>
    /// Defines the BeforeRenderInPageParams that is passed to the BeforeRenderInPage event delegate.
    /// The BeforeRenderInPageParams object provides access to the PdfPage object - the current PDF
    /// page that is being created and to the @see HtmlToPdfVariableElement being rendered.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class BeforeRenderInPageParams
    {
        private int pageNumber;
        private int pageCount;
        private PdfPage page;
        private HtmlToPdfVariableElement htmlElement;

        internal BeforeRenderInPageParams(HtmlToPdfVariableElement htmlVariableElem, int pageNum,
            int pageCount, PdfPage page)
        {
            this.pageNumber = pageNum;
            this.pageCount = pageCount;
            this.page = page;
            this.htmlElement = htmlVariableElem;
        }

        /// <summary>
        /// Gets the current PdfPage the HtmlToPdfVariableElement is going to be rendered to
        /// </summary>
        public PdfPage Page
        {
            get { return this.page; }
        }
        
        /// <summary>
        /// Gets the number of the current page the HtmlToPdfVariableElement is going to be rendered to
        /// </summary>
        public int PageNumber
        {
            get { return this.pageNumber; }
        }

        /// <summary>
        /// Gets the page count of the document the current page belongs to
        /// </summary>
        public int PageCount
        {
            get { return this.pageCount; }
        }

        /// <summary>
        /// Gets the current HtmlToPdfVariableElement 
        /// </summary>
        public HtmlToPdfVariableElement VariableHtmlElement
        {
            get { return this.htmlElement; }
        }
    }    
}
