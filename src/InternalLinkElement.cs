using System;

namespace EvoPdf
{
    /// <summary>
    /// Internal link element which contains the link rectangle and the destination
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class InternalLinkElement : PageElement
    {
        private System.Drawing.RectangleF linkRectangle;
        private ExplicitDestination linkDestination;

        /// <summary>
        /// Constructs an internal link instance
        /// </summary>
        public InternalLinkElement(System.Drawing.RectangleF linkRectangle, ExplicitDestination linkDestination)
            
        {
            this.linkRectangle = linkRectangle;
            this.linkDestination = linkDestination;
        }

        /// <summary>
        /// Gets or sets the link rectangle
        /// </summary>
        public System.Drawing.RectangleF LinkRectangle
        {
            get { return linkRectangle; }
            set { linkRectangle = value; }
        }

        /// <summary>
        /// Gets or sets the link destination
        /// </summary>
        public ExplicitDestination LinkDestination
        {
            get { return linkDestination; }
            set { linkDestination = value; }
        }

        /// <summary>
        /// Renders the link on an page of a PDF document
        /// </summary>
        internal override AddElementResult Render(ElementsRenderer renderer)
        {
            // The renderer must be a non-null PdfPage; any other renderer is rejected before the
            // native call is made.
            if (renderer == null)
                throw new PdfDocumentException("The PDF page to add the internal link to is null."); 
            
            if (!(renderer is PdfPage))
                throw new PdfDocumentException("An internal link element can only be added to a PDF page.");
            
            PdfPage page = renderer as PdfPage;
            Document pdfDocument = page.Document;

            try
            {
                // linkDestination is read inside the try, so a null destination is reported as a
                // PdfDocumentException and not as a NullReferenceException.
                pdfDocument.NativeDocument.ln(page.NativePage, linkDestination.destinationHandle,
                    linkRectangle);
            }
            catch (Exception ex)
            {
                // Only the inner message is kept. The original exception type and stack trace are
                // dropped.
                throw new PdfDocumentException(string.Format("Could not add the internal link to its destination. {0}",
                    ex.Message));
            }
            // The reported bounds are the link rectangle itself, on the page the link was rendered
            // on.
            return new AddElementResult(page.Index, page, linkRectangle);

        }
    }
}
