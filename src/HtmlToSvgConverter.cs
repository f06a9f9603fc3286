namespace EvoPdf
{
    using System;
    using System.IO;
    using System.Collections.Specialized;
    using System.Runtime.InteropServices;
    using talvira;

    /// <summary>
    /// HtmlToSvgConverter Class
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class HtmlToSvgConverter
    {
        /// <summary>
        /// Read again at every conversion to obtain the evaluation flag passed in the settings.
        /// </summary>
        private string licenseKey;
        private int htmlViewerWidth = 1024;
        private int htmlViewerHeight = 0;
        private bool clipHtmlView = false;
        /// <summary>
        /// Set in the constructor from UnitsConverter rather than by an initializer.
        /// </summary>
        private int outputResolution;
        private bool outputSize = true;
        private int maxHtmlViewerHeight = 0;
        private int minHtmlViewerHeight = 0;
        private int initialHtmlViewerHeight = 0;
        private int htmlViewerZoom = 100;
        private string navigatorUserAgent;
        private bool javaScriptEnabled = true;
        private bool enable3DTransformations = false;
        private bool enableWebGL = false;
        private bool enableAccelerated2DCanvas = false;
        private bool enablePersistentStorage = false;
        private bool localFilesAccessEnabled = true;
        /// <summary>
        /// Starts consistent with conversionDelay. A positive delay is what the ConversionDelay
        /// setter maps to TriggeringMode.ConversionDelay.
        /// </summary>
        private TriggeringMode triggeringMode = TriggeringMode.ConversionDelay;
        /// <summary>
        /// Delays and timeout are kept in seconds. The conversion methods multiply them by 1000
        /// before passing them on.
        /// </summary>
        private int conversionDelay = 2;
        private int manualTriggeringConversionDelay = 2;
        private int navigationTimeout = 60;
        private string mediaType;
        private bool svgFontsEnabled = false;
        private bool webFontsEnabled = false;
        private AuthenticationOptions authenticationOptions;
        private ImpersonationOptions impersonationOptions;
        /// <summary>
        /// The NameValueCollection fields are created once and exposed only through getters.
        /// Callers fill them in place, and their contents carry over to every later conversion made
        /// by this instance.
        /// </summary>
        private NameValueCollection httpRequestHeaders = new NameValueCollection();
        private bool persistentHttpRequestHeaders = true;
        private NameValueCollection httpRequestCookies = new NameValueCollection();
        private NameValueCollection httpPostFields = new NameValueCollection();
        private bool extensionsEnabled = false;
        private bool downloadAllResources = false;
        private bool prerenderEnabled = false;
        string defaultHtmlEncoding = string.Empty;
        private ProxyOptions proxyOptions;
        private bool interruptSlowJavaScript = false;
        private string renderedHtmlElementSelector;
        private bool enableHttp2 = false;
        /// <summary>
        /// Set only through the write-only TalviRaFileName and handed to every ConversionJob. It
        /// stays null until assigned.
        /// </summary>
        private string internalFileName;

        /// <summary>
        /// HtmlToSvgConverter constructor
        /// </summary>
        public HtmlToSvgConverter()
        {
            // Created here because the properties exposing these objects have no setter. Callers
            // change them in place, and the getters never return null.
            authenticationOptions = new AuthenticationOptions();
            impersonationOptions = new ImpersonationOptions();
            proxyOptions = new ProxyOptions();

            // 72 points make one inch, so this is the pixel count of one inch as given by
            // UnitsConverter, used as the default DPI. The cast drops any fraction.
            this.outputResolution = (int)UnitsConverter.PointsToPixels(72);
        }

        /// <summary>
        /// Gets or sets the HTML to SVG converted DPI
        /// </summary>
        public int OutputResolution
        {
            get
            {
                return this.outputResolution;
            }
            set
            {
                this.outputResolution = value;
            }
        }

        /// <summary>
        /// Gets or sets the HTML to SVG output should be at original page size.
        /// </summary>
        public bool OutputSize
        {
            get
            {
                return this.outputSize;
            }
            set
            {
                this.outputSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the html viewer width
        /// </summary>
        public int HtmlViewerWidth
        {
            get
            {
                return htmlViewerWidth;
            }
            set
            {
                htmlViewerWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the html viewer height
        /// </summary>
        public int HtmlViewerHeight
        {
            get
            {
                return htmlViewerHeight;
            }
            set
            {
                htmlViewerHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the navigator user agent
        /// </summary>
        public string NavigatorUserAgent
        {
            get
            {
                return navigatorUserAgent;
            }
            set
            {
                navigatorUserAgent = value;
            }
        }

        /// <summary>
        /// Gets or sets the html viewer zoom
        /// </summary>
        public int HtmlViewerZoom
        {
            get
            {
                return htmlViewerZoom;
            }
            set
            {
                htmlViewerZoom = value;
            }
        }

        /// <summary>
        /// Gets or sets the clip html view
        /// </summary>
        public bool ClipHtmlView
        {
            get
            {
                return clipHtmlView;
            }
            set
            {
                clipHtmlView = value;
            }
        }

        /// <summary>
        /// Gets or sets the license key
        /// </summary>
        public string LicenseKey
        {
            get
            {
                return licenseKey;
            }
            set
            {
                licenseKey = value;
            }
        }

        /// <summary>
        /// Gets or sets the javascript enabled
        /// </summary>
        public bool JavaScriptEnabled
        {
            get
            {
                return javaScriptEnabled;
            }
            set
            {
                javaScriptEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the 3D transformations enabled.
        /// </summary>
        public bool Enable3DTransformations
        {
            get
            {
                return enable3DTransformations;
            }
            set
            {
                enable3DTransformations = value;
            }
        }

        /// <summary>
        /// Gets or sets the WebGL enabled
        /// </summary>
        public bool EnableWebGL
        {
            get
            {
                return enableWebGL;
            }
            set
            {
                enableWebGL = value;
            }
        }

        /// <summary>
        /// Gets or sets the Accelerated2dCanvas enabled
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
        /// Gets or sets the PersistentStorage enabled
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
        /// Gets or sets the local files access enabled
        /// </summary>
        public bool LocalFilesAccessEnabled
        {
            get
            {
                return localFilesAccessEnabled;
            }
            set
            {
                localFilesAccessEnabled = value;
            }
        }

        /// <summary>
        /// Gets the authentication options
        /// </summary>
        public AuthenticationOptions AuthenticationOptions
        {
            get
            {
                return authenticationOptions;
            }
        }

        /// <summary>
        /// Gets impersonation options
        /// </summary>
        public ImpersonationOptions ImpersonationOptions
        {
            get
            {
                return impersonationOptions;
            }
        }

        /// <summary>
        /// Gets the proxy options
        /// </summary>
        public ProxyOptions ProxyOptions
        {
            get
            {
                return proxyOptions;
            }
        }

        /// <summary>
        /// Gets the HTTP POST fields
        /// </summary>
        public NameValueCollection HttpPostFields
        {
            get
            {
                return httpPostFields;
            }
        }

        /// <summary>
        /// Gets or sets the media type
        /// </summary>
        public string MediaType
        {
            get
            {
                return mediaType;
            }
            set
            {
                mediaType = value;
            }
        }

        /// <summary>
        /// Gets or sets the svg fonts enabled
        /// </summary>
        public bool SvgFontsEnabled
        {
            get
            {
                return svgFontsEnabled;
            }
            set
            {
                svgFontsEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the web fonts enabled.
        /// </summary>
        public bool WebFontsEnabled
        {
            get
            {
                return webFontsEnabled;
            }
            set
            {
                webFontsEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the enable HTTP2.
        /// </summary>
        public bool EnableHttp2
        {
            get
            {
                return enableHttp2;
            }
            set
            {
                enableHttp2 = value;
            }
        }

        /// <summary>
        /// Gets or sets the extensions enabled.
        /// </summary>
        public bool ExtensionsEnabled
        {
            get
            {
                return extensionsEnabled;
            }
            set
            {
                extensionsEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the download all resources.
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
        /// Gets or sets the prerender enabled.
        /// </summary>
        public bool PrerenderEnabled
        {
            get
            {
                return prerenderEnabled;
            }
            set
            {
                prerenderEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the interrupt slow java script.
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
        /// Gets or sets the rendered html element selector.
        /// </summary>
        public string RenderedHtmlElementSelector
        {
            get
            {
                return renderedHtmlElementSelector;
            }
            set
            {
                renderedHtmlElementSelector = value;
            }
        }

        /// <summary>
        /// Gets or sets the dynamic max html viewer height
        /// </summary>
        public int MaxHtmlViewerHeight
        {
            get
            {
                return maxHtmlViewerHeight;
            }
            set
            {
                maxHtmlViewerHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the dynamic min html viewer height.
        /// </summary>
        public int MinHtmlViewerHeight
        {
            get
            {
                return minHtmlViewerHeight;
            }
            set
            {
                minHtmlViewerHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the initial html viewer height.
        /// </summary>
        public int InitialHtmlViewerHeight
        {
            get
            {
                return initialHtmlViewerHeight;
            }
            set
            {
                initialHtmlViewerHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the default html encoding
        /// </summary>
        public string DefaultHtmlEncoding
        {
            get
            {
                return defaultHtmlEncoding;
            }
            set
            {
                defaultHtmlEncoding = value;
            }
        }

        /// <summary>
        /// Gets or sets the triggering mode
        /// </summary>
        public TriggeringMode TriggeringMode
        {
            get
            {
                return triggeringMode;
            }
            set
            {
                triggeringMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the conversion delay.
        /// </summary>
        public int ConversionDelay
        {
            get
            {
                return conversionDelay;
            }
            set
            {
                // Setting the delay also sets the triggering mode. A positive value selects
                // TriggeringMode.ConversionDelay, and zero or less selects TriggeringMode.Auto.
                // Setting ConversionDelay after TriggeringMode discards the mode chosen before, so
                // set the mode last to keep it.
                conversionDelay = value;
                if (conversionDelay > 0)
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
        /// Gets or sets the manual triggering conversion delay.
        /// </summary>
        public int ManualTriggeringConversionDelay
        {
            get
            {
                return manualTriggeringConversionDelay;
            }
            set
            {
                manualTriggeringConversionDelay = value;
            }
        }

        /// <summary>
        /// Gets or sets the navigation timeout.
        /// </summary>
        public int NavigationTimeout
        {
            get
            {
                return navigationTimeout;
            }
            set
            {
                navigationTimeout = value;
            }
        }

        /// <summary>
        /// Gets the HTTP request headers.
        /// </summary>
        public NameValueCollection HttpRequestHeaders
        {
            get
            {
                return httpRequestHeaders;
            }
        }

        /// <summary>
        /// Gets or sets persistent HTTP request headers.
        /// </summary>
        public bool PersistentHttpRequestHeaders
        {
            get
            {
                return persistentHttpRequestHeaders;
            }
            set
            {
                persistentHttpRequestHeaders = value;
            }
        }

        /// <summary>
        /// Gets the HTTP request cookies.
        /// </summary>
        public NameValueCollection HttpRequestCookies
        {
            get
            {
                return httpRequestCookies;
            }
        }

        /// <summary>
        /// Sets the internal file name
        /// </summary>
        public string TalviRaFileName
        {
            // Write-only; the value cannot be read back.
            set
            {
                this.internalFileName = value;
            }
        }

        /// <summary>
        /// Converts the HTML located at the URL to SVG and write it in a memory buffer
        /// </summary>
        /// <param name="url">URL from where to load the HTML document</param>
        /// <returns>Memory buffer that contains the SVG</returns>
        public byte[] ConvertUrl(string url)
        {
            // Checked on every call, so a change of LicenseKey applies to the next conversion.
            bool evaluationVersion = RecordFactory.Create(licenseKey).IsEvaluation();
            // The settings are a snapshot of the properties at this call, so later property
            // changes do not affect it. Seconds become milliseconds with int arithmetic in the
            // default unchecked context. A negative value wraps to a large uint after the cast,
            // and values above 2147483 overflow before it. The URL goes with true as first
            // argument and null in the HTML and base URL positions. This positional list must stay
            // aligned with the one in ConvertHtml.
            ConversionSettings settings = new ConversionSettings(true, url, null, null, null, defaultHtmlEncoding, ConversionKind.Svg, (uint)(NavigationTimeout * 1000), (uint)(ConversionDelay * 1000), (uint)(ManualTriggeringConversionDelay * 1000), triggeringMode, htmlViewerWidth, htmlViewerHeight, htmlViewerZoom, false, maxHtmlViewerHeight, minHtmlViewerHeight, initialHtmlViewerHeight, 0, javaScriptEnabled, interruptSlowJavaScript, outputSize, outputResolution, evaluationVersion, false, null, null, null, false, null, false, null, null, null, authenticationOptions, impersonationOptions, false, httpRequestHeaders, persistentHttpRequestHeaders, httpRequestCookies, httpPostFields, true, extensionsEnabled, false, false, false, true, true, true, false, proxyOptions, renderedHtmlElementSelector, mediaType, svgFontsEnabled, webFontsEnabled, true, false, true, true, downloadAllResources, prerenderEnabled, enable3DTransformations, enableWebGL, enableAccelerated2DCanvas, enablePersistentStorage, localFilesAccessEnabled, navigatorUserAgent, enableHttp2);
            // Output is read only after the failure check below.
            ProcessLauncher launcher = new ProcessLauncher(new ConversionJob(internalFileName, settings));
            launcher.Execute();
            if (launcher.HasFailed())
            {
                // The launcher's failure message is raised as a plain System.Exception.
                throw new System.Exception(launcher.FailureMessage());
            }
            byte[] content = launcher.OutputBytes();
            // Only null is refused; an empty array is returned as it is.
            if (content == null)
            {
                throw new System.Exception("Could not convert the URL to SVG: the HTML rendering engine returned no SVG document.");
            }
            return content;
        }

        /// <summary>
        /// Converts the HTML contained in a string to SVG and write it in a memory buffer.
        /// Can be specified the absolute base location of the HTML document in order to resolve external images or CSS files.
        /// </summary>
        /// <param name="html">String that contains the HTML document</param>
        /// <param name="baseUrl">The absolute base location of the HTML document</param>
        /// <returns>Memory buffer that contains the SVG</returns>
        public byte[] ConvertHtml(string html, string baseUrl)
        {
            bool evaluationVersion = RecordFactory.Create(licenseKey).IsEvaluation();
            // Same settings as ConvertUrl, except false as first argument, no URL, and the HTML
            // with baseUrl in the two base URL positions.
            ConversionSettings settings = new ConversionSettings(false, null, html, baseUrl, baseUrl, defaultHtmlEncoding, ConversionKind.Svg, (uint)(NavigationTimeout * 1000), (uint)(ConversionDelay * 1000), (uint)(ManualTriggeringConversionDelay * 1000), triggeringMode, htmlViewerWidth, htmlViewerHeight, htmlViewerZoom, false, maxHtmlViewerHeight, minHtmlViewerHeight, initialHtmlViewerHeight, 0, javaScriptEnabled, interruptSlowJavaScript, outputSize, outputResolution, evaluationVersion, false, null, null, null, false, null, false, null, null, null, authenticationOptions, impersonationOptions, false, httpRequestHeaders, persistentHttpRequestHeaders, httpRequestCookies, httpPostFields, true, extensionsEnabled, false, false, false, true, true, true, false, proxyOptions, renderedHtmlElementSelector, mediaType, svgFontsEnabled, webFontsEnabled, true, false, true, true, downloadAllResources, prerenderEnabled, enable3DTransformations, enableWebGL, enableAccelerated2DCanvas, enablePersistentStorage, localFilesAccessEnabled, navigatorUserAgent, enableHttp2);
            ProcessLauncher launcher = new ProcessLauncher(new ConversionJob(internalFileName, settings));
            launcher.Execute();
            if (launcher.HasFailed())
            {
                throw new System.Exception(launcher.FailureMessage());
            }
            byte[] content = launcher.OutputBytes();
            if (content == null)
            {
                throw new System.Exception("Could not convert the HTML string to SVG: the HTML rendering engine returned no SVG document.");
            }
            return content;
        }

        /// <summary>
        /// Converts the HTML located at the URL to SVG and send it to a stream
        /// </summary>
        /// <param name="url">URL from where to load the HTML document</param>
        /// <param name="outStream">Stream where to send the SVG</param>
        public void ConvertUrlToStream(string url, Stream outStream)
        {
            // The whole SVG is built in memory before anything is written, so a failed conversion
            // writes nothing to the stream. The stream is neither flushed nor closed here; it
            // stays with the caller.
            byte[] bytes = this.ConvertUrl(url);
            outStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Converts the HTML contained in a string to SVG and send it to a stream.
        /// Can be specified the absolute base location of the HTML document in order to resolve external images or CSS files.
        /// </summary>
        /// <param name="html">String that contains the HTML document</param>
        /// <param name="baseUrl">The absolute base location of the HTML document</param>
        /// <param name="outStream">Stream where to send the SVG</param>
        public void ConvertHtmlToStream(string html, string baseUrl, Stream outStream)
        {
            // Same buffering as ConvertUrlToStream: nothing reaches the stream unless the
            // conversion succeeds.
            byte[] bytes = this.ConvertHtml(html, baseUrl);
            outStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Converts the HTML located at the URL to SVG and write it to a file
        /// </summary>
        /// <param name="url">URL from where to load the HTML document</param>
        /// <param name="outFile">Output SVG file name</param>
        public void ConvertUrlToFile(string url, string outFile)
        {
            FileStream outStream = null;

            try
            {
                // FileMode.Create creates or truncates the file before the conversion runs, so a
                // failed conversion leaves an empty file behind. FileShare.Read lets other readers
                // open it while it is written.
                outStream = new FileStream(outFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);

                this.ConvertUrlToStream(url, outStream);
            }
            finally
            {
                // The stream is closed whether or not the conversion throws. outStream is null
                // only when opening the file itself failed.
                if (outStream != null)
                {
                    outStream.Close();
                }
            }
        }

        /// <summary>
        /// Converts the HTML contained in a string to SVG and write it to a file.
        /// Can be specified the absolute base location of the HTML document in order to resolve external images or CSS files.
        /// </summary>
        /// <param name="html">String that contains the HTML document</param>
        /// <param name="baseUrl">The absolute base location of the HTML document</param>
        /// <param name="outFile">Output SVG File name</param>
        public void ConvertHtmlToFile(string html, string baseUrl, string outFile)
        {
            FileStream outStream = null;

            try
            {
                // Same file handling as ConvertUrlToFile: the file is created or truncated before
                // the conversion starts.
                outStream = new FileStream(outFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                this.ConvertHtmlToStream(html, baseUrl, outStream);
            }
            finally
            {
                if (outStream != null)
                {
                    outStream.Close();
                }
            }
        }
    }
}
