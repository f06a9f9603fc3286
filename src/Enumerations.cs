using System;

namespace EvoPdf
{
	#region PdfCompressionLevel enumeration

	/// <summary>
	/// Enumeration that defines the compression possibilities for 
	/// the text and images included in the resulted PDF document
	/// </summary>
	public enum PdfCompressionLevel
	{
		/// <summary>
		/// No compression is done for the PDF page
		/// </summary>
		NoCompression,

		/// <summary>
		/// PDF page content is compressed using normal level compression 
		/// </summary>
		Normal,

		/// <summary>
		/// PDF page content is compressed using best compression but is slower. 
		/// </summary>
		Best
	}

	#endregion

	#region PdfFontType enumeration

	/// <summary>
	/// Enumerates the standard 14 fonts that can be used with the PDF document
	/// </summary>
	public enum PdfFontType
	{	
		/// <summary>
		/// No standard font
		/// </summary>
		None,

		/// <summary>
		/// Helvetica
		/// </summary>
		Helvetica,

		/// <summary>
		/// Helvetica Bold
		/// </summary>
		HelveticaBold,

		/// <summary>
		/// Helvetica Oblique
		/// </summary>
		HelveticaOblique,

		/// <summary>
		/// Helvetica Bold Oblique
		/// </summary>
		HelvetivaBoldOblique, 
		
		/// <summary>
		/// Courier
		/// </summary>
		Courier, 
		
		/// <summary>
		/// Courier Bold
		/// </summary>
		CourierBold, 
		
		/// <summary>
		/// Courier Oblique
		/// </summary>
		CourierOblique, 
		
		/// <summary>
		/// Courier Bold Oblique
		/// </summary>
		CourierBoldOblique, 
		
		/// <summary>
		/// Times Roman
		/// </summary>
		TimesRoman, 
		
		/// <summary>
		/// Times Bold
		/// </summary>
		TimesBold, 
		
		/// <summary>
		/// Times Bold Italic
		/// </summary>
		TimesBoldItalic, 
		
		/// <summary>
		/// Times Italic
		/// </summary>
		TimesItalic, 
		
		/// <summary>
		/// Symbol
		/// </summary>
		Symbol, 
		
		/// <summary>
		/// Zapf Dingbats
		/// </summary>
		ZapfDingbats
	}

	#endregion

	#region PdfFormSubmitFlags enumeration

	/// <summary>
	/// Enumerates the available options for the form fields submission.
	/// </summary>
	[Flags]
	public enum PdfFormSubmitFlags
	{
		/// <summary>
		/// Default option.
		/// </summary>
		Default = 0,

		/// <summary>
		/// If not set, means 'Exclude' mode was chosen.
		/// </summary>
		IncludeExclude = 0x1,

		/// <summary>
		/// Include fields without a value.
		/// </summary>
		IncludeNoValueFields = 0x2,

		/// <summary>
		/// Controls format of submitted data.
		/// </summary>
		ExportFormat = 0x4,

		/// <summary>
		/// If set, the GET method is used to submit the form; otherwise, the POST method is used.
		/// </summary> 
		GetMethod = 0x8,

		/// <summary>
		/// Submit mouse movement on ImageField: x,y is submitted by itself if this flag is set.
		/// </summary> 
		SubmitCoordinates = 0x10,

		/// <summary>
		/// if set, data is submitted in X/FDF format; otherwise, in urlencoded HTML format.
		/// </summary> 
		XFDF = 0x20,

		/// <summary>
		/// if set, saved incremental changes are also sent.
		/// </summary> 
		IncludeAppendSaves = 0x40,

		/// <summary>
		/// if set, annotations not exported are included.
		/// </summary> 
		IncludeAnnotations = 0x80,

		/// <summary>
		/// if set, the FieldsIncludeExclude parameter will include or exclude specified PDF field types.
		/// </summary> 
		SubmitPDF = 0x100,

		/// <summary>
		/// if set, any submitted Date fields are in canonical format.
		/// </summary> 
		CanonicalFormat = 0x200,

