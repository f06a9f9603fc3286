using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using talvira;

namespace EvoPdf
{
	/// <summary>
	/// HTML to image element
    /// The HTML content is converted to an image
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public sealed class HtmlToImageElement : PageGraphicElement
	{
		/// <summary>
		/// The default width in pixels of the browser window where HTML is rendered before capturing as image
		/// </summary>
		public const int DEFAULT_HTML_VIEWER_WIDTH_PX = 1024;

		/// <summary>
		/// Auto HTML viewer height constant
		/// </summary>
		public const int AUTO_HTML_VIEWER_HEIGHT_PX = 0;

		/// <summary>
		/// The element uses the available width on the PDF page
		/// </summary>
		public const int AVAILABLE_PDF_WIDTH_POINTS = -1;

		/// <summary>
		/// The element height on the PDF page is computed automatically
		/// </summary>
		public const int AUTO_PDF_HEIGHT_POINTS = -1;

        private float x;
        private float y;
        /// <summary>
        /// A value of -1 means the available width on the PDF page, matching
        /// AVAILABLE_PDF_WIDTH_POINTS. Render treats any value of zero or less the same way.
        /// </summary>
        private float widthOnPDFPage = -1f;
        /// <summary>
        /// A value of -1 means automatic height, matching AUTO_PDF_HEIGHT_POINTS. Render only
        /// derives a height from the page when FitHeight is set.
        /// </summary>
        private float heightOnPDFPage = -1f;
        private float topSpacing;
        private float bottomSpacing;
        /// <summary>
        /// This flag decides whether urlOrHtmlToConvert holds a URL or an HTML string. The Url and
        /// Html setters and the constructors are the only places that change it.
        /// </summary>
        private bool urlToConvert = true;
        private string urlOrHtmlToConvert;
        private string baseUrl;
        private string internalLinksBaseUrl;
        private int htmlViewerWidth = DEFAULT_HTML_VIEWER_WIDTH_PX;
        /// <summary>
        /// The default of 0 equals AUTO_HTML_VIEWER_HEIGHT_PX.
        /// </summary>
        private int htmlViewerHeight;
        private int htmlViewerZoom = 100;
        private bool clipHtmlView;
        private int maxHtmlViewerHeight;
        private int minHtmlViewerHeight;
        private int initialHtmlViewerHeight;
        /// <summary>
        /// This value is copied to the converter as ImagePartSize. Render adds up the heights of
        /// all the parts the converter returns.
        /// </summary>
        private int imagePartSize = 32000;
        private string defaultHtmlEncoding = string.Empty;
        private string renderedHtmlElementSelector;
        private HtmlElementsMappingOptions htmlElementsMappingOptions = new HtmlElementsMappingOptions();
        private HtmlDocumentInfo htmlDocumentInfo;
        private RectangleF[] renderedPageRectangles;
        private bool javaScriptEnabled = true;
        private bool extensionsEnabled;
        private bool interruptSlowJavaScript;
        private bool downloadAllResources;
        private bool prerenderEnabled;
        private bool enable3DTransformations;
        private bool enableWebGL;
        private bool enableAccelerated2DCanvas;
        private bool enablePersistentStorage;
        private bool localFilesAccessEnabled = true;
        private TriggeringMode triggeringMode;
        private int navigationTimeout = 60;
        private int conversionDelay;
        private int htmlConversionDelay;
        private NameValueCollection httpRequestHeaders = new NameValueCollection();
        private bool persistentHttpRequestHeaders = true;
        private NameValueCollection httpRequestCookies = new NameValueCollection();
        private NameValueCollection httpPostFields = new NameValueCollection();
        private ProxyOptions proxyOptions = new ProxyOptions();
        private AuthenticationOptions authenticationOptions;
        private ImpersonationOptions impersonationOptions;
        private string mediaType;
        private bool svgFontsEnabled = true;
        private bool webFontsEnabled = true;
        private bool enableHttp2;
        private string internalFileName;
        private PdfBookmarkOptions pdfBookmarkOptions = new PdfBookmarkOptions();
        private bool tableOfContentsEnabled = true;
        private bool fitWidth = true;
        private bool fitHeight;
        private bool stretchToFit;
        private bool insertNewPagesEnabled;
        private bool liveUrlsEnabled = true;
        private bool interactiveHiddenElements;
        private bool internalLinksEnabled = true;
        private bool avoidImageBreak;
        private string[] avoidElementPageSplitSelectors;
        private string[] pageBreakBeforeElementSelectors;
        private string[] pageBreakAfterElementSelectors;
        private bool xpSupplementalLanguages;
        private bool paginate = true;
        private string navigatorUserAgent;

        /// <summary>
        /// Raised before a PDF page is prepared for rendering
        /// </summary>
        public event PrepareRenderPdfPageDelegate PrepareRenderPdfPageEvent;

        /// <summary>
        /// Raised before a PDF page is rendered
        /// </summary>
        public event BeforeRenderPdfPageDelegate BeforeRenderPdfPageEvent;

        /// <summary>
        /// Raised after a PDF page was rendered
        /// </summary>
        public event AfterRenderPdfPageDelegate AfterRenderPdfPageEvent;

        /// <summary>
        /// Gets or sets a value indicating if the conversion result image will be clipped
        /// to the web page width and height
        /// </summary>
        public bool ClipHtmlView
        {
            get
            {
                return this.clipHtmlView;
            }
            set
            {
                this.clipHtmlView = value;
            }
        }

		/// <summary>
		/// Gets or sets the width of the HTML viewer
		/// </summary>
		public int HtmlViewerWidth
		{
			get 
			{
                return this.htmlViewerWidth;
			}
			set 
			{
                this.htmlViewerWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets the height of the HTML viewer
		/// </summary>
		public int HtmlViewerHeight
		{
			get 
			{
                return this.htmlViewerHeight;
			}
			set 
			{
                this.htmlViewerHeight = value;
			}
		}

        /// <summary>
        /// Gets or sets the url of the web page to convert to PDF
        /// </summary>
        public string Url
        {
            get 
            {
                // Url and Html share one backing field, and the urlToConvert flag decides which
                // getter returns it. After Html is set, Url returns null, and after Url is set,
                // Html returns null. Only the value set last is converted.
                if (this.urlToConvert)
                {
                    return this.urlOrHtmlToConvert;
                }
                return null;
            }
            set
            {
                // Setting Url replaces any HTML string that was set earlier, because both values
                // live in the same field.
                this.urlOrHtmlToConvert = value; 
                this.urlToConvert = true;
            }
        }

		/// <summary>
		/// Gets or sets the HTML string to convert to PDF
		/// </summary>
        public string Html
		{
			get 
			{
                if (this.urlToConvert == false)
                {
                    return this.urlOrHtmlToConvert;
                }
				return null;
			}
			set 
			{
				// Setting Html replaces any URL that was set earlier. The BaseUrl value is kept
				// and is only used for HTML strings.
				this.urlOrHtmlToConvert = value;
                this.urlToConvert = false;
			}
		}

		/// <summary>
		/// Gets or sets the base url that will be used when rendering (X)HTML from string
		/// </summary>
		public string BaseUrl
		{
			get 
			{
                return this.baseUrl;
			}
			set 
			{
                this.baseUrl = value;
			}
		}

		/// <summary>
		/// Gets or sets the x coordinate of this html to image element
		/// </summary>
		public float X
		{
			get 
			{
                return this.x;
			}
			set 
			{
                this.x = value;
			}
		}

		/// <summary>
		/// Gets or sets the y coordinate of this html to pdf element
		/// </summary>
		public float Y
		{
			get 
			{
                return this.y;
			}
			set 
			{
                this.y = value;
			}
		}

		/// <summary>
		/// Gets or sets the width of this html to pdf element
		/// </summary>
		public float Width
		{
			get 
			{
                return this.widthOnPDFPage;
			}
			set 
			{
                this.widthOnPDFPage = value;
			}
		}

		/// <summary>
		/// Gets or sets the height of this html to pdf element
		/// </summary>
		public float Height
		{
			get 
			{
                return this.heightOnPDFPage;
			}
			set 
			{
                this.heightOnPDFPage = value;
			}
		}

		/// <summary>
		/// Gets or sets the top margin of this html to pdf element
		/// </summary>
		public float TopSpacing
		{
			get 
			{
                return this.topSpacing;
			}
			set 
			{
                this.topSpacing = value;
			}
		}

		/// <summary>
		/// Gets or sets the bottom margin of this html to pdf element
		/// </summary>
		public float BottomSpacing
		{
			get 
			{
                return this.bottomSpacing;
			}
			set 
			{
                this.bottomSpacing = value;
			}
		}

		/// <summary>
		/// Gets or sets the string that identifies the navigator user agent
		/// </summary>
		public string NavigatorUserAgent
		{
			get 
			{
                return this.navigatorUserAgent;
			}
			set 
			{
                this.navigatorUserAgent = value;
			}
		}

		/// <summary>
        /// The zoom percentage at which the document is rendered before being captured
		/// </summary>
		public int HtmlViewerZoom
		{
			get 
			{
                return this.htmlViewerZoom;
			}
			set 
			{
                this.htmlViewerZoom = value;
			}
		}

        /// <summary>
        /// Gets or sets if the image is stretched to match the width specified by the HtmlToImageElement.Width property
        /// </summary>
        public bool StretchToFit
        {
            get
            {
                return this.stretchToFit;
            }
            set
            {
                this.stretchToFit = value;
            }
        }

        /// <summary>
        /// Gets or sets if the image is uniformly scaled by width to match the width specified by the HtmlToImageElement.Width property
        /// </summary>
        public bool FitWidth
        {
            get
            {
                return this.fitWidth;
            }
            set
            {
                this.fitWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets if the image is scaled by height to match the height specified by the HtmlToImageElement.Height property
        /// </summary>
        public bool FitHeight
        {
            get
            {
                return this.fitHeight;
            }
            set
            {
                this.fitHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets if new pages are inserted if needed when html is rendered to image
        /// </summary>
        public bool InsertNewPagesEnabled
        {
            get
            {
                return this.insertNewPagesEnabled;
            }
            set
            {
                this.insertNewPagesEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets if the urls in the web page are live links
        /// </summary>
        public bool LiveUrlsEnabled
        {
            get
            {
                return this.liveUrlsEnabled;
            }
            set
            {
                this.liveUrlsEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets if the elements that can be activated by clicking them like buttons are visible in the
        /// converted image
        /// </summary>
        public bool InteractiveHiddenElements
        {
            get
            {
                return this.interactiveHiddenElements;
            }
            set
            {
                this.interactiveHiddenElements = value;
            }
        }

        /// <summary>
        /// Gets or sets if the internal links that point to different locations into the same URL are live links
        /// </summary>
        public bool InternalLinksEnabled
        {
            get
            {
                return this.internalLinksEnabled;
            }
            set
            {
                this.internalLinksEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets if the JavaScript is started
        /// </summary>
        public bool JavaScriptEnabled
        {
            get
            {
                return this.javaScriptEnabled;
            }
            set 
            {
                this.javaScriptEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the 3D CSS transformations are supported even if hardware acceleration is not enabled.
        /// This property is applicable only when the EnableAccelerated2DCanvas property is true
        /// </summary>
        public bool Enable3DTransformations
        {
            get { return this.enable3DTransformations; }
            set { this.enable3DTransformations = value; }
        }

        /// <summary>
        /// Gets or sets if graphics cards drivers additional features are supported to enhance the quality of the WebGL graphics.        
        /// This property is applicable only when the EnableAccelerated2DCanvas property is true
        /// </summary>
        public bool EnableWebGL
        {
            get { return this.enableWebGL; }
            set { this.enableWebGL = value; }
        }

        /// <summary>
        /// Gets or sets whether the conversion engine should use graphics card 2D rendering engine instead of CPU 2D rendering engine
        /// </summary>
        public bool EnableAccelerated2DCanvas
        {
            get { return this.enableAccelerated2DCanvas; }
            set { this.enableAccelerated2DCanvas = value; }
        }

        /// <summary>
		/// Gets or sets whether the web page cookies, local storage data and web sql database offline data are stored to a folder on disk
		/// </summary>
		public bool EnablePersistentStorage
		{
			get { return this.enablePersistentStorage; }
			set { this.enablePersistentStorage = value; }
		}

		/// <summary>
		/// Gets or sets whether the web page displayed in html viewer has access to the local files using the file: protocol
		/// </summary>
		public bool LocalFilesAccessEnabled
		{
			get { return this.localFilesAccessEnabled; }
			set { this.localFilesAccessEnabled = value; }
		}

        /// <summary>
        /// Gets the options required to access the web pages that require authentication
        /// </summary>
        public AuthenticationOptions AuthenticationOptions
        {
            get 
            {
                return this.authenticationOptions;
            }
        }

        /// <summary>
        /// Gets the options required to impersonate the specified user when making internal requests to a resource URL
        /// </summary>
        public ImpersonationOptions ImpersonationOptions
        {
            get 
            {
                return this.impersonationOptions;
            }
        }

        /// <summary>
		/// Gets or sets whether the pagination is enabled
		/// </summary>
		public bool Paginate
		{
			get { return this.paginate; }
			set { this.paginate = value; }
		}

        /// <summary>
        /// Gets HTTP post fields that will be sent to the served url  
        /// </summary>
        public NameValueCollection HttpPostFields
        {
            get { return this.httpPostFields; }
        }

        /// <summary>
        /// Gets or sets the media type used when converting to image
        /// </summary>
        public string MediaType
        {
            get { return this.mediaType; }
            set { this.mediaType = value; }
        }

        /// <summary>
        /// Gets or sets if from the web page can be used svg fonts
        /// </summary>
        public bool SvgFontsEnabled
        {
            get { return this.svgFontsEnabled; }
            set { this.svgFontsEnabled = value; }
        }

        /// <summary>
        /// Gets or sets if from the web page can be used web fonts (ttf, otf, woff fonts)
        /// </summary>
        public bool WebFontsEnabled
        {
            get { return this.webFontsEnabled; }
            set { this.webFontsEnabled = value; }
        }

        /// <summary>
        /// Gets or sets if from the web page can be used HTTP/2 protocol
        /// </summary>
        public bool EnableHttp2
        {
            get { return this.enableHttp2; }
            set { this.enableHttp2 = value; }
        }

        /// <summary>
        /// Gets or sets whether the browser extensions are enabled
        /// </summary>
        public bool ExtensionsEnabled
        {
            get { return this.extensionsEnabled; }
            set { this.extensionsEnabled = value; }
        }

        /// <summary>
        /// Gets or sets whether the web pages resources are downloaded on parallel and result available when all resources are loaded
        /// </summary>
        public bool DownloadAllResources
        {
            get { return downloadAllResources; }
            set { this.downloadAllResources = value; }
        }

        /// <summary>
        /// Gets or sets if the prerender should be enabled
        /// </summary>
        public bool PrerenderEnabled
        {
            get { return prerenderEnabled; }
            set { this.prerenderEnabled = value; }
        }

        /// <summary>
        /// Gets or sets if the just in time JavaScript compilation should be interrupted a few seconds after the HTML body is parsed
        /// (applicable only when scripts are defined in separate js files)
        /// </summary>
        public bool InterruptSlowJavaScript
        {
            get { return this.interruptSlowJavaScript; }
            set { this.interruptSlowJavaScript = value; }
        }

        /// <summary>
        /// Gets or sets the CSS selector of the HTML element to render
        /// </summary>
        public string RenderedHtmlElementSelector
        {
            get { return this.renderedHtmlElementSelector; }
            set { this.renderedHtmlElementSelector = value; }
        }

        /// <summary>
        /// Gets or sets the maximum height of the HTML viewer
        /// </summary>
        public int MaxHtmlViewerHeight
        {
            get { return this.maxHtmlViewerHeight; }
            set { this.maxHtmlViewerHeight = value; }
        }

        /// <summary>
        /// Gets or sets the minimum height of the HTML viewer
        /// </summary>
        public int MinHtmlViewerHeight
        {
            get { return this.minHtmlViewerHeight; }
            set { this.minHtmlViewerHeight = value; }
        }

        /// <summary>
        /// Gets or sets the initial height of the HTML viewer
        /// </summary>
        public int InitialHtmlViewerHeight
        {
            get { return this.initialHtmlViewerHeight; }
            set { this.initialHtmlViewerHeight = value; }
        }

        /// <summary>
        /// Gets or sets the default encoding of the HTML content
        /// </summary>
        public string DefaultHtmlEncoding
        {
            get { return this.defaultHtmlEncoding; }
            set { this.defaultHtmlEncoding = value; }
        }

        /// <summary>
        /// Gets or sets the size of the image parts produced by conversion
        /// </summary>
        public int ImagePartSize
        {
            get { return this.imagePartSize; }
            set { this.imagePartSize = value; }
        }

        /// <summary>
        /// Gets or sets the triggering mode used to start saving the rendered html as an image
        /// </summary>
        public TriggeringMode TriggeringMode
        {
            get
            {
                return this.triggeringMode;
            }
            set
            {
                this.triggeringMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the delay in milliseconds used to wait for the html to be rendered in automatic mode. 
        /// </summary>
        public int ConversionDelay
        {
            get
            {
                return this.conversionDelay;
            }

            set
            {
                // This setter also changes TriggeringMode, so the order of assignments matters.
                // Setting TriggeringMode after ConversionDelay keeps the explicit mode. Setting
                // ConversionDelay afterwards overwrites it. A delay of zero or less switches the
                // mode to Auto.
                this.conversionDelay = value;

                if (this.conversionDelay > 0)
                {
                    this.TriggeringMode = TriggeringMode.ConversionDelay;
                }
                else
                {
                    this.TriggeringMode = TriggeringMode.Auto;
                }
            }
        }

        /// <summary>
        /// Gets or sets the delay in milliseconds used to wait for the html to be rendered in manual mode. 
        /// </summary>
        public int ManualTriggeringConversionDelay
        {
            get
            {
                return this.htmlConversionDelay;
            }

            set
            {
                this.htmlConversionDelay = value;
            }
        }

        /// <summary>
        /// Gets or sets the timeout for a navigation operation (load, reload or go to a history item) to complete
        /// </summary>
        public int NavigationTimeout
        {
            get
            {
                return this.navigationTimeout;
            }

            set
            {
                this.navigationTimeout = value;
            }
        }

        /// <summary>
		/// Gets the HTTP request headers that will be sent to the served url
		/// </summary>
        public NameValueCollection HttpRequestHeaders
		{
			get 
			{
				return this.httpRequestHeaders;
			}
		}

        /// <summary>
        /// Gets or sets if the HTTP request headers must be persisted between later conversions
        /// </summary>
        public bool PersistentHttpRequestHeaders
        {
            get
            {
                return this.persistentHttpRequestHeaders;
            }
            set
            {
                this.persistentHttpRequestHeaders = value;
            }
        }

        /// <summary>
        /// Gets the cookies that will be sent by  the conversion engine to the server when making the request specified by a HTML element resource url. 
		/// The keys in the returned collection are the cookie names and the values are the cookie values   
        /// </summary>
        public NameValueCollection HttpRequestCookies
        {
            get
            {
                return this.httpRequestCookies;
            }
        }

        /// <summary>
        /// Gets or sets support for the supplemental languages - Japanese, Korean and traditional Chinese
        /// </summary>
        public bool XPSupplementalLanguages
        {
            get { return this.xpSupplementalLanguages; }
            set { this.xpSupplementalLanguages = value; }
        }

        /// <summary>
        /// Gets or sets whether the images are never broken on 2 pages
        /// </summary>
        public bool AvoidImageBreak
        {
            get
            {
                return this.avoidImageBreak;
            }
            set
            {
                this.avoidImageBreak = value;            
            }
        }

        /// <summary>
        /// Gets or sets the array of CSS selectors with HTML elements that should not be split between pages 
        /// </summary>
        public string[] AvoidHtmlElementsBreakSelectors
        {
            get
            {
                return this.avoidElementPageSplitSelectors;
            }
            set
            {
                this.avoidElementPageSplitSelectors = value;
            }
        }

        /// <summary>
        /// Gets or sets the array of CSS selectors with HTML elements that should have before a page break 
        /// </summary>
        public string[] PageBreakBeforeHtmlElementsSelectors
        {
            get
            {
                return this.pageBreakBeforeElementSelectors;
            }
            set
            {
                this.pageBreakBeforeElementSelectors = value;
            }
        }

        /// <summary>
        /// Gets or sets the array of CSS selectors with HTML elements that should have after a page break 
        /// </summary>
        public string[] PageBreakAfterHtmlElementsSelectors
        {
            get
            {
                return this.pageBreakAfterElementSelectors;
            }
            set
            {
                this.pageBreakAfterElementSelectors = value;
            }
        }

        /// <summary>
		/// Sets the internal file name that identifies this HTML element
		/// </summary>
        public string TalviRaFileName
        {
            // This property can only be written. The value is passed to the converter under the
            // same name on every conversion.
            set
            {
                this.internalFileName = value;
            }
        }
                
        /// <summary>
		/// Gets the proxy options used to access the web pages
		/// </summary>
        public ProxyOptions ProxyOptions
        {
            get 
            {
                return this.proxyOptions;
            }
        }

        /// <summary>
        /// Gets the PDF bookmark options
        /// </summary>
        public PdfBookmarkOptions PdfBookmarkOptions
        {
            get 
            {
                return this.pdfBookmarkOptions;
            }
        }

        /// <summary>
        /// Gets or sets whether the rendered content is added to the table of contents of the document
        /// </summary>
        public bool TableOfContentsEnabled
        {
            get
            {
                return this.tableOfContentsEnabled;
            }
            set
            {
                this.tableOfContentsEnabled = value;
            }
        }

        /// <summary>
        /// Gets the mapping of the HTML elements from the viewer to the converted image
        /// after the element is rendered to image
        /// </summary>
        public HtmlElementsMappingOptions HtmlElementsMappingOptions
        {
            get
            {
                return this.htmlElementsMappingOptions;
            }
        }

        /// <summary>
		/// Get an array of rectangles where the pages where rendered in the selected rendering area of the PDF page
		/// </summary>
        public RectangleF[] RenderedPagesRectangles
		{
			get 
			{
				return this.renderedPageRectangles;
			}
		}

        /// <summary>
        /// Get the HTML document info extracted from the HTML document
        /// </summary>
        public HtmlDocumentInfo HtmlDocumentInfo
        {
            get
            {
                return this.htmlDocumentInfo;
            }
        }

		#region Constructors

		/// <summary>
		/// Creates a HtmlToImage object that converts the specified HTML string to an image (the HTML 
		/// to convert is specified as the first parameter) using the specified base url.
		/// </summary>
		/// <param name="htmlStringToConvert">Html string to convert to an image</param>
		/// <param name="htmlStringBaseURL">The base url used when rendering Html string</param>
		public HtmlToImageElement(string htmlStringToConvert, string htmlStringBaseURL)
            : this(0, 0, 
			     -1 /* AVAILABLE_PDF_WIDTH_POINTS */, /* available width on page */ 
			     -1 /* AUTO_PDF_HEIGHT_POINTS */, /* auto height */
                 htmlStringToConvert, htmlStringBaseURL, DEFAULT_HTML_VIEWER_WIDTH_PX, 0 /* AUTO_HTML_VIEWER_HEIGHT_PX */)     
		{

		}

		/// <summary>
		/// Creates a HtmlToImage object that converts the HTML found at the specified 
		/// URL (the url is specified as the first parameter) to an image.
		/// </summary>
        public HtmlToImageElement(string urlToConvert)
            : this(0, 0, 
			     -1 /* AVAILABLE_PDF_WIDTH_POINTS */, /* available width on PDF page */ 
			     -1 /* AUTO_PDF_HEIGHT_POINTS */, /* auto height */
                 urlToConvert, DEFAULT_HTML_VIEWER_WIDTH_PX, 0 /* AUTO_HTML_VIEWER_HEIGHT_PX */)        
		{

		}

		/// <summary>
		/// Create a HtmlToImage object that converts the specified HTML string to an image (the HTML 
		/// to convert is specified as the third parameter), using the specified base url
		/// </summary>
		/// <param name="x">The x coordinate of the left-top corner of the HTML to image element</param>
		/// <param name="y">The y coordinate of the left-top corner of the HTML to image element</param>
		/// <param name="htmlStringToConvert">Html string to convert to image</param>
		/// <param name="htmlStringBaseURL">The base url used when rendering Html string</param>
        public HtmlToImageElement(float x, float y, string htmlStringToConvert, string htmlStringBaseURL)
            : this(x, y,
			     -1 /* AVAILABLE_PDF_WIDTH_POINTS */, /* available width on page */ 
			     -1 /* AUTO_PDF_HEIGHT_POINTS */, /* auto height */
                 htmlStringToConvert, htmlStringBaseURL, DEFAULT_HTML_VIEWER_WIDTH_PX, 0 /* AUTO_HTML_VIEWER_HEIGHT_PX */)     
		{

		}

		/// <summary>
		/// Create a HtmlToImage object that converts the HTML found at the specified 
		/// URL (the url is specified as the third parameter) to an image
		/// </summary>
		/// <param name="x">The x coordinate of the left-top corner of the HTML to image element</param>
		/// <param name="y">The y coordinate of the left-top corner of the HTML to image element</param>
        public HtmlToImageElement(float x, float y, string urlToConvert)
            : this(x, y,
			     -1 /* AVAILABLE_PDF_WIDTH_POINTS */, /* available width on PDF page */ 
			     -1 /* AUTO_PDF_HEIGHT_POINTS */, /* auto height */
                 urlToConvert, DEFAULT_HTML_VIEWER_WIDTH_PX, 0 /* AUTO_HTML_VIEWER_HEIGHT_PX */)
		{
            	    
		}

        /// <summary>
        /// Create a HtmlToImage object that converts the HTML found at the specified 
        /// URL (the url is specified as the fourth parameter) to an image
        /// </summary>
        /// <param name="x">The x coordinate of the left-top corner of the HTML to image element</param>
        /// <param name="y">The y coordinate of the left-top corner of the HTML to image element</param>
        /// <param name="width">The width of the area where the HTML to PDF element is added</param>
        /// <param name="urlToConvert">Html url to convert to image</param>        
		public HtmlToImageElement(float x, float y, float width, string urlToConvert)
            : this(x, y,
                 width,
			     -1 /* AUTO_PDF_HEIGHT_POINTS */, /* auto height */
                 urlToConvert, DEFAULT_HTML_VIEWER_WIDTH_PX, 0 /* AUTO_HTML_VIEWER_HEIGHT_PX */)		
		{

		}

        /// <summary>
		/// Create a HtmlToImage object that converts the specified HTML string to an image (the HTML 
        /// to convert is specified as the fourth parameter) using the specified base url, the x and y coordinates
        /// for the area where the image is added and the width of the image
        /// </summary>
		/// <param name="x">The x coordinate of the left-top corner of the HTML to image element</param>
		/// <param name="y">The y coordinate of the left-top corner of the HTML to image element</param>
        /// <param name="width">The width of the area where the HTML to PDF element is added</param>
		/// <param name="htmlStringToConvert">Html string to convert to image</param>
		/// <param name="htmlStringBaseURL">The base url used when rendering Html string</param>
        public HtmlToImageElement(float x, float y, float width, string htmlStringToConvert, string htmlStringBaseURL)
            : this(x, y,
                width,
				-1 /* AUTO_PDF_HEIGHT_POINTS */, /* auto height */
                htmlStringToConvert, htmlStringBaseURL, DEFAULT_HTML_VIEWER_WIDTH_PX, 0 /* AUTO_HTML_VIEWER_HEIGHT_PX */)		
		{

		}

        /// <summary>
		/// Create a HtmlToImage object that converts the specified HTML string to an image (the HTML 
        /// to convert is specified as the fifth parameter) using the specified base url, the x and y 
        /// coordinates for the area where the image is added, the height and width of the area 
		/// </summary>
		/// <param name="x">The x coordinate of the left-top corner of the HTML to image element</param>
		/// <param name="y">The y coordinate of the left-top corner of the HTML to image element</param>
		/// <param name="width">The width of the area where the HTML to PDF element is added</param>
		/// <param name="height">The height of the area where the HTML to PDF element is added</param>
		/// <param name="htmlStringToConvert">Html string to convert to image</param>
		/// <param name="htmlStringBaseURL">The base url used when rendering Html string</param>
		public HtmlToImageElement(float x, float y, float width, float height, string htmlStringToConvert, string htmlStringBaseURL)
            : this(x, y, width, height,
                htmlStringToConvert, htmlStringBaseURL, DEFAULT_HTML_VIEWER_WIDTH_PX, 0 /* AUTO_HTML_VIEWER_HEIGHT_PX */)		
		{

		}

        /// <summary>
		/// Create a HtmlToImage object that converts the HTML found at the specified 
        /// URL (the url is specified as the fifth parameter) to an image, specifying the x and y 
        /// coordinates for the area where the image is added, the height and width of the area 
		/// </summary>
		/// <param name="x">The x coordinate of the left-top corner of the HTML to image element</param>
		/// <param name="y">The y coordinate of the left-top corner of the HTML to image element</param>
		/// <param name="width">The width of the area where the HTML to PDF element is added</param>
		/// <param name="height">The height of the area where the HTML to PDF element is added</param>
		/// <param name="urlToConvert">Html url to convert to image</param>
		public HtmlToImageElement(float x, float y, float width, float height, string urlToConvert)
            : this(x, y, width, height,
                urlToConvert, DEFAULT_HTML_VIEWER_WIDTH_PX, 0 /* AUTO_HTML_VIEWER_HEIGHT_PX */)		
		{

		}

        /// <summary>
        /// Create a HtmlToImage object that converts the specified HTML string to an image (the HTML 
        /// to convert is specified as the fourth parameter) using the specified base url, the x and y coordinates
        /// for the area where the image is added and the width of the PDF element
        /// </summary>
        /// <param name="x">The x coordinate of the left-top corner of the HTML to image element</param>
        /// <param name="y">The y coordinate of the left-top corner of the HTML to image element</param>
        /// <param name="width">The width of the area where the HTML to PDF element is added</param>
        /// <param name="htmlStringToConvert">Html string to convert to image</param>
        /// <param name="htmlStringBaseURL">The base url used when rendering Html string</param>
        /// <param name="htmlViewerWidth">The width of the web browser where the HTML to convert is rendered</param>        
        public HtmlToImageElement(float x, float y, float width, string htmlStringToConvert, string htmlStringBaseURL, int htmlViewerWidth)
            :this(x, y,width, 
                -1 /* AUTO_PDF_HEIGHT_POINTS */, /* auto height */
                htmlStringToConvert, htmlStringBaseURL, htmlViewerWidth, 0 /* AUTO_HTML_VIEWER_HEIGHT_PX */)                
            { }

        /// <summary>
        /// Create a HtmlToImage object that converts the HTML found at the specified 
        /// URL (the url is specified as the fourth parameter) to image, specifying the x and y 
        /// coordinates for the image and its width
        /// </summary>
        /// <param name="x">The x coordinate of the left-top corner of the HTML to image element</param>
        /// <param name="y">The y coordinate of the left-top corner of the HTML to image element</param>
        /// <param name="width">The width of the area where the HTML to PDF element is added</param>
        /// <param name="urlToConvert">Html url to convert to image</param>
        /// <param name="htmlViewerWidth">The width of the web browser where the HTML to convert is rendered</param>
        public HtmlToImageElement(float x, float y, float width, string urlToConvert, int htmlViewerWidth)
            : this(x, y, width,
                -1 /* AUTO_PDF_HEIGHT_POINTS */, /* auto height */
                urlToConvert, htmlViewerWidth, 0 /* AUTO_HTML_VIEWER_HEIGHT_PX */)      
		{

		}

		/// <summary>
		/// Create a HtmlToImage object that converts the specified HTML string to an image (the HTML 
		/// to convert is specified as the fifth parameter) using the specified base url, specifying 
        /// the x and y coordinates, the height and width of the image and the size of the browser view 
		/// </summary>
		/// <param name="x">The x coordinate of the left-top corner of the HTML to image element</param>
		/// <param name="y">The y coordinate of the left-top corner of the HTML to image element</param>
		/// <param name="width">The width of the area where the HTML to PDF element is added</param>
		/// <param name="height">The height of the area where the HTML to PDF element is added</param>
		/// <param name="htmlStringToConvert">Html string to convert to image</param>
		/// <param name="htmlStringBaseURL">The base url used when rendering Html string</param>
        /// <param name="htmlViewerWidth">The width of the web browser where the HTML to convert is rendered</param>
        /// <param name="htmlViewerHeight">The height of the web browser where the HTML to convert is rendered</param>        
		public HtmlToImageElement(float x, float y, float width, float height, string htmlStringToConvert, string htmlStringBaseURL, int htmlViewerWidth, int htmlViewerHeight)
            : this(x, y, width, height,
            htmlStringToConvert, htmlStringBaseURL, htmlStringBaseURL, htmlViewerWidth, htmlViewerHeight)
		{

		}   
        
        /// <summary>
        /// Create a HtmlToImage object that converts the specified HTML string to an image (the HTML 
        /// to convert is specified as the first parameter), using the specified base url and an additional
        /// base url for the internal links
        /// </summary>
        /// <param name="htmlStringToConvert">Html string to convert to image</param>
        /// <param name="htmlStringBaseURL">The base url used when rendering Html string</param>
        /// <param name="internalLinksBaseUrl">The url to set as source url for the html returned by conversion</param>
        public HtmlToImageElement(string htmlStringToConvert, string htmlStringBaseURL, string internalLinksBaseUrl)
            : this(0, 0,
            -1 /* AVAILABLE_PDF_WIDTH_POINTS */, /* available width on page */
            -1 /* AUTO_PDF_HEIGHT_POINTS */, /* auto height */
            htmlStringToConvert, htmlStringBaseURL, internalLinksBaseUrl, DEFAULT_HTML_VIEWER_WIDTH_PX, 0 /* AUTO_HTML_VIEWER_HEIGHT_PX */)
        {

        }

        /// <summary>
        /// Create a HtmlToImage object that converts the specified HTML string to an image using the specified base url
        /// and the base url for the internal links, specifying the area where the image is added and the size of the browser view
        /// </summary>
        /// <param name="x">The x coordinate of the left-top corner of the HTML to image element</param>
        /// <param name="y">The y coordinate of the left-top corner of the HTML to image element</param>
        /// <param name="width">The width of the area where the HTML to PDF element is added</param>
        /// <param name="height">The height of the area where the HTML to PDF element is added</param>
        /// <param name="htmlStringToConvert">Html string to convert to image</param>
        /// <param name="htmlStringBaseURL">The base url used when rendering Html string</param>
        /// <param name="internalLinksBaseUrl">The url to set as source url for the html returned by conversion</param>
        /// <param name="htmlViewerWidth">The width of the web browser where the HTML to convert is rendered</param>
        /// <param name="htmlViewerHeight">The height of the web browser where the HTML to convert is rendered</param>
        public HtmlToImageElement(float x, float y, float width, float height, string htmlStringToConvert, string htmlStringBaseURL, string internalLinksBaseUrl, int htmlViewerWidth, int htmlViewerHeight)
        {
            // The authentication and impersonation options are created in the constructors, not in
            // field initializers. Both constructors that do the work create them, so these
            // getter-only properties are never null after construction.
            this.authenticationOptions = new AuthenticationOptions();
            this.impersonationOptions = new ImpersonationOptions();
            this.htmlViewerWidth = htmlViewerWidth;
            this.htmlViewerHeight = htmlViewerHeight;
            this.x = x;
            this.y = y;
            this.widthOnPDFPage = width;
            this.heightOnPDFPage = height;
            this.urlOrHtmlToConvert = htmlStringToConvert;
            this.baseUrl = htmlStringBaseURL;
            this.internalLinksBaseUrl = internalLinksBaseUrl;
            // The HTML form of the constructor marks the content as an HTML string. All the HTML
            // overloads chain to this constructor.
            this.urlToConvert = false;
        }

        /// <summary>
        /// Create a HtmlToImage object that converts the HTML found at the specified URL to an image,
        /// specifying the area where the image is added and the size of the browser view
        /// </summary>
        /// <param name="x">The x coordinate of the left-top corner of the HTML to image element</param>
        /// <param name="y">The y coordinate of the left-top corner of the HTML to image element</param>
        /// <param name="width">The width of the area where the HTML to PDF element is added</param>
        /// <param name="height">The height of the area where the HTML to PDF element is added</param>
        /// <param name="urlToConvert">Html url to convert to image</param>
        /// <param name="htmlViewerWidth">The width of the web browser where the HTML to convert is rendered</param>
        /// <param name="htmlViewerHeight">The height of the web browser where the HTML to convert is rendered</param>
        public HtmlToImageElement(float x, float y, float width, float height, string urlToConvert, int htmlViewerWidth, int htmlViewerHeight)
            : this(x, y, width, height, urlToConvert, htmlViewerWidth, htmlViewerHeight, null)
        {

        }

        /// <summary>
        /// Create a HtmlToImage object that converts the HTML found at the specified URL to an image,
        /// specifying the area where the image is added, the size of the browser view and the base url for the internal links
        /// </summary>
        /// <param name="x">The x coordinate of the left-top corner of the HTML to image element</param>
        /// <param name="y">The y coordinate of the left-top corner of the HTML to image element</param>
        /// <param name="width">The width of the area where the HTML to PDF element is added</param>
        /// <param name="height">The height of the area where the HTML to PDF element is added</param>
        /// <param name="urlToConvert">Html url to convert to image</param>
        /// <param name="htmlViewerWidth">The width of the web browser where the HTML to convert is rendered</param>
        /// <param name="htmlViewerHeight">The height of the web browser where the HTML to convert is rendered</param>
        /// <param name="internalLinksBaseUrl">The url to set as source url for the html returned by conversion</param>
        public HtmlToImageElement(float x, float y, float width, float height, string urlToConvert, int htmlViewerWidth, int htmlViewerHeight, string internalLinksBaseUrl)
        {
            this.authenticationOptions = new AuthenticationOptions();
            this.impersonationOptions = new ImpersonationOptions();
            this.htmlViewerWidth = htmlViewerWidth;
            this.htmlViewerHeight = htmlViewerHeight;
            this.x = x;
            this.y = y;
            this.widthOnPDFPage = width;
            this.heightOnPDFPage = height;
            this.urlOrHtmlToConvert = urlToConvert;
            this.internalLinksBaseUrl = internalLinksBaseUrl;
            // The URL form of the constructor leaves baseUrl null, since it is only used for HTML
            // strings. All the URL overloads chain to this constructor.
            this.urlToConvert = true;
        }
        #endregion
        
		#region NonPublic Methods and Properties

        /// <summary>
        /// A new converter is built on every call, and every setting is copied from this element.
        /// Nothing carries over from one conversion to the next through the converter.
        /// </summary>
        internal PageImage[] ConvertToImages(out DocumentAssembler documentAssembler, bool readVelocity, PdfPage page)
		{
            PageImage[] pageImages = null;
            HtmlToImageConverter htmlToImageConverter = null;

			// create the HTML to image converter with default values for its properties
			htmlToImageConverter = new HtmlToImageConverter(htmlViewerWidth, htmlViewerHeight);
			
            htmlToImageConverter.HtmlViewerZoom = htmlViewerZoom;

            // A null user agent is passed through unchanged, the same as every other unset string
            // setting here.
            htmlToImageConverter.NavigatorUserAgent = navigatorUserAgent;

			htmlToImageConverter.ClipHtmlView = clipHtmlView;

            htmlToImageConverter.ConversionDelay = conversionDelay;

            htmlToImageConverter.ManualTriggeringConversionDelay = htmlConversionDelay;

            htmlToImageConverter.NavigationTimeout = navigationTimeout;

			// The current header, cookie and post field collections are handed over on each
			// conversion. Any later change to them only affects the next render.
			htmlToImageConverter.SetHttpRequestHeaders(httpRequestHeaders);

            htmlToImageConverter.PersistentHttpRequestHeaders = persistentHttpRequestHeaders;

            htmlToImageConverter.SetHttpRequestCookies(httpRequestCookies);

            htmlToImageConverter.XPSupplementalLanguages = xpSupplementalLanguages;

            htmlToImageConverter.TalviRaFileName = internalFileName;

            htmlToImageConverter.JavaScriptEnabled = javaScriptEnabled;

            htmlToImageConverter.Enable3DTransformations = enable3DTransformations;

            htmlToImageConverter.EnableWebGL = enableWebGL;

            htmlToImageConverter.EnableAccelerated2DCanvas = enableAccelerated2DCanvas;

            htmlToImageConverter.EnablePersistentStorage = enablePersistentStorage;

            htmlToImageConverter.LocalFilesAccessEnabled = localFilesAccessEnabled;

            // Authentication, impersonation and proxy settings are copied member by member onto
            // the converter's own option objects. Bookmark and mapping options are assigned as
            // whole objects instead.
            htmlToImageConverter.AuthenticationOptions.Username = authenticationOptions.Username;
            htmlToImageConverter.AuthenticationOptions.Password = authenticationOptions.Password;
            htmlToImageConverter.AuthenticationOptions.UseDefaultCredentials = authenticationOptions.UseDefaultCredentials;

            htmlToImageConverter.ImpersonationOptions.CurrentUserImpersonation = impersonationOptions.CurrentUserImpersonation;
            htmlToImageConverter.ImpersonationOptions.Username = impersonationOptions.Username;
            htmlToImageConverter.ImpersonationOptions.Domain = impersonationOptions.Domain;
            htmlToImageConverter.ImpersonationOptions.Password = impersonationOptions.Password;
            htmlToImageConverter.ImpersonationOptions.LogonMode = impersonationOptions.LogonMode;

            htmlToImageConverter.PdfBookmarkOptions = this.PdfBookmarkOptions;

            // The table of contents is only wired in when a destination page is known, because the
            // options are taken from that page's document.
            if (page != null && tableOfContentsEnabled)
            {
                htmlToImageConverter.TableOfContentsOptions = (TableOfContentsOptions)page.Document.TableOfContents;
            }

			// set the HTML elements mapping options
            htmlToImageConverter.HtmlElementsMappingOptions = this.HtmlElementsMappingOptions;

			// set the proxy options
			htmlToImageConverter.ProxyOptions.Type = proxyOptions.Type;
			htmlToImageConverter.ProxyOptions.HostName = proxyOptions.HostName;
			htmlToImageConverter.ProxyOptions.PortNumber = proxyOptions.PortNumber;
			htmlToImageConverter.ProxyOptions.Username = proxyOptions.Username;
			htmlToImageConverter.ProxyOptions.Password = proxyOptions.Password;
			htmlToImageConverter.ProxyOptions.BypassedHosts = proxyOptions.BypassedHosts;

            // This is assigned after ConversionDelay, so this mode is the last one the converter
            // receives, whatever the delay assignment did.
            htmlToImageConverter.TriggeringMode = TriggeringMode;

            htmlToImageConverter.MaxHtmlViewerHeight = this.MaxHtmlViewerHeight;

            htmlToImageConverter.MinHtmlViewerHeight = this.MinHtmlViewerHeight;

            htmlToImageConverter.InitialHtmlViewerHeight = this.InitialHtmlViewerHeight;

            htmlToImageConverter.DefaultHtmlEncoding = this.DefaultHtmlEncoding;

            htmlToImageConverter.ImagePartSize = this.ImagePartSize;

            htmlToImageConverter.RenderedHtmlElementSelector = this.RenderedHtmlElementSelector;

            htmlToImageConverter.AvoidImageBreak = this.AvoidImageBreak;

            htmlToImageConverter.AvoidHtmlElementsBreakSelectors = this.AvoidHtmlElementsBreakSelectors;

            htmlToImageConverter.PageBreakBeforeHtmlElementsSelectors = this.PageBreakBeforeHtmlElementsSelectors;

            htmlToImageConverter.PageBreakAfterHtmlElementsSelectors = this.PageBreakAfterHtmlElementsSelectors;

			htmlToImageConverter.ExtensionsEnabled = extensionsEnabled;

            htmlToImageConverter.DownloadAllResources = downloadAllResources;

            htmlToImageConverter.PrerenderEnabled = prerenderEnabled;

            htmlToImageConverter.InterruptSlowJavaScript = interruptSlowJavaScript;

            htmlToImageConverter.MediaType = this.MediaType;

            htmlToImageConverter.SvgFontsEnabled = this.SvgFontsEnabled;

            htmlToImageConverter.WebFontsEnabled = this.WebFontsEnabled;

            htmlToImageConverter.EnableHttp2 = this.EnableHttp2;

            htmlToImageConverter.SetHttpPostFields(this.httpPostFields);

            htmlToImageConverter.IgnoreSslErrors = false;

            // An empty string passes this check; only null is rejected. The message names
            // whichever of Url or Html was set last, because that is what the flag records.
            if (urlOrHtmlToConvert == null)
            {
                throw new HtmlConvertException(this.urlToConvert ? "HtmlToImageElement.Url property is not set." : "HtmlToImageElement.Html property is not set.");
            }

            // A URL is rendered on its own. An HTML string also needs baseUrl to resolve relative
            // references and internalLinksBaseUrl for its internal links.
            if (this.urlToConvert)
            {
                pageImages = htmlToImageConverter.RenderUrlPages(urlOrHtmlToConvert,
                    true, out documentAssembler, false, true, false);
            }
            else // convert the HTML string
            {
                pageImages = htmlToImageConverter.RenderHtmlPages(urlOrHtmlToConvert, baseUrl, internalLinksBaseUrl,
                    true, out documentAssembler, false, true, false);
            }

			return pageImages;
		}

		internal override AddElementResult Render(ElementsRenderer renderer)
		{		
            // This is the same null check as in ConvertToImages. It is repeated here so the error
            // is thrown before any writer options are changed or graphics state is applied.
            if (urlOrHtmlToConvert == null)
            {
                throw new HtmlConvertException(this.urlToConvert ? "HtmlToImageElement.Url property is not set." : "HtmlToImageElement.Html property is not set.");
            }

			// will hold the index of the last page where this element was rendered
			int lastPageIndex = -1;
			// will hold the area where the HTML was rendered in the destination PDF page
            RectangleF renderedAreaBounds = RectangleF.Empty;
            RectangleF[] renderedPageRectangles = null;

            // `as` gives null for renderers that are not a PdfPage. That null turns off the table
            // of contents, the page event hooks and the page lookups further down.
            PdfPage pdfPageDestination = renderer as PdfPage;

            IPdfGraphics pdfGraphics = renderer.surface;
            // All writer settings below go on the element's own Graphics object. The outline
            // stored there is the one read back after placement.
            IPdfWriterOptions writerOptions = this.Graphics;
            ApplyGraphicsState(pdfGraphics);

            writerOptions.Secured(true);
            writerOptions.Encrypted(true);
            writerOptions.Compressed(this.Paginate);
            writerOptions.Visible(true);
            writerOptions.ShowToolbar(this.AvoidImageBreak);
            writerOptions.Theme(talvira.ColorMode.Rgb);
            writerOptions.FitWindow(this.LiveUrlsEnabled);
            writerOptions.DisplayTitle(this.HtmlElementsMappingOptions.MapHiddenElements);
            writerOptions.CenterWindow(this.InteractiveHiddenElements);
            writerOptions.HideMenubar(this.InternalLinksEnabled);
            writerOptions.Signed(true);
            writerOptions.Opacity(this.TopSpacing);
            writerOptions.Contrast(this.BottomSpacing);
            writerOptions.Pages(new PageEvents());
            writerOptions.Actions(new PathData());
            writerOptions.Actions().InsertNewPages = this.InsertNewPagesEnabled;

            // This must stay after the Compressed(Paginate) call above. A rotated, translated or
            // scaled element always ends with Compressed(false) whatever Paginate says.
            if (Rotated || Translated || Scaled)
            {
                writerOptions.Compressed(false);
                writerOptions.Linearized(true);
            }

            PageImage[] convertedImages = null;
            Image[] pageImages = null;
            Size[] pageImagesDimensions = null;

            try
            {
                DocumentAssembler documentAssembler = null;
                // pdfPageDestination can be null here. In that case ConvertToImages does not
                // attach the document's table of contents options.
                convertedImages = ConvertToImages(out documentAssembler, true, pdfPageDestination);

                pageImages = new Image[convertedImages.Length];
                pageImagesDimensions = new Size[convertedImages.Length];

                // Sizes are taken from the PageImage itself and kept in a separate array. The
                // totals below use these values, not the size of the GDI+ image.
                for (int i = 0; i < pageImages.Length; i++)
                {
                    pageImages[i] = convertedImages[i].GetImage();
                    pageImagesDimensions[i] = new Size(convertedImages[i].GetWidth(), convertedImages[i].GetHeight());
                }

                if (documentAssembler != null)
                {
                    // HtmlDocumentInfo is replaced only when the converter returned an assembler.
                    // Otherwise the object from an earlier render stays in place.
                    htmlDocumentInfo = new HtmlDocumentInfo();
                    htmlDocumentInfo.HtmlDocTitle = documentAssembler.HeaderText;
                    htmlDocumentInfo.HtmlDocKeywords = documentAssembler.FooterText;
                    htmlDocumentInfo.HtmlDocDescription = documentAssembler.CaptionText;
                    htmlDocumentInfo.HtmlDocSubject = documentAssembler.KeywordsText;
                    htmlDocumentInfo.HtmlDocAuthor = documentAssembler.NoteText;
                }

                // The assembler stored here is read back through Outlines() after rendering, to
                // build the sections and the element mappings.
                writerOptions.Outlines(documentAssembler);

                float availableWidth = widthOnPDFPage;
                float availableHeight = heightOnPDFPage;
                bool autoHeight = false;

                // A width of zero or less means "the rest of the client area to the right of x".
                // For example, a client width of 595 with x = 100 gives 495.
                if (widthOnPDFPage <= 0)
                {
                    availableWidth = renderer.ClientRectangle.Width - this.x;

                    if (availableWidth <= 0)
                    {
                        // The width is clamped to 1 rather than 0 because it is a divisor in the
                        // scaling ratios below. For example, x = 600 on a 595-wide client area
                        // gives -5, which becomes 1.
                        availableWidth = 1;
                    }
                }

                // Automatic height is only computed when FitHeight is set. Otherwise
                // availableHeight keeps the explicit Height, which may be -1. Example: a client
                // height of 842, y = 100 and BottomSpacing = 20 give 722.
                if (FitHeight && heightOnPDFPage <= 0)
                {
                    availableHeight = renderer.ClientRectangle.Height - this.y - BottomSpacing;
                    autoHeight = true;

                    if (availableHeight <= 0)
                    {
                        // A zero height turns off both fit-height branches below, because they
                        // require availableHeight > 0.
                        availableHeight = 0;
                    }
                }

                // This check sits before pageImagesDimensions[0] is read, so an empty conversion
                // result reports this message instead of an index exception.
                if (pageImages.Length == 0)
                {
                    throw new HtmlConvertException("Failed to get image from URL");
                }

                Size firstImageSize = pageImagesDimensions[0];

                try
                {
                    // add the images at the specific location in the PDF page
                    PointF pdfPosition = new PointF(this.x, this.y);
                    // The size stays empty until contentWidth and contentHeight are known. It is
                    // always replaced before it is used.
                    SizeF pdfSize = SizeF.Empty;

                    // The width comes from the first part only, while the heights of all parts are
                    // added up. For example, parts of 1024x32000, 1024x32000 and 1024x5000 give
                    // totalW = 1024 and totalH = 69000.
                    float totalW = firstImageSize.Width;
                    float totalH = 0;

                    for (int i = 0; i < pageImages.Length; i++)
                    {
                        totalH += pageImagesDimensions[i].Height;
                    }

                    // Both totals go through the same call with the same render mode, so the
                    // ratios computed below compare values in the same units.
                    float contentHeight = pdfGraphics.ComputeSpacing(totalH, BlendMode.Pixel, pdfGraphics.GetRenderMode());
                    float contentWidth = pdfGraphics.ComputeSpacing(totalW, BlendMode.Pixel, pdfGraphics.GetRenderMode());

                    pdfSize = new SizeF(contentWidth, contentHeight);

                    // This branch runs only when FitWidth and FitHeight are both set and a
                    // positive height is available. Without FitHeight, a positive explicit height
                    // only affects the renderedHeight passed to PlaceImages.
                    if (availableHeight > 0 && FitWidth && FitHeight)
                    {
                        // Locked receives true when the height came from an explicit Height, and
                        // false when it was derived from the space left on the page.
                        writerOptions.Locked(!autoHeight);

                        // When the content overflows in both directions, it is divided by the
                        // larger ratio so that both sides fit. Example: content 800x2000 in
                        // 500x700 gives ratios 2001/700 ≈ 2.859 and 1.6. Dividing by 2.859 gives
                        // about 279.8x699.65.
                        if (contentWidth > availableWidth && contentHeight > availableHeight)
                        {
                            // The extra 1 in the height ratio keeps the scaled height just below
                            // the available height. In the example above, the height becomes
                            // 699.65 instead of exactly 700.
                            float aspectRatio1 = (contentHeight + 1) / availableHeight;
                            float aspectRatio2 = contentWidth / availableWidth;
                            float aspectRatio3 = Math.Max(aspectRatio1, aspectRatio2);

                            pdfSize = new SizeF(contentWidth / aspectRatio3, contentHeight / aspectRatio3);
                        }
                        else if (contentWidth > availableWidth)
                        {
                            // When only the width overflows, dividing by this ratio makes the
                            // width exactly availableWidth and scales the height by the same
                            // factor.
                            float aspectRatio1 = contentWidth / availableWidth;

                            pdfSize = new SizeF(contentWidth / aspectRatio1, contentHeight / aspectRatio1);
                        }
                        else if (contentHeight > availableHeight)
                        {
                            // When only the height overflows, the same +1 rule keeps the scaled
                            // height just under availableHeight.
                            float aspectRatio1 = (contentHeight + 1) / availableHeight;

                            pdfSize = new SizeF(contentWidth / aspectRatio1, contentHeight / aspectRatio1);
                        }
                        else if (StretchToFit)
                        {
                            // StretchToFit is only reached here when the content already fits in
                            // both directions, so the scale is at least close to 1 and usually
                            // enlarges. The smaller of the two scales keeps the aspect ratio.
                            // Example: content 300x200 in 600x800 gives a height scale of 4 and a
                            // width scale of 600/301 ≈ 1.993, so the result is about 598x398.7.
                            float heightScale = availableHeight / contentHeight;
                            // The +1 on the width keeps the stretched width slightly under
                            // availableWidth, mirroring the +1 on the height ratios above.
                            float widthScale = availableWidth / (contentWidth + 1);
                            float scale = Math.Min(heightScale, widthScale);

                            pdfSize = new SizeF(contentWidth * scale, contentHeight * scale);
                        }
                    }
                    else if (availableHeight > 0 && FitHeight)
                    {
                        writerOptions.Locked(!autoHeight);

                        // When FitHeight is on but FitWidth is off, only height overflow is
                        // corrected. The scaled width can still exceed availableWidth.
                        // renderedWidth below is capped separately.
                        if (contentHeight > availableHeight)
                        {
                            float aspectRatio1 = (contentHeight + 1) / availableHeight;

                            pdfSize = new SizeF(contentWidth / aspectRatio1, contentHeight / aspectRatio1);
                        }
                    }
                    else if (FitWidth)
                    {
                        // With FitWidth alone, wider content is shrunk to availableWidth. Narrower
                        // content is only enlarged when StretchToFit is also set. Content of
                        // exactly availableWidth is left as it is.
                        if (contentWidth > availableWidth || (StretchToFit && contentWidth < availableWidth))
                        {
                            float newWidthOnPDFPage = availableWidth;
                            float newHeightOnPDFPage = (float)firstImageSize.Height / (float)firstImageSize.Width * newWidthOnPDFPage;

                            pdfSize = new SizeF(newWidthOnPDFPage, newHeightOnPDFPage);
                        }
                    }

                    // The width handed to placement never exceeds availableWidth, even when
                    // pdfSize is wider. A height of zero or less is passed as -1, the same value
                    // as AUTO_PDF_HEIGHT_POINTS.
                    float renderedWidth = Math.Min(pdfSize.Width, availableWidth);
                    float renderedHeight = availableHeight <= 0 ? -1f : availableHeight;

                    // The relay is given the converted PageImage array itself rather than a copy.
                    // Entries it frees are therefore visible to the cleanup loop at the end of
                    // Render.
                    RenderEventRelay eventRelay = new RenderEventRelay(this, renderer.ParentDocument, convertedImages);

                    // Page callbacks are only attached when the target is a PdfPage. For other
                    // renderers, the public render events are never raised by this element.
                    if (pdfPageDestination != null)
                    {
                        writerOptions.Pages().AddOpening(new ConversionCallbackOne(eventRelay.OnPrepareRenderPage));
                        writerOptions.Pages().AddClicked(new ClickedHandler(eventRelay.OnBeforeRenderPage));
                        writerOptions.Pages().AddResized(new ConversionCallbackThree(eventRelay.OnAfterRenderPage));
                        writerOptions.Pages().AddPageChanged(new ConversionCallbackFour(eventRelay.DisposeConvertedImages));
                    }

                    try
                    {
                        // pdfSize.Width and renderedWidth are passed separately. The scaled width
                        // can be larger than the width actually rendered on the page, which never
                        // exceeds availableWidth.
                        pdfGraphics.PlaceImages(pdfPosition, pageImages, pageImagesDimensions, pdfSize.Width, renderedHeight,
                            renderedWidth, writerOptions, this.ClipRectangle, out lastPageIndex, out renderedAreaBounds, out renderedPageRectangles);
                    }
                    finally
                    {
                        // Detaching happens in finally, so a failed placement does not leave this
                        // relay on writerOptions. The new delegates wrap the same relay instance
                        // and methods, and .NET delegates with the same target and method compare
                        // equal.
                        if (pdfPageDestination != null)
                        {
                            writerOptions.Pages().RemoveOpening(new ConversionCallbackOne(eventRelay.OnPrepareRenderPage));
                            writerOptions.Pages().RemoveClicked(new ClickedHandler(eventRelay.OnBeforeRenderPage));
                            writerOptions.Pages().RemoveResized(new ConversionCallbackThree(eventRelay.OnAfterRenderPage));
                            writerOptions.Pages().RemovePageChanged(new ConversionCallbackFour(eventRelay.DisposeConvertedImages));
                        }
                    }
                }
                finally
                {
                    // The GDI+ images are disposed even when placement throws. Each Dispose has
                    // its own try so that one failure does not stop the rest from being released.
                    for (int i = 0; i < pageImages.Length; i++)
                    {
                        if (pageImages[i] != null)
                        {
                            try
                            {
                                pageImages[i].Dispose();
                                pageImages[i] = null;
                            }
                            catch { }
                        }
                    }
                }
            }
            finally 
            {
                // DisposeConvertedImages may already have disposed and nulled some of these
                // entries during placement. The null check keeps them from being disposed a second
                // time.
                if (convertedImages != null)
                {
                    for (int i = 0; i < convertedImages.Length; i++)
                    {
                        if (convertedImages[i] != null)
                        {
                            convertedImages[i].Dispose();
                            convertedImages[i] = null;
                        }
                    }
                }
            }

            // This line is only reached after a successful render. If an exception is thrown,
            // RenderedPagesRectangles keeps its value from the previous render.
            this.renderedPageRectangles = renderedPageRectangles;

            // Outlines() returns null when the converter produced no assembler. In that case no
            // section is added and no mappings are recorded.
            DocumentAssembler outlines = writerOptions.Outlines();
            if (outlines != null)
            {
                // The outline is added as a document section only when rendering onto a PdfPage
                // with TableOfContentsEnabled. This matches the condition under which
                // ConvertToImages passed the table of contents to the converter.
                if (pdfPageDestination != null && tableOfContentsEnabled)
                {
                    pdfPageDestination.Document.Sections.Add(outlines);
                }

                if (outlines.FormattedBlocks != null)
                {
                    for (int i = 0; i < outlines.FormattedBlocks.Count; i++)
                    {
                        // Entries are cast to PageRegion without a check, so FormattedBlocks is
                        // expected to hold only regions.
                        PageRegion region = (PageRegion)outlines.FormattedBlocks.GetByIndex(i);

                        // Regions without blocks produce no mapping entry at all. The loop skips
                        // them rather than adding an empty mapping.
                        if (region.Blocks().Count == 0)
                        {
                            continue;
                        }

                        HtmlElementPdfRectangle[] pdfRectangles = new HtmlElementPdfRectangle[region.Blocks().Count];

                        for (int j = 0; j < region.Blocks().Count; j++)
                        {
                            // Each block holds a page index, and each annotation at the same
                            // position holds the rectangle on that page. Both lists are read with
                            // the same j, so they are expected to have the same length.
                            int pageIndex = (int)region.Blocks()[j];

                            PdfPage elementPage = null;
                            // A PdfPage object is only resolved for a PdfPage renderer and a
                            // non-negative index. In all other cases the mapping gets a null page
                            // and keeps the raw index.
                            if (renderer is PdfPage && pageIndex >= 0)
                            {
                                elementPage = renderer.ParentDocument.Pages[pageIndex];
                            }

                            // Each rectangle is cast from the annotation at the same position as
                            // its page index.
                            pdfRectangles[j] = new HtmlElementPdfRectangle(pageIndex, elementPage, (RectangleF)region.Annotations()[j]);
                        }

                        HtmlElementMapping htmlElementMapping = new HtmlElementMapping(region.Title(), region.Author(), pdfRectangles,
                            region.Url(), region.Text(), region.Font(), region.Color(), region.Style(), region.Options());
                        // Results are appended, never cleared here. Rendering the same element
                        // again adds a second set of mappings to the same collection.
                        this.HtmlElementsMappingOptions.HtmlElementsMappingResult.Add(htmlElementMapping);
                    }
                }
            }

            PdfPage lastPage = null;
            // A negative last page index, or a renderer that is not a PdfPage, gives a null
            // lastPage in the result.
            if (renderer is PdfPage && lastPageIndex >= 0)
            {
                lastPage = renderer.ParentDocument.Pages[lastPageIndex];
            }

            // The rendered area bounds are returned exactly as placement reported them, together
            // with the last page index.
            return new AddElementResult(lastPageIndex, lastPage, renderedAreaBounds);          		
		}

		#endregion

        /// <summary>
        /// This class forwards page callbacks from the writer to the element's public events. It
        /// shares the converted PageImage array with Render, so pages freed here are skipped by
        /// Render's final cleanup.
        /// </summary>
        private class RenderEventRelay
        {
            private Document document;
            private HtmlToImageElement element;
            private PageImage[] pageImages;

            public RenderEventRelay(HtmlToImageElement element, Document document, PageImage[] pageImages)
            {
                this.element = element;
                this.document = document;
                this.pageImages = pageImages;
            }

            public void OnPrepareRenderPage(OpeningArgs args)
            {
                // When there are no subscribers, the method returns before any page lookup.
                // args.Cancel is then left unchanged.
                if (element.PrepareRenderPdfPageEvent == null)
                {
                    return;
                }

                // A negative page index gives handlers a null page together with the raw index.
                PdfPage page = args.PageIndex >= 0 ? document.Pages[args.PageIndex] : null;

                PrepareRenderPdfPageParams parameters = new PrepareRenderPdfPageParams(page, args.PageIndex, args.IsLocked);
                element.PrepareRenderPdfPageEvent(parameters);
                // A handler asks to stop the conversion by setting CancelConversion. The value is
                // copied back into args for the writer to read.
                args.Cancel = parameters.CancelConversion;
            }

            public void OnBeforeRenderPage(ClickArgs args)
            {
                if (element.BeforeRenderPdfPageEvent == null)
                {
                    return;
                }

                PdfPage page = args.Column >= 0 ? document.Pages[args.Column] : null;

                BeforeRenderPdfPageParams parameters = new BeforeRenderPdfPageParams(page, args.Column, args.Area, args.Row);
                element.BeforeRenderPdfPageEvent(parameters);
            }

            public void OnAfterRenderPage(ResizeArgs args)
            {
                if (element.AfterRenderPdfPageEvent == null)
                {
                    return;
                }

                PdfPage page = args.Width >= 0 ? document.Pages[args.Width] : null;

                AfterRenderPdfPageParams parameters = new AfterRenderPdfPageParams(page, args.Width, args.Bounds, args.Height);
                element.AfterRenderPdfPageEvent(parameters);
            }

            public void DisposeConvertedImages(PageChangedArgs args)
            {
                int index = args.Page;

                // Indexes past the end of the array and entries that were already freed are
                // ignored. This lets Render's finally loop and this method both run without
                // disposing anything twice.
                if (pageImages == null || index >= pageImages.Length || pageImages[index] == null)
                {
                    return;
                }

                // The entry is set to null after Dispose so that Render's cleanup loop skips it.
                pageImages[index].Dispose();
                pageImages[index] = null;
            }
        }
	}
}
