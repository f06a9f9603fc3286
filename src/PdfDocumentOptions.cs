namespace EvoPdf
{
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;


[ClassInterface(ClassInterfaceType.AutoDual)]
public class PdfDocumentOptions
{
	#region Fields
	/// <summary>
	/// Fields without initializers take the C# defaults: margins, spacing and offsets start at 0,
	/// flags such as FitHeight and ShowHeader start false, the selector arrays start null, and
	/// enums start at their zero value.
	/// </summary>
	private PdfStandardSubset pdfStandardSubset;
	private ColorSpace colorSpace;
	private PdfPageOrientation pdfPageOrientation;
	private float leftMargin;
	private float bottomMargin;
	private float topMargin;
	private float rightMargin;
	private float topSpacing;
	private float bottomSpacing;
	private float x;
	private float y;
	private bool compressCrossReference;
	private bool showHeader;
	private bool showFooter;
	private bool fitHeight;
	private bool stretchToFit;
	private bool singlePage;
	private bool avoidImageBreak;
	private string[] avoidHtmlElementsBreakSelectors;
	private string[] pageBreakBeforeHtmlElementsSelectors;
	private string[] pageBreakAfterHtmlElementsSelectors;
	private bool interactiveHiddenElements;
	private bool imagesScalingEnabled;
	private bool noSizeElementsEnabled;
	internal Document BackingDocument;

	/// <summary>
	/// These initializers are the only source of non-zero defaults, since the constructor sets
	/// nothing.
	/// </summary>
	private ColorProfile colorProfile = ColorProfile.Custom;
	private PdfPageSize pdfPageSize = PdfPageSize.A4;
	/// <summary>
	/// Width and Height both start at -1. Their setters store whatever is passed, so -1 stays in
	/// place until a caller overwrites it.
	/// </summary>
	private float width = -1f;
	private float height = -1f;
	private PdfCompressionLevel pdfCompressionLevel = PdfCompressionLevel.Normal;
	private bool jpegCompressionEnabled = true;
	/// <summary>
	/// The default of 10 lies inside the 0 to 100 range that the JpegCompressionLevel setter
	/// enforces.
	/// </summary>
	private int jpegCompressionLevel = 10;
	private bool fitWidth = true;
	private bool autoSizePdfPage = true;
	private bool avoidTextBreak = true;
	private bool liveUrlsEnabled = true;
	private bool internalLinksEnabled = true;
	private bool embedFonts = true;
	private bool tiledRenderingEnabled = true;
	private bool enhancedGraphicsQuality = true;
	private bool transparentImagesEnabled = true;
	private bool transparencyEnabled = true;
	private bool tableHeaderRepeatEnabled = true;
	private bool tableFooterRepeatEnabled = true;
	private bool stackRepeatedTableHeaders = true;
	private bool stackRepeatedTableFooters = true;
	/// <summary>
	/// Each entry is a four-item ArrayList in fixed order: the source (Document, file path string
	/// or Stream), then enableHeaderAndFooter, drawHeaderOnFirstPage and drawFooterOnFirstPage.
	/// Entries keep call order, and the same source may be queued more than once.
	/// </summary>
	internal ArrayList PendingStartCalls = new ArrayList();
	/// <summary>
	/// Entries have the same four-item layout as PendingStartCalls. Readers tell a Document, a path
	/// and a Stream apart by the runtime type of item 0.
	/// </summary>
	internal ArrayList PendingEndCalls = new ArrayList();
	private bool autoCloseExternalDocs = true;
	private Color backColor = Color.Empty;
	#endregion

	public PdfDocumentOptions()
	{
	}

	#region AdditionalDocsManipulation
	/// <summary>
	/// Queues a document to go before the converted content. Nothing is opened or validated here;
	/// the request is only recorded.
	/// </summary>
	public void AddStartDocument(Document pdfDocument, bool enableHeaderAndFooter, bool drawHeaderOnFirstPage, bool drawFooterOnFirstPage)
	{
		// A null source is dropped without an error, so no entry is added and the call order of
		// the remaining entries is unchanged.
		if(pdfDocument == null)
			return;

		// The Add order fixes the item indexes that consumers read. Changing it must be matched in
		// every place that unpacks these lists.
		ArrayList props = new ArrayList();
		props.Add(pdfDocument);
		props.Add(enableHeaderAndFooter);
		props.Add(drawHeaderOnFirstPage);
		props.Add(drawFooterOnFirstPage);
		
		this.PendingStartCalls.Add(props);
	}
	
	/// <summary>
	/// Only null is rejected. An empty or nonexistent path is still queued, and any failure to open
	/// it can only surface later, when the entry is used.
	/// </summary>
	public void AddStartDocument(string pdfFile, bool enableHeaderAndFooter, bool drawHeaderOnFirstPage, bool drawFooterOnFirstPage)
	{		
		if(pdfFile == null)
			return;
		
		ArrayList props = new ArrayList();
		props.Add(pdfFile);
		props.Add(enableHeaderAndFooter);
		props.Add(drawHeaderOnFirstPage);
		props.Add(drawFooterOnFirstPage);
		
		this.PendingStartCalls.Add(props);
	}
	
	/// <summary>
	/// The Stream reference itself is stored. Its position is not read or reset here, and the
	/// caller must keep it open until the entry is consumed.
	/// </summary>
	public void AddStartDocument(Stream pdfStream, bool enableHeaderAndFooter, bool drawHeaderOnFirstPage, bool drawFooterOnFirstPage)
	{
		if(pdfStream == null)
			return;
		
		ArrayList props = new ArrayList();
		props.Add(pdfStream);
		props.Add(enableHeaderAndFooter);
		props.Add(drawHeaderOnFirstPage);
		props.Add(drawFooterOnFirstPage);
		
		this.PendingStartCalls.Add(props);
	}
	
	/// <summary>
	/// Queues a document to go after the converted content, with the same four-item layout used by
	/// AddStartDocument.
	/// </summary>
	public void AddEndDocument(Document pdfDocument, bool enableHeaderAndFooter, bool drawHeaderOnFirstPage, bool drawFooterOnFirstPage)
	{
		if(pdfDocument == null)
			return;

		ArrayList props = new ArrayList();
		props.Add(pdfDocument);
		props.Add(enableHeaderAndFooter);
		props.Add(drawHeaderOnFirstPage);
		props.Add(drawFooterOnFirstPage);

		this.PendingEndCalls.Add(props);
	}
	
	public void AddEndDocument(string pdfFile, bool enableHeaderAndFooter, bool drawHeaderOnFirstPage, bool drawFooterOnFirstPage)
	{
		if(pdfFile == null)
			return;
		
		ArrayList props = new ArrayList();
		props.Add(pdfFile);
		props.Add(enableHeaderAndFooter);
		props.Add(drawHeaderOnFirstPage);
		props.Add(drawFooterOnFirstPage);

		this.PendingEndCalls.Add(props);
	}
	
	public void AddEndDocument(Stream pdfStream, bool enableHeaderAndFooter, bool drawHeaderOnFirstPage, bool drawFooterOnFirstPage)
	{
		if(pdfStream == null)
			return;
		
		ArrayList props = new ArrayList();
		props.Add(pdfStream);
		props.Add(enableHeaderAndFooter);
		props.Add(drawHeaderOnFirstPage);
		props.Add(drawFooterOnFirstPage);

		this.PendingEndCalls.Add(props);
	}
	
	/// <summary>
	/// The short overloads pass false for all three flags, so the added document gets no header or
	/// footer.
	/// </summary>
	public void AddStartDocument(Document pdfDocument)
	{
		AddStartDocument(pdfDocument, false, false, false);
	}
	
	public void AddStartDocument(string pdfFile)
	{
		AddStartDocument(pdfFile, false, false, false);
	}
	
	public void AddStartDocument(Stream pdfStream)
	{
		AddStartDocument(pdfStream, false, false, false);
	}
	
	public void AddEndDocument(Document pdfDocument)
	{
		AddEndDocument(pdfDocument, false, false, false);
	}
	
	public void AddEndDocument(string pdfFile)
	{
		AddEndDocument(pdfFile, false, false, false);
	}
	
	public void AddEndDocument(Stream pdfStream)
	{
		AddEndDocument(pdfStream, false, false, false);
	}
	
    /// <summary>
    /// Defaults to true. This class only stores the flag and does not act on it.
    /// </summary>
    public bool AutoCloseExternalDocs 
	{
		get { return autoCloseExternalDocs; }
		set { autoCloseExternalDocs = value; }
	}
	#endregion

	#region PageMargins
	/// <summary>
	/// Gets or sets the page left margin in points
	/// </summary>
	public float LeftMargin
	{
		// Margins are stored without checks, so negative values are kept as given.
		get { return leftMargin; }
		set { leftMargin = value; }
	}
	
	/// <summary>
	/// Gets or sets the page right margin in points
	/// </summary>
	public float RightMargin
	{
		get { return rightMargin; }
		set { rightMargin = value; }
	}
	
	/// <summary>
	/// Gets or sets the page top margin in points
	/// </summary>
	public float TopMargin
	{
		get { return topMargin; }
		set { topMargin = value; }
	}
	
	/// <summary>
	/// Gets or sets the page bottom margin in points
	/// </summary>
	public float BottomMargin
	{
		get { return bottomMargin; }
		set { bottomMargin = value; }
	}
	#endregion

	#region PageRenderArea
	/// <summary>
	/// Gets or sets the page X render offset in points.
	/// The content of the pages will be shifted with the specified value.
	/// </summary>
	public float X
	{
		get { return x; }
		set { x = value; }
	}
	
	/// <summary>
	/// Gets or sets the page Y render offset in points.
	/// The content of the pages will be shifted down with the specified value.
	/// </summary>
	public float Y
	{
		get { return y; }
		set { y = value; }
	}
	
	/// <summary>
	/// Gets or sets the rendering width of the PDF pages in points.
	/// Use it to decrease the rendering width when the pages have
	/// shifted content to the right.
	/// </summary>
	public float Width
	{
		get { return width; }
		// No range check is made here. A value of 0 or a negative value is stored as given.
		set { width = value; }
	}
	
	/// <summary>
	/// Gets or sets the page rendering height in points.
	/// Use it to decrease the rendering height when the pages have
	/// shifted content to bottom.
	/// </summary>
	public float Height
	{
		get { return height; }
		set { height = value; }
	}
	#endregion

	#region PageRenderSpacing
	/// <summary>
	/// Gets or sets the spacing between the top border of a rendered page
	/// and the content of the web page.
	/// </summary>
	public float TopSpacing
	{
		get { return topSpacing; }
		set { topSpacing = value; }
	}
	
	/// <summary>
	/// Gets or sets the spacing between the bottom border of a rendered page
	/// and the content of the web page
	/// </summary>
	public float BottomSpacing
	{
		get { return bottomSpacing; }
		set { bottomSpacing = value; }
	}
	#endregion

	#region PageBackgroundColor
	/// <summary>
	/// Gets or sets the HTML page background color
	/// </summary>
	public Color BackColor
	{
		get { return backColor; }
		set { backColor = value; }
	}
	#endregion

	#region PdfCompressionOptions
	/// <summary>
	/// Gets or sets the PDF compression level
	/// </summary>
	public PdfCompressionLevel PdfCompressionLevel
	{
		get { return pdfCompressionLevel; }
		set { pdfCompressionLevel = value; }
	}
	
	/// <summary>
	/// Gets or sets if the Jpeg compression is enabled or disabled
	/// When the Jpeg compression is disabled only Flate compression will be done
	/// </summary>
	public bool JpegCompressionEnabled
	{
		get { return jpegCompressionEnabled; }
		set { jpegCompressionEnabled = value; }
	}
	
	/// <summary>
	/// Gets or sets the Jpeg compression level
	/// </summary>
	public int JpegCompressionLevel
	{
		get { return jpegCompressionLevel; }
		set 
		{ 
			// Out-of-range values are clamped rather than rejected. For example, 150 becomes 100,
			// -5 becomes 0, and 55 is kept.
			if (value < 0)
				value = 0;
			else if (value > 100)
				value = 100;
			jpegCompressionLevel = value; 
		}
	}
	#endregion    
    
	#region PdfPageSettings
	/// <summary>
	/// Gets or sets the compress cross-reference table
	/// </summary>
	public bool CompressCrossReference
	{
		get { return compressCrossReference; }
		set { compressCrossReference = value; }
	}
	
	/// <summary>
	/// Gets or sets the pdf page size
	/// </summary>
	public PdfPageSize PdfPageSize
	{
		get { return pdfPageSize; }
		set { pdfPageSize = value; }
	}

	/// <summary>
	/// Gets or sets the pdf standard
	/// </summary>
	public PdfStandardSubset PdfStandardSubset
	{
		get { return pdfStandardSubset; }
		set { pdfStandardSubset = value; }
	}
	
	/// <summary>
	/// Gets or sets the pdf page colorspace.
	/// </summary>
	public ColorSpace ColorSpace 
	{
		get { return colorSpace; }
		set { colorSpace = value; }
	}
	#endregion
	
	#region PdfColorProfile
	/// <summary>
	/// Gets or sets the pdf color profile.
	/// </summary>
	public ColorProfile ColorProfile
	{
		get { return this.colorProfile; }
		set { this.colorProfile = value; }
	}
	#endregion

	#region FitWidth
	/// <summary>
	/// Get or sets the fit width rendering selection.
	/// </summary>
	public bool FitWidth
	{
		get { return fitWidth; }
		set { fitWidth = value; }
	}
	#endregion	

	#region FitHeight
	/// <summary>
	/// Get or sets the fit height rendering selection.
	/// </summary>
	public bool FitHeight
	{
		get { return fitHeight; }
		set { fitHeight = value; }
	}
	#endregion	

	#region StretchToFit
	/// <summary>
	/// Get or sets the full page rendering selection.
	/// </summary>
	public bool StretchToFit
	{
		get { return stretchToFit; }
		set { stretchToFit = value; }
	}
	#endregion

	#region SinglePage
	/// <summary>
	/// Get or sets if the single page renders or the legacy renders
	/// </summary>
	public bool SinglePage
	{
		get { return singlePage; }
		set { singlePage = value; }
	}
	#endregion	
	
	#region AutoSizePdfPage
	/// <summary>
	/// Get or sets if the pdf page is resized to fit the entire given html element.
	/// </summary>
	public bool AutoSizePdfPage
	{
		get { return autoSizePdfPage; }
		set { autoSizePdfPage = value; }
	}
	#endregion	
    
	#region AvoidTextBreak
	/// <summary>
	/// Get or sets if the text elements will be automatically moved if 
	/// text would be truncated at page break.
	/// </summary>
	public bool AvoidTextBreak
	{
		get { return avoidTextBreak; }
		set { avoidTextBreak = value; }
	}
	#endregion	
    
	#region AvoidImageBreak
	/// <summary>
	/// Get or sets if the images will be automatically moved if 
	/// the image would be truncated at page break.
	/// </summary>
	public bool AvoidImageBreak
	{
		get { return avoidImageBreak; }
		set { avoidImageBreak = value; }
	}
	#endregion	
	
	#region AvoidHtmlElementsBreak
	/// <summary>
	/// Gets or sets the html elements to avoid breaking
	/// across pages
	/// </summary>
	public string[] AvoidHtmlElementsBreakSelectors
	{
		get 
		{ 
			// Returns the stored array itself, not a copy. Changing its elements changes the
			// options. The value is null unless a caller has set it.
			return avoidHtmlElementsBreakSelectors; 
		}
		set 
		{ 
			// The array is kept by reference, and null is accepted.
			avoidHtmlElementsBreakSelectors = value; 
		}
	}
	#endregion 
	
	#region PageBreakOptions
	/// <summary>
	/// Gets or sets the html elements to move before page breaks
	/// </summary>
	public string[] PageBreakBeforeHtmlElementsSelectors
	{
		get 
		{ 
			// Returns the stored array, not a copy, and null until set.
			return pageBreakBeforeHtmlElementsSelectors; 
		}
		set 
		{ 
			pageBreakBeforeHtmlElementsSelectors = value; 
		}
	}

	/// <summary>
	/// Gets or sets the html elements to move after page breaks
	/// </summary>
	public string[] PageBreakAfterHtmlElementsSelectors
	{
		get 
		{ 
			// Returns the stored array, not a copy, and null until set.
			return pageBreakAfterHtmlElementsSelectors; 
		}
		set 
		{ 
			pageBreakAfterHtmlElementsSelectors = value; 
		}
	}
	#endregion 
    
	#region PageOrientation
	/// <summary>
	/// Gets or sets the page orientation
	/// </summary>
	public PdfPageOrientation PdfPageOrientation
	{
		get { return pdfPageOrientation; }
		set { pdfPageOrientation = value; }
	}
	#endregion    
	
	#region ShowHeaderFooter
	/// <summary>
	/// Gets or sets if the header should be shown
	/// </summary>
	public bool ShowHeader
	{
		get { return this.showHeader; }
		set { this.showHeader = value; }
	}

	/// <summary>
	/// Gets or sets if the footer should be shown
	/// </summary>
	public bool ShowFooter
	{
		get { return this.showFooter; }
		set { this.showFooter = value; }
	}
	#endregion    
    
	#region EmbedFonts
	/// <summary>
	/// Gets or sets if fonts are embedded in the PDF
	/// </summary>
	public bool EmbedFonts
	{
		get { return embedFonts; }
		set { embedFonts = value; }
	}
	#endregion    
    	
	#region ConversionOptions
	/// <summary>
	/// Gets or sets if external urls from html elements are enabled
	/// </summary>
	public bool LiveUrlsEnabled
	{
		get { return this.liveUrlsEnabled; }
		set { this.liveUrlsEnabled = value; }
	}
	
	/// <summary>
	/// Gets or sets if internal urls from html elements are enabled
	/// </summary>
	public bool InternalLinksEnabled
	{
		get { return this.internalLinksEnabled; }
		set { this.internalLinksEnabled = value; }
	}
		
	/// <summary>
	/// Gets or sets if the y offset correction when
	/// rendering html with the tile option is enabled
	/// </summary>
	public bool TiledRenderingEnabled
    {
		get { return this.tiledRenderingEnabled; }
		set { this.tiledRenderingEnabled = value; }
	}

	/// <summary>
	/// Gets or sets if the graphics quality is enhanced 
	/// when using the Html to Pdf converter.
	/// </summary>
	public bool EnhancedGraphicsQuality 
	{ 
		get { return this.enhancedGraphicsQuality; }
		set { this.enhancedGraphicsQuality = value; }
	}
	
	/// <summary>
	/// Gets or sets if elements with transparent background color or transparent images
	/// will be converted with transparency. Transparent images could be PNG images or GIF images.
	/// </summary>
	public bool TransparentImagesEnabled 
	{ 
		get { return this.transparentImagesEnabled; }
		set { this.transparentImagesEnabled = value; }
	}
    
	/// <summary>
	/// Gets or sets if images with defined size in html attributes
	/// are scaled in the pdf
	/// </summary>
	public bool ImagesScalingEnabled
	{ 
		get { return this.imagesScalingEnabled; }
		set { this.imagesScalingEnabled = value; }
	}

	/// <summary>
	/// Gets or sets if the html elements with no height, but with bg color
	/// or bg image will be converted in pdf
	/// </summary>
	public bool NoSizeElementsEnabled
	{
		get { return this.noSizeElementsEnabled; }
		set { this.noSizeElementsEnabled = value; }
	}

	/// <summary>
	/// Gets or sets if elements with transparent background color and transparent images
	/// will be converted with transparency.  
	/// </summary>
	public bool TransparencyEnabled
	{
		get { return this.transparencyEnabled; }
		set { this.transparencyEnabled = value; }
	}
	#endregion
    
	#region Forms
	/// <summary>
	/// Gets or sets if interactive hidden elements are converted to PDF form fields
	/// </summary>
	public bool InteractiveHiddenElements
	{
		get { return this.interactiveHiddenElements; }
		set {this.interactiveHiddenElements = value;}
	}
	#endregion	
    
	#region TableHeaderRepeated
	/// <summary>
	/// Gets or sets if it is enabled or disabled to repeat the 
	/// html tbody element table headers at top of each following pdf page 
	/// </summary>
	public bool TableHeaderRepeatEnabled
	{
		get { return this.tableHeaderRepeatEnabled; }
		set { this.tableHeaderRepeatEnabled = value; }
	}
	
	/// <summary>
	/// Gets or sets if it is enabled or disabled to repeat the 
	/// html tbody element table footers at top of each following pdf page 
	/// </summary>
	public bool TableFooterRepeatEnabled
	{
		get { return this.tableFooterRepeatEnabled; }
		set { this.tableFooterRepeatEnabled = value; }
	}
	
	/// <summary>
	/// Gets or sets if the repeated table headers will be 
	/// stacked on the new pdf pages.
	/// </summary>
	public bool StackRepeatedTableHeaders
	{
		get { return this.stackRepeatedTableHeaders;}
		set { this.stackRepeatedTableHeaders = value; }
	}
	
	/// <summary>
	/// Gets or sets if the repeated table footers will be 
	/// stacked on the new pdf pages.
	/// </summary>
	public bool StackRepeatedTableFooters
	{
		get { return this.stackRepeatedTableFooters;}
		set { this.stackRepeatedTableFooters = value; }
	}
	#endregion
    
	#region DocumentObject
	/// <summary>
	/// Gets the Document object
	/// </summary>
	public Document DocumentObject
	{
		// Read-only to callers. It returns the internal BackingDocument, which is null unless it
		// has been assigned internally.
		get { return this.BackingDocument; }
	}
	#endregion
}

}