		/// <summary>
		/// excl. subm. of NonUserAnnots
		/// </summary> 
		ExclNonUserAnnots = 0x400,

		/// <summary>
		/// excl. F-key
		/// </summary> 
		ExclFKey = 0x800,
		
		/// <summary>
		/// if set, the PDF file is embedded.
		/// </summary> 
		EmbedForm = 0x2000	
	}

	#endregion

	#region PdfPageOrientation

	/// <summary>
	/// Page orientation for the HTML to PDF conversion result pages
	/// </summary>
	public enum PdfPageOrientation
	{
		/// <summary>
		/// Portrait orientation (with height greater than width)
		/// </summary>
		Portrait,

		/// <summary>
		/// Landscape orientation (with width greater than height)
		/// </summary>
		Landscape
	}

	#endregion

	#region PdfStandardSubset

	/// <summary>
	/// Enumeration that defines the standard subsets for the resulted PDF document
	/// </summary>
	public enum PdfStandardSubset
	{
		/// <summary>
		/// No standard subset specified for the HTML to PDF conversion result document;
		/// the resulted PDF document will have 1.4 PDF version.
		/// </summary>
		Full,

		/// <summary>
		/// PDF/A-1b standard compliant document based on 1.4 PDF version;
		/// the resulted PDF document won't allow encryption.
		/// </summary>
		Pdf_A_1b,

		/// <summary>
		/// PDF/X-1a:2003 standard compliant document based on 1.3 PDF version;
		/// the resulted PDF document won't allow compression.
		/// </summary>
		Pdf_X_1a
	}

	#endregion

	#region PrepareRenderPdfPageDelegate

	/// <summary>
	/// Represents the method called before a PDF page is rendered.
	/// </summary>
	/// <param name="eventParams">The parameters of the page being prepared</param>
	public delegate void PrepareRenderPdfPageDelegate(PrepareRenderPdfPageParams eventParams);

	#endregion

	#region RenderImageFormat enumeration

	/// <summary>
	/// Enumerates the image formats that can be used to render a PDF page.
	/// </summary>
	public enum RenderImageFormat
	{
		/// <summary>
		/// The PNG format
		/// </summary>
		Png,

		/// <summary>
		/// The BMP format
		/// </summary>
		Bmp,

		/// <summary>
		/// The GIF format
		/// </summary>
		Gif, 

		/// <summary>
		/// The JPEG format
		/// </summary>
		Jpeg,

		/// <summary>
		/// The TIFF format
		/// </summary>
		Tiff
	}

	#endregion

	#region RotationAngle enumeration

	/// <summary>
	/// Enumerates the angle values that can be used with templates rotation.
	/// </summary>
	public enum RotationAngle
	{
		/// <summary>
		/// No rotation.
		/// </summary>
		Rotate_0 = 0,

		/// <summary>
		/// Rotated at 90 degrees.
		/// </summary>
		Rotate_90 = 90,

		/// <summary>
		/// Rotated at 180 degrees.
		/// </summary>
		Rotate_180 = 180,

		/// <summary>
		/// Rotated at 270 degrees.
		/// </summary>
		Rotate_270 = 270
	}

	#endregion

	#region StandardCJKFont

	/// <summary>
	/// specifies a standard Asian font, a font that is not embedded in the PDF document
	/// </summary>
	public enum StandardCJKFont
	{
		/// <summary>
		/// What we call Heisei Kaku Gothic W5 in Japanese
		/// </summary>
		HeiseiKakuGothicW5,
		
		/// <summary>
		/// What we call Heisei Mincho W3 in Japanese
		/// </summary>
		HeiseiMinchoW3,

		/// <summary>
		/// What we call Hanyang System Gothic in Korean
		/// </summary>
		HanyangSystemsGothicMedium,

		/// <summary>
		/// What we call Hanyang System Shin-Myeong Jo in Korean
		/// </summary>
		HanyangSystemsShinMyeongJoMedium,

		/// <summary>
		/// What we call Heiti Medium in Traditional Chinese
		/// </summary>
		MonotypeHeiMedium,

