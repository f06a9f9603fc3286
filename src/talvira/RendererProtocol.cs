using System;
using System.Runtime.InteropServices;

// The records exchanged with the renderer process nHtmlToPdf.exe (ProcessLauncher, ConversionSettings).
// stubs/nHtmlToPdf compiles this same file, so both sides share one layout.
// Request: NativeSettings, then DataSize bytes of data; every offset is relative to the start of the data.
// Response: DocumentInfoStruct; pages (TextInfoStruct + content) until IsLast; for Pdf the font entries
// (int count, then PageLayoutStruct + name + font file + RecordSource each); if EnableLinks a BorderInfoStruct
// and its layout data. Coordinates are pixels of the whole rendered page.
namespace talvira
{
	/// <summary>
	/// Both sides read every field as raw bytes, so type, order and count fix the layout; change it
	/// only together with the renderer. A trailing note gives what the renderer reads the field as.
	/// </summary>
	internal struct NativeSettings
	{
		public uint RenderingTimeout;		//navigation timeout, ms
		public uint DelayTime;				//conversion delay, ms
		public uint MaxDelayTime;			//manual triggering conversion delay, ms
		public int ViewerWidth;
		public int ViewerHeight;			//0 = auto
		public int Scale;					//zoom, %
		public int PdfWidth;				//max viewer height
		public int PdfHeight;				//min viewer height
		public int PdfOrientation;			//initial viewer height
		public int PdfPageHeight;			//max height of one image tile
		public int StartPage;				//Svg: output resolution
		public int ProxyType;
		public int ProxyPort;
		/// <summary>
		/// A string is an offset and a length into the data; a list uses an offset and a count
		/// instead.
		/// </summary>
		public int UrlOffset;
		public int UrlLength;
		public int HtmlOffset;
		public int HtmlLength;
		public int BaseUrlOffset;
		public int BaseUrlLength;
		public int MainPageOffset;			//internal links base url
		public int MainPageLength;
		public int DefaultTextOffset;		//default html encoding
		public int DefaultTextLength;
		public int BookmarkOptionsOffset;	//ImageHeader + default title + selectors
		public int TocOptionsOffset;		//ChunkHeader
		public int AuthUserNameOffset;
		public int AuthUserNameLength;
		public int AuthPasswordOffset;
		public int AuthPasswordLength;
		public int RequestCookiesOffset;	//http post fields
		public int RequestCookiesCount;
		public int ExpiredDatesOffset;		//http request headers
		public int ExpiredDatesCount;
		public int CookiesOffset;			//http request cookies
		public int CookiesCount;
		public int MappingSelectorsOffset;	//element mapping selectors
		public int MappingSelectorsCount;
		public int ExcludedSelectorsOffset;	//hidden elements
		public int ExcludedSelectorsCount;
		public int RenderDelaySelectorsOffset;	//avoid break inside
		public int RenderDelaySelectorsCount;
		public int ReadySelectorsOffset;	//page break before
		public int ReadySelectorsCount;
		public int DisabledSelectorsOffset;	//page break after
		public int DisabledSelectorsCount;
		public int ProxyHostOffset;
		public int ProxyHostLength;
		public int ProxyUserOffset;
		public int ProxyUserLength;
		public int ProxyPasswordOffset;
		public int ProxyPasswordLength;
		public int BypassedHostsOffset;
		public int BypassedHostsCount;
		public int ProxyHostNameOffset;		//rendered element selector
		public int ProxyHostNameLength;
		public int ProxyUserNameOffset;		//media type, ASCII with NUL
		public int ProxyUserNameLength;
		public int AnchorWordOffset;		//navigator user agent
		public int AnchorWordLength;
		/// <summary>
		/// Byte size of the data block that follows this record.
		/// </summary>
		public int DataSize;
		/// <summary>
		/// The one-byte fields below are flags or small codes; widening any of them shifts every
		/// later field.
		/// </summary>
		public byte TriggeringMode;
		public byte PageSetupKind;			//ConversionKind
		public byte EnableHtmlConversion;	//1 = url, 0 = html string
		public byte FitWidth;				//clip html view
		public byte ShowHeader;				//javascript enabled
		public byte ShowFooter;				//interrupt slow javascript
		public byte PdfBackground;			//Svg: original page size
		public byte RenderBackground;		//Svg: evaluation version
		public byte EnableLinks;			//send the layout data
		public byte StopLayoutOnPageEnd;	//live pdf form
		public byte EnableScript;			//avoid image break
		public byte IsImpersonation;		//embed fonts
		public byte IsCookie;				//persistent http request headers
		public byte IsScroll;				//ignore ssl errors
		public byte EnableJavaScript;		//extensions enabled
		public byte ButtonVisiblePrintButton;	//supplemental languages
		public byte ButtonVisiblePrevPage;	//tiled rendering
		public byte ButtonVisibleNextPage;	//single image
		public byte TrimWhitespace;			//enhanced graphics quality
		public byte ButtonPageSetup;		//repeat table headers
		public byte ButtonJpeg;				//repeat table footers
		public byte ButtonPdf;				//transparent background
		public byte UseDefaultCredentials;
		public byte ProxyUseDefaultCredentials;	//svg fonts
		public byte ProxyCache;				//web fonts
		public byte ProxyCacheDos;			//postscript fonts
		public byte ProxyProtocol;
		public byte ProxyController;		//transparent images
		public byte ProxyCookieProtocol;	//images scaling
		public byte ProxyIgnoreController;	//download all resources
		public byte ProxyController2;		//prerender
		public byte ProxyNorads;			//3D transformations
		public byte HtmlElementsNativeButton;	//WebGL
		public byte ExtraFlag1;				//accelerated 2D canvas
		public byte ExtraFlag2;				//persistent storage
		public byte ExtraFlag3;				//local files access
		public byte ExtraFlag4;				//HTTP/2
	}

