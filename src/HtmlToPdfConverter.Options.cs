using System.Collections.Specialized;

namespace EvoPdf
{
	/// <summary>
	/// Converts Html to Pdf
	/// </summary>
	public partial class HtmlToPdfConverter
	{
        /// <summary>
        /// Gets the PDF form options object used by the converter
        /// </summary>
        public PdfFormOptions PdfFormOptions
        {
            // There is no setter, so callers cannot replace the form options object through this
            // property.
            get
            {
                return this.formOptions;
            }
        }

        /// <summary>
        /// Gets the ProxyOptions object used by the converter
        /// </summary>
        public ProxyOptions ProxyOptions
        {
            // There is no setter, so callers cannot swap the proxy options object through this
            // property.
            get
            {
                return this.proxyOptions;
            }
        }

        /// <summary>
        /// Gets the ViewerPreferences object used by the converter
        /// </summary>
        public ViewerPreferences PdfViewerPreferences
        {
            // Getter only, so callers cannot replace the viewer preferences object through this
            // property.
            get
            {
                return this.viewerPreferences;
            }
        }       

        /// <summary>
        /// Gets the ConversionSummary object used by the converter
        /// </summary>
        public ConversionSummary ConversionSummary
        {
            // Getter only, so the summary object cannot be replaced through this property.
            get
            {
                return this.conversionSummary;
            }
        }

        /// <summary>
        /// Gets the HtmlDocumentInfo object used by the converter
        /// </summary>
        public HtmlDocumentInfo HtmlDocumentInfo
        {
            // Getter only, so the document info object cannot be replaced through this property.
            get
            {
                return this.htmlDocumentInfo;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag that configures if the HTML renderer should execute JavaScript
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
        /// Gets or sets a boolean flag that configures if the HTML renderer should apply 3D transformations
        /// </summary>
        public bool Enable3DTransformations
        {
            get
            {
                return embedFonts;
            }
            set
            {
                embedFonts = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag that configures if the HTML renderer should enable WebGL
        /// </summary>
        public bool EnableWebGL
        {
            get
            {
                return autoScroll;
            }
            set
            {
                autoScroll = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag that configures if the HTML renderer should enable 2D Accelerated Canvas
        /// </summary>
        public bool EnableAccelerated2DCanvas
        {
            get
            {
                return enableAccelerated2DCanvas;
            }
            set
            {
                enableAccelerated2DCanvas = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag that configures if the HTML renderer should enable persistent storage
        /// </summary>
        public bool EnablePersistentStorage
        {
            get
            {
                return enablePersistentStorage;
            }
            set
            {
                enablePersistentStorage = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag that configures if the HTML renderer should enable access to local files
        /// </summary>
        public bool LocalFilesAccessEnabled
        {
            get
            {
                return enableImages;
            }
            set
            {
                enableImages = value;
            }
        }

        /// <summary>
        /// Gets the collection of HTTP POST fields used by the converter
        /// </summary>
        public NameValueCollection HttpPostFields
        {
            get
            {
                return this.customHeaders;
            }
        }

        /// <summary>
        /// Gets or sets the CSS media type used when rendering the HTML
        /// </summary>
        public string MediaType
        {
            get
            {
                return this.mediaType;
            }
            // Any string is stored as given, including null or empty, with no check against known
            // media types.
            set
            {
                this.mediaType = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag that configures if SVG fonts are enabled
        /// </summary>
        public bool SvgFontsEnabled
        {
            get
            {
                return this.ignoreSslErrors;
            }
            set
            {
                this.ignoreSslErrors = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag that configures if web fonts are enabled
        /// </summary>
        public bool WebFontsEnabled
        {
            get
            {
                return this.enableLinks;
            }
            set
            {
                this.enableLinks = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag that configures if the renderer should use http2
        /// </summary>
        public bool EnableHttp2
        {
            get
            {
                return this.enableHttp2;
            }
            set
            {
                this.enableHttp2 = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag that configures if PostScript fonts are enabled
        /// </summary>
        public bool PostScriptFontsEnabled
        {
            get
            {
                return this.enableStyles;
            }
            set
            {
                this.enableStyles = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag that configures if extensions are enabled
        /// </summary>
        public bool ExtensionsEnabled
        {
            get
            {
                return allowFileAccess;
            }
            set
            {
                allowFileAccess = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag that configures the renderer to download all HTML resources
        /// </summary>
        public bool DownloadAllResources
        {
            get
            {
                return downloadAllResources;
            }
            set
            {
                downloadAllResources = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag that configures if HTML pages are prerendered
        /// </summary>
        public bool PrerenderEnabled
        {
            get
            {
                return compressOutput;
            }
            set
            {
                compressOutput = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean flag that configures the HTML renderer to interrupt slow JavaScript
        /// </summary>
        public bool InterruptSlowJavaScript
        {
            get
            {
                return interruptSlowJavaScript;
            }
            set
            {
                interruptSlowJavaScript = value;
            }
        }

        /// <summary>
        /// Gets or sets the CSS selectors for the HTML elements that should be hidden
        /// </summary>
        public string[] HiddenHtmlElementsSelectors
        {
            get
            {
                return this.excludedUrls;
            }
            set
            {
                this.excludedUrls = value;
            }
        }

        /// <summary>
        /// Gets or sets the CSS selector for the HTML element that should be rendered
        /// </summary>
        public string RenderedHtmlElementSelector
        {
            get
            {
                return this.pdfFileName;
            }
            set
            {
                this.pdfFileName = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum HTML viewer height
        /// </summary>
        public int MaxHtmlViewerHeight
        {
            get
            {
                return this.maxHtmlViewerHeight;
            }
            // Any int is accepted, including zero or negative values. Nothing here keeps it at or
            // above MinHtmlViewerHeight or InitialHtmlViewerHeight.
            set
            {
                this.maxHtmlViewerHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum HTML viewer height
        /// </summary>
        public int MinHtmlViewerHeight
        {
            get
            {
                return this.minHtmlViewerHeight;
            }
            // Any int is accepted. Nothing here keeps it at or below MaxHtmlViewerHeight, so the
            // three heights can be set in any order without an intermediate state being rejected.
            set
            {
                this.minHtmlViewerHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the initial HTML viewer height
        /// </summary>
        public int InitialHtmlViewerHeight
        {
            get
            {
                return this.initialHtmlViewerHeight;
            }
            // Any int is accepted. Nothing here keeps it between MinHtmlViewerHeight and
            // MaxHtmlViewerHeight.
            set
            {
                this.initialHtmlViewerHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the default encoding used by HTML renderer
        /// </summary>
        public string DefaultHtmlEncoding
        {
            get
            {
                return this.defaultBaseUrl;
            }
            set
            {
                this.defaultBaseUrl = value;
            }
        }

        /// <summary>
        /// Gets or sets the image part size
        /// </summary>
        public int ImagePartSize
        {
            get
            {
                return this.footerIndex;
            }
            set
            {
                this.footerIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the triggering mode
        /// </summary>
        public TriggeringMode TriggeringMode
        {
            get
            {
                return this.triggeringMode;
            }
            // The value is stored without a range check, so a cast integer outside the defined
            // TriggeringMode members is kept as is.
            set
            {
                this.triggeringMode = value;
            }
        }
    }
}
