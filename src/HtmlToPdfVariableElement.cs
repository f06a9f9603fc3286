using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.IO;
using talvira;

namespace EvoPdf
{
    /// <summary>
    ///  Declares a HTML to PDF element that has variable height. The value of 
    /// the Html property of a HtmlToPdfVariableElement element can contain special
    /// tags that are dynamically replaced at rendering time with the current page number
    /// and the total number of pages.
    /// </summary>   
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class HtmlToPdfVariableElement : HtmlToPdfElement
    {       
        /// <summary>
        /// Document the element was last handed to through Render. RenderWithPageInfo builds its
        /// PdfPage from it, so Render must run first.
        /// </summary>
        private Document parent;
        /// <summary>
        /// Html with the page tags still in place. base.Html is overwritten with substituted text
        /// for every page, so this copy is the only source for the next page's replacement.
        /// </summary>
        private String htmlTemplate;

        /// <summary>
        /// The event that is raised before rendering a HTML containing variable tags to the current 
        /// PDF page. This event can be useful if need to operate on the current PDF page before writing the HTML
        /// or to modify the Html before writing it. The Html property of HtmlToPdfVariableElement can contain the
        /// variable tags for the page number and the total number of pages.
        /// </summary>
        public event BeforeRenderInPageDelegate BeforeRenderInPageEvent;

        /// <summary>
        /// Constructs a HTML to PDF variable element
        /// </summary>
        /// <param name="htmlStringToConvert">The HTML string to convert</param>
        /// <param name="htmlStringBaseURL">The HTML string base URL</param>
        public HtmlToPdfVariableElement(string htmlStringToConvert, string htmlStringBaseURL)
            : this(htmlStringToConvert, htmlStringBaseURL, htmlStringBaseURL)
        {
        }

        /// <summary>
        /// Constructs a HTML to PDF variable element
        /// </summary>
        /// <param name="htmlStringToConvert">The HTML string to convert</param>
        /// <param name="htmlStringBaseURL">The HTML string base URL</param>
        /// <param name="internalLinksBaseUrl">The base URL that will be used when navigating to internal relative links</param>
        public HtmlToPdfVariableElement(string htmlStringToConvert, string htmlStringBaseURL, string internalLinksBaseUrl)
            : this(0, 0, -1, -1, htmlStringToConvert, htmlStringBaseURL, internalLinksBaseUrl, 1024, 0)
        {
        }

        /// <summary>
        /// Constructs a HTML to PDF variable element
        /// </summary>
        /// <param name="x">The X coordinate in points of the HTML element on the PDF page</param>
        /// <param name="y">The Y coordinate in points of the HTML element on the PDF page</param>
        /// <param name="width">The width in points of the HTML element on the PDF page</param>
        /// <param name="htmlStringToConvert">The HTML string to convert</param>
        /// <param name="htmlStringBaseURL">The HTML string base URL</param>
        public HtmlToPdfVariableElement(float x, float y, float width, string htmlStringToConvert, string htmlStringBaseURL)
            : this(x, y, width, htmlStringToConvert, htmlStringBaseURL, htmlStringBaseURL)
        {
        }

        /// <summary>
        /// Constructs a HTML to PDF variable element
        /// </summary>
        /// <param name="x">The X coordinate in points of the HTML element on the PDF page</param>
        /// <param name="y">The Y coordinate in points of the HTML element on the PDF page</param>
        /// <param name="htmlStringToConvert">The HTML string to convert</param>
        /// <param name="htmlStringBaseURL">The HTML string base URL</param>
        public HtmlToPdfVariableElement(float x, float y, string htmlStringToConvert, string htmlStringBaseURL)
            : this(x, y, htmlStringToConvert, htmlStringBaseURL, htmlStringBaseURL)
        {
        }

        /// <summary>
        /// Constructs a HTML to PDF variable element
        /// </summary>
        /// <param name="x">The X coordinate in points of the HTML element on the PDF page</param>
        /// <param name="y">The Y coordinate in points of the HTML element on the PDF page</param>
        /// <param name="htmlStringToConvert">The HTML string to convert</param>
        /// <param name="htmlStringBaseURL">The HTML string base URL</param>
        /// <param name="internalLinksBaseUrl">The base URL that will be used when navigating to internal relative links</param>
        public HtmlToPdfVariableElement(float x, float y, string htmlStringToConvert, string htmlStringBaseURL, 
            string internalLinksBaseUrl)
            : this(x, y, -1, -1, htmlStringToConvert, htmlStringBaseURL, internalLinksBaseUrl, 1024, 0)
        {
        }

        /// <summary>
        /// Constructs a HTML to PDF variable element
        /// </summary>
        /// <param name="x">The X coordinate in points of the HTML element on the PDF page</param>
        /// <param name="y">The Y coordinate in points of the HTML element on the PDF page</param>
        /// <param name="width">The width in points of the HTML element on the PDF page</param>
        /// <param name="htmlStringToConvert">The HTML string to convert</param>
        /// <param name="htmlStringBaseURL">The HTML string base URL</param>
        /// <param name="internalLinksBaseUrl">The base URL that will be used when navigating to internal relative links</param>
        public HtmlToPdfVariableElement(float x, float y, float width, string htmlStringToConvert, string htmlStringBaseURL,
            string internalLinksBaseUrl)
            : this(x, y, width, -1, htmlStringToConvert, htmlStringBaseURL, internalLinksBaseUrl, 1024, 0)
        {
        }
            

        /// <summary>
        /// Constructs a HTML to PDF variable element
        /// </summary>
        /// <param name="x">The X coordinate in points of the HTML element on the PDF page</param>
        /// <param name="y">The Y coordinate in points of the HTML element on the PDF page</param>
        /// <param name="width">The width in points of the HTML element on the PDF page</param>
        /// <param name="height">The height in points of the HTML element on the PDF page</param>
        /// <param name="htmlStringToConvert">The HTML string to convert</param>
        /// <param name="htmlStringBaseURL">The HTML string base URL</param>
        public HtmlToPdfVariableElement(float x, float y, float width, float height, string htmlStringToConvert, string htmlStringBaseURL)
            : this(x, y, width, height, htmlStringToConvert, htmlStringBaseURL, htmlStringBaseURL)
        {
        }

        /// <summary>
        /// Constructs a HTML to PDF variable element
        /// </summary>
        /// <param name="x">The X coordinate in points of the HTML element on the PDF page</param>
        /// <param name="y">The Y coordinate in points of the HTML element on the PDF page</param>
        /// <param name="width">The width in points of the HTML element on the PDF page</param>
        /// <param name="height">The height in points of the HTML element on the PDF page</param>
        /// <param name="htmlStringToConvert">The HTML string to convert</param>
        /// <param name="htmlStringBaseURL">The HTML string base URL</param>
        /// <param name="internalLinksBaseUrl">The base URL that will be used when navigating to internal relative links</param>
        public HtmlToPdfVariableElement(float x, float y, float width, float height, string htmlStringToConvert, 
            string htmlStringBaseURL, string internalLinksBaseUrl)
            : this(x, y, width, height, htmlStringToConvert, htmlStringBaseURL, internalLinksBaseUrl, 1024, 0)
        {
        }

        /// <summary>
        /// Constructs a HTML to PDF variable element
        /// </summary>
        /// <param name="x">The X coordinate in points of the HTML element on the PDF page</param>
        /// <param name="y">The Y coordinate in points of the HTML element on the PDF page</param>
        /// <param name="width">The width in points of the HTML element on the PDF page</param>
        /// <param name="htmlStringToConvert">The HTML string to convert</param>
        /// <param name="htmlStringBaseURL">The HTML string base URL</param>
        /// <param name="htmlViewerWidth">The width in pixels of the HTML to PDF conversion viewer</param>
        public HtmlToPdfVariableElement(float x, float y, float width, string htmlStringToConvert, string htmlStringBaseURL, int htmlViewerWidth)
            : this(x, y, width, htmlStringToConvert, htmlStringBaseURL, htmlStringBaseURL, htmlViewerWidth)
        {
        }

        /// <summary>
        /// Constructs a HTML to PDF variable element
        /// </summary>
        /// <param name="x">The X coordinate in points of the HTML element on the PDF page</param>
        /// <param name="y">The Y coordinate in points of the HTML element on the PDF page</param>
        /// <param name="width">The width in points of the HTML element on the PDF page</param>
        /// <param name="htmlStringToConvert">The HTML string to convert</param>
        /// <param name="htmlStringBaseURL">The HTML string base URL</param>
        /// <param name="internalLinksBaseUrl">The base URL that will be used when navigating to internal relative links</param>
        /// <param name="htmlViewerWidth">The width in pixels of the HTML to PDF conversion viewer</param>
        public HtmlToPdfVariableElement(float x, float y, float width, string htmlStringToConvert, 
            string htmlStringBaseURL, string internalLinksBaseUrl, int htmlViewerWidth)
            : this(x, y, width, -1, htmlStringToConvert, htmlStringBaseURL, internalLinksBaseUrl, htmlViewerWidth, 0)
        {
        }
        

        /// <summary>
        /// Constructs a HTML to PDF variable element
        /// </summary>
        /// <param name="x">The X coordinate in points of the HTML element on the PDF page</param>
        /// <param name="y">The Y coordinate in points of the HTML element on the PDF page</param>
        /// <param name="width">The width in points of the HTML element on the PDF page</param>
        /// <param name="height">The height in points of the HTML element on the PDF page</param>
        /// <param name="htmlStringToConvert">The HTML string to convert</param>
        /// <param name="htmlStringBaseURL">The HTML string base URL</param>
        /// <param name="htmlViewerWidth">The width in pixels of the HTML to PDF conversion viewer</param>
        /// <param name="htmlViewerHeight">The height in pixels of the HTML to PDF conversion viewer</param>
        public HtmlToPdfVariableElement(float x, float y, float width, float height, string htmlStringToConvert, 
            string htmlStringBaseURL, int htmlViewerWidth, int htmlViewerHeight)
            : this(x, y, width, height, htmlStringToConvert, htmlStringBaseURL, htmlStringBaseURL, htmlViewerWidth, htmlViewerHeight)
        {
        }

        /// <summary>
        /// Constructs a HTML to PDF variable element
        /// </summary>
        /// <param name="x">The X coordinate in points of the HTML element on the PDF page</param>
        /// <param name="y">The Y coordinate in points of the HTML element on the PDF page</param>
        /// <param name="width">The width in points of the HTML element on the PDF page</param>
        /// <param name="height">The height in points of the HTML element on the PDF page</param>
        /// <param name="htmlStringToConvert">The HTML string to convert</param>
        /// <param name="htmlStringBaseURL">The HTML string base URL</param>
        /// <param name="internalLinksBaseUrl">The base URL that will be used when navigating to internal relative links</param>
        /// <param name="htmlViewerWidth">The width in pixels of the HTML to PDF conversion viewer</param>
        /// <param name="htmlViewerHeight">The height in pixels of the HTML to PDF conversion viewer</param>
        public HtmlToPdfVariableElement(float x, float y, float width, float height, string htmlStringToConvert, 
            string htmlStringBaseURL, string internalLinksBaseUrl, int htmlViewerWidth, int htmlViewerHeight)
            : base(x, y, width, height, htmlStringToConvert, htmlStringBaseURL, internalLinksBaseUrl, htmlViewerWidth, htmlViewerHeight)
        {
            skipPagination = true;
            // The template starts from the constructor argument. base.Html holds the same text
            // until the first page render replaces it.
            this.htmlTemplate = htmlStringToConvert;
        }

        /// <summary>
        /// Gets or sets the Html to be converted. The Html can contain the variable tags for the page number and the total number of pages.
        /// </summary>  
        public override String Html
        {
            // Returns the template, not base.Html. Reading Html after a render still gives "&p;"
            // and "&P;" rather than the numbers of the last page drawn.
            get
            {
                return this.htmlTemplate;
            }
            set
            {
                // Both copies must change together. The template drives later per-page
                // substitution, and base.Html keeps the unsubstituted text until then.
                this.htmlTemplate = value;
                base.Html = value;
            }
        }

        /// <summary>
        /// Nothing is drawn here because the page number and count are not known yet. The element
        /// is handed to the template's Core through wf.Add, and drawing happens later in
        /// RenderWithPageInfo.
        /// </summary>
        internal override AddElementResult Render(ElementsRenderer renderer)
        {
            // Checks the template through the getter, so a null template fails here instead of
            // later in the Replace calls.
            if (this.Html == null)
                throw new HtmlConvertException("HtmlToPdfVariableElement.Html property is not set.");
            Template template = renderer as Template;
            // Any renderer other than a Template, such as a page, is refused with an exception.
            if (template == null)
                throw new HtmlConvertException("HtmlToPdfVariableElement can only be added to a template, such as a header or a footer.");
            // If the same element is added to templates of several documents, the last call
            // decides which document its pages are created for.
            this.parent = template.ParentDocument;
            template.Core.wf.Add(this);
            // Returns an empty rectangle since the element has taken no space at this point.
            return new AddElementResult(-1, null, RectangleF.Empty); 
        }

        /// <summary>
        /// Draws one instance of the element into the rectangle r of a page, with "&amp;p;" set to
        /// pageNumber and "&amp;P;" to pageCount. X, Y and the clip rectangle are taken as offsets
        /// inside r. The stored geometry is restored afterwards, so every page starts from the same
        /// values.
        /// </summary>
        internal void RenderWithPageInfo(IRenderOptions page, RectangleF r, 
            int pageNumber, int pageCount)
        {
            PdfPage pdfPage = PdfPage.Create(this.parent, page);
            // Raised before the substitution below. A handler that assigns Html goes through the
            // setter and replaces the template, so the change shows on this page and on every
            // later one.
            if (this.BeforeRenderInPageEvent != null)
            {
                BeforeRenderInPageParams parameters = new 
                    BeforeRenderInPageParams(this, pageNumber, pageCount, pdfPage);
                this.BeforeRenderInPageEvent(parameters);
            }

            // Ordinal, case-sensitive replacement: "&p;" is the page number and "&P;" the page
            // count. For "Page &p; of &P;" on page 3 of 10 this gives "Page 3 of 10". Tags written
            // in any other case stay as they are.
            String html = this.htmlTemplate.Replace("&p;", 
                pageNumber.ToString()).Replace("&P;",
                pageCount.ToString());
            base.Html = html;

            // These properties are changed below for this page only. The saved values are written
            // back after rendering.
            float oldX = 0, oldY = 0, oldWidth = -1, oldHeight = -1;
            RectangleF oldClipRectangle = RectangleF.Empty;

            oldX = this.X;
            oldY = this.Y;
            oldWidth = this.Width;
            oldHeight = this.Height;
            oldClipRectangle = this.ClipRectangle;
            
            // Position is relative to r: X = 10 with r.X = 36 draws at 46.
            this.X = oldX + r.X;
            this.Y = oldY + r.Y;

            float width, height;
            // A width or height of zero or less, such as the -1 passed by the shorter
            // constructors, means take that size from r.
            if (oldWidth > 0)
                width = oldWidth;
            else
                width = r.Width;

            if (oldHeight > 0)
                height = oldHeight;
            else
                height = r.Height;

            // Keeps the element inside r. With r = (36, 700, 540, 60), X, Y = (46, 710) and the
            // width and height of r, the intersection is (46, 710, 530, 50). With no overlap
            // Intersect gives an empty rectangle, so width and height become 0.
            RectangleF elementRectangle = new RectangleF(this.X, this.Y, width, height);
            elementRectangle.Intersect(r);
            this.Width = elementRectangle.Width;
            this.Height = elementRectangle.Height;

            // A clip rectangle without positive width and height means clip to r itself.
            if (this.ClipRectangle.Width <= 0 || this.ClipRectangle.Height <= 0)
                this.ClipRectangle = r;
            else
            {
                // A set clip rectangle is relative to r too. Clip (0, 0, 100, 20) with r at (36,
                // 700) becomes (36, 700, 100, 20), then is cut to r.
                RectangleF clipRectangle = new RectangleF(r.X + ClipRectangle.X, r.Y + ClipRectangle.Y, ClipRectangle.Width, ClipRectangle.Height);
                clipRectangle.Intersect(r);
                this.ClipRectangle = clipRectangle;
            }
            base.Render(pdfPage);

            // Restoring Width and Height to -1 when they were unset lets the next page take its
            // size from its own r again.
            this.X = oldX;
            this.Y = oldY;
            this.Width = oldWidth;
            this.Height = oldHeight;
            this.ClipRectangle = oldClipRectangle;
        }              
    }
}