	//response header: magic 0x12345678, error code, state code
	internal struct DocumentInfoStruct
	{
		/// <summary>
		/// Read from the first bytes of every response, before any page.
		/// </summary>
		public int ᜀ;
		public int ᜁ;
		public int ᜂ;
	}

	//page header: width, height, content length, is last, error code
	internal struct TextInfoStruct
	{
		public int ᜀ;
		public int ᜁ;
		/// <summary>
		/// Unsigned byte count of the page content that follows this header.
		/// </summary>
		public uint ᜂ;
		/// <summary>
		/// Is last: after this page come the font entries (Pdf) or the layout data, if any.
		/// </summary>
		public int ᜃ;
		public int ᜄ;
	}

	//font entry header: name length, font file length, RecordSource length
	internal struct PageLayoutStruct
	{
		public int ᜀ;
		public int ᜁ;
		public int ᜂ;
	}

	//layout data header: data size, then (offset, count) of each list and (offset, length) of each string
	internal struct BorderInfoStruct
	{
		/// <summary>
		/// Byte size of the layout data that follows this header.
		/// </summary>
		public int ᜀ;
		/// <summary>
		/// Fields pair up: the noted one holds an offset, the next one the item count or, from the
		/// title on, the string length.
		/// </summary>
		public int ᜁ;		//external links: TextItemHeader + url
		public int ᜂ;
		public int ᜃ;		//anchors: RegionHeader2 + name
		public int ᜄ;
		public int ᜅ;		//internal links: RegionHeader2 + target anchor name
		public int ᜆ;
		public int ᜇ;		//page break hints: RectHeader
		public int ᜈ;
		public int ᜉ;		//bookmarks: ClipRegionData + title
		public int ᜊ;
		public int ᜋ;		//table of contents entries: ClipRegionInfo + label
		public int ᜌ;
		public int bfq;		//repeated table headers: TextMetrics
		public int bfr;
		public int bfs;		//repeated table footers: ShapeHeader
		public int bft;
		public int ᜍ;		//mapped elements: FormDataHeader + strings + attributes
		public int ᜎ;
		public int ᜏ;		//form fields: FormDataHeader + strings + attributes
		public int ᜐ;
		public int ᜑ;		//hidden elements: RectangleHeader
		public int bfp;
		public int bfu;		//title
		public int bfv;
		public int bfy;		//description
		public int bfz;
		public int bfw;		//keywords
		public int bfx;
		public int bga;		//subject
		public int bgb;
		public int ᜟ;		//author
		public int ᜠ;
	}

