using System.Collections;
using System.IO;

namespace EvoPdf
{
	/// <summary>
	/// Declaration of the managed class PdfDocumentTableOfContents 
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class PdfDocumentTableOfContents : TableOfContentsOptions
	{
		#region Members

		private bool _autoCloseExternalDocs = true;
		private bool _resetLevelBeforeElement = true;
        internal ArrayList entries = new ArrayList();

		#endregion

		#region Public Methods

        /// <summary>
        /// Add a source PDF document
        /// </summary>
        /// <param name="pdfDocument">The source PDF document to be added</param>
        /// <param name="enableHeaderAndFooter">True to draw the header and footer for the pages added from the source document; false otherwise</param>
		public void AddStartDocument(Document pdfDocument, bool enableHeaderAndFooter, bool drawHeaderOnFirstPage, bool drawFooterOnFirstPage)
		{
            if (pdfDocument == null)
				return;
			
			ArrayList document = new ArrayList();
			document.Add(pdfDocument);
			document.Add(enableHeaderAndFooter && !StartPageNumbersAfterTOC);
			document.Add(drawHeaderOnFirstPage);
			document.Add(drawFooterOnFirstPage);
			entries.Add(document);
		}
				
		/// <summary>
		/// Add the PDF document saved to file
		/// </summary>
		/// <param name="pdfFile"></param>
        /// <param name="enableHeaderAndFooter">True to draw the header and footer for the pages added from the source document; false otherwise</param>
        public void AddStartDocument(string pdfFile, bool enableHeaderAndFooter, bool drawHeaderOnFirstPage, bool drawFooterOnFirstPage)
		{
			if (pdfFile == null)
                return;
				
			ArrayList pdfDocumentFile = new ArrayList();
			pdfDocumentFile.Add(pdfFile);
			pdfDocumentFile.Add(enableHeaderAndFooter && !StartPageNumbersAfterTOC);
			pdfDocumentFile.Add(drawHeaderOnFirstPage);
			pdfDocumentFile.Add(drawFooterOnFirstPage);
			entries.Add(pdfDocumentFile);
		}
			
		/// <summary>
		/// Add the stream containing the content of a PDF document
		/// </summary>
		/// <param name="pdfStream"></param>
		/// <param name="enableHeaderAndFooter"></param>
		/// <param name="drawHeaderOnFirstPage"></param>
		/// <param name="drawFooterOnFirstPage"></param>
        public void AddStartDocument(Stream pdfStream, bool enableHeaderAndFooter, bool drawHeaderOnFirstPage, bool drawFooterOnFirstPage)
		{
			if (pdfStream == null)
                return;
				
			ArrayList pdfDocumentStream = new ArrayList();
			pdfDocumentStream.Add(pdfStream);
			pdfDocumentStream.Add(enableHeaderAndFooter && !StartPageNumbersAfterTOC);
			pdfDocumentStream.Add(drawHeaderOnFirstPage);
			pdfDocumentStream.Add(drawFooterOnFirstPage);
			entries.Add(pdfDocumentStream);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets if the external source documents are closed automatically
        /// Default value is true
        /// </summary>
        public bool AutoCloseExternalDocs
        {
            get
            {
                return _autoCloseExternalDocs;
            }
            set
            {
                _autoCloseExternalDocs = value;
            }
        }

        /// <summary>
        /// Gets or sets if the level is reset before an element
        /// Default value is true
        /// </summary>
        public bool ResetLevelBeforeElement
        {
            get
            {
                return _resetLevelBeforeElement;
            }
            set
            {
                _resetLevelBeforeElement = value;
            }
        }

        #endregion
    }
}