		/// <summary>
		/// What we call Sung Light in Traditional Chinese
		/// </summary>
		MonotypeSungLight,

		/// <summary>
		/// What we call Song Light in Simplified Chinese
		/// </summary>
		SinoTypeSongLight
	}

	#endregion

	#region StdFontBaseFamily
	/// <summary>
	/// specifies a standard font that is not embedded in the PDF document
	/// </summary>
	public enum StdFontBaseFamily
	{
		/// <summary>
		/// Custom font that must be embedded in PDF document.
		/// </summary>
		Custom,

		/// <summary>
		/// Helvetica
		/// </summary>
		Helvetica,

		/// <summary>
		/// Helvetica Bold
		/// </summary>
		HelveticaBold,

		/// <summary>
		/// Helvetica Oblique
		/// </summary>
		HelveticaOblique,

		/// <summary>
		/// Helvetica Bold Oblique
		/// </summary>
		HelveticaBoldOblique,

		/// <summary>
		/// Courier
		/// </summary>
		Courier,

		/// <summary>
		/// Courier Bold
		/// </summary>
		CourierBold,

		/// <summary>
		/// Courier Oblique
		/// </summary>
		CourierOblique,

		/// <summary>
		/// Courier Bold Oblique
		/// </summary>
		CourierBoldOblique,

		/// <summary>
		/// Times Roman
		/// </summary>
		TimesRoman,

		/// <summary>
		/// Times Bold
		/// </summary>
		TimesBold,

		/// <summary>
		/// Times Bold Italic
		/// </summary>
		TimesBoldItalic,

		/// <summary>
		/// Times Italic
		/// </summary>
		TimesItalic,

		/// <summary>
		/// Symbol
		/// </summary>
		Symbol,

		/// <summary>
		/// Zapf Dingbats
		/// </summary>
		ZapfDingbats
	}

	#endregion

	#region TemplateAnchoring enumeration

	/// <summary>
	/// Enumerates the anchored modes for a template.
	/// </summary>
	public enum TemplateAnchoring
	{
		/// <summary>
		/// The template is not anchored.
		/// </summary>
		NotAnchored,

		/// <summary>
		/// The template is anchored at PDF page center.
		/// </summary>
		Center,

		/// <summary>
		/// The template is anchored at PDF page left top corner.
		/// </summary>
		TopLeft,

		/// <summary>
		/// The template is anchored at PDF page right top corner.
		/// </summary>
		TopRight,

		/// <summary>
		/// The template is anchored at PDF page left bottom corner.
		/// </summary>
		BottomLeft,

		/// <summary>
		/// The template is anchored at PDF page right bottom corner.
		/// </summary>
		BottomRight
	}

	#endregion

	#region TemplateDocking enumeration

	/// <summary>
	/// Enumerates the docking modes for a template.
	/// </summary>
	public enum TemplateDocking
	{
		/// <summary>
		/// The template is not docked.
		/// </summary>
		NotDocked,

		/// <summary>
		/// The template is docked at the PDF page top and snapped by the PDF page width.
		/// </summary>
		Top,

		/// <summary>
		/// The template is docked at the PDF page bottom and snapped by the PDF page width.
		/// </summary>
		Bottom,

		/// <summary>
		/// The template is docked at the PDF page left and snapped by the PDF page height.
		/// </summary>
		Left,

		/// <summary>
		/// The template is docked at the PDF page right and snapped by the PDF page height.
		/// </summary>
		Right,

		/// <summary>
		/// The template is docked to fill the PDF page.
		/// </summary>
		Fill
	}

	#endregion

	#region TextNoteIcon enumeration

	/// <summary>
	/// Enumerates the icons that can be used for the text notes.
	/// </summary>
	public enum TextNoteIcon
	{
		/// <summary>
		/// Note icon
		/// </summary>
		Note,

		/// <summary>
		/// Comment icon
		/// </summary>
		Comment,

		/// <summary>
		/// Help icon
		/// </summary>
		Help,

		/// <summary>
		/// Insert icon
		/// </summary>
		Insert,

