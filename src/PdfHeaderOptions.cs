using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;

namespace EvoPdf
{
    /// <summary>
    /// This class defines the header options that are applied when rendering a page of a Pdf document.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class PdfHeaderOptions
    {
        private Color headerBackColor = Color.Empty;
        private float headerHeight = 50;
        private int pageNumberingStartIndex;
        private int pageNumberingPageCountIncrement;

        internal ArrayList Elements = new ArrayList();

        /// <summary>
        /// Gets or sets the background color of the header
        /// </summary>
        public Color HeaderBackColor
        {
            get { return headerBackColor; }
            set { headerBackColor = value; }
        }

        /// <summary>
        /// Gets or sets the height of the header
        /// </summary>
        public float HeaderHeight
        {
            get { return headerHeight; }
            set { headerHeight = value; }
        }

        /// <summary>
        /// Gets or sets the value to be used as start number for pages numbering
        /// </summary>
        public int PageNumberingStartIndex
        {
            get { return pageNumberingStartIndex; }
            set { pageNumberingStartIndex = value; }
        }


        /// <summary>
        /// Gets or sets the value to be used as increment for the pages count when numbering the pages
        /// </summary>
        public int PageNumberingPageCountIncrement
        {
            get { return pageNumberingPageCountIncrement; }
            set { pageNumberingPageCountIncrement = value; }
        }
        /// <summary>
        /// Adds an element to the header
        /// </summary>
        /// <param name="pdfElement">the element to add</param>
        public void AddElement(PageElement pdfElement)
        {
            Elements.Add(pdfElement);
        }
    }
}
