using System;
using System.Drawing;
using System.Runtime.InteropServices;
using talvira;


namespace EvoPdf
{
    /// <summary>
    /// Represents a page in a PDF Document
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class PdfPage : ElementsRenderer
    {
        internal IRenderOptions NativePage;

        private PdfPage() : base()
        {
        }

        internal static PdfPage Create(Document document, IRenderOptions nativePage)
        {
            PdfPage evopdfPage = new PdfPage();
            evopdfPage.document = document;
            evopdfPage.NativePage = nativePage;
            evopdfPage.surface = nativePage.Metadata();
            return evopdfPage;
        }

        /// <summary>
        ///  Gets a reference to the parent PDF Document
        /// </summary>
        public Document Document
        {
            get { return ParentDocument; }
        }

        /// <summary>
        /// Gets if this page is a Pdf page loaded into the Pdf Document
        /// </summary>
        public bool IsLoadedPage
        {
            get
            {
                LayoutContainer container = NativePage as LayoutContainer;
                if (container != null)
                {
                    return container.IsFrozen();
                }
                return false;
            }
        }


        /// <summary>
        ///  Gets the 0-based index of this page in the pages collection 
        ///  of the PDF Document
        /// </summary>
        public int Index
        {
            get { return ParentDocument.Pages.IndexOf(this); }
        }

        /// <summary>
        /// Gets the size of the page
        /// </summary>
        public PdfPageSize PageSize
        {
            get { return new PdfPageSize(NativePage.Size().Width, NativePage.Size().Height); }
        }

        /// <summary>
        ///  Gets or sets the page preferred orientation
        /// </summary>
        public PdfPageOrientation Orientation
        {
            get
            {
                return EnumMapper.ToPageOrientation(NativePage.Mode());
            }
            set
            {
                NativePage.Mode(EnumMapper.ConvertPageOrientation(value));
            }
        }

        /// <summary>
        ///  Gets or sets the rotation angle to be applied to the PDF page, 
        /// in clockwise direction when viewing the page in a PDF Viewer
        /// </summary>
        public RotationAngle RotationAngle
        {
            get
            {
                return EnumMapper.ToRotationAngle(NativePage.IntegerValue());
            }
            set
            {
                NativePage.IntegerValue(EnumMapper.ConvertRotationAngle(value));
            }
        }


        #region Header / Footer properties


        /// <summary>
        /// Adds an empty header template to the page
        /// </summary>
        /// <param name="height">specifies the heigth of the header</param>
        /// <returns>Returns a reference to the new header template</returns>
        public Template AddHeaderTemplate(float height)
        {
            Header = this.Document.AddTemplate(ClientRectangle.Width, height);
            return Header;
        }

        /// <summary>
        /// Adds a empty bottom template to the page
        /// </summary>
        /// <param name="height">specifies the heigth of the footer template</param>
        /// <returns>Returns a reference to the new footer template</returns>
        public Template AddFooterTemplate(float height)
        {
            Footer = this.Document.AddTemplate(ClientRectangle.Width, height);
            return Footer;
        }

        /// <summary>
        /// Gets or sets a reference to the page's header template
        /// </summary>
        public Template Header
        {
            get
            {
                if ((NativePage.LeftBlock()) == null)
                    return null;

                return Template.Create(document, NativePage.LeftBlock());
            }
            set
            {
                try
                {
                    NativePage.LeftBlock(value.Core);
                }
                catch (Exception generatedExceptionName)
                {
                    throw new PdfDocumentException(string.Format("Could not set the page header. {0}", generatedExceptionName.Message));
                }
            }
        }


        /// <summary>
        /// Gets or sets a reference to the page's footer template
        /// </summary>
        public Template Footer
        {
            get
            {
                if ((NativePage.RightBlock()) == null)
                    return null;
                return Template.Create(document, NativePage.RightBlock());
            }
            set
            {
                try
                {
                    NativePage.RightBlock(value.Core);
                }
                catch (Exception generatedExceptionName)
                {
                    throw new PdfDocumentException(string.Format("Could not set the page footer. {0}", generatedExceptionName.Message));
                }
            }
        }


        /// <summary>
        /// Gets or sets if the header is shown on this page
        /// </summary>
        public bool ShowHeader
        {
            get { return !NativePage.IsCollapsed(); }
            set { NativePage.IsCollapsed(!value); }
        }

        /// <summary>
        /// Gets or sets if the footer is shown on this page
        /// </summary>
        public bool ShowFooter
        {
            get { return !NativePage.IsLocked(); }
            set { NativePage.IsLocked(!value); }
        }
        #endregion

        /// <summary>
        /// Gets the margins of this page
        /// </summary>
        public Margins Margins
        {
            get
            {
                return new Margins(this.NativePage.Options2());
            }

        }

        /// <summary>
        /// Adds a element to the page
        /// </summary>
        /// <param name="pageElement">the element to be added</param>
        /// <returns>Returns AddElementResult that indicates if some part of the element could no be added because there was not enough space</returns>
        public override AddElementResult AddElement(PageElement pageElement)
        {
            return pageElement.Render(this);
        }



    }
}
