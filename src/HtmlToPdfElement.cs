using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using talvira;

namespace EvoPdf
{
	/// <summary>
	/// HTML to PDF element
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class HtmlToPdfElement : PageGraphicElement
	{
		/// <summary>
		/// Default width of the HTML viewer in pixels
		///  </summary>
		public const int DEFAULT_HTML_VIEWER_WIDTH_PX = 1024;
		
		/// <summary>
		/// The HTML viewer height value that lets the height be computed automatically
		/// </summary>
		public const int AUTO_HTML_VIEWER_HEIGHT_PX = 0;
		
		/// <summary>
		/// The PDF element width value that makes the element use the available width
		/// </summary>
		public const int AVAILABLE_PDF_WIDTH_POINTS = -1;

	    /// <summary>
	    /// The PDF element height value that makes the height be computed automatically
	    /// </summary>
	    public const int AUTO_PDF_HEIGHT_POINTS = -1;

		#region Constructors

		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from an HTML string.
		/// Relative URLs within the HTML string are resolved using htmlStringBaseUrl 
		/// </summary>
		/// <param name="htmlStringToConvert">HTML string to convert</param>
		/// <param name="htmlStringBaseURL">The root of the relative URLs in the HTML string bounding box. Can be empty if no relative URLs are used within the HTML string</param>
		public HtmlToPdfElement(string htmlStringToConvert, string htmlStringBaseURL)
			: this(htmlStringToConvert, htmlStringBaseURL, htmlStringBaseURL)
		{
		}
		
		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from an HTML string.
		/// Relative URLs within the HTML string are resolved using htmlStringBaseUrl 
		/// </summary>
		/// <param name="htmlStringToConvert">HTML string to convert</param>
		/// <param name="htmlStringBaseURL">The root of the relative URLs in the HTML string bounding box. Can be empty if no relative URLs are used within the HTML string</param>
		/// <param name="internalLinksBaseUrl">Base URL used to resolve internal links</param>
		public HtmlToPdfElement(string htmlStringToConvert, string htmlStringBaseURL, string internalLinksBaseUrl)
			: this(0, 0, AVAILABLE_PDF_WIDTH_POINTS, AUTO_PDF_HEIGHT_POINTS, htmlStringToConvert, htmlStringBaseURL, 
                    internalLinksBaseUrl, DEFAULT_HTML_VIEWER_WIDTH_PX, AUTO_HTML_VIEWER_HEIGHT_PX)
		{
		}
		
		
		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from a URL with 
		/// specified dimensions and placement
		/// </summary>
		/// <param name="urlToConvert">URL to convert</param>
		public HtmlToPdfElement(string urlToConvert)
			: this(0, 0, AVAILABLE_PDF_WIDTH_POINTS, AUTO_PDF_HEIGHT_POINTS, urlToConvert, DEFAULT_HTML_VIEWER_WIDTH_PX,  
                        AUTO_HTML_VIEWER_HEIGHT_PX)
		{
		}
		
		
		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from an HTML string.
		/// Relative URLs within the HTML string are resolved using htmlStringBaseUrl 
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="htmlStringToConvert">HTML string to convert</param>
		/// <param name="htmlStringBaseURL">The root of the relative URLs in the HTML string bounding box. Can be empty if no relative URLs are used within the HTML string</param>
		public HtmlToPdfElement(float x, float y, string htmlStringToConvert, string htmlStringBaseURL)
			: this(x, y, htmlStringToConvert, htmlStringBaseURL, htmlStringBaseURL)
		{
		}
		
		
		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from an HTML string.
		/// Relative URLs within the HTML string are resolved using htmlStringBaseUrl 
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="htmlStringToConvert">HTML string to convert</param>
		/// <param name="htmlStringBaseURL">The root of the relative URLs in the HTML string bounding box. Can be empty if no relative URLs are used within the HTML string</param>
		/// <param name="internalLinksBaseUrl">Base URL used to resolve internal links</param>
		public HtmlToPdfElement(float x, float y, string htmlStringToConvert, string htmlStringBaseURL,
                                string internalLinksBaseUrl)
			: this(x, y, AVAILABLE_PDF_WIDTH_POINTS, AUTO_PDF_HEIGHT_POINTS, htmlStringToConvert, htmlStringBaseURL,
                    internalLinksBaseUrl, DEFAULT_HTML_VIEWER_WIDTH_PX, AUTO_HTML_VIEWER_HEIGHT_PX)
		{
		}


		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from a URL with 
		/// specified dimensions and placement
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="urlToConvert">URL to convert</param>
		public HtmlToPdfElement(float x, float y, string urlToConvert)
			: this(x, y, AVAILABLE_PDF_WIDTH_POINTS, AUTO_PDF_HEIGHT_POINTS, urlToConvert, DEFAULT_HTML_VIEWER_WIDTH_PX, 
                AUTO_HTML_VIEWER_HEIGHT_PX)
		{
		}
			
			
		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from an HTML string.
		/// Relative URLs within the HTML string are resolved using htmlStringBaseUrl 
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="width">The width of the HTML element bounding box</param>
		/// <param name="htmlStringToConvert">HTML string to convert</param>
		/// <param name="htmlStringBaseURL">The root of the relative URLs in the HTML string bounding box. Can be empty if no relative URLs are used within the HTML string</param>
		public HtmlToPdfElement(float x, float y, float width, string htmlStringToConvert, string htmlStringBaseURL)
			: this(x, y, width, htmlStringToConvert, htmlStringBaseURL, htmlStringBaseURL)
		{
		}
		
		
		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from an HTML string.
		/// Relative URLs within the HTML string are resolved using htmlStringBaseUrl 
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="width">The width of the HTML element bounding box</param>
		/// <param name="htmlStringToConvert">HTML string to convert</param>
		/// <param name="htmlStringBaseURL">The root of the relative URLs in the HTML string bounding box. Can be empty if no relative URLs are used within the HTML string</param>
		/// <param name="internalLinksBaseUrl">Base URL used to resolve internal links</param>
		public HtmlToPdfElement(float x, float y, float width, string htmlStringToConvert, string htmlStringBaseURL, string internalLinksBaseUrl)
			: this(x, y, width, AUTO_PDF_HEIGHT_POINTS, htmlStringToConvert, htmlStringBaseURL, internalLinksBaseUrl,
                    DEFAULT_HTML_VIEWER_WIDTH_PX, AUTO_HTML_VIEWER_HEIGHT_PX)
		{
		}


		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from a URL with 
		/// specified dimensions and placement
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="width">The width of the HTML element bounding box</param>
		/// <param name="urlToConvert">URL to convert</param>
		public HtmlToPdfElement(float x, float y, float width, string urlToConvert)
			: this(x, y, width, AUTO_PDF_HEIGHT_POINTS, urlToConvert, DEFAULT_HTML_VIEWER_WIDTH_PX, 
                AUTO_HTML_VIEWER_HEIGHT_PX)
		{
		}
				
		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from an HTML string.
		/// Relative URLs within the HTML string are resolved using htmlStringBaseUrl 
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="width">The width of the HTML element bounding box</param>
		/// <param name="height">The height of the HTML element bounding box</param>
		/// <param name="htmlStringToConvert">HTML string to convert</param>
		/// <param name="htmlStringBaseURL">The root of the relative URLs in the HTML string bounding box. Can be empty if no relative URLs are used within the HTML string</param>
		public HtmlToPdfElement(float x, float y, float width, float height, 
                                string htmlStringToConvert, string htmlStringBaseURL)
			: this(x, y, width, height, htmlStringToConvert, htmlStringBaseURL, htmlStringBaseURL)
		{
		}
		
		
		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from an HTML string.
		/// Relative URLs within the HTML string are resolved using htmlStringBaseUrl 
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="width">The width of the HTML element bounding box</param>
		/// <param name="height">The height of the HTML element bounding box</param>
		/// <param name="htmlStringToConvert">HTML string to convert</param>
		/// <param name="htmlStringBaseURL">The root of the relative URLs in the HTML string bounding box. Can be empty if no relative URLs are used within the HTML string</param>
		/// <param name="internalLinksBaseUrl">Base URL used to resolve internal links</param>
		public HtmlToPdfElement(float x, float y, float width, float height, string htmlStringToConvert,
                                string htmlStringBaseURL, string internalLinksBaseUrl)
			: this(x, y, width, height, htmlStringToConvert, htmlStringBaseURL, internalLinksBaseUrl,
                    DEFAULT_HTML_VIEWER_WIDTH_PX, AUTO_HTML_VIEWER_HEIGHT_PX)
		{
		}


		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from a URL with 
		/// specified dimensions and placement
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="width">The width of the HTML element bounding box</param>
		/// <param name="height">The height of the HTML element bounding box</param>
		/// <param name="urlToConvert">URL to convert</param>
		public HtmlToPdfElement(float x, float y, float width, float height, string urlToConvert)
			: this(x, y, width, height, urlToConvert, DEFAULT_HTML_VIEWER_WIDTH_PX, AUTO_HTML_VIEWER_HEIGHT_PX)
		{
		}
				
		
		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from an HTML string.
		/// Relative URLs within the HTML string are resolved using htmlStringBaseUrl 
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="width">The width of the HTML element bounding box</param>
		/// <param name="htmlStringToConvert">HTML string to convert</param>
		/// <param name="htmlStringBaseURL">The root of the relative URLs in the HTML string bounding box. Can be empty if no relative URLs are used within the HTML string</param>
		/// <param name="htmlViewerWidth">The width of the HTML viewer in pixels</param>
		public HtmlToPdfElement(float x, float y, float width, string htmlStringToConvert, 
                                string htmlStringBaseURL, int htmlViewerWidth)
			: this(x, y, width, htmlStringToConvert, htmlStringBaseURL, htmlStringBaseURL, htmlViewerWidth)
		{
		}
		
		
		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from an HTML string.
		/// Relative URLs within the HTML string are resolved using htmlStringBaseUrl 
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="width">The width of the HTML element bounding box</param>
		/// <param name="htmlStringToConvert">HTML string to convert</param>
		/// <param name="htmlStringBaseURL">The root of the relative URLs in the HTML string bounding box. Can be empty if no relative URLs are used within the HTML string</param>
		/// <param name="internalLinksBaseUrl">Base URL used to resolve internal links</param>
		/// <param name="htmlViewerWidth">The width of the HTML viewer in pixels</param>
		public HtmlToPdfElement(float x, float y, float width, string htmlStringToConvert, string htmlStringBaseURL, string internalLinksBaseUrl,
						int htmlViewerWidth)
			: this(x, y, width, AUTO_PDF_HEIGHT_POINTS, htmlStringToConvert, htmlStringBaseURL, internalLinksBaseUrl,
                        htmlViewerWidth, AUTO_HTML_VIEWER_HEIGHT_PX)
		{
		}


		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from a URL with 
		/// specified dimensions and placement.
		/// </summary>
        /// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
        /// <param name="width">The width of the HTML element bounding box</param>
        /// <param name="urlToConvert">The URL to convert to PDF</param>
        /// <param name="htmlViewerWidth">The width of the HTML viewer in pixels</param>
		public HtmlToPdfElement(float x, float y, float width, string urlToConvert, int htmlViewerWidth)
            : this(x, y, width, AUTO_PDF_HEIGHT_POINTS, urlToConvert, htmlViewerWidth, AUTO_HTML_VIEWER_HEIGHT_PX)
		{
		}
		
		
		/// <summary>
		/// Initializes an HtmlToPdfElement that has content obtained from an HTML string.
		/// Relative URLs within the HTML string are resolved using htmlStringBaseUrl 
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
		/// <param name="width">The width of the HTML element bounding box</param>
		/// <param name="height">The height of the HTML element bounding box</param>
		/// <param name="htmlStringToConvert">HTML string to convert</param>
		/// <param name="htmlStringBaseURL">The root of the relative URLs in the HTML string bounding box. Can be empty if no relative URLs are used within the HTML string</param>
		/// <param name="htmlViewerWidth">The width of the HTML viewer in pixels</param>
		/// <param name="htmlViewerHeight">The height of the HTML viewer in pixels or AUTO_HTML_HEIGHT to compute the height of the HTML viewer based on the height of the PDF element bounding box</param>
		public HtmlToPdfElement(float x, float y, float width, float height, string htmlStringToConvert, 
                                string htmlStringBaseURL, int htmlViewerWidth, int htmlViewerHeight)
            : this(x, y, width, height, htmlStringToConvert, htmlStringBaseURL, htmlStringBaseURL,
                     htmlViewerWidth, htmlViewerHeight)
		{
		}


        /// <summary>
        /// Initializes an HtmlToPdfElement that has content obtained from a URL with 
        /// specified dimensions and placement.
        /// </summary>
        /// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
        /// <param name="width">The width of the HTML element bounding box</param>
        /// <param name="height">The height of the HTML element bounding box</param>
        /// <param name="urlToConvert">The URL to convert to PDF</param>
        /// <param name="htmlViewerWidth">The width of the HTML viewer in pixels</param>
        /// <param name="htmlViewerHeight">The height of the HTML viewer in pixels or AUTO_HTML_HEIGHT to compute the height of the HTML viewer based on the height of the PDF element bounding box</param>
        public HtmlToPdfElement(float x, float y, float width, float height, string urlToConvert,
                                int htmlViewerWidth, int htmlViewerHeight)
            : this(x, y, width, height, urlToConvert, htmlViewerWidth, htmlViewerHeight, null)
        {
        }

        /// <summary>
        /// Initializes an HtmlToPdfElement that has content obtained from an HTML string.
        /// Relative URLs within the HTML string are resolved using htmlStringBaseUrl 
        /// </summary>
        /// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
        /// <param name="width">The width of the HTML element bounding box</param>
        /// <param name="height">The height of the HTML element bounding box</param>
        /// <param name="htmlStringToConvert">HTML string to convert</param>
        /// <param name="htmlStringBaseURL">The root of the relative URLs in the HTML string bounding box. Can be empty if no relative URLs are used within the HTML string</param>
        /// <param name="internalLinksBaseUrl">Base URL used to resolve internal links</param>
        /// <param name="htmlViewerWidth">The width of the HTML viewer in pixels</param>
        /// <param name="htmlViewerHeight">The height of the HTML viewer in pixels or AUTO_HTML_HEIGHT to compute the height of the HTML viewer based on the height of the PDF element bounding box</param>
		public HtmlToPdfElement(float x, float y, float width, float height, 
                                string htmlStringToConvert, string htmlStringBaseURL, string internalLinksBaseUrl,
                                int htmlViewerWidth, int htmlViewerHeight)
		{
            authenticationOptions = new AuthenticationOptions();
            impersonationOptions = new ImpersonationOptions();

			this.htmlViewerWidth = htmlViewerWidth;
			this.htmlViewerHeight = htmlViewerHeight;			
			
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;

			useUrl = false;
			this._HtmlString = htmlStringToConvert;
			this._HtmlStringBaseURL = htmlStringBaseURL;
            this._InternalLinksBaseURL = internalLinksBaseUrl;
		}


        /// <summary>
        /// Initializes an HtmlToPdfelement that has content obtained from a URL with 
        /// specified dimensions and placement.
        /// </summary>
        /// <param name="x">The x-coordinate of the upper-left corner of the HTML element bounding box</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the HTML element bounding box</param>
        /// <param name="width">The width of the HTML element bounding box</param>
        /// <param name="height">The height of the HTML element bounding box</param>
        /// <param name="urlToConvert">The URL to convert to PDF</param>
        /// <param name="htmlViewerWidth">The width of the HTML viewer in pixels</param>
        /// <param name="htmlViewerHeight">The height of the HTML viewer in pixels or AUTO_HTML_HEIGHT to compute the height of the HTML viewer based on the height of the PDF element bounding box</param>
        /// <param name="internalLinksBaseUrl">Base URL used to resolve internal links</param>
        public HtmlToPdfElement(float x, float y, float width, float height, string urlToConvert,
                                int htmlViewerWidth, int htmlViewerHeight, string internalLinksBaseUrl)
        {
            authenticationOptions = new AuthenticationOptions();
            impersonationOptions = new ImpersonationOptions();

            this.htmlViewerWidth = htmlViewerWidth;
            this.htmlViewerHeight = htmlViewerHeight;
			
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;			
			
			this.useUrl = true;
			this._Url = urlToConvert;
            this._InternalLinksBaseURL = internalLinksBaseUrl;
       }
		
		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the width of the HTML viewer in pixels
		/// </summary>
		public int HtmlViewerWidth
        {
            get { return htmlViewerWidth; }
            set { htmlViewerWidth = value; }
        }


		/// <summary>
		/// Gets or sets the height of the HTML viewer in pixels or AUTO_HTML_HEIGHT to compute the height 
		/// of the HTML viewer based on the height of the PDF element bounding box
		/// </summary>
        public int HtmlViewerHeight
        {
            get { return htmlViewerHeight; }
            set { htmlViewerHeight = value; }
        }


		/// <summary>
		/// Gets or sets the navigator.userAgent String that qualifies the current agent. This is the value that should 
		/// be sent in User-Agent HTTP request headers when loading webpage urls or resources
		/// </summary>
		public string NavigatorUserAgent
        {
            get { return navigatorUserAgent; }
            set { navigatorUserAgent = value; }
        }


		/// <summary>
		/// Gets or sets the HTML viewer zoom level in percents
		/// </summary>
		public int HtmlViewerZoom
        {
            get { return htmlViewerZoom; }
            set { htmlViewerZoom = value; }
        }

		
		/// <summary>
		/// Gets the URL used in conversion to PDF or null if the source is an HTML string
		/// </summary>
		public string Url
		{
			get 
			{
				if (useUrl == true)
					return this._Url;
				else
					return null;
			}
			set
			{
				this._Url = value;
				useUrl = true;
			}
		}
		
		
		/// <summary>
		/// Gets the HTML string used in conversion to PDF or null if the source is an URL
		/// </summary>
        public virtual string Html
		{
			get 
			{
				if (useUrl == true)
					return null;
				else
					return this._HtmlString;
			}
			set
			{
				this._HtmlString = value;
				useUrl = false;
			}
		}

		
		/// <summary>
		/// Gets or sets the root of the relative URLs in the HTML string bounding box
		/// </summary>
		public string BaseUrl
        {
            get { return _HtmlStringBaseURL; }
            set { _HtmlStringBaseURL = value; }
        }
		
		
        /// <summary>
		/// Gets or sets the x-coordinate of the upper-left corner of the HTML element bounding box
		/// </summary>
		public float X
        {
            get { return x; }
            set { x = value; }
        }


		/// <summary>
		/// Gets or sets the y-coordinate of the upper-left corner of the HTML element bounding box
		/// </summary>
		public float Y
        {
            get { return y; }
            set { y = value; }
        }


		/// <summary>
		/// Gets or sets the width of the HTML element bounding box
		/// </summary>
		public float Width
        {
            get { return width; }
            set { width = value; }
        }


		/// <summary>
		/// Gets or sets the height of the HTML element bounding box
		/// </summary>
		public float Height
        {
            get { return height; }
            set { height = value; }
        }


		/// <summary>
		/// Gets or sets the top spacing in points
		/// </summary>
		public float TopSpacing
        {
            get { return topSpacing; }
            set { topSpacing = value; }
        }


		/// <summary>
		/// Gets or sets the bottom spacing in points
		/// </summary>
		public float BottomSpacing
        {
            get { return bottomSpacing; }
            set { bottomSpacing = value; }
        }


		/// <summary>
		/// If this parameter is set to true then the HTML is clipped to the size of the
		/// ClientRectangle of the renderer, if it is set to false the HTML is stretched (or shrinked) to the size
		/// of the ClientRectangle of the renderer.
		/// </summary>
		public bool ClipHtmlView
        {
            get { return clipHtmlView; }
            set { clipHtmlView = value; }
        }


		/// <summary>
		/// Gets or sets if the component attempts to avoid to break
		/// the text lines between PDF pages.
		/// </summary>
		public bool AvoidTextBreak
        {
            get { return avoidTextBreak; }
            set { avoidTextBreak = value; }
        }


		/// <summary>
		/// Gets or sets if the component attempts to avoid to break
		/// the images between PDF pages.
		/// </summary>
		public bool AvoidImageBreak
        {
            get { return avoidImageBreak; }
            set { avoidImageBreak = value; }
        }


		/// <summary>
		///  Gets or sets an array of HTML element CSS selectors for HTML elements that should avoid break 
		///  between pages. For example ["p","textarea","h1","h2"]
		/// </summary>
		public string[] AvoidHtmlElementsBreakSelectors
        {
            get { return avoidHtmlElementsBreakSelectors; }
            set { avoidHtmlElementsBreakSelectors = value; }
        }


		/// <summary>
		///  Gets or sets an array of HTML element CSS selectors for HTML elements where a page break should occur 
		///  before the HTML element. For example to insert a page break before the "div" with id "page2" and before
		///  the "textarea" specify ["#page2", "textarea"].
		/// </summary>
		public string[] PageBreakBeforeHtmlElementsSelectors
        {
            get { return pageBreakBeforeHtmlElementsSelectors; }
            set { pageBreakBeforeHtmlElementsSelectors = value; }
        }


		/// <summary>
		///  Gets or sets an array of HTML element CSS selectors for HTML elements where a page break should occur 
		///  after the HTML element. For example to insert a page break after the "div" with id "page2" and after
		///  the "textarea" specify ["#page2", "textarea"].
		/// </summary>
		public string[] PageBreakAfterHtmlElementsSelectors
        {
            get { return pageBreakAfterHtmlElementsSelectors; }
            set { pageBreakAfterHtmlElementsSelectors = value; }
        }


		/// <summary>
		/// Gets or sets if the component scales down the HTML to fit the width of the PDF page if it is 
		/// larger.
		/// </summary>
		public bool FitWidth
        {
            get { return fitWidth; }
            set { fitWidth = value; }
        }


		/// <summary>
		/// Gets or sets if the component scales down the HTML to fit the height of the PDF page if it is 
		/// larger.
		/// </summary>
		public bool FitHeight 
        {
            get { return fitHeight; }
            set { fitHeight = value; }
        }


		/// <summary>
		/// Gets or sets if the component scales up (stretches) the HTML to fit the width/height of the PDF page
		/// if it is smaller.
		/// </summary>
		public bool StretchToFit
        {
            get { return stretchToFit; }
            set { stretchToFit = value; }
        }


		/// <summary>
		/// Gets or sets if the clickable links from the HTML markup are converted as a clickable links or are
		/// drawn only as simple text
		/// </summary>
		public bool LiveUrlsEnabled
        {
            get { return liveUrlsEnabled; }
            set { liveUrlsEnabled = value; }
        }


		/// <summary>
		/// Gets or sets if the elements with visibility CSS property set to hidden from the HTML markup are
		/// converted as interactive PDF document elements (they are in the pdf document but are not visible)
		/// or are converted to their actual HTML visibility state in which they are not visible and have no size in the PDF document
		/// </summary>
		public bool InteractiveHiddenElements
        {
            get { return interactiveHiddenElements; }
            set { interactiveHiddenElements = value; }
        }


		/// <summary>
		/// Gets or sets if the links to DOM elements with matching name or id are converted to live links
		/// in the PDF document
		/// </summary>
		public bool InternalLinksEnabled
        {
            get { return internalLinksEnabled; }
            set { internalLinksEnabled = value; }
        }


		/// <summary>
		/// Gets or sets if the client side JavaScript is executed during conversion to a PDF document
		/// </summary>
		public bool JavaScriptEnabled
        {
            get { return javaScriptEnabled; }
            set { javaScriptEnabled = value; }
        }


		/// <summary>
		/// If this property is set to false the 3D CSS transformations are avoided (converted to 2D transformation).
		/// Gets or sets weather 3D CSS transformations are applied or not to the HTML element
		/// </summary>
		public bool Enable3DTransformations
        {
            get { return enable3DTransformations; }
            set { enable3DTransformations = value; }
        }


		/// <summary>
		/// Gets or sets weather WebGL JavaScript library is enabled or not
		/// </summary>
		public bool EnableWebGL
        {
            get { return enableWebGL; }
            set { enableWebGL = value; }
        }


		/// <summary>
		/// Gets or sets if the browser should be run with hardware accelerated 2D canvas
		/// </summary>
		public bool EnableAccelerated2DCanvas
        {
            get { return enableAccelerated2DCanvas; }
            set { enableAccelerated2DCanvas = value; }
        }


		/// <summary>
		/// Gets or sets if the local persistent storage (Data Storage, Application Cache, Databases
		/// , Local Storage) is enabled or not
		/// </summary>
		public bool EnablePersistentStorage
        {
            get { return enablePersistentStorage; }
            set { enablePersistentStorage = value; }
        }


		/// <summary>
		/// Gets or sets weather it is allowed the access local files from the current webpage in the component
		///  or not
		/// </summary>
		public bool LocalFilesAccessEnabled
        {
            get { return localFilesAccessEnabled; }
            set { localFilesAccessEnabled = value; }
        }


		/// <summary>
		/// Gets or sets if the PDF document is paginated or is in single page mode
		/// </summary>
		public bool Paginate
        {
            get { return paginate; }
            set { paginate = value; }
        }

        /// <summary>
        /// Gets or sets weather embedding fonts in the PDF is enabled or disabled
        /// </summary>
        public bool EmbedFonts
		{
			get {return embedFonts;}
			set {embedFonts = value;}
		}


		/// <summary>
		/// Gets the HTTP POST fields
		/// </summary>
		public System.Collections.Specialized.NameValueCollection HttpPostFields
		{
			get { return httpPostFields; }
		}


		/// <summary>
		/// Gets or sets the media type used when converting the HTML
		/// </summary>
		public string MediaType
		{
			get { return mediaType; }
			set { mediaType = value;}
		}


		/// <summary>
		/// Gets or sets weather the SVG web fonts are enabled or not
		/// </summary>
		public bool SvgFontsEnabled
		{
			get { return this.svgWebFontsEnabled; }
			set { this.svgWebFontsEnabled = value; }
		}


		/// <summary>
		/// Gets or sets weather the Web fonts @font-face CSS3 rule declarations are enabled or not
		/// </summary>
		public bool WebFontsEnabled
		{
			get { return this.webFontsEnabled; }
			set { this.webFontsEnabled = value; }
		}


		/// <summary>
		/// Gets or sets weather the HTTP 2.0 protocol support in the internal browser used for HTML to PDF conversions
		/// </summary>
		public bool EnableHttp2
		{
			get { return this.enableHttp2; }
			set { this.enableHttp2 = value; }
		}


		/// <summary>
		/// Gets or sets weather the Type 1 fonts are enabled or not
		/// </summary>
		public bool PostScriptFontsEnabled
		{
			get { return this.postScriptFontsEnabled; }
			set { this.postScriptFontsEnabled = value; }
		}


		/// <summary>
		/// Gets or sets weather the client scripts can access the HTML to PDF extensions API such as the Prerender
		/// function or not
		/// </summary>
		public bool ExtensionsEnabled
		{
			get { return this.extensionsEnabled; }
			set { this.extensionsEnabled = value; }
		}


		/// <summary>
		/// Gets or sets weather all resources such as linked CSS, JS and images are downloaded or not
		/// </summary>
		public bool DownloadAllResources
		{
			get { return this.downloadAllResources; }
			set { this.downloadAllResources = value; }
		}


		/// <summary>
		/// Gets or sets if the print HTML content and JavaScript prerendering detection is active when the JavaScript
		/// functions that render the important HTML content are executed
		/// </summary>
		public bool PrerenderEnabled
		{
			get { return this.prerenderEnabled; }
			set { this.prerenderEnabled = value; }
		}


		/// <summary>
		/// Gets or sets if the slow executing JavaScript functions are interrupted or not
		/// </summary>
		public bool InterruptSlowJavaScript
		{
			get { return this.interruptSlowJavaScriptEnabled; }
			set { this.interruptSlowJavaScriptEnabled = value; }
		}


		/// <summary>
		/// Gets or sets the HTML elements selectors for HTML elements that are hidden HTML elements that should be 
		/// ignored when rendered to the PDF such as ajax overlay divs
		/// </summary>
		public string[] HiddenHtmlElementsSelectors
		{
			get { return hiddenHtmlElementsSelectors; }
			set { hiddenHtmlElementsSelectors = value; }
		}


		/// <summary>
		/// Gets or sets the HTML element CSS selector for the HTML element that should be rendered
		/// </summary>
		public string RenderedHtmlElementSelector 
        {
            get { return renderedHtmlElementSelector; }
            set { renderedHtmlElementSelector = value; }
        }


		/// <summary>
		/// Gets or sets the maximum height of the HTML viewer in pixels
		/// </summary>
		public int MaxHtmlViewerHeight 
        {
            get { return maxHtmlViewerHeight; }
            set { maxHtmlViewerHeight = value; }
        }


		/// <summary>
		/// Gets or sets the minimum height of the HTML viewer in pixels
		/// </summary>
		public int MinHtmlViewerHeight
		{
			get { return minHtmlViewerHeight; }
			set { minHtmlViewerHeight = value; }
		}


		/// <summary>
		/// Gets or sets the initial height of the HTML viewer in pixels
		/// </summary>
		public int InitialHtmlViewerHeight
		{
			get { return initialHtmlViewerHeight; }
			set { initialHtmlViewerHeight = value; }
		}


		/// <summary>
		/// Gets or sets the default HTML encoding of the input HTML string
		/// </summary>
		public string DefaultHtmlEncoding
		{
			get { return defaultHtmlEncoding; }
			set { defaultHtmlEncoding = value; }
		}


		/// <summary>
		/// Gets or sets the image part size that is rastered and sent to the renderer
		/// </summary>
		public int ImagePartSize
		{
			get { return imagePartSize; }
			set { imagePartSize = value; }
		}


		/// <summary>
		/// Gets or sets the triggering mode for HTML to PDF conversion
		/// </summary>
		public TriggeringMode TriggeringMode
		{
			get { return triggeringMode; }
			set { triggeringMode = value; }
		}


		/// <summary>
		/// Gets or sets the delay before HTML to PDF conversion (for AJAX sites, etc). 
		/// A positive delay switches the triggering mode to manual
		/// </summary>
		public int ConversionDelay
		{
			get { return conversionDelay; }
			set
			{
				conversionDelay = value;
				this.TriggeringMode = conversionDelay > 0 ? TriggeringMode.Manual : TriggeringMode.Auto;
			}
		}


		/// <summary>
		/// Gets or sets the conversion delay used in manual triggering mode
		/// </summary>
		public int ManualTriggeringConversionDelay
		{
			get { return manualTriggeringConversionDelay; }
			set { manualTriggeringConversionDelay = value; }
		}


		/// <summary>
		/// Gets or sets the browser timeout for page loads when converting HTML to PDF
		/// </summary>
		public int NavigationTimeout
		{
			get { return navigationTimeout; }
			set { navigationTimeout = value; }
		}


		/// <summary>
		/// Gets the HTTP request headers that are sent when converting URLs to PDF
		/// </summary>
		public System.Collections.Specialized.NameValueCollection HttpRequestHeaders
		{
			get { return httpRequestHeaders; }
		}


		/// <summary>
		/// Gets or sets whether the HTTP request headers are persistent and are applied when the new pages are
		/// loaded in the browser
		/// </summary>
		public bool PersistentHttpRequestHeaders
		{
			get { return persistentHttpRequestHeaders; }
			set { persistentHttpRequestHeaders = value;}
		}


		/// <summary>
		/// Gets the HTTP request cookies that are sent when converting URLs to PDF
		/// </summary>
		public System.Collections.Specialized.NameValueCollection HttpRequestCookies
		{
			get { return httpRequestCookies; }
		}


		/// <summary>
		/// Gets or sets if the XP supplimental languages glyphs are allowed to be converted or not
		/// </summary>
		public bool XPSupplementalLanguages
		{
			get { return this.xpSupplementalLanguages; }
			set { this.xpSupplementalLanguages = value; }
		}


		/// <summary>
		/// Gets or sets if the tiled HTML to PDF conversion is enabled
		/// </summary>
		public bool TiledRenderingEnabled
		{
			get { return this.tiledRenderingEnabled; }
			set { this.tiledRenderingEnabled = value; }
		}


		/// <summary>
		/// Gets or sets if the new PDF document pages are added to the PDF document when they are rendered
		/// instead on rendering pages at the end of the conversion process
		/// </summary>
		public bool InsertNewPagesEnabled
		{
			get { return insertNewPagesEnabled; }
			set
			{
				insertNewPagesEnabled = value;
			}
		}


		/// <summary>
		/// Gets or sets if superior graphics quality is enabled or disabled for PDF vector images (SVG +
		/// HTML5 Canvas). For optimal quality superior graphics quality should be enabled
		/// </summary>
		public bool EnhancedGraphicsQuality
		{
			get { return enhancedGraphicsQuality; }
			set { enhancedGraphicsQuality = value; }
		}


		/// <summary>
		/// Gets or sets whether the transparency of transparent HTML elements and images is applied or not
		/// </summary>
		public bool TransparentImagesEnabled
		{
			get { return transparentImagesEnabled; }
			set { transparentImagesEnabled = value; }
		}


		/// <summary>
		/// Gets or sets whether the raster images that are included in the HTML page are scaled or not
		/// to fill their container if they are set to use %
		/// </summary>
		public bool ImagesScalingEnabled
		{
			get { return imagesScalingEnabled; }
			set { imagesScalingEnabled = value; }
		}


		/// <summary>
		/// Gets or sets if elements that have small (approximately 0 height) size are checked to be really
		/// small or they contain floated elements 
		/// </summary>
		public bool NoSizeElementsEnabled
		{
			get { return this.noSizeElementsEnabled; }
			set { this.noSizeElementsEnabled = value; }
		}


		/// <summary>
		/// Gets or sets if Table Header row is repeated at the top of new PDF pages for HTML tables that are split
		/// across more than one PDF page
		/// </summary>
		public bool TableHeaderRepeatEnabled
		{
			get { return this.tableHeaderRepeatEnabled; }
			set { this.tableHeaderRepeatEnabled = value; }
		}


		/// <summary>
		/// Gets or sets if Table footer row is repeated at the bottom of new PDF pages for HTML tables that are split
		/// across more than one PDF page
		/// </summary>
		public bool TableFooterRepeatEnabled
		{
			get { return this.tableFooterRepeatEnabled; }
			set { this.tableFooterRepeatEnabled = value; }
		}

		/// <summary>
		/// Gets or sets if the PDF table header rows (thead) are stacked when the table is split across
		/// multiple PDF pages. 
		/// </summary>
		public bool StackRepeatedTableHeaders
		{
			get { return this.stackTableHeaders; }
			set { this.stackTableHeaders = value; }
		}

		/// <summary>
		/// Gets or sets if the PDF table footer rows (tfoot) are stacked when the table is split across
		/// multiple PDF pages
		/// </summary>
		public bool StackRepeatedTableFooters
		{
			get { return this.stackTableFooters; }
			set { this.stackTableFooters = value; }
		}


		/// <summary>
		/// Sets the name of the internal file passed to the HTML to image converter
		/// </summary>
		public string TalviRaFileName
		{
			set
			{
				this.talviRaFileName = value;
			}
		}


		/// <summary>
		/// Returns the proxy options
		/// </summary>
		public ProxyOptions ProxyOptions
		{
			get { return proxyOptions; }
		}


		/// <summary>
		/// Gets the authentication options
		/// </summary>
		public AuthenticationOptions AuthenticationOptions
		{
			get { return authenticationOptions; }
		}


		/// <summary>
		/// Gets the impersonation options
		/// </summary>
		public ImpersonationOptions ImpersonationOptions
		{
			get { return impersonationOptions; }
		}

		
		/// <summary>
		/// Gets the PDF bookmark options
		/// </summary>
		public PdfBookmarkOptions PdfBookmarkOptions
		{
			get { return this.pdfBookmarkOptions; }
		}


		/// <summary>
		/// Gets or sets if the table of contents is generated
		/// </summary>
		public bool TableOfContentsEnabled
		{
			get { return this.tableOfContentsEnabled; }
			set { this.tableOfContentsEnabled = value; }
		}

		
		/// <summary>
		///  Gets the PDF form options
		/// </summary>
		public PdfFormOptions PdfFormOptions
		{
			get { return this.pdfFormOptions; }
		}


		/// <summary>
		///  Gets the HTML elements mapping options
		/// </summary>
		public HtmlElementsMappingOptions HtmlElementsMappingOptions
		{
			get { return this.htmlElementsMappingOptions; }
		}


		/// <summary>
		/// Gets the list of rectangle computed for each rendered PDF page
		/// </summary>
		public System.Drawing.RectangleF [] RenderedPagesRectangles
		{
			get { return renderedPagesRectangles; }
		}


		/// <summary>
		/// Retrives information about the HTML document such as Title, Keywords, Description,
		/// Subject, Author
		/// </summary>
		public HtmlDocumentInfo HtmlDocumentInfo
		{
			get { return htmlDocumentInfo; }
		}


		#endregion

		#region Internal HtmlToPdfElement implementation

		#region Private fields

        private bool useUrl = true;

        private float x = 0;
        private float y = 0;
        private float width = AVAILABLE_PDF_WIDTH_POINTS;
        private float height = AUTO_PDF_HEIGHT_POINTS;
        private int htmlViewerWidth = DEFAULT_HTML_VIEWER_WIDTH_PX;
		private int htmlViewerHeight;
		private int htmlViewerZoom = 100;
		private string navigatorUserAgent;
		private int maxHtmlViewerHeight;
		private int minHtmlViewerHeight;
		private int initialHtmlViewerHeight;
		private HtmlElementsMappingOptions htmlElementsMappingOptions = new HtmlElementsMappingOptions();
		private bool enable3DTransformations;
		private bool enableWebGL;
		private bool enableAccelerated2DCanvas = false;
		private bool enablePersistentStorage = false;
		private bool enhancedGraphicsQuality = true;
		private int manualTriggeringConversionDelay;
		private System.Collections.Specialized.NameValueCollection httpRequestHeaders = new System.Collections.Specialized.NameValueCollection();
		private bool persistentHttpRequestHeaders = true;
		private System.Collections.Specialized.NameValueCollection httpRequestCookies = new System.Collections.Specialized.NameValueCollection();
		private System.Collections.Specialized.NameValueCollection httpPostFields = new System.Collections.Specialized.NameValueCollection();
		private ProxyOptions proxyOptions = new ProxyOptions();
		private PdfFormOptions pdfFormOptions = new PdfFormOptions();
		private bool postScriptFontsEnabled = true;
		private bool tiledRenderingEnabled = true;
		private bool insertNewPagesEnabled;
		private bool javaScriptEnabled = true;
		private PdfBookmarkOptions pdfBookmarkOptions = new PdfBookmarkOptions();
		private bool tableOfContentsEnabled = true;
		private bool paginate = true;
		private bool liveUrlsEnabled = true;
		private bool interactiveHiddenElements = false;
		private bool localFilesAccessEnabled = true;
		private bool embedFonts = true;
		private bool internalLinksEnabled = true;
		private bool xpSupplementalLanguages = false;
		private bool transparentImagesEnabled = true;
		private bool imagesScalingEnabled;
		private bool noSizeElementsEnabled;
		private bool tableHeaderRepeatEnabled = true;
		private bool tableFooterRepeatEnabled = true;
		private bool stackTableHeaders = true;
		private bool stackTableFooters = true;

		private bool fitWidth = true;
		private bool fitHeight = false;
		private bool stretchToFit = false;

		private bool avoidTextBreak = true;
		private bool avoidImageBreak;

		private string[] avoidHtmlElementsBreakSelectors = null;

		private string[] pageBreakBeforeHtmlElementsSelectors = null;
		private string[] pageBreakAfterHtmlElementsSelectors = null;

		private float topSpacing = 0;
		private float bottomSpacing = 0;
		private bool clipHtmlView;
		private string defaultHtmlEncoding = string.Empty;
		private int imagePartSize = 32000;
		private string[] hiddenHtmlElementsSelectors = null;
		private string renderedHtmlElementSelector = null;
		private bool extensionsEnabled;
		private bool downloadAllResources;
		private bool prerenderEnabled;
		private bool interruptSlowJavaScriptEnabled;
		private string mediaType = null;
		private bool svgWebFontsEnabled;
		private bool webFontsEnabled = true;
		private bool enableHttp2;
		private HtmlDocumentInfo htmlDocumentInfo;

		private string _HtmlString;
		private string _HtmlStringBaseURL;
		private string _Url;
        private string _InternalLinksBaseURL;

		internal bool skipPagination;

		private string talviRaFileName = null;

		private TriggeringMode triggeringMode;

		private int conversionDelay = 0;

		private int navigationTimeout = 60;

		private ImpersonationOptions impersonationOptions;

		private AuthenticationOptions authenticationOptions;

		// callback delegate
		private PrepareRenderPdfPageDelegate prepareRenderPdfPageDelegate = null;
		private BeforeRenderPdfPageDelegate beforeRenderPdfPageDelegate = null;
		private AfterRenderPdfPageDelegate afterRenderPdfPageDelegate = null;
		private NavigationCompletedDelegate navigationCompletedDelegate = null;

		private RectangleF[] renderedPagesRectangles = null;

		#endregion

		/// <summary>
		/// Event fired before the PDF page is going to be dreawn
		/// </summary>
		public event PrepareRenderPdfPageDelegate PrepareRenderPdfPageEvent 
		{
			add
			{
				PrepareRenderPdfPageDelegate dHandlerTmp;
				do
				{
					dHandlerTmp = prepareRenderPdfPageDelegate;
				} while (Interlocked.CompareExchange(ref prepareRenderPdfPageDelegate, Delegate.Combine(dHandlerTmp, value)
						as PrepareRenderPdfPageDelegate, dHandlerTmp) != dHandlerTmp);
			}
			remove
			{
				PrepareRenderPdfPageDelegate dHandlerTmp;
				do
				{
					dHandlerTmp = prepareRenderPdfPageDelegate;
				} while (Interlocked.CompareExchange(ref prepareRenderPdfPageDelegate, Delegate.Remove(dHandlerTmp, value)
						as PrepareRenderPdfPageDelegate, dHandlerTmp) != dHandlerTmp);
			}
		}


		/// <summary>
		/// Event fired before the PDF page is going to be drawn
		/// </summary>
		public event BeforeRenderPdfPageDelegate BeforeRenderPdfPageEvent
		{
			add
			{
				BeforeRenderPdfPageDelegate dHandlerTmp;
				do
				{
					dHandlerTmp = beforeRenderPdfPageDelegate;
				} while (Interlocked.CompareExchange(ref beforeRenderPdfPageDelegate, Delegate.Combine(dHandlerTmp, value)
						as BeforeRenderPdfPageDelegate, dHandlerTmp) != dHandlerTmp);
			}
			remove
			{
				BeforeRenderPdfPageDelegate dHandlerTmp;
				do
				{
					dHandlerTmp = beforeRenderPdfPageDelegate;
				} while (Interlocked.CompareExchange(ref beforeRenderPdfPageDelegate, Delegate.Remove(dHandlerTmp, value)
						as BeforeRenderPdfPageDelegate, dHandlerTmp) != dHandlerTmp);
			}
		}


		/// <summary>
		/// Event fired after the PDF page is drawn
		/// </summary>
		public event AfterRenderPdfPageDelegate AfterRenderPdfPageEvent
		{
			add
			{
				AfterRenderPdfPageDelegate dHandlerTmp;
				do
				{
					dHandlerTmp = afterRenderPdfPageDelegate;
				} while (Interlocked.CompareExchange(ref afterRenderPdfPageDelegate, Delegate.Combine(dHandlerTmp, value)
						as AfterRenderPdfPageDelegate, dHandlerTmp) != dHandlerTmp);
			}
			remove
			{
				AfterRenderPdfPageDelegate dHandlerTmp;
				do
				{
					dHandlerTmp = afterRenderPdfPageDelegate;
				} while (Interlocked.CompareExchange(ref afterRenderPdfPageDelegate, Delegate.Remove(dHandlerTmp, value)
						as AfterRenderPdfPageDelegate, dHandlerTmp) != dHandlerTmp);
			}
		}


		/// <summary>
		/// Event fired after the HTML navigation is completed
		/// </summary>
		public event NavigationCompletedDelegate NavigationCompletedEvent
		{
			add
			{
				NavigationCompletedDelegate dHandlerTmp;
				do
				{
					dHandlerTmp = navigationCompletedDelegate;
				} while (Interlocked.CompareExchange(ref navigationCompletedDelegate, Delegate.Combine(dHandlerTmp, value)
						as NavigationCompletedDelegate, dHandlerTmp) != dHandlerTmp);
			}
			remove
			{
				NavigationCompletedDelegate dHandlerTmp;
				do
				{
					dHandlerTmp = navigationCompletedDelegate;
				} while (Interlocked.CompareExchange(ref navigationCompletedDelegate, Delegate.Remove(dHandlerTmp, value)
						as NavigationCompletedDelegate, dHandlerTmp) != dHandlerTmp);
			}
		}


		// Renders the HTML element in the PDF page
		internal override AddElementResult Render(ElementsRenderer renderer)
		{
			HtmlToImageConverter hti = null;
			int imagesCount = -1;
			RectangleF imagesBoundingRectangle = RectangleF.Empty;
			RectangleF[] renderedRectangles = null;
			Image[] images = null;
			Size[] imageSizes = null;
			PageImage[] pageImages = null;
			Hashtable embeddedFileIdsHashtable = null;
			bool semaphoreWaitFailed = false;
			bool semaphoreRequested = false;

			if (useUrl && this._Url == null)
			{
				throw new HtmlConvertException("HtmlToPdfElement.Url property is not set.");
			}

			if (!useUrl && this._HtmlString == null)
			{
				throw new HtmlConvertException("HtmlToPdfElement.Html property is not set.");
			}

			PdfPage page = null;
			if (renderer is PdfPage)
				page = (PdfPage)renderer;

			IPdfGraphics graphics = renderer.surface;
			IPdfWriterOptions writerOptions = this.Graphics;

			writerOptions.Catalog(new CatalogDictionary());
			writerOptions.Rotation(0);
			writerOptions.Resources(new ShapeCollection());
			writerOptions.Outlines(new DocumentAssembler());
			writerOptions.MaxWidth(-1);
			writerOptions.Bounds(RectangleF.Empty);
			writerOptions.Info(new InfoDictionary());
			writerOptions.Trailer(new TrailerDictionary());
			ApplyGraphicsState(graphics);
			writerOptions.Secured(true);

			writerOptions.Compressed(!this.skipPagination && this.Paginate);
			writerOptions.Visible(true);
			writerOptions.Theme(ColorMode.Rgb);
			writerOptions.ShowBorder(this.AvoidTextBreak);
			writerOptions.ShowToolbar(this.AvoidImageBreak);
			writerOptions.ShowScrollbar(false);
			writerOptions.ShowStatusBar(this.EmbedFonts);
			writerOptions.FitWindow(this.LiveUrlsEnabled);
			writerOptions.CenterWindow(this.InteractiveHiddenElements);
			writerOptions.DisplayTitle(this.HtmlElementsMappingOptions.MapHiddenElements);
			writerOptions.HideMenubar(this.InternalLinksEnabled);
			writerOptions.Scale(0f);
			writerOptions.Width(0f);
			writerOptions.Selectable(true);
			writerOptions.Editable(true);
			writerOptions.Margin(75);
			writerOptions.Padding(100);
			writerOptions.Animated(true);
			writerOptions.Highlighted(true);
			writerOptions.Signed(true);
			writerOptions.Opacity(this.TopSpacing);
			writerOptions.Contrast(this.BottomSpacing);
			writerOptions.Pages(new PageEvents());
			writerOptions.Actions(new PathData());
			writerOptions.Actions().IsVisible = true;
			writerOptions.Actions().IsFilled = true;
			writerOptions.Actions().IsStroked = true;
			writerOptions.Actions().SkipPagination = this.skipPagination;
			writerOptions.Actions().InsertNewPages = this.InsertNewPagesEnabled;
			writerOptions.Readable(this.StackRepeatedTableHeaders);
			writerOptions.Writable(this.StackRepeatedTableFooters);

			hti = new HtmlToImageConverter(this.htmlViewerWidth, this.htmlViewerHeight);
			hti.HtmlViewerZoom = this.htmlViewerZoom;
			hti.NavigatorUserAgent = this.navigatorUserAgent;

            hti.ClipHtmlView = this.ClipHtmlView;

			hti.ConversionDelay = this.conversionDelay;
			hti.ManualTriggeringConversionDelay = this.manualTriggeringConversionDelay;

			hti.NavigationTimeout = this.navigationTimeout;

			hti.SetHttpRequestHeaders(this.httpRequestHeaders);
			hti.PersistentHttpRequestHeaders = this.persistentHttpRequestHeaders;
			hti.SetHttpRequestCookies(this.httpRequestCookies);

			hti.XPSupplementalLanguages = this.xpSupplementalLanguages;

			hti.TalviRaFileName = this.talviRaFileName;

			hti.JavaScriptEnabled = this.JavaScriptEnabled;
			hti.Enable3DTransformations = this.enable3DTransformations;
			hti.EnableWebGL = this.enableWebGL;
			hti.EnableAccelerated2DCanvas = this.enableAccelerated2DCanvas;
			hti.EnablePersistentStorage = this.enablePersistentStorage;
			hti.LocalFilesAccessEnabled = this.localFilesAccessEnabled;

			hti.AuthenticationOptions.Username = this.authenticationOptions.Username;
			hti.AuthenticationOptions.Password = this.authenticationOptions.Password;
			hti.AuthenticationOptions.UseDefaultCredentials = this.authenticationOptions.UseDefaultCredentials;

			hti.ImpersonationOptions.CurrentUserImpersonation = this.impersonationOptions.CurrentUserImpersonation;
			hti.ImpersonationOptions.Username = this.impersonationOptions.Username;
			hti.ImpersonationOptions.Domain = this.impersonationOptions.Domain;
			hti.ImpersonationOptions.Password = this.impersonationOptions.Password;
			hti.ImpersonationOptions.LogonMode = this.impersonationOptions.LogonMode;

			hti.PdfBookmarkOptions = this.pdfBookmarkOptions;

			if (page != null && this.tableOfContentsEnabled) // if drawing on a PdfPage
			{
				hti.TableOfContentsOptions = (TableOfContentsOptions)page.Document.TableOfContents;
			}

			hti.HtmlElementsMappingOptions = this.htmlElementsMappingOptions;

			hti.ProxyOptions.Type = this.proxyOptions.Type;
			hti.ProxyOptions.HostName = this.proxyOptions.HostName;
			hti.ProxyOptions.PortNumber = this.proxyOptions.PortNumber;
			hti.ProxyOptions.Username = this.proxyOptions.Username;
			hti.ProxyOptions.Password = this.proxyOptions.Password;
			hti.ProxyOptions.BypassedHosts = this.proxyOptions.BypassedHosts;

			hti.TriggeringMode = this.TriggeringMode;

			hti.MaxHtmlViewerHeight = this.MaxHtmlViewerHeight;
			hti.MinHtmlViewerHeight = this.MinHtmlViewerHeight;
			hti.InitialHtmlViewerHeight = this.InitialHtmlViewerHeight;

			hti.DefaultHtmlEncoding = this.DefaultHtmlEncoding;

			hti.ImagePartSize = this.ImagePartSize;

			hti.RenderedHtmlElementSelector = this.RenderedHtmlElementSelector;

			hti.HiddenHtmlElementsSelectors = this.HiddenHtmlElementsSelectors;

			hti.AvoidImageBreak = this.AvoidImageBreak;

			hti.AvoidHtmlElementsBreakSelectors = this.AvoidHtmlElementsBreakSelectors;

			hti.PageBreakBeforeHtmlElementsSelectors = this.PageBreakBeforeHtmlElementsSelectors;

			hti.PageBreakAfterHtmlElementsSelectors = this.PageBreakAfterHtmlElementsSelectors;

			hti.ExtensionsEnabled = this.ExtensionsEnabled;

			hti.DownloadAllResources = this.DownloadAllResources;

			hti.PrerenderEnabled = this.PrerenderEnabled;

			hti.InterruptSlowJavaScript = this.InterruptSlowJavaScript;

			hti.MediaType = this.MediaType;

			hti.SvgFontsEnabled = this.SvgFontsEnabled;

			hti.WebFontsEnabled = this.WebFontsEnabled;

			hti.EnableHttp2 = this.EnableHttp2;

			hti.PostScriptFontsEnabled = this.PostScriptFontsEnabled;

			hti.EmbedFonts = this.EmbedFonts;

			hti.LivePdfForm = this.PdfFormOptions.AutoPdfFormEnabled;

			hti.SetHttpPostFields(this.HttpPostFields);

			hti.TiledRenderingEnabled = this.TiledRenderingEnabled;
			hti.EnhancedGraphicsQuality = this.EnhancedGraphicsQuality;
			hti.TransparentImagesEnabled = this.TransparentImagesEnabled;

			hti.ImagesScalingEnabled = this.ImagesScalingEnabled;

			hti.TableHeaderRepeatEnabled = this.TableHeaderRepeatEnabled;
			hti.TableFooterRepeatEnabled = this.TableFooterRepeatEnabled;

			hti.IgnoreSslErrors = false;

			if (this.Rotated || this.Translated || this.Scaled)
			{
				writerOptions.Compressed(false);
				writerOptions.Linearized(true);
			}

			if (renderer.ParentDocument.NativeDocument.ConversionDepth == 0)
			{
				semaphoreRequested = true;

				try
				{
					HtmlToPdfConverter.PdfConverterSemaphore.WaitOne();
				}
				catch
				{
					semaphoreWaitFailed = true;
				}
			}

			float pdfScaleFactor = 1;

			try
			{
				DocumentAssembler documentAssembler = null;

				if (this.useUrl)
					pageImages = hti.RenderUrlPagesWithState(this._Url, out documentAssembler, out embeddedFileIdsHashtable);
				else
					pageImages = hti.RenderHtmlPagesWithState(this._HtmlString, this._HtmlStringBaseURL, this._InternalLinksBaseURL, out documentAssembler, out embeddedFileIdsHashtable);

				writerOptions.NamedDestinations(embeddedFileIdsHashtable);
				writerOptions.Metadata(new Hashtable());

				images = new Image[pageImages.Length];
				imageSizes = new Size[pageImages.Length];
				ItemCursor[] imageCursors = new ItemCursor[pageImages.Length];

				for (int imageIndex = 0; imageIndex < images.Length; imageIndex++)
				{
					images[imageIndex] = pageImages[imageIndex].GetImage();
					imageSizes[imageIndex] = new Size(pageImages[imageIndex].GetWidth(), pageImages[imageIndex].GetHeight());
					imageCursors[imageIndex] = pageImages[imageIndex].GetCursor();
				}

				writerOptions.Actions().Segments = imageCursors;
				writerOptions.Actions().EnhancedGraphicsQuality = this.EnhancedGraphicsQuality;
				writerOptions.Actions().NoSizeElements = this.NoSizeElementsEnabled;
				writerOptions.Actions().HierarchicalBookmarks = this.PdfBookmarkOptions.HierarchicalBookmarks;

				if (documentAssembler != null)
				{
					this.htmlDocumentInfo = new HtmlDocumentInfo();
					this.htmlDocumentInfo.HtmlDocTitle = documentAssembler.HeaderText;
					this.htmlDocumentInfo.HtmlDocKeywords = documentAssembler.FooterText;
					this.htmlDocumentInfo.HtmlDocDescription = documentAssembler.CaptionText;
					this.htmlDocumentInfo.HtmlDocSubject = documentAssembler.KeywordsText;
					this.htmlDocumentInfo.HtmlDocAuthor = documentAssembler.NoteText;
				}

				writerOptions.Outlines(documentAssembler);

				float availableWidth = this.width;
				float availableHeight = this.height;
				bool autoHeight = false;

				if (this.width <= 0)
				{
					availableWidth = renderer.ClientRectangle.Width - this.x;
					if (availableWidth <= 0)
						availableWidth = 1;
				}

				if (this.FitHeight && this.height <= 0)
				{
					availableHeight = renderer.ClientRectangle.Height - this.y - this.BottomSpacing;
					autoHeight = true;
					if (availableHeight <= 0)
						availableHeight = 0;
				}

				if (images.Length == 0)
				{
					throw new HtmlConvertException("Failed to get image from URL");
				}

				Size rasterImageSize = imageSizes[0];
				PointF rasteredImagesPosition = new PointF(this.x, this.y);
				SizeF rasteredImagesSize = new SizeF();

				float rasterImageWidthPx = rasterImageSize.Width;
				float totalRasterImageHeightPx = 0;
				for (int imageIndex = 0; imageIndex < images.Length; imageIndex++)
				{
					totalRasterImageHeightPx += imageSizes[imageIndex].Height;
				}

				float totalRasterImageHeight = graphics.ComputeSpacing(totalRasterImageHeightPx, BlendMode.Pixel, graphics.GetRenderMode());
				float rasterImageWidth = graphics.ComputeSpacing(rasterImageWidthPx, BlendMode.Pixel, graphics.GetRenderMode());

				if (navigationCompletedDelegate != null)
				{
					NavigationCompletedParams navigationCompletedParams = new NavigationCompletedParams((int)(rasterImageWidthPx + 0.5),
										(int)(totalRasterImageHeightPx + 0.5), rasterImageWidth, totalRasterImageHeight);

					navigationCompletedDelegate(navigationCompletedParams);
				}

				float firstImageWidth = graphics.ComputeSpacing(rasterImageSize.Width, BlendMode.Pixel, graphics.GetRenderMode());
				graphics.ComputeSpacing(rasterImageSize.Height, BlendMode.Pixel, graphics.GetRenderMode());

				rasteredImagesSize = new SizeF(rasterImageWidth, totalRasterImageHeight);

				if (availableHeight > 0 && this.FitWidth && this.FitHeight)
				{
					writerOptions.Locked(!autoHeight);

					if (rasterImageWidth > availableWidth || totalRasterImageHeight > availableHeight)
					{
						if (rasterImageWidth > availableWidth && totalRasterImageHeight > availableHeight)
						{
							float heightScaleFactor = (totalRasterImageHeight + 1) / availableHeight;
							float widthScaleFactor = rasterImageWidth / availableWidth;
							float scaleFactor = Math.Max(heightScaleFactor, widthScaleFactor);

							rasteredImagesSize = new SizeF(rasterImageWidth / scaleFactor, totalRasterImageHeight / scaleFactor);
						}
						else if (rasterImageWidth > availableWidth)
						{
							float scaleFactor = rasterImageWidth / availableWidth;

							rasteredImagesSize = new SizeF(rasterImageWidth / scaleFactor, totalRasterImageHeight / scaleFactor);
						}
						else
						{
							float scaleFactor = (totalRasterImageHeight + 1) / availableHeight;

							rasteredImagesSize = new SizeF(rasterImageWidth / scaleFactor, totalRasterImageHeight / scaleFactor);
						}
					}
					else if (this.StretchToFit)
					{
						float heightScaleFactor = availableHeight / totalRasterImageHeight;
						float widthScaleFactor = availableWidth / (rasterImageWidth + 1);
						float scaleFactor = Math.Min(heightScaleFactor, widthScaleFactor); // Maintains Aspect Ratio

						rasteredImagesSize = new SizeF(rasterImageWidth * scaleFactor, totalRasterImageHeight * scaleFactor);
					}
				}
				else if (availableHeight > 0 && this.FitHeight)
				{
					writerOptions.Locked(!autoHeight);

					if (totalRasterImageHeight > availableHeight)
					{
						float scaleFactor = (totalRasterImageHeight + 1) / availableHeight;

						rasteredImagesSize = new SizeF(rasterImageWidth / scaleFactor, totalRasterImageHeight / scaleFactor);
					}
				}
				else if (this.FitWidth)
				{
					if (firstImageWidth > availableWidth)
					{
						float fitWidthValue = availableWidth;
						float fitHeightValue = (float)rasterImageSize.Height / (float)rasterImageSize.Width * fitWidthValue;

						rasteredImagesSize = new SizeF(fitWidthValue, fitHeightValue);
					}
					else if (this.StretchToFit && firstImageWidth < availableWidth)
					{
						float fitWidthValue = availableWidth;
						float fitHeightValue = (float)rasterImageSize.Height / (float)rasterImageSize.Width * fitWidthValue;

						rasteredImagesSize = new SizeF(fitWidthValue, fitHeightValue);
					}
				}

				float maxImagesWidth = Math.Min(rasteredImagesSize.Width, availableWidth);
				float maxImagesHeight = availableHeight <= 0 ? -1 : availableHeight;

				if (rasterImageWidth > 0)
					pdfScaleFactor = rasteredImagesSize.Width / rasterImageWidth;

				PageEventDispatcher eventDispatcher = new PageEventDispatcher(this, renderer.ParentDocument, pageImages);

				if (page != null)
				{
					writerOptions.Pages().AddOpening(new ConversionCallbackOne(eventDispatcher.InvokePrepareRenderPdfPage));
					writerOptions.Pages().AddClicked(new ClickedHandler(eventDispatcher.InvokeBeforeRenderPdfPage));
					writerOptions.Pages().AddResized(new ConversionCallbackThree(eventDispatcher.InvokeAfterRenderPdfPage));
					writerOptions.Pages().AddPageChanged(new ConversionCallbackFour(eventDispatcher.ReleaseRenderedPages));
				}

				try
				{
					graphics.PlaceImages(rasteredImagesPosition, images, imageSizes, rasteredImagesSize.Width,
								maxImagesHeight, maxImagesWidth, writerOptions, this.ClipRectangle, out imagesCount,
								out imagesBoundingRectangle, out renderedRectangles);
				}
				catch (Exception ex)
				{
					throw new HtmlConvertException(String.Format("Error image to Pdf conversion : {0}", ex.Message));
				}
				finally
				{
					if (page != null)
					{
						writerOptions.Pages().RemoveOpening(new ConversionCallbackOne(eventDispatcher.InvokePrepareRenderPdfPage));
						writerOptions.Pages().RemoveClicked(new ClickedHandler(eventDispatcher.InvokeBeforeRenderPdfPage));
						writerOptions.Pages().RemoveResized(new ConversionCallbackThree(eventDispatcher.InvokeAfterRenderPdfPage));
						writerOptions.Pages().RemovePageChanged(new ConversionCallbackFour(eventDispatcher.ReleaseRenderedPages));
					}
				}
			}
			finally
			{
				try
				{
					// Free the memory don't needed anymore
					if (pageImages != null)
					{
						for (int imageIndex = 0; imageIndex < pageImages.Length; imageIndex++)
						{
							if (pageImages[imageIndex] != null)
							{
								pageImages[imageIndex].Dispose();
								pageImages[imageIndex] = null;
							}
						}
					}
				}
				finally
				{
					if (semaphoreRequested && !semaphoreWaitFailed)
					{
						try
						{
							HtmlToPdfConverter.PdfConverterSemaphore.Release();
						}
						catch
						{
						}
					}
				}
			}

			this.renderedPagesRectangles = renderedRectangles;

			if (writerOptions.Outlines() != null)
			{
				if (page != null)
				{
					PdfFormBuilder.CreateFormFields(renderer.ParentDocument, writerOptions.Outlines(), this.PdfFormOptions, pdfScaleFactor);

					if (this.tableOfContentsEnabled)
						page.Document.Sections.Add(writerOptions.Outlines());
				}

				if (writerOptions.Outlines().FormattedBlocks != null)
				{
					for (int regionIndex = 0; regionIndex < writerOptions.Outlines().FormattedBlocks.Count; regionIndex++)
					{
						PageRegion region = (PageRegion)writerOptions.Outlines().FormattedBlocks.GetByIndex(regionIndex);

						if (region.Blocks().Count == 0)
							continue;

						HtmlElementPdfRectangle[] elementRectangles = new HtmlElementPdfRectangle[region.Blocks().Count];
						for (int rectangleIndex = 0; rectangleIndex < region.Blocks().Count; rectangleIndex++)
						{
							int pageIndex = (int)region.Blocks()[rectangleIndex];

							elementRectangles[rectangleIndex] = new HtmlElementPdfRectangle(pageIndex,
										renderer is PdfPage && pageIndex >= 0 ? renderer.ParentDocument.Pages[pageIndex] : null,
										(RectangleF)region.Annotations()[rectangleIndex]);
						}

						HtmlElementMapping elementMapping = new HtmlElementMapping(region.Title(), region.Author(), elementRectangles,
										region.Url(), region.Text(), region.Font(), region.Color(), region.Style(), region.Options());

						this.HtmlElementsMappingOptions.HtmlElementsMappingResult.Add(elementMapping);
					}
				}
			}

			return new AddElementResult(imagesCount,
						renderer is PdfPage && imagesCount >= 0 ? renderer.ParentDocument.Pages[imagesCount] : null,
						imagesBoundingRectangle);
		}


		private class PageEventDispatcher
		{
			Document doc;
			HtmlToPdfElement htmlElement;

			PageImage[] pageImages;

			public PageEventDispatcher(HtmlToPdfElement htmlElement, Document doc,
								PageImage[] pageImages)
			{
				this.htmlElement = htmlElement;
				this.doc = doc;
				this.pageImages = pageImages;
			}


			public void InvokePrepareRenderPdfPage(OpeningArgs prepareRenderPdfPage)
			{
				if (htmlElement.prepareRenderPdfPageDelegate != null)
				{
					PdfPage pageIndexInternal = null;
					if (prepareRenderPdfPage.PageIndex >= 0)
						pageIndexInternal = doc.Pages[prepareRenderPdfPage.PageIndex];

					PrepareRenderPdfPageParams prepareRenderPdfPageParams = new PrepareRenderPdfPageParams(pageIndexInternal,
										prepareRenderPdfPage.PageIndex,
										prepareRenderPdfPage.IsLocked);

					htmlElement.prepareRenderPdfPageDelegate(prepareRenderPdfPageParams);

					prepareRenderPdfPage.Cancel = prepareRenderPdfPageParams.CancelConversion;
				}
			}


			public void InvokeBeforeRenderPdfPage(ClickArgs beforeRenderPdfPage)
			{
				if (htmlElement.beforeRenderPdfPageDelegate != null)
				{
					PdfPage pageIndexInternal = null;
					if (beforeRenderPdfPage.Column >= 0)
						pageIndexInternal = doc.Pages[beforeRenderPdfPage.Column];

					BeforeRenderPdfPageParams beforeRenderPdfPageParams = new BeforeRenderPdfPageParams(pageIndexInternal,
										beforeRenderPdfPage.Column,
										beforeRenderPdfPage.Area,
										beforeRenderPdfPage.Row);

					htmlElement.beforeRenderPdfPageDelegate(beforeRenderPdfPageParams);
				}
			}


			public void InvokeAfterRenderPdfPage(ResizeArgs afterRenderPdfPage)
			{
				if (htmlElement.afterRenderPdfPageDelegate != null)
				{
					PdfPage pageIndexInternal = null;
					if (afterRenderPdfPage.Width >= 0)
						pageIndexInternal = doc.Pages[afterRenderPdfPage.Width];

					AfterRenderPdfPageParams afterRenderPdfPageParams = new AfterRenderPdfPageParams(pageIndexInternal,
										afterRenderPdfPage.Width,
										afterRenderPdfPage.Bounds,
										afterRenderPdfPage.Height);

					htmlElement.afterRenderPdfPageDelegate(afterRenderPdfPageParams);
				}
			}


			public void ReleaseRenderedPages(PageChangedArgs pageChanged)
			{
				int pageImageIndex = pageChanged.Page;
				if (pageImages != null && pageImageIndex < pageImages.Length)
				{
					if (pageImages[pageImageIndex] != null)
					{
						pageImages[pageImageIndex].Dispose();
						pageImages[pageImageIndex] = null;
					}
				}
			}
		}

		#endregion
	}
}