		/// <summary>
		/// Key icon
		/// </summary>
		Key,

		/// <summary>
		/// NewParagraph icon
		/// </summary>
		NewParagraph,

		/// <summary>
		/// Paragraph icon
		/// </summary>
		Paragraph
	}

	#endregion

	#region TriggeringMode enumeration

	/// <summary>
	/// Enumerates the conversion triggering modes.
	/// </summary>
	public enum TriggeringMode
	{
		/// <summary>
		/// The conversion triggering is executed automatically.
		/// </summary>
		Auto,

		/// <summary>
		/// The conversion triggering is executed after a delay, 
		/// after all the elements from the HTML to PDF conversion 
		/// layout were completed; this is useful for the dynamic
		/// HTML elements, to allow the DHTML code get executed
		/// before the HTML document is converted to PDF.
		/// </summary>
		ConversionDelay,

		/// <summary>
		/// The conversion triggering is executed manually.
		/// </summary>
		Manual
	}

	#endregion

	#region VerticalTextAlign enumeration

	/// <summary>
	/// Enumerates the vertical text alignment values for the PDF fields.
	/// </summary>
	public enum VerticalTextAlign
	{
		/// <summary>
		/// Aligns text on the top side.
		/// </summary>
		Top,

		/// <summary>
		/// Aligns text on the middle.
		/// </summary>
		Middle,

		/// <summary>
		/// Aligns text on the bottom side.
		/// </summary>
		Bottom
	}

	#endregion

	#region ViewerFullScreenExitMode enumeration

	/// <summary>
	/// Enumerates the available actions to execute when exiting from full-screen mode. This is not applicable when Page Mode is not equal to Full screen.
	/// </summary>
	public enum ViewerFullScreenExitMode
	{
		/// <summary>
		/// No special action is performed.
		/// </summary>
		UseNone,

		/// <summary>
		/// Document outline visible
		/// </summary>
		UseOutlines,

		/// <summary>
		/// Thumbnail images visible
		/// </summary>
		UseThumbs,

		/// <summary>
		/// Optional content group panel visible
		/// </summary>
		UseOC
	}

	#endregion

	#region ViewerPageLayout enumeration

	/// <summary>
	/// Enumerates the available page layouts for a PDF document.
	/// </summary>
	public enum ViewerPageLayout
	{
		/// <summary>
		/// Display one page at a time
		/// </summary>
		SinglePage,

		/// <summary>
		/// Display the pages in one column
		/// </summary>
		OneColumn,

		/// <summary>
		/// Display the pages in two columns, with odd-numbered pages on the left
		/// </summary>
		TwoColumnLeft,

		/// <summary>
		/// Display the pages in two columns, with odd-numbered pages on the right
		/// </summary>
		TwoColumnRight
	}

	#endregion

	#region ViewerPageMode enumeration

	/// <summary>
	/// Enumerates the available page modes for a PDF document.
	/// </summary>
	public enum ViewerPageMode
	{
		/// <summary>
		/// Neither document outline nor thumbnail images visible
		/// </summary>
		UseNone,

		/// <summary>
		/// Document outline visible
		/// </summary>
		UseOutlines,

		/// <summary>
		/// Thumbnail images visible
		/// </summary>
		UseThumbs,

		/// <summary>
		/// Full-screen mode, with no menu bar, window controls, or any other window visible
		/// </summary>
		FullScreen,

		/// <summary>
		/// Optional content group panel visible
		/// </summary>
		UseOC,

		/// <summary>
		/// Attachments panel visible
		/// </summary>
		UseAttachments
	}

	#endregion

	#region ViewerTextOrder enumeration

	/// <summary>
	/// Enumerates the available text orders (depending on the language).
	/// </summary>
	public enum ViewerTextOrder
	{
		/// <summary>
		/// Left to right
		/// </summary>
		L2R,

		/// <summary>
		/// Right to left (including vertical writing systems, such as Chinese, Japanese, and Korean)
		/// </summary>
		R2L
	}

	#endregion
}