	/// <summary>
	/// One external link: its box in page pixels, then a url of TextLength after it.
	/// </summary>
	internal struct TextItemHeader
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public int TextLength;
	}

	/// <summary>
	/// Same shape as TextItemHeader; the text is an anchor name or a link target name.
	/// </summary>
	internal struct RegionHeader2
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public int TextLength;
	}

	//Kind: 0 break before, 1 break after, 2 avoid break inside, 3 image, 4 text line
	internal struct RectHeader
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public byte Kind;
	}

	//footer band and table of a repeated table footer
	internal struct ShapeHeader
	{
		/// <summary>
		/// X to Height give the footer band; the Area fields give the table it belongs to.
		/// </summary>
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public int AreaX;
		public int AreaY;
		public int AreaWidth;
		public int AreaHeight;
	}

	//texts: element id, mapping id, tag, text, outer html, inner html, css class; then PairCount attributes
	internal struct FormDataHeader
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public int Text1Length;
		public int Text2Length;
		public int Text3Length;
		public int Text4Length;
		public int Text5Length;
		public int Text6Length;
		public int Text7Length;
		public int PairCount;
	}

	internal struct RectangleHeader
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
	}

	//OUTLINETEXTMETRICW of a web font; Tables is otmTextMetrics (position 1)
	internal struct RecordSource
	{
		/// <summary>
		/// Size field of OUTLINETEXTMETRICW; every later field must keep its position for the bytes
		/// to line up.
		/// </summary>
		public uint Value00;
		public RecordSource.TextMetric Tables;
		public byte Value02;
		public FontVersion Value03;
		public uint Value04;
		public uint Value05;
		public int Value06;
		public int Value07;
		public int Value08;
		public uint Value09;
		public int Value10;
		public int Value11;
		public uint Value12;
		public uint Value13;
		public uint Value14;
		public RecordSource.Box Value15;
		public int Value16;
		public int Value17;
		public uint Value18;
		public uint Value19;
		public RecordSource.Point Value20;
		public RecordSource.Point Value21;
		public RecordSource.Point Value22;
		public RecordSource.Point Value23;
		public uint Value24;
		public int Value25;
		public int Value26;
		public int Value27;
		public uint Value28;
		public uint Value29;
		public uint Value30;
		public uint Value31;

		//TEXTMETRICW
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct TextMetric
		{
			public int Field00;
			public int Field01;
			public int Field02;
			public int Field03;
			public int Field04;
			public int Field05;
			public int Field06;
			public int Field07;
			public int Field08;
			public int Field09;
			public int Field10;
			/// <summary>
			/// CharSet.Unicode makes these char fields two bytes each, like the WCHAR members of
			/// TEXTMETRICW.
			/// </summary>
			public char Field11;
			public char Field12;
			public char Field13;
			public char Field14;
			public byte Field15;
			public byte Field16;
			public byte Field17;
			public byte Field18;
			public byte Field19;
		}

		/// <summary>
		/// Left, Top, Right, Bottom, in the order of a Win32 RECT.
		/// </summary>
		internal struct Box
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		internal struct Point
		{
			public int X;
			public int Y;
		}
	}

	//PANOSE, of a web font (RecordSource) and of a system font (FontFileInfo)
	internal struct FontVersion
	{
		/// <summary>
		/// Ten one-byte PANOSE values in fixed order.
		/// </summary>
		public byte FamilyType;
		public byte SerifStyle;
		public byte Weight;
		public byte Proportion;
		public byte Contrast;
		public byte StrokeVariation;
		public byte ArmStyle;
		public byte Letterform;
		public byte Midline;
		public byte XHeight;
	}
}
