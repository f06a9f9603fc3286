using System;

namespace EvoPdf
{
    /// <summary>
    /// Parameters sent to ExternalPdfPageAdded event
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class ExternalPdfPageAddedParams
    {
        /// <summary>
        /// Gets the page to which the class is added
        /// </summary>
        public PdfPage Page
        {
            get { return page; }
        }

        /// <summary>
        /// Gets the index of the page to which the clas is added
        /// </summary>
        public int Index
        {
            get { return pageIndex; }
        }

        #region Private and internal methods and fields

        PdfPage page;
        int pageIndex = -1;

        internal ExternalPdfPageAddedParams(PdfPage page, int pageIndex)
        {
            this.page = page;
            this.pageIndex = pageIndex;
        }

        #endregion
    }
}
