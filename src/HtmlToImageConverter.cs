/*
 * Renders a web page or an HTML string to images. Every setting held in this object goes into a
 * ConversionSettings, which is passed with the talviRaFileName value to a ProcessLauncher through
 * a ConversionJob, and the page images it produced are read back. Callers set the properties
 * first, and each conversion call reads them at that moment, so a later change affects only later
 * calls. Public methods return one Image, an Image array of tiles, encoded bytes or a file, and
 * all of them reach RenderUrlPages or RenderHtmlPages. The two WithState methods run a Pdf-kind
 * conversion and also hand back the structure writer and an entries table.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using talvira;

namespace EvoPdf
{
	/// <summary>
	/// AutoDual has COM generate a dual interface from the class's public members, so the public
	/// properties and methods form the COM-visible surface, and reordering or removing them changes
	/// what COM clients bind to.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class HtmlToImageConverter
	{
		/// <summary>
		/// Read only in RenderUrlPages and RenderHtmlPages, where
		/// RecordFactory.Create(licenseKey).IsEvaluation() decides whether the evaluation text is
		/// drawn; the WithState methods never consult it.
		/// </summary>
		private string licenseKey;
		/// <summary>
		/// Stays 0 unless the two-argument constructor or the property sets it; the one-argument
		/// constructor passes 0 explicitly.
		/// </summary>
		private int htmlViewerHeight;
		private bool clipHtmlView;
		private int maxHtmlViewerHeight;
		private int minHtmlViewerHeight;
		private int initialHtmlViewerHeight;
		/// <summary>
		/// Null until set, and forwarded unchanged to every ConversionSettings like the other plain
		/// fields.
		/// </summary>
		private string renderedHtmlElementSelector;
		private bool extensionsEnabled;
		private bool interruptSlowJavaScript;
		private bool downloadAllResources;
		private bool prerenderEnabled;
		private bool enable3DTransformations;
		private bool enableWebGL;
		private bool enableAccelerated2DCanvas;
		private bool enablePersistentStorage;
		private ProxyOptions proxyOptions;
		private AuthenticationOptions authenticationOptions;
		private ImpersonationOptions impersonationOptions;
		private string mediaType;
		private bool enableHttp2;
		/// <summary>
		/// Only settable from outside; every ConversionJob is built with it, and it remains null if
		/// the setter was never called.
		/// </summary>
		private string talviRaFileName;
		private HtmlElementsMappingOptions htmlElementsMappingOptions;
		/// <summary>
		/// The selector arrays start as null and are passed along as they are, with no copying or
		/// checking here.
		/// </summary>
		private string[] hiddenHtmlElementsSelectors;
		private bool avoidImageBreak;
		private string[] avoidHtmlElementsBreakSelectors;
		private string[] pageBreakBeforeHtmlElementsSelectors;
		private string[] pageBreakAfterHtmlElementsSelectors;
		private PdfBookmarkOptions pdfBookmarkOptions;
		private TableOfContentsOptions tableOfContentsOptions;
		private bool xpSupplementalLanguages;
		private bool transparentBackground;
		private bool imagesScalingEnabled;
		private bool livePdfForm;
		private string navigatorUserAgent;
		/// <summary>
		/// Default width for the parameterless constructor; both width constructors overwrite it.
		/// </summary>
		private int htmlViewerWidth = 1024;
		private int htmlViewerZoom = 100;
		private string defaultHtmlEncoding = string.Empty;
		/// <summary>
		/// Forwarded as is to every ConversionSettings; 32000 unless changed.
		/// </summary>
		private int imagePartSize = 32000;
		private bool javaScriptEnabled = true;
		private bool localFilesAccessEnabled = true;
		/// <summary>
		/// This default agrees with the default conversionDelay of 2, which the ConversionDelay
		/// setter would also map to ConversionDelay mode because 2 &gt; 0.
		/// </summary>
		private TriggeringMode triggeringMode = TriggeringMode.ConversionDelay;
		/// <summary>
		/// The render methods multiply this by 1000 before passing it on, so the default 2 is sent
		/// as 2000; manualTriggeringConversionDelay follows the same rule.
		/// </summary>
		private int conversionDelay = 2;
		private int manualTriggeringConversionDelay = 2;
		/// <summary>
		/// Same ×1000 rule: the default 60 is sent as 60000.
		/// </summary>
		private int navigationTimeout = 60;
		/// <summary>
		/// Created once here and exposed through a getter only, so callers add entries to this
		/// instance; SetHttpRequestHeaders can swap in another collection.
		/// </summary>
		private NameValueCollection httpRequestHeaders = new NameValueCollection();
		private bool persistentHttpRequestHeaders = true;
		private NameValueCollection httpRequestCookies = new NameValueCollection();
		private NameValueCollection httpPostFields = new NameValueCollection();
		private bool svgFontsEnabled = true;
		private bool webFontsEnabled = true;
		private bool postScriptFontsEnabled = true;
		private bool ignoreSslErrors;
		private bool tiledRenderingEnabled = true;
		private bool tiledImageEnabled = true;
		private bool enhancedGraphicsQuality = true;
		private bool tableHeaderRepeatEnabled = true;
		private bool tableFooterRepeatEnabled = true;
		private bool transparentImagesEnabled = true;
		private bool embedFonts = true;

		/// <summary>
		/// Both other constructors chain here, so every instance starts with its own option
		/// objects; AuthenticationOptions, ImpersonationOptions and ProxyOptions have no setters
		/// and can only be configured in place.
		/// </summary>
		public HtmlToImageConverter()
		{
			this.authenticationOptions = new AuthenticationOptions();
			this.impersonationOptions = new ImpersonationOptions();
			this.pdfBookmarkOptions = new PdfBookmarkOptions();
			this.tableOfContentsOptions = new TableOfContentsOptions();
			this.htmlElementsMappingOptions = new HtmlElementsMappingOptions();
			this.proxyOptions = new ProxyOptions();
		}
		/// <summary>
		/// Chains to the two-argument constructor with height 0, so the height matches that of a
		/// parameterless instance.
		/// </summary>
		public HtmlToImageConverter(int htmlViewerWidth) : this(htmlViewerWidth, 0)
		{
		}
		/// <summary>
		/// Runs this() first so the option objects exist before width and height are stored.
		/// </summary>
		public HtmlToImageConverter(int htmlViewerWidth, int htmlViewerHeight) : this()
		{
			this.htmlViewerWidth = htmlViewerWidth;
			this.htmlViewerHeight = htmlViewerHeight;
		}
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
		public string LicenseKey
		{
			get
			{
				return this.licenseKey;
			}
			set
			{
				this.licenseKey = value;
			}
		}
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
		public bool Enable3DTransformations
		{
			get
			{
				return this.enable3DTransformations;
			}
			set
			{
				this.enable3DTransformations = value;
			}
		}
		public bool EnableWebGL
		{
			get
			{
				return this.enableWebGL;
			}
			set
			{
				this.enableWebGL = value;
			}
		}
		public bool EnableAccelerated2DCanvas
		{
			get
			{
				return this.enableAccelerated2DCanvas;
			}
			set
			{
				this.enableAccelerated2DCanvas = value;
			}
		}
		public bool EnablePersistentStorage
		{
			get
			{
				return this.enablePersistentStorage;
			}
			set
			{
				this.enablePersistentStorage = value;
			}
		}
		public bool LocalFilesAccessEnabled
		{
			get
			{
				return this.localFilesAccessEnabled;
			}
			set
			{
				this.localFilesAccessEnabled = value;
			}
		}
		/// <summary>
		/// No setter: callers configure the instance created in the constructor, and that same
		/// instance goes into every ConversionSettings.
		/// </summary>
		public AuthenticationOptions AuthenticationOptions
		{
			get
			{
				return this.authenticationOptions;
			}
		}
		public ImpersonationOptions ImpersonationOptions
		{
			get
			{
				return this.impersonationOptions;
			}
		}
		public bool TiledImageEnabled
		{
			get
			{
				return this.tiledImageEnabled;
			}
			set
			{
				this.tiledImageEnabled = value;
			}
		}
		public string DefaultHtmlEncoding
		{
			get
			{
				return this.defaultHtmlEncoding;
			}
			set
			{
				this.defaultHtmlEncoding = value;
			}
		}
		/// <summary>
		/// Unlike the public getter-only options, these internal properties let other code replace
		/// the whole option object, including with null.
		/// </summary>
		internal PdfBookmarkOptions PdfBookmarkOptions
		{
			get
			{
				return this.pdfBookmarkOptions;
			}
			set
			{
				this.pdfBookmarkOptions = value;
			}
		}
		internal TableOfContentsOptions TableOfContentsOptions
		{
			get
			{
				return this.tableOfContentsOptions;
			}
			set
			{
				this.tableOfContentsOptions = value;
			}
		}
		internal HtmlElementsMappingOptions HtmlElementsMappingOptions
		{
			get
			{
				return this.htmlElementsMappingOptions;
			}
			set
			{
				this.htmlElementsMappingOptions = value;
			}
		}
		public ProxyOptions ProxyOptions
		{
			get
			{
				return this.proxyOptions;
			}
		}
		internal bool TiledRenderingEnabled
		{
			get
			{
				return this.tiledRenderingEnabled;
			}
			set
			{
				this.tiledRenderingEnabled = value;
			}
		}
		internal bool EnhancedGraphicsQuality
		{
			get
			{
				return this.enhancedGraphicsQuality;
			}
			set
			{
				this.enhancedGraphicsQuality = value;
			}
		}
		internal bool TransparentImagesEnabled
		{
			get
			{
				return this.transparentImagesEnabled;
			}
			set
			{
				this.transparentImagesEnabled = value;
			}
		}
		internal bool ImagesScalingEnabled
		{
			get
			{
				return this.imagesScalingEnabled;
			}
			set
			{
				this.imagesScalingEnabled = value;
			}
		}
		internal bool TableHeaderRepeatEnabled
		{
			get
			{
				return this.tableHeaderRepeatEnabled;
			}
			set
			{
				this.tableHeaderRepeatEnabled = value;
			}
		}
		internal bool TableFooterRepeatEnabled
		{
			get
			{
				return this.tableFooterRepeatEnabled;
			}
			set
			{
				this.tableFooterRepeatEnabled = value;
			}
		}
		internal bool IgnoreSslErrors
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
		internal bool EmbedFonts
		{
			get
			{
				return this.embedFonts;
			}
			set
			{
				this.embedFonts = value;
			}
		}
		internal bool LivePdfForm
		{
			get
			{
				return this.livePdfForm;
			}
			set
			{
				this.livePdfForm = value;
			}
		}
		public bool TransparentBackground
		{
			get
			{
				return this.transparentBackground;
			}
			set
			{
				this.transparentBackground = value;
			}
		}
		/// <summary>
		/// Returns whatever collection is current; after SetHttpPostFields replaces it, a reference
		/// obtained earlier no longer feeds the conversion.
		/// </summary>
		public NameValueCollection HttpPostFields
		{
			get
			{
				return this.httpPostFields;
			}
		}
		public string MediaType
		{
			get
			{
				return this.mediaType;
			}
			set
			{
				this.mediaType = value;
			}
		}
		public bool SvgFontsEnabled
		{
			get
			{
				return this.svgFontsEnabled;
			}
			set
			{
				this.svgFontsEnabled = value;
			}
		}
		public bool WebFontsEnabled
		{
			get
			{
				return this.webFontsEnabled;
			}
			set
			{
				this.webFontsEnabled = value;
			}
		}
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
		internal bool PostScriptFontsEnabled
		{
			get
			{
				return this.postScriptFontsEnabled;
			}
			set
			{
				this.postScriptFontsEnabled = value;
			}
		}
		public bool ExtensionsEnabled
		{
			get
			{
				return this.extensionsEnabled;
			}
			set
			{
				this.extensionsEnabled = value;
			}
		}
		public bool DownloadAllResources
		{
			get
			{
				return this.downloadAllResources;
			}
			set
			{
				this.downloadAllResources = value;
			}
		}
		public bool PrerenderEnabled
		{
			get
			{
				return this.prerenderEnabled;
			}
			set
			{
				this.prerenderEnabled = value;
			}
		}
		public bool InterruptSlowJavaScript
		{
			get
			{
				return this.interruptSlowJavaScript;
			}
			set
			{
				this.interruptSlowJavaScript = value;
			}
		}
		internal string[] HiddenHtmlElementsSelectors
		{
			get
			{
				return this.hiddenHtmlElementsSelectors;
			}
			set
			{
				this.hiddenHtmlElementsSelectors = value;
			}
		}
		internal bool AvoidImageBreak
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
		internal string[] AvoidHtmlElementsBreakSelectors
		{
			get
			{
				return this.avoidHtmlElementsBreakSelectors;
			}
			set
			{
				this.avoidHtmlElementsBreakSelectors = value;
			}
		}
		internal string[] PageBreakBeforeHtmlElementsSelectors
		{
			get
			{
				return this.pageBreakBeforeHtmlElementsSelectors;
			}
			set
			{
				this.pageBreakBeforeHtmlElementsSelectors = value;
			}
		}
		internal string[] PageBreakAfterHtmlElementsSelectors
		{
			get
			{
				return this.pageBreakAfterHtmlElementsSelectors;
			}
			set
			{
				this.pageBreakAfterHtmlElementsSelectors = value;
			}
		}
		public string RenderedHtmlElementSelector
		{
			get
			{
				return this.renderedHtmlElementSelector;
			}
			set
			{
				this.renderedHtmlElementSelector = value;
			}
		}
		public int MaxHtmlViewerHeight
		{
			get
			{
				return this.maxHtmlViewerHeight;
			}
			set
			{
				this.maxHtmlViewerHeight = value;
			}
		}
		public int MinHtmlViewerHeight
		{
			get
			{
				return this.minHtmlViewerHeight;
			}
			set
			{
				this.minHtmlViewerHeight = value;
			}
		}
		public int InitialHtmlViewerHeight
		{
			get
			{
				return this.initialHtmlViewerHeight;
			}
			set
			{
				this.initialHtmlViewerHeight = value;
			}
		}
		public int ImagePartSize
		{
			get
			{
				return this.imagePartSize;
			}
			set
			{
				this.imagePartSize = value;
			}
		}
		/// <summary>
		/// Setting ConversionDelay afterwards overwrites this value, so when both are assigned,
		/// TriggeringMode has to be set after ConversionDelay to keep its own value.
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
		public int ConversionDelay
		{
			get
			{
				return this.conversionDelay;
			}
			set
			{
				this.conversionDelay = value;
				// A positive delay selects ConversionDelay mode, and 0 or a negative value selects
				// Auto, whatever TriggeringMode held before: ConversionDelay = 5 gives
				// ConversionDelay mode, and 0 gives Auto.
				this.TriggeringMode = ((this.conversionDelay > 0) ? TriggeringMode.ConversionDelay : TriggeringMode.Auto);
			}
		}
		public int ManualTriggeringConversionDelay
		{
			get
			{
				return this.manualTriggeringConversionDelay;
			}
			set
			{
				this.manualTriggeringConversionDelay = value;
			}
		}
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
		public NameValueCollection HttpRequestHeaders
		{
			get
			{
				return this.httpRequestHeaders;
			}
		}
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
		public NameValueCollection HttpRequestCookies
		{
			get
			{
				return this.httpRequestCookies;
			}
		}
		public bool XPSupplementalLanguages
		{
			get
			{
				return this.xpSupplementalLanguages;
			}
			set
			{
				this.xpSupplementalLanguages = value;
			}
		}
		/// <summary>
		/// Replaces the collection object itself rather than copying entries, so the converter then
		/// shares the caller's collection, and later edits to it show up in the next conversion.
		/// </summary>
		internal void SetHttpPostFields(NameValueCollection postFields)
		{
			this.httpPostFields = postFields;
		}
		/// <summary>
		/// Same replacement rule as SetHttpPostFields, for cookies.
		/// </summary>
		internal void SetHttpRequestCookies(NameValueCollection cookies)
		{
			this.httpRequestCookies = cookies;
		}
		/// <summary>
		/// Same replacement rule, for headers; PersistentHttpRequestHeaders is forwarded alongside
		/// them.
		/// </summary>
		internal void SetHttpRequestHeaders(NameValueCollection headers)
		{
			this.httpRequestHeaders = headers;
		}
		/// <summary>
		/// Write-only; the value reaches the ConversionJob of every render method.
		/// </summary>
		public string TalviRaFileName
		{
			set
			{
				this.talviRaFileName = value;
			}
		}
		/// <summary>
		/// Asks RenderUrlPages for a single image with the watermark check on, and returns only the
		/// Image of element 0, which RenderUrlPages has already ensured exists.
		/// </summary>
		public Image ConvertUrlToImageObject(string url)
		{
			DocumentAssembler dummy = null;
			return this.RenderUrlPages(url, false, out dummy, true, this.tiledImageEnabled, true)[0].GetImage();
		}
		/// <summary>
		/// Same URL render with singleImage false, so the engine may return several tiles; each
		/// PageImage becomes one Image in the same order, and tiling follows tiledImageEnabled.
		/// </summary>
		public Image[] ConvertUrlToImageTiles(string url)
		{
			DocumentAssembler dummy = null;
			PageImage[] array = this.RenderUrlPages(url, false, out dummy, true, this.tiledImageEnabled, false);
			Image[] array2 = new Image[array.Length];
			for (int i = 0; i < array2.Length; i++)
			{
				array2[i] = array[i].GetImage();
			}
			return array2;
		}
		/// <summary>
		/// Builds the settings from the current property values plus the per-call flags, executes
		/// the job and checks it for failure before copying the launcher's resources into an array.
		/// An engine failure or an empty result surfaces as a plain Exception, so callers can index
		/// [0] without checking.
		/// </summary>
		internal PageImage[] RenderUrlPages(string url, bool collectElements, out DocumentAssembler documentAssembler, bool applyWatermark, bool tiledImage, bool singleImage)
		{
			// Set first because an out parameter must be assigned on every path; it stays null
			// unless collectElements is true.
			documentAssembler = null;
			// The leading true with the url and three nulls selects the URL source, where
			// RenderHtmlPages passes false, null and the HTML, base and internal-links values.
			// collectElements, tiledImage and singleImage go in the slots that the WithState
			// methods fill with true, TiledRenderingEnabled and false.
			ConversionSettings conversionSettings = new ConversionSettings(true, url, null, null, null, this.DefaultHtmlEncoding, ConversionKind.Image, (uint)this.NavigationTimeout * 1000u, (uint)this.ConversionDelay * 1000u, (uint)this.ManualTriggeringConversionDelay * 1000u, this.TriggeringMode, this.HtmlViewerWidth, this.HtmlViewerHeight, this.HtmlViewerZoom, this.ClipHtmlView, this.MaxHtmlViewerHeight, this.MinHtmlViewerHeight, this.InitialHtmlViewerHeight, this.ImagePartSize, this.JavaScriptEnabled, this.InterruptSlowJavaScript, true, 0, false, collectElements, this.PdfBookmarkOptions, this.TableOfContentsOptions, this.HtmlElementsMappingOptions, this.LivePdfForm, this.HiddenHtmlElementsSelectors, this.AvoidImageBreak, this.AvoidHtmlElementsBreakSelectors, this.PageBreakBeforeHtmlElementsSelectors, this.PageBreakAfterHtmlElementsSelectors, this.AuthenticationOptions, this.ImpersonationOptions, this.EmbedFonts, this.HttpRequestHeaders, this.PersistentHttpRequestHeaders, this.HttpRequestCookies, this.HttpPostFields, this.IgnoreSslErrors, this.ExtensionsEnabled, this.XPSupplementalLanguages, tiledImage, singleImage, this.EnhancedGraphicsQuality, this.TableHeaderRepeatEnabled, this.TableFooterRepeatEnabled, this.TransparentBackground, this.ProxyOptions, this.RenderedHtmlElementSelector, this.MediaType, this.SvgFontsEnabled, this.WebFontsEnabled, this.PostScriptFontsEnabled, false, this.TransparentImagesEnabled, this.ImagesScalingEnabled, this.DownloadAllResources, this.PrerenderEnabled, this.Enable3DTransformations, this.EnableWebGL, this.EnableAccelerated2DCanvas, this.EnablePersistentStorage, this.LocalFilesAccessEnabled, this.NavigatorUserAgent, this.EnableHttp2);
			ProcessLauncher processLauncher = new ProcessLauncher(new ConversionJob(this.talviRaFileName, conversionSettings));
			processLauncher.Execute();
			// Failure is checked before Resources, so a failed run reports the launcher's
			// FailureMessage rather than the empty-result message.
			if (processLauncher.HasFailed())
			{
				throw new Exception(processLauncher.FailureMessage());
			}
			// Guards result[0] below and the [0] in the public callers.
			if (processLauncher.Resources().Count == 0)
			{
				throw new Exception("The HTML rendering engine returned no image.");
			}
			// The array is sized from Count and filled by CopyTo, so it holds the same PageImage
			// references the launcher produced.
			PageImage[] result = new PageImage[processLauncher.Resources().Count];
			processLauncher.Resources().CopyTo(result);
			// The structure writer is read only when elements were requested; otherwise the out
			// value stays null.
			if (collectElements)
			{
				documentAssembler = processLauncher.StructWriter();
			}
			Image firstImage = result[0].GetImage();
			// Only the Image obtained from the first page receives the text, and only when the
			// caller asked for it and the license record reports evaluation; every public method
			// passes true here.
			if (applyWatermark && RecordFactory.Create(this.licenseKey).IsEvaluation())
			{
				this.DrawWatermark(firstImage, "This output was made in evaluation mode.");
			}
			return result;
		}
		/// <summary>
		/// HTML-string twin of ConvertUrlToImageObject; it passes null as the internal-links base
		/// URL, unlike the tiles overload, which reuses baseUrl.
		/// </summary>
		public Image ConvertHtmlToImageObject(string htmlString, string baseUrl)
		{
			DocumentAssembler dummy = null;
			return this.RenderHtmlPages(htmlString, baseUrl, null, false, out dummy, true, this.tiledImageEnabled, true)[0].GetImage();
		}
		/// <summary>
		/// Reuses baseUrl as the internal-links base URL.
		/// </summary>
		public Image[] ConvertHtmlToImageTiles(string htmlString, string baseUrl)
		{
			return this.ConvertHtmlToImageTiles(htmlString, baseUrl, baseUrl);
		}
		public Image[] ConvertHtmlToImageTiles(string htmlString, string baseUrl, string internalLinksBaseUrl)
		{
			DocumentAssembler dummy = null;
			// Same tile handling as ConvertUrlToImageTiles, one Image per returned PageImage.
			PageImage[] array = this.RenderHtmlPages(htmlString, baseUrl, internalLinksBaseUrl, false, out dummy, true, this.tiledImageEnabled, false);
			Image[] array2 = new Image[array.Length];
			for (int i = 0; i < array2.Length; i++)
			{
				array2[i] = array[i].GetImage();
			}
			return array2;
		}
		/// <summary>
		/// Same steps and error handling as RenderUrlPages; only the source arguments differ.
		/// </summary>
		internal PageImage[] RenderHtmlPages(string htmlString, string baseUrl, string internalLinksBaseUrl, bool collectElements, out DocumentAssembler documentAssembler, bool applyWatermark, bool tiledImage, bool singleImage)
		{
			documentAssembler = null;
			ConversionSettings conversionSettings = new ConversionSettings(false, null, htmlString, baseUrl, internalLinksBaseUrl, this.DefaultHtmlEncoding, ConversionKind.Image, (uint)this.NavigationTimeout * 1000u, (uint)this.ConversionDelay * 1000u, (uint)this.ManualTriggeringConversionDelay * 1000u, this.TriggeringMode, this.HtmlViewerWidth, this.HtmlViewerHeight, this.HtmlViewerZoom, this.ClipHtmlView, this.MaxHtmlViewerHeight, this.MinHtmlViewerHeight, this.InitialHtmlViewerHeight, this.ImagePartSize, this.JavaScriptEnabled, this.InterruptSlowJavaScript, true, 0, false, collectElements, this.PdfBookmarkOptions, this.TableOfContentsOptions, this.HtmlElementsMappingOptions, this.LivePdfForm, this.HiddenHtmlElementsSelectors, this.AvoidImageBreak, this.AvoidHtmlElementsBreakSelectors, this.PageBreakBeforeHtmlElementsSelectors, this.PageBreakAfterHtmlElementsSelectors, this.AuthenticationOptions, this.ImpersonationOptions, this.EmbedFonts, this.HttpRequestHeaders, this.PersistentHttpRequestHeaders, this.HttpRequestCookies, this.HttpPostFields, this.IgnoreSslErrors, this.ExtensionsEnabled, this.XPSupplementalLanguages, tiledImage, singleImage, this.EnhancedGraphicsQuality, this.TableHeaderRepeatEnabled, this.TableFooterRepeatEnabled, this.TransparentBackground, this.ProxyOptions, this.RenderedHtmlElementSelector, this.MediaType, this.SvgFontsEnabled, this.WebFontsEnabled, this.PostScriptFontsEnabled, false, this.TransparentImagesEnabled, this.ImagesScalingEnabled, this.DownloadAllResources, this.PrerenderEnabled, this.Enable3DTransformations, this.EnableWebGL, this.EnableAccelerated2DCanvas, this.EnablePersistentStorage, this.LocalFilesAccessEnabled, this.NavigatorUserAgent, this.EnableHttp2);
			ProcessLauncher processLauncher = new ProcessLauncher(new ConversionJob(this.talviRaFileName, conversionSettings));
			processLauncher.Execute();
			if (processLauncher.HasFailed())
			{
				throw new Exception(processLauncher.FailureMessage());
			}
			if (processLauncher.Resources().Count == 0)
			{
				throw new Exception("The HTML rendering engine returned no image.");
			}
			PageImage[] result = new PageImage[processLauncher.Resources().Count];
			processLauncher.Resources().CopyTo(result);
			if (collectElements)
			{
				documentAssembler = processLauncher.StructWriter();
			}
			Image firstImage = result[0].GetImage();
			if (applyWatermark && RecordFactory.Create(this.licenseKey).IsEvaluation())
			{
				this.DrawWatermark(firstImage, "This output was made in evaluation mode.");
			}
			return result;
		}
		/// <summary>
		/// Runs a Pdf-kind conversion of a URL and always returns the structure writer and the
		/// entries Hashtable along with the pages. Element collection is forced on, tiling follows
		/// TiledRenderingEnabled instead of tiledImageEnabled, singleImage is false, and no
		/// watermark check is made.
		/// </summary>
		internal PageImage[] RenderUrlPagesWithState(string url, out DocumentAssembler documentAssembler, out Hashtable entries)
		{
			documentAssembler = null;
			entries = null;
			ConversionSettings conversionSettings = new ConversionSettings(true, url, null, null, null, this.DefaultHtmlEncoding, ConversionKind.Pdf, (uint)this.NavigationTimeout * 1000u, (uint)this.ConversionDelay * 1000u, (uint)this.ManualTriggeringConversionDelay * 1000u, this.TriggeringMode, this.HtmlViewerWidth, this.HtmlViewerHeight, this.HtmlViewerZoom, this.ClipHtmlView, this.MaxHtmlViewerHeight, this.MinHtmlViewerHeight, this.InitialHtmlViewerHeight, this.ImagePartSize, this.JavaScriptEnabled, this.InterruptSlowJavaScript, true, 0, false, true, this.PdfBookmarkOptions, this.TableOfContentsOptions, this.HtmlElementsMappingOptions, this.LivePdfForm, this.HiddenHtmlElementsSelectors, this.AvoidImageBreak, this.AvoidHtmlElementsBreakSelectors, this.PageBreakBeforeHtmlElementsSelectors, this.PageBreakAfterHtmlElementsSelectors, this.AuthenticationOptions, this.ImpersonationOptions, this.EmbedFonts, this.HttpRequestHeaders, this.PersistentHttpRequestHeaders, this.HttpRequestCookies, this.HttpPostFields, this.IgnoreSslErrors, this.ExtensionsEnabled, this.XPSupplementalLanguages, this.TiledRenderingEnabled, false, this.EnhancedGraphicsQuality, this.TableHeaderRepeatEnabled, this.TableFooterRepeatEnabled, this.TransparentBackground, this.ProxyOptions, this.RenderedHtmlElementSelector, this.MediaType, this.SvgFontsEnabled, this.WebFontsEnabled, this.PostScriptFontsEnabled, false, this.TransparentImagesEnabled, this.ImagesScalingEnabled, this.DownloadAllResources, this.PrerenderEnabled, this.Enable3DTransformations, this.EnableWebGL, this.EnableAccelerated2DCanvas, this.EnablePersistentStorage, this.LocalFilesAccessEnabled, this.NavigatorUserAgent, this.EnableHttp2);
			ProcessLauncher processLauncher = new ProcessLauncher(new ConversionJob(this.talviRaFileName, conversionSettings));
			processLauncher.Execute();
			if (processLauncher.HasFailed())
			{
				throw new Exception(processLauncher.FailureMessage());
			}
			if (processLauncher.Resources().Count == 0)
			{
				throw new Exception("The HTML rendering engine returned no image.");
			}
			PageImage[] result = new PageImage[processLauncher.Resources().Count];
			processLauncher.Resources().CopyTo(result);
			// Read unconditionally here, unlike RenderUrlPages, because the collect flag was
			// forced to true above.
			documentAssembler = processLauncher.StructWriter();
			entries = processLauncher.Entries();
			return result;
		}
		/// <summary>
		/// HTML-string counterpart of RenderUrlPagesWithState with the same forced settings; only
		/// the source arguments differ.
		/// </summary>
		internal PageImage[] RenderHtmlPagesWithState(string htmlString, string baseUrl, string internalLinksBaseUrl, out DocumentAssembler documentAssembler, out Hashtable entries)
		{
			documentAssembler = null;
			entries = null;
			ConversionSettings conversionSettings = new ConversionSettings(false, null, htmlString, baseUrl, internalLinksBaseUrl, this.DefaultHtmlEncoding, ConversionKind.Pdf, (uint)this.NavigationTimeout * 1000u, (uint)this.ConversionDelay * 1000u, (uint)this.ManualTriggeringConversionDelay * 1000u, this.TriggeringMode, this.HtmlViewerWidth, this.HtmlViewerHeight, this.HtmlViewerZoom, this.ClipHtmlView, this.MaxHtmlViewerHeight, this.MinHtmlViewerHeight, this.InitialHtmlViewerHeight, this.ImagePartSize, this.JavaScriptEnabled, this.InterruptSlowJavaScript, true, 0, false, true, this.PdfBookmarkOptions, this.TableOfContentsOptions, this.HtmlElementsMappingOptions, this.LivePdfForm, this.HiddenHtmlElementsSelectors, this.AvoidImageBreak, this.AvoidHtmlElementsBreakSelectors, this.PageBreakBeforeHtmlElementsSelectors, this.PageBreakAfterHtmlElementsSelectors, this.AuthenticationOptions, this.ImpersonationOptions, this.EmbedFonts, this.HttpRequestHeaders, this.PersistentHttpRequestHeaders, this.HttpRequestCookies, this.HttpPostFields, this.IgnoreSslErrors, this.ExtensionsEnabled, this.XPSupplementalLanguages, this.TiledRenderingEnabled, false, this.EnhancedGraphicsQuality, this.TableHeaderRepeatEnabled, this.TableFooterRepeatEnabled, this.TransparentBackground, this.ProxyOptions, this.RenderedHtmlElementSelector, this.MediaType, this.SvgFontsEnabled, this.WebFontsEnabled, this.PostScriptFontsEnabled, false, this.TransparentImagesEnabled, this.ImagesScalingEnabled, this.DownloadAllResources, this.PrerenderEnabled, this.Enable3DTransformations, this.EnableWebGL, this.EnableAccelerated2DCanvas, this.EnablePersistentStorage, this.LocalFilesAccessEnabled, this.NavigatorUserAgent, this.EnableHttp2);
			ProcessLauncher processLauncher = new ProcessLauncher(new ConversionJob(this.talviRaFileName, conversionSettings));
			processLauncher.Execute();
			if (processLauncher.HasFailed())
			{
				throw new Exception(processLauncher.FailureMessage());
			}
			if (processLauncher.Resources().Count == 0)
			{
				throw new Exception("The HTML rendering engine returned no image.");
			}
			PageImage[] result = new PageImage[processLauncher.Resources().Count];
			processLauncher.Resources().CopyTo(result);
			documentAssembler = processLauncher.StructWriter();
			entries = processLauncher.Entries();
			return result;
		}
		/// <summary>
		/// Renders one image, encodes it into memory in the given format and returns the bytes; the
		/// Image is disposed after encoding, so the caller holds only the array.
		/// </summary>
		public byte[] ConvertUrl(string url, ImageFormat format)
		{
			Image image = this.ConvertUrlToImageObject(url);
			MemoryStream memoryStream = new MemoryStream();
			image.Save(memoryStream, format);
			byte[] array = new byte[memoryStream.Length];
			// GetBuffer returns the stream's whole internal buffer, which can be longer than the
			// data written, so only Length bytes are copied: 10,000 written bytes in a 16,384-byte
			// buffer give a 10,000-byte array.
			Array.Copy(memoryStream.GetBuffer(), array, array.Length);
			memoryStream.Close();
			memoryStream = null;
			image.Dispose();
			return array;
		}
		/// <summary>
		/// The path is handed on unchanged as the URL, so it is treated exactly as ConvertUrl
		/// treats any address string.
		/// </summary>
		public byte[] ConvertHtmlFile(string htmlFilePath, ImageFormat format)
		{
			string url = htmlFilePath;
			return this.ConvertUrl(url, format);
		}
		/// <summary>
		/// Same encoding steps as ConvertUrl, starting from an HTML string.
		/// </summary>
		public byte[] ConvertHtml(string htmlString, string baseUrl, ImageFormat format)
		{
			Image image = this.ConvertHtmlToImageObject(htmlString, baseUrl);
			MemoryStream memoryStream = new MemoryStream();
			image.Save(memoryStream, format);
			byte[] array = new byte[memoryStream.Length];
			Array.Copy(memoryStream.GetBuffer(), array, array.Length);
			memoryStream.Close();
			memoryStream = null;
			image.Dispose();
			return array;
		}
		/// <summary>
		/// Reads the whole stream as text in textEncoding, then converts it like ConvertHtml.
		/// Disposing the StreamReader also closes htmlStream.
		/// </summary>
		public byte[] ConvertHtmlStream(Stream htmlStream, Encoding textEncoding, string baseUrl, ImageFormat format)
		{
			string text = string.Empty;
			try
			{
				using (StreamReader reader = new StreamReader(htmlStream, textEncoding))
				{
					text = reader.ReadToEnd();
				}
			}
			catch (Exception ex)
			{
				// Only reading errors are wrapped, with the original message appended; rendering
				// errors from ConvertHtml below propagate unwrapped.
				throw new HtmlConvertException(string.Format("Could not read the HTML stream. {0}", ex.Message));
			}
			return this.ConvertHtml(text, baseUrl, format);
		}
		/// <summary>
		/// Saves the rendered image straight to outFile in the given format and then disposes it;
		/// no byte array is built.
		/// </summary>
		public void ConvertUrlToFile(string url, ImageFormat format, string outFile)
		{
			Image image = this.ConvertUrlToImageObject(url);
			image.Save(outFile, format);
			image.Dispose();
		}
		/// <summary>
		/// Passes the path on unchanged, as ConvertHtmlFile does.
		/// </summary>
		public void ConvertHtmlFileToFile(string htmlFilePath, ImageFormat format, string outFile)
		{
			string url = htmlFilePath;
			this.ConvertUrlToFile(url, format, outFile);
		}
		/// <summary>
		/// HTML-string version of ConvertUrlToFile, with the same save-then-dispose order.
		/// </summary>
		public void ConvertHtmlToFile(string htmlString, string baseUrl, ImageFormat format, string outFile)
		{
			Image image = this.ConvertHtmlToImageObject(htmlString, baseUrl);
			image.Save(outFile, format);
			image.Dispose();
		}
		/// <summary>
		/// Same stream reading and error wrapping as ConvertHtmlStream, ending in
		/// ConvertHtmlToFile.
		/// </summary>
		public void ConvertHtmlStreamToFile(Stream htmlStream, Encoding textEncoding, string baseUrl, ImageFormat format, string outFile)
		{
			string text = string.Empty;
			try
			{
				using (StreamReader reader = new StreamReader(htmlStream, textEncoding))
				{
					text = reader.ReadToEnd();
				}
			}
			catch (Exception ex)
			{
				throw new HtmlConvertException(string.Format("Could not read the HTML stream. {0}", ex.Message));
			}
			this.ConvertHtmlToFile(text, baseUrl, format, outFile);
		}
		/// <summary>
		/// Draws the text in red 18-pixel Arial, once at the top-left and once along the bottom
		/// edge. Brush, font and Graphics are disposed at the end because they hold GDI+ resources.
		/// </summary>
		private void DrawWatermark(Image image, string text)
		{
			Graphics graphics = Graphics.FromImage(image);
			Brush brush = new SolidBrush(Color.Red);
			Font font = new Font("Arial", 18f, GraphicsUnit.Pixel);
			graphics.DrawString(text, font, brush, new PointF(0f, 0f));
			SizeF sizeF = graphics.MeasureString(text, font);
			// The bottom line starts at the image height minus the measured text height: for a
			// 768-pixel-high image and a measured height of 21, it starts at y 747.
			graphics.DrawString(text, font, brush, new PointF(0f, (float)image.Height - sizeF.Height));
			brush.Dispose();
			font.Dispose();
			graphics.Dispose();
		}
	}
}
