namespace EvoPdf
{
    /// <summary>
    /// Parameters sent to PrepareRenderPdfPage event
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class PrepareRenderPdfPageParams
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
			get { return pageIndex + 1; } 
		}

        /// <summary>
        /// Gets whether the PDF page which will be rendered is a new added page or an existing page
        /// </summary>
        public bool IsNewPage
        {
            get { return isNewPage; }
        }

        /// <summary>
        /// Gets the pdf document to which the PDF page belongs
        /// </summary>
        public Document PdfDocument
        {
            get
            {
                if (page != null)
                    return page.ParentDocument;
                else
                    return null;
            }
        }

        /// <summary>
        /// Set to true to cancel the converson of the PDF
        /// </summary>
        public bool CancelConversion
        {
            internal get { return cancelConversion; }
            set { cancelConversion = value; }
        }

        #region Private and internal methods and fields

        PdfPage page;
        bool isNewPage = false;
        bool cancelConversion = false;

        int pageIndex = -1;

        internal PrepareRenderPdfPageParams(PdfPage page, int pageIndex, bool isNewPage)
        {
            this.page = page;
            this.pageIndex = pageIndex;
            this.isNewPage = isNewPage;
        }


        #endregion
    }


}
