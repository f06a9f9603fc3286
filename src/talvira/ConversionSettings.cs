/*
 * Packs a large set of HTML-to-PDF conversion options into one unmanaged memory block for native
 * code, and unpacks records that native code returns into a DocumentAssembler. The constructor
 * stores every option and replaces null strings, arrays, collections and option objects with empty
 * ones, so later packing meets no null at the top level. ToNativeBuffer fills a fixed-layout
 * NativeSettings header with scalar flags and with offset and length pairs. It then appends the
 * variable-length UTF-8 strings, selector lists and name/value records behind that header in one
 * contiguous block. The static Read methods walk native record arrays by pointer arithmetic, where
 * each record is a marshaled header optionally followed by UTF-8 text whose byte length the header
 * gives, and pass each decoded item to the assembler.
 */
using System;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Text;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace talvira
{
	/// <summary>
	/// No method here assigns a field after the constructor; the instance methods only read them.
	/// Option objects, arrays and collections are kept by reference, though, so a caller that
	/// changes them after construction changes what ToNativeBuffer later packs.
	/// </summary>
	internal class ConversionSettings
	{
		//--------------------------------------------------
		public ConversionSettings(
            bool enableHtmlConversion, 
            string url, 
            string html, 
            string baseUrl, 
            string mainPageContents , 
            string defaultText, 
            ConversionKind param,
			uint renderingTimeout, 
            uint delay, 
            uint maxDelay, 
            EvoPdf.TriggeringMode mode, 
            int viewerWidth, 
            int viewerHeight, 
            int scale, 
            bool fitWidth, 
            int pdfWidth, 
            int pdfHeight ,
            int pdfOrientation ,
            int pdfPageHeight, 
            bool showHeader, 
            bool showFooter,
            bool isBackground,
            int startPage, 
            bool renderBackground, 
            bool enableLinks,
            EvoPdf.PdfBookmarkOptions bookmarkOptions, 
            EvoPdf.TableOfContentsOptions tocOptions,
            EvoPdf.HtmlElementsMappingOptions mappingOptions,
            bool avoidTextCut, 
            string[] excludedSelectors,
            bool isNoDoubleIcon,
			string[] renderDelaySelectors, 
            string[] renderReadySelectors, 
            string[] disabledElementSelectors,			
            EvoPdf.AuthenticationOptions authenticationOptions,
			EvoPdf.ImpersonationOptions impersonationOptions,
			bool isImpersonation,
            NameValueCollection expiredDates, 
            bool isCookie, 
            NameValueCollection cookies,
			NameValueCollection postCookies,
			bool isScroll, 
			bool enableJavaScript,
			bool buttonVisiblePrintButton,
			bool buttonVisiblePrevPage,
			bool buttonVisibleNextPage,
			bool trimWhitespace,
			bool buttonPageSetup,
			bool buttonJpeg,
			bool buttonPdf,
            EvoPdf.ProxyOptions proxy,
            string proxyHostName, 
            string proxyUserName,
			bool proxyUseDefaultCredentials,
			bool proxyCache,
			bool proxyCacheDos,
			bool proxyProtocol,
			bool proxyController,
			bool proxyCookieProtocol,
			bool proxyIgnoreController,
			bool proxyController2,
			bool proxyNorads,
			bool htmlElementsNativeButton,
			bool extraFlag1,
			bool extraFlag2,
			bool extraFlag3,
            string htmlAnchorWord,
            bool extraFlag4)			
		{
			// HTML conversion needs a URL with at least one non-whitespace character, so "   " is
			// rejected here even though it is not empty. The exception is a plain Exception, so
			// callers cannot catch a narrower type for this case.
			if (enableHtmlConversion && (url == null || url.Trim().Length == 0))
				throw new Exception("The URL to convert cannot be null or empty.");

			// From here on every string, array, collection and option object becomes an empty
			// instance when null, which lets ToNativeBuffer use .Length, .Count and UTF-8 encoding
			// directly. Scalars are stored as given with no range check, so a negative width or a
			// zero scale reaches native code unchanged.
			m_enableHtmlConversion = enableHtmlConversion;
			m_url                  = url == null ? string.Empty : url;
            m_html                 = html == null ? string.Empty : html;
            m_baseUrl              = baseUrl == null ? string.Empty : baseUrl;
			m_mainPageContents = mainPageContents == null ? string.Empty : mainPageContents;
			m_defaultText          = defaultText == null ? string.Empty : defaultText;
			// This value is both what GetPageSetup returns and what ToNativeBuffer packs as
			// PageSetupKind through a byte cast, so under default unchecked arithmetic only its
			// low eight bits reach native code.
			m_param                = param;
			m_renderingTimeout     = renderingTimeout;
			m_delayTime            = delay;
			m_maxDelayTime         = maxDelay;
			// The triggering mode is also packed through a byte cast, so only values 0 to 255
			// survive intact.
			m_triggeringMode       = mode;
			m_viewerWidth          = viewerWidth;
			m_viewerHeight         = viewerHeight;
			m_scale                = scale;
			m_fitWidth             = fitWidth;
			m_pdfWidth             = pdfWidth;
			m_pdfHeight            = pdfHeight;
			m_pdfOrientation       = pdfOrientation;
			m_pdfPageHeight        = pdfPageHeight;
			m_showHeader           = showHeader;
			m_proxyNorads          = proxyNorads;
			m_htmlElementsNativeButton = htmlElementsNativeButton;
			m_extraFlag1           = extraFlag1;
			m_extraFlag2           = extraFlag2;
			m_extraFlag3           = extraFlag3;
			m_showFooter           = showFooter;
			m_pdfBackground        = isBackground;
			m_pdfDocumentStartPage = startPage;
			m_renderBackground     = renderBackground;
			m_enableLinks          = enableLinks;
			// Null option objects become fresh library instances so that ToNativeBuffer can read
			// their properties. Those properties can still be null, and the packing code replaces
			// them with empty values one by one.
			m_bookmarkOptions      = bookmarkOptions == null ? new EvoPdf.PdfBookmarkOptions() : bookmarkOptions;
            m_htmlElementsMappingOptions = mappingOptions == null ? new EvoPdf.HtmlElementsMappingOptions() : mappingOptions;
            m_stopLayoutElementsOnPageEnd = avoidTextCut;
			m_tableOfContentsOptions = tocOptions == null ? new EvoPdf.TableOfContentsOptions() : tocOptions;
			// A null selector array becomes a zero-length array, which packs as a count of zero
			// and no bytes.
			m_excludedSelectors = excludedSelectors == null ? new string[0] : excludedSelectors;
			m_renderDelaySelectors = renderDelaySelectors == null ? new string[0] : renderDelaySelectors;
			m_readyElementSelectors = renderReadySelectors == null ? new string[0] : renderReadySelectors;
			m_disabledElementSelectors = disabledElementSelectors == null ? new string[0] : disabledElementSelectors;
			// m_enableScript takes the isNoDoubleIcon argument and is packed as EnableScript,
			// independent of m_enableJavaScript, which is packed as EnableJavaScript.
			m_enableScript        = isNoDoubleIcon;
			m_authenticationOptions = authenticationOptions == null ? new EvoPdf.AuthenticationOptions() : authenticationOptions;
			m_impersonationOptions = impersonationOptions == null ? new EvoPdf.ImpersonationOptions() : impersonationOptions;
			// The postCookies argument goes to m_requestCookies and cookies goes to m_cookies;
			// each is packed in its own section with a different pair header struct.
			m_cookies        = cookies == null ? new NameValueCollection() : cookies;
			m_requestCookies        = postCookies == null ? new NameValueCollection() : postCookies;
			m_expiredDates        = expiredDates == null ? new NameValueCollection() : expiredDates;
			m_isCookie        = isCookie;
			m_isScroll        = isScroll;
			m_enableJavaScript        = enableJavaScript;
			m_isImpersonation        = isImpersonation;
			m_buttonVisiblePrintButton        = buttonVisiblePrintButton;
			m_buttonVisiblePrevPage        = buttonVisiblePrevPage;
			m_buttonVisibleNextPage        = buttonVisibleNextPage;
			m_trimWhitespace        = trimWhitespace;
			m_buttonPageSetup        = buttonPageSetup;
			m_buttonJpeg        = buttonJpeg;
			m_buttonPdf        = buttonPdf;
			// The proxy object's host, user and password and the standalone proxyHostName and
			// proxyUserName strings are separate values, and each is packed into its own section.
			m_proxy        = proxy == null ? new EvoPdf.ProxyOptions() : proxy;
			m_proxyHostName        = proxyHostName == null ? string.Empty : proxyHostName;
			m_proxyUserName        = proxyUserName == null ? string.Empty : proxyUserName;
			m_proxyUseDefaultCredentials        = proxyUseDefaultCredentials;
			m_proxyCache        = proxyCache;
			m_proxyCacheDos        = proxyCacheDos;
			m_extraFlag4        = extraFlag4;
			m_proxyProtocol        = proxyProtocol;
			m_proxyController        = proxyController;
			m_proxyCookieProtocol        = proxyCookieProtocol;
			m_proxyIgnoreController        = proxyIgnoreController;
			m_proxyController2        = proxyController2;
			m_htmlAnchorWord        = htmlAnchorWord == null ? string.Empty : htmlAnchorWord;
		}

		//---------------------------------------
		public uint GetConversionTimeout()
		{
			// The same value is packed as RenderingTimeout in the native header.
			return m_renderingTimeout;
		}
		//---------------------------------------
		public uint GetDelayTimeout()
		{
			// Adds the delay and the maximum delay, so 2000 and 5000 give 7000. This is uint
			// addition, and in the default unchecked context a sum above uint.MaxValue wraps
			// around to a small number.
			return m_delayTime + m_maxDelayTime;
		}
		//---------------------------------------
		public bool GetTrimWhitespace()
		{
			// Returns the same flag that is packed as TrimWhitespace.
			return m_trimWhitespace;
		}
		//---------------------------------------
		public ConversionKind GetPageSetup()
		{
			// Returns the ConversionKind passed to the constructor as param; the same value is
			// packed as PageSetupKind.
			return m_param;
		}
		//---------------------------------------
		public bool GetEnableLinks()
		{
			// Returns the same flag that is packed as EnableLinks.
			return m_enableLinks;
		}
		//---------------------------------------
		public EvoPdf.ImpersonationOptions GetImpersonationOptions()
		{
			// Never null after construction, because a null argument was replaced with a new
			// instance.
			return m_impersonationOptions;
		}
		//---------------------------------------
		public bool GetJavaScriptEnabled()
		{
			// This is the enableJavaScript argument, not the isNoDoubleIcon value that is packed
			// as EnableScript.
			return m_enableJavaScript;
		}
		//---------------------------------------
		public IntPtr ToNativeBuffer(out int length)
		{
			// When HTML conversion is on and the URL is empty, the method returns IntPtr.Zero and
			// length stays 0.
			length = 0;
			if (m_enableHtmlConversion && (m_url == null || m_url.Length == 0))
				return IntPtr.Zero;

			IntPtr buffer = IntPtr.Zero;
			// Any exception in this block is caught. If the unmanaged buffer was already allocated
			// it is freed, and IntPtr.Zero is returned. length is assigned just before allocation,
			// so a failure while copying leaves length nonzero beside a zero pointer; callers
			// should judge success by the pointer.
			try
			{
				// headerSize is the native marshaled size of NativeSettings, including any padding
				// its layout declares. The variable data area starts exactly headerSize bytes into
				// the block.
				NativeSettings settings = default(NativeSettings);
				int headerSize = Marshal.SizeOf((object)settings);
				settings.RenderingTimeout = m_renderingTimeout;
				settings.TriggeringMode = (byte)m_triggeringMode;
				settings.DelayTime = m_delayTime;
				settings.MaxDelayTime = m_maxDelayTime;
				settings.ViewerWidth = m_viewerWidth;
				settings.ViewerHeight = m_viewerHeight;
				settings.Scale = m_scale;
				// Every boolean is packed as one byte through ToByte: 1 for true, 0 for false.
				settings.FitWidth = ToByte(m_fitWidth);
				settings.PdfWidth = m_pdfWidth;
				settings.PdfHeight = m_pdfHeight;
				settings.PdfOrientation = m_pdfOrientation;
				settings.PdfPageHeight = m_pdfPageHeight;
				settings.ShowHeader = ToByte(m_showHeader);
				settings.ProxyNorads = ToByte(m_proxyNorads);
				settings.HtmlElementsNativeButton = ToByte(m_htmlElementsNativeButton);
				settings.ExtraFlag1 = ToByte(m_extraFlag1);
				settings.ExtraFlag2 = ToByte(m_extraFlag2);
				settings.ExtraFlag3 = ToByte(m_extraFlag3);
				settings.ShowFooter = ToByte(m_showFooter);
				settings.PageSetupKind = (byte)m_param;
				settings.PdfBackground = ToByte(m_pdfBackground);
				settings.StartPage = m_pdfDocumentStartPage;
				settings.RenderBackground = ToByte(m_renderBackground);
				settings.EnableLinks = ToByte(m_enableLinks);
				settings.EnableHtmlConversion = ToByte(m_enableHtmlConversion);
				settings.IsScroll = ToByte(m_isScroll);
				settings.EnableJavaScript = ToByte(m_enableJavaScript);
				settings.IsImpersonation = ToByte(m_isImpersonation);
				settings.ButtonVisiblePrintButton = ToByte(m_buttonVisiblePrintButton);
				settings.ButtonVisiblePrevPage = ToByte(m_buttonVisiblePrevPage);
				settings.ButtonVisibleNextPage = ToByte(m_buttonVisibleNextPage);
				settings.TrimWhitespace = ToByte(m_trimWhitespace);
				settings.ButtonPageSetup = ToByte(m_buttonPageSetup);
				settings.ButtonJpeg = ToByte(m_buttonJpeg);
				settings.ButtonPdf = ToByte(m_buttonPdf);
				// This flag comes from the authentication options object, not from a constructor
				// argument.
				settings.UseDefaultCredentials = ToByte(m_authenticationOptions.UseDefaultCredentials);
				settings.ProxyUseDefaultCredentials = ToByte(m_proxyUseDefaultCredentials);
				settings.ProxyCache = ToByte(m_proxyCache);
				settings.ProxyCacheDos = ToByte(m_proxyCacheDos);
				settings.ExtraFlag4 = ToByte(m_extraFlag4);
				settings.ProxyController = ToByte(m_proxyController);
				settings.ProxyCookieProtocol = ToByte(m_proxyCookieProtocol);
				settings.ProxyIgnoreController = ToByte(m_proxyIgnoreController);
				settings.ProxyController2 = ToByte(m_proxyController2);
				settings.ProxyProtocol = ToByte(m_proxyProtocol);
				settings.StopLayoutOnPageEnd = ToByte(m_stopLayoutElementsOnPageEnd);
				settings.EnableScript = ToByte(m_enableScript);

				// offset is a running position relative to the start of the data area, not to the
				// buffer start. Each section records its offset and byte length, then offset
				// advances by that length. For example, a 19-byte URL and an empty HTML string
				// give UrlOffset 0, UrlLength 19, HtmlOffset 19, HtmlLength 0 and BaseUrlOffset
				// 19. Lengths are UTF-8 byte counts with no terminator, so "é" counts as 2.
				int offset = 0;
				byte[] urlBytes = Encoding.UTF8.GetBytes(m_url);
				settings.UrlOffset = 0;
				settings.UrlLength = urlBytes.Length;
				offset += settings.UrlLength;
				byte[] htmlBytes = Encoding.UTF8.GetBytes(m_html);
				settings.HtmlOffset = offset;
				settings.HtmlLength = htmlBytes.Length;
				offset += settings.HtmlLength;
				byte[] baseUrlBytes = Encoding.UTF8.GetBytes(m_baseUrl);
				settings.BaseUrlOffset = offset;
				settings.BaseUrlLength = baseUrlBytes.Length;
				offset += settings.BaseUrlLength;
				byte[] mainPageBytes = Encoding.UTF8.GetBytes(m_mainPageContents);
				settings.MainPageOffset = offset;
				settings.MainPageLength = mainPageBytes.Length;
				offset += settings.MainPageLength;
				byte[] defaultTextBytes = Encoding.UTF8.GetBytes(m_defaultText);
				settings.DefaultTextOffset = offset;
				settings.DefaultTextLength = defaultTextBytes.Length;
				offset += settings.DefaultTextLength;

				// The bookmark section reuses ImageHeader fields. Version carries the
				// auto-bookmark flag, Length the maximum title length, and Reserved the
				// allow-default-title flag. Height and OffsetX both hold the default title byte
				// count, OffsetY holds the selector count, and Depth and Width are zero. The title
				// bytes and then the selectors follow the header. NativeSettings stores only this
				// section's offset, so the reader takes lengths and counts from this header.
				MemoryStream bookmarkStream = new MemoryStream();
				ImageHeader bookmarkHeader = default(ImageHeader);
				bookmarkHeader.Version = ToByte(m_bookmarkOptions.AutoBookmarksEnabled);
				bookmarkHeader.Length = m_bookmarkOptions.MaxTitleLength;
				bookmarkHeader.Reserved = ToByte(m_bookmarkOptions.AllowDefaultTitle);
				bookmarkHeader.Depth = 0;
				string defaultTitle = m_bookmarkOptions.DefaultTitle == null ? string.Empty : m_bookmarkOptions.DefaultTitle;
				byte[] titleBytes = Encoding.UTF8.GetBytes(defaultTitle);
				bookmarkHeader.Width = 0;
				bookmarkHeader.Height = titleBytes.Length;
				bookmarkHeader.OffsetX = bookmarkHeader.Height;
				string[] bookmarkSelectors = m_bookmarkOptions.HtmlElementSelectors == null ? new string[0] : m_bookmarkOptions.HtmlElementSelectors;
				bookmarkHeader.OffsetY = bookmarkSelectors.Length;
				WriteStructure(bookmarkStream, bookmarkHeader);
				bookmarkStream.Write(titleBytes, 0, titleBytes.Length);
				WriteSelectors(bookmarkStream, bookmarkSelectors);
				// The offset is recorded before advancing, and the advance is the whole stream
				// length: header, title and every selector record.
				settings.BookmarkOptionsOffset = offset;
				offset += (int)bookmarkStream.Length;

				// The table of contents section is a single ChunkHeader. Tag holds the auto item
				// flag and Size holds the maximum item title length, and no strings follow it.
				MemoryStream tocStream = new MemoryStream();
				ChunkHeader tocHeader = default(ChunkHeader);
				tocHeader.Tag = ToByte(m_tableOfContentsOptions.AutoTocItemsEnabled);
				tocHeader.Size = m_tableOfContentsOptions.MaxTocItemTitleLength;
				WriteStructure(tocStream, tocHeader);
				settings.TocOptionsOffset = offset;
				offset += (int)tocStream.Length;

				// Null credentials become empty strings, so an absent user name or password packs
				// as a zero-length section.
				string authUserName = m_authenticationOptions.Username == null ? string.Empty : m_authenticationOptions.Username;
				string authPassword = m_authenticationOptions.Password == null ? string.Empty : m_authenticationOptions.Password;
				byte[] authUserNameBytes = Encoding.UTF8.GetBytes(authUserName);
				settings.AuthUserNameOffset = offset;
				settings.AuthUserNameLength = authUserNameBytes.Length;
				offset += settings.AuthUserNameLength;
				byte[] authPasswordBytes = Encoding.UTF8.GetBytes(authPassword);
				settings.AuthPasswordOffset = offset;
				settings.AuthPasswordLength = authPasswordBytes.Length;
				offset += settings.AuthPasswordLength;

				// Each request cookie is written as an Offset2 header (Dx is the name byte length,
				// Dy the value byte length), followed by the name bytes and then the value bytes.
				// Count is the number of distinct keys. NameValueCollection stores a repeated key
				// once and its indexer returns all values joined by commas, so a key added twice
				// is written as one record carrying the joined value.
				settings.RequestCookiesOffset = offset;
				settings.RequestCookiesCount = m_requestCookies.Count;
				MemoryStream requestCookiesStream = new MemoryStream();
				for (int i = 0; i < m_requestCookies.Count; i++)
				{
					// A null key is replaced by an empty string before both the lookup and the
					// encoding; a null value likewise packs as zero bytes.
					string name = m_requestCookies.Keys[i];
					if (name == null)
						name = string.Empty;
					string value = m_requestCookies[name];
					if (value == null)
						value = string.Empty;
					byte[] nameBytes = Encoding.UTF8.GetBytes(name);
					byte[] valueBytes = Encoding.UTF8.GetBytes(value);
					Offset2 pair = default(Offset2);
					pair.Dx = nameBytes.Length;
					pair.Dy = valueBytes.Length;
					WriteStructure(requestCookiesStream, pair);
					requestCookiesStream.Write(nameBytes, 0, nameBytes.Length);
					requestCookiesStream.Write(valueBytes, 0, valueBytes.Length);
				}
				offset += (int)requestCookiesStream.Length;

				// IsCookie is a header byte, so setting it here rather than with the other flags
				// does not change the layout.
				settings.IsCookie = ToByte(m_isCookie);
				// Expired dates use the same record format as request cookies, but the pair header
				// is Point2 (X is the name length, Y the value length). The reader must step by
				// that struct's marshaled size.
				settings.ExpiredDatesOffset = offset;
				settings.ExpiredDatesCount = m_expiredDates.Count;
				MemoryStream expiredDatesStream = new MemoryStream();
				for (int i = 0; i < m_expiredDates.Count; i++)
				{
					string name = m_expiredDates.Keys[i];
					if (name == null)
						name = string.Empty;
					string value = m_expiredDates[name];
					if (value == null)
						value = string.Empty;
					byte[] nameBytes = Encoding.UTF8.GetBytes(name);
					byte[] valueBytes = Encoding.UTF8.GetBytes(value);
					Point2 pair = default(Point2);
					pair.X = nameBytes.Length;
					pair.Y = valueBytes.Length;
					WriteStructure(expiredDatesStream, pair);
					expiredDatesStream.Write(nameBytes, 0, nameBytes.Length);
					expiredDatesStream.Write(valueBytes, 0, valueBytes.Length);
				}
				offset += (int)expiredDatesStream.Length;

				// Cookies use Size2 as the pair header, with Width as the name length and Height
				// as the value length.
				settings.CookiesOffset = offset;
				settings.CookiesCount = m_cookies.Count;
				MemoryStream cookiesStream = new MemoryStream();
				for (int i = 0; i < m_cookies.Count; i++)
				{
					string name = m_cookies.Keys[i];
					if (name == null)
						name = string.Empty;
					string value = m_cookies[name];
					if (value == null)
						value = string.Empty;
					byte[] nameBytes = Encoding.UTF8.GetBytes(name);
					byte[] valueBytes = Encoding.UTF8.GetBytes(value);
					Size2 pair = default(Size2);
					pair.Width = nameBytes.Length;
					pair.Height = valueBytes.Length;
					WriteStructure(cookiesStream, pair);
					cookiesStream.Write(nameBytes, 0, nameBytes.Length);
					cookiesStream.Write(valueBytes, 0, valueBytes.Length);
				}
				offset += (int)cookiesStream.Length;

				// Mapping selectors store their count in the main header. Their section holds one
				// ItemIdentifier length record plus UTF-8 bytes per selector.
				settings.MappingSelectorsOffset = offset;
				string[] mappingSelectors = m_htmlElementsMappingOptions.HtmlElementSelectors == null ? new string[0] : m_htmlElementsMappingOptions.HtmlElementSelectors;
				settings.MappingSelectorsCount = mappingSelectors.Length;
				MemoryStream mappingStream = new MemoryStream();
				WriteSelectors(mappingStream, mappingSelectors);
				offset += (int)mappingStream.Length;

				// The excluded, render-delay, ready and disabled selector sections below all use
				// this same count-in-header, length-prefixed format.
				settings.ExcludedSelectorsOffset = offset;
				settings.ExcludedSelectorsCount = m_excludedSelectors.Length;
				MemoryStream excludedStream = new MemoryStream();
				WriteSelectors(excludedStream, m_excludedSelectors);
				offset += (int)excludedStream.Length;

				settings.RenderDelaySelectorsOffset = offset;
				settings.RenderDelaySelectorsCount = m_renderDelaySelectors.Length;
				MemoryStream renderDelayStream = new MemoryStream();
				WriteSelectors(renderDelayStream, m_renderDelaySelectors);
				offset += (int)renderDelayStream.Length;

				settings.ReadySelectorsOffset = offset;
				settings.ReadySelectorsCount = m_readyElementSelectors.Length;
				MemoryStream readyStream = new MemoryStream();
				WriteSelectors(readyStream, m_readyElementSelectors);
				offset += (int)readyStream.Length;

				settings.DisabledSelectorsOffset = offset;
				settings.DisabledSelectorsCount = m_disabledElementSelectors.Length;
				MemoryStream disabledStream = new MemoryStream();
				WriteSelectors(disabledStream, m_disabledElementSelectors);
				offset += (int)disabledStream.Length;

				// The proxy type enum is widened to int, and the port is copied as is.
				settings.ProxyType = (int)m_proxy.Type;
				settings.ProxyPort = m_proxy.PortNumber;
				string proxyHost = m_proxy.HostName == null ? string.Empty : m_proxy.HostName;
				string proxyUser = m_proxy.Username == null ? string.Empty : m_proxy.Username;
				string proxyPassword = m_proxy.Password == null ? string.Empty : m_proxy.Password;
				byte[] proxyHostBytes = Encoding.UTF8.GetBytes(proxyHost);
				settings.ProxyHostOffset = offset;
				settings.ProxyHostLength = proxyHostBytes.Length;
				offset += settings.ProxyHostLength;
				byte[] proxyUserBytes = Encoding.UTF8.GetBytes(proxyUser);
				settings.ProxyUserOffset = offset;
				settings.ProxyUserLength = proxyUserBytes.Length;
				offset += settings.ProxyUserLength;
				byte[] proxyPasswordBytes = Encoding.UTF8.GetBytes(proxyPassword);
				settings.ProxyPasswordOffset = offset;
				settings.ProxyPasswordLength = proxyPasswordBytes.Length;
				offset += settings.ProxyPasswordLength;

				// Bypassed hosts use ItemHandle length headers. This is the same shape as a
				// selector list but a different struct, and a null entry packs as zero bytes.
				string[] bypassedHosts = m_proxy.BypassedHosts == null ? new string[0] : m_proxy.BypassedHosts;
				settings.BypassedHostsOffset = offset;
				settings.BypassedHostsCount = bypassedHosts.Length;
				MemoryStream bypassedStream = new MemoryStream();
				for (int i = 0; i < bypassedHosts.Length; i++)
				{
					string host = bypassedHosts[i] == null ? string.Empty : bypassedHosts[i];
					byte[] hostBytes = Encoding.UTF8.GetBytes(host);
					ItemHandle item = default(ItemHandle);
					item.Value = hostBytes.Length;
					WriteStructure(bypassedStream, item);
					bypassedStream.Write(hostBytes, 0, hostBytes.Length);
				}
				offset += (int)bypassedStream.Length;

				// This is the standalone proxyHostName argument, packed after the proxy object's
				// own host name.
				byte[] proxyHostNameBytes = Encoding.UTF8.GetBytes(m_proxyHostName);
				settings.ProxyHostNameOffset = offset;
				settings.ProxyHostNameLength = proxyHostNameBytes.Length;
				offset += settings.ProxyHostNameLength;

				// The proxy user name is encoded differently from every other string. It uses
				// ASCII rather than UTF-8, gets one trailing zero byte, and is written only when
				// non-empty; otherwise its offset and length stay 0. "proxyuser" gives 10 bytes.
				// Encoding.ASCII turns non-ASCII characters into '?'.
				settings.ProxyUserNameOffset = 0;
				settings.ProxyUserNameLength = 0;
				byte[] proxyUserNameBytes = null;
				if (m_proxyUserName.Length > 0)
				{
					byte[] asciiBytes = Encoding.ASCII.GetBytes(m_proxyUserName);
					proxyUserNameBytes = new byte[asciiBytes.Length + 1];
					asciiBytes.CopyTo(proxyUserNameBytes, 0);
					proxyUserNameBytes[proxyUserNameBytes.Length - 1] = 0;
					settings.ProxyUserNameOffset = offset;
					settings.ProxyUserNameLength = proxyUserNameBytes.Length;
				}
				// With no user name this adds zero, so the anchor word follows the proxy host name
				// directly.
				offset += settings.ProxyUserNameLength;

				byte[] anchorWordBytes = Encoding.UTF8.GetBytes(m_htmlAnchorWord);
				settings.AnchorWordOffset = offset;
				settings.AnchorWordLength = anchorWordBytes.Length;
				offset += settings.AnchorWordLength;

				// DataSize is the size of the data area alone, and the returned length adds the
				// header. For example, a 400-byte header and 120 data bytes give a length of 520.
				settings.DataSize = offset;
				length = offset + headerSize;
				// The sections tile the data area with no gaps, and StructureToPtr writes the
				// header, so every byte of the new block is filled. fDeleteOld is false because
				// the block holds no earlier structure.
				buffer = Marshal.AllocHGlobal(length);
				Marshal.StructureToPtr((object)settings, buffer, false);
				// data points at the first byte after the header; every section offset is added to
				// it.
				IntPtr data = new IntPtr(buffer.ToInt64() + headerSize);

				// The copies use the same offsets computed above, so the byte order in memory
				// matches what the header describes. CopyStream closes each MemoryStream, so each
				// stream is copied once and cannot be reused afterwards.
				CopyBytes(urlBytes, data, settings.UrlOffset, settings.UrlLength);
				CopyBytes(htmlBytes, data, settings.HtmlOffset, settings.HtmlLength);
				CopyBytes(baseUrlBytes, data, settings.BaseUrlOffset, settings.BaseUrlLength);
				CopyBytes(mainPageBytes, data, settings.MainPageOffset, settings.MainPageLength);
				CopyBytes(defaultTextBytes, data, settings.DefaultTextOffset, settings.DefaultTextLength);
				CopyStream(bookmarkStream, data, settings.BookmarkOptionsOffset);
				CopyStream(tocStream, data, settings.TocOptionsOffset);
				CopyBytes(authUserNameBytes, data, settings.AuthUserNameOffset, settings.AuthUserNameLength);
				CopyBytes(authPasswordBytes, data, settings.AuthPasswordOffset, settings.AuthPasswordLength);
				CopyStream(requestCookiesStream, data, settings.RequestCookiesOffset);
				CopyStream(expiredDatesStream, data, settings.ExpiredDatesOffset);
				CopyStream(cookiesStream, data, settings.CookiesOffset);
				CopyStream(mappingStream, data, settings.MappingSelectorsOffset);
				CopyStream(excludedStream, data, settings.ExcludedSelectorsOffset);
				CopyStream(renderDelayStream, data, settings.RenderDelaySelectorsOffset);
				CopyStream(readyStream, data, settings.ReadySelectorsOffset);
				CopyStream(disabledStream, data, settings.DisabledSelectorsOffset);
				CopyBytes(proxyHostBytes, data, settings.ProxyHostOffset, settings.ProxyHostLength);
				CopyBytes(proxyUserBytes, data, settings.ProxyUserOffset, settings.ProxyUserLength);
				CopyBytes(proxyPasswordBytes, data, settings.ProxyPasswordOffset, settings.ProxyPasswordLength);
				CopyStream(bypassedStream, data, settings.BypassedHostsOffset);
				CopyBytes(proxyHostNameBytes, data, settings.ProxyHostNameOffset, settings.ProxyHostNameLength);
				// proxyUserNameBytes is null when there is no user name, and Marshal.Copy throws
				// on a null array, so the copy runs only when a length was set.
				if (settings.ProxyUserNameLength > 0)
					CopyBytes(proxyUserNameBytes, data, settings.ProxyUserNameOffset, settings.ProxyUserNameLength);
				CopyBytes(anchorWordBytes, data, settings.AnchorWordOffset, settings.AnchorWordLength);
			}
			catch
			{
				if (buffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(buffer);
					buffer = IntPtr.Zero;
				}
			}
			// On success the caller owns this block from Marshal.AllocHGlobal. Nothing in this
			// class frees it, so it must be released with Marshal.FreeHGlobal once native code is
			// done with it.
			return buffer;
		}
		//---------------------------------------
		public static DocumentInfoStruct ReadDocumentInfo(IntPtr data)
		{
			// Returns a managed copy of the struct. data must point at least
			// Marshal.SizeOf(DocumentInfoStruct) readable bytes.
			return (DocumentInfoStruct)Marshal.PtrToStructure(data, typeof(DocumentInfoStruct));
		}
		//---------------------------------------
		public static PageLayoutStruct ReadPageLayout(IntPtr data)
		{
			// Returns a managed copy, so later changes to the native memory do not affect the
			// returned value.
			return (PageLayoutStruct)Marshal.PtrToStructure(data, typeof(PageLayoutStruct));
		}
		//---------------------------------------
		public static TextInfoStruct ReadTextInfo(IntPtr data)
		{
			// data must point at a full TextInfoStruct in native layout.
			return (TextInfoStruct)Marshal.PtrToStructure(data, typeof(TextInfoStruct));
		}
		//---------------------------------------
		public static BorderInfoStruct ReadBorderInfo(IntPtr data)
		{
			// data must point at a full BorderInfoStruct in native layout.
			return (BorderInfoStruct)Marshal.PtrToStructure(data, typeof(BorderInfoStruct));
		}
		//-------------------------------------------------
		public static void ReadTextItems(IntPtr items, int count, DocumentAssembler assembler)
		{
			// Records are variable length: each TextItemHeader is followed by TextLength UTF-8
			// bytes, so the next record starts at current + headerSize + TextLength. With a
			// 20-byte header and a 5-byte text, the second record begins 25 bytes after the first.
			// count must match the native record count exactly, because nothing else marks the
			// end.
			ArrayList captions = new ArrayList();
			IntPtr current = items;
			for (int i = 0; i < count; i++)
			{
				int headerSize = Marshal.SizeOf(typeof(TextItemHeader));
				TextItemHeader header = (TextItemHeader)Marshal.PtrToStructure(current, typeof(TextItemHeader));
				RectangleF bounds = new RectangleF((float)header.X, (float)header.Y, (float)header.Width, (float)header.Height);
				int textLength = header.TextLength;
				IntPtr textPtr = new IntPtr(current.ToInt64() + headerSize);
				string text = ReadUtf8(textPtr, textLength);
				captions.Add(new Caption(bounds, text));
				current = new IntPtr(textPtr.ToInt64() + textLength);
			}
			// The collected captions replace assembler.Sections as a whole. A count of 0 yields an
			// empty array, not null.
			Caption[] sections = new Caption[captions.Count];
			captions.CopyTo(sections);
			assembler.Sections = sections;
		}
		//-------------------------------------------------
		public static void ReadTextRegions(IntPtr namedRegions, int namedCount, IntPtr linkedRegions, int linkedCount, DocumentAssembler assembler)
		{
			// Two separate packed lists share the RegionHeader2 header-plus-text format. Each is
			// walked from its own start pointer for its own count.
			IntPtr current = namedRegions;
			for (int i = 0; i < namedCount; i++)
			{
				int headerSize = Marshal.SizeOf(typeof(RegionHeader2));
				RegionHeader2 header = (RegionHeader2)Marshal.PtrToStructure(current, typeof(RegionHeader2));
				RectangleF bounds = new RectangleF((float)header.X, (float)header.Y, (float)header.Width, (float)header.Height);
				int textLength = header.TextLength;
				IntPtr textPtr = new IntPtr(current.ToInt64() + headerSize);
				string text = ReadUtf8(textPtr, textLength);
				assembler.RegisterNamedCell(bounds, text);
				current = new IntPtr(textPtr.ToInt64() + textLength);
			}

			current = linkedRegions;
			for (int i = 0; i < linkedCount; i++)
			{
				int headerSize = Marshal.SizeOf(typeof(RegionHeader2));
				RegionHeader2 header = (RegionHeader2)Marshal.PtrToStructure(current, typeof(RegionHeader2));
				RectangleF bounds = new RectangleF((float)header.X, (float)header.Y, (float)header.Width, (float)header.Height);
				int textLength = header.TextLength;
				IntPtr textPtr = new IntPtr(current.ToInt64() + headerSize);
				string text = ReadUtf8(textPtr, textLength);
				// Linked cells are registered with an empty string as the second argument and the
				// decoded text as the third.
				assembler.AddLinkedCell(bounds, string.Empty, text);
				current = new IntPtr(textPtr.ToInt64() + textLength);
			}
		}
		//-------------------------------------------------
		public static void ReadAlignedText(IntPtr items, int count, DocumentAssembler assembler)
		{
			// These records are fixed size with no trailing text, so the pointer always advances
			// by exactly headerSize. Kinds 0 to 4 each map to one assembler call. Any other kind
			// adds nothing, but the pointer still advances, so the following records stay aligned.
			IntPtr current = items;
			for (int i = 0; i < count; i++)
			{
				int headerSize = Marshal.SizeOf(typeof(RectHeader));
				RectHeader header = (RectHeader)Marshal.PtrToStructure(current, typeof(RectHeader));
				RectangleF bounds = new RectangleF((float)header.X, (float)header.Y, (float)header.Width, (float)header.Height);
				byte kind = header.Kind;
				switch (kind)
				{
					case 0:
						// Kind 0 passes the top edge as the position and kind 1 the bottom edge;
						// Y=30 with Height=10 gives 30 and 40.
						assembler.AddStyledElement(bounds.Top, Transform.Top, bounds, false);
						break;
					case 1:
						assembler.AddStyledElement(bounds.Bottom, Transform.Bottom, bounds, false);
						break;
					case 2:
						assembler.AddRectangleElement(bounds, false);
						break;
					case 3:
						assembler.AddBlankElement(bounds);
						break;
					case 4:
						assembler.AddTextElement(bounds, string.Empty);
						break;
				}
				current = new IntPtr(current.ToInt64() + headerSize);
			}
		}
		//-------------------------------------------------
		public static void ReadColoredTextItems(IntPtr items, int count, DocumentAssembler assembler)
		{
			// In this record format the Depth field holds the byte length of the text that follows
			// the header.
			IntPtr current = items;
			for (int i = 0; i < count; i++)
			{
				int headerSize = Marshal.SizeOf(typeof(ClipRegionData));
				ClipRegionData header = (ClipRegionData)Marshal.PtrToStructure(current, typeof(ClipRegionData));
				uint id = header.Id;
				RectangleF bounds = new RectangleF((float)header.X, (float)header.Y, (float)header.Width, (float)header.Height);
				int textLength = header.Depth;
				IntPtr textPtr = new IntPtr(current.ToInt64() + headerSize);
				string text = ReadUtf8(textPtr, textLength);
				assembler.AddNumberedItem(id, bounds, text);
				current = new IntPtr(textPtr.ToInt64() + textLength);
			}
		}
		//-------------------------------------------------
		public static void ReadStyledTextItems(IntPtr items, int count, DocumentAssembler assembler)
		{
			// Same walk as the colored items, but with the ClipRegionInfo header and
			// AddNumberedEntry.
			IntPtr current = items;
			for (int i = 0; i < count; i++)
			{
				int headerSize = Marshal.SizeOf(typeof(ClipRegionInfo));
				ClipRegionInfo header = (ClipRegionInfo)Marshal.PtrToStructure(current, typeof(ClipRegionInfo));
				uint id = header.Id;
				RectangleF bounds = new RectangleF((float)header.X, (float)header.Y, (float)header.Width, (float)header.Height);
				int textLength = header.Depth;
				IntPtr textPtr = new IntPtr(current.ToInt64() + headerSize);
				string text = ReadUtf8(textPtr, textLength);
				assembler.AddNumberedEntry(id, bounds, text);
				current = new IntPtr(textPtr.ToInt64() + textLength);
			}
		}
		//-------------------------------------------------
		public static void ReadPageElements(IntPtr items, int count, DocumentAssembler assembler)
		{
			// Each TextMetrics record is read as three rectangles of four consecutive fields. The
			// holder comes from Ascent, Descent, InternalLeading and ExternalLeading, the origin
			// from EmHeight through Weight, and the size from Overhang through FirstChar. A
			// nonzero Charset marks the item as pinned.
			IntPtr current = items;
			for (int i = 0; i < count; i++)
			{
				int headerSize = Marshal.SizeOf(typeof(TextMetrics));
				TextMetrics metrics = (TextMetrics)Marshal.PtrToStructure(current, typeof(TextMetrics));
				RectangleF holderBounds = new RectangleF((float)metrics.Ascent, (float)metrics.Descent, (float)metrics.InternalLeading, (float)metrics.ExternalLeading);
				RectangleF origin = new RectangleF((float)metrics.EmHeight, (float)metrics.AverageWidth, (float)metrics.MaxWidth, (float)metrics.Weight);
				RectangleF size = new RectangleF((float)metrics.Overhang, (float)metrics.AspectX, (float)metrics.AspectY, (float)metrics.FirstChar);
				bool pinned = metrics.Charset != 0;
				// The holder takes X, Y and width from the origin. Its height runs from the
				// origin's top to the old holder's bottom plus one: holder Y=10, H=50 (bottom 60)
				// and origin Y=20 give a height of 41.
				holderBounds = new RectangleF(origin.X, origin.Y, origin.Width, holderBounds.Height + holderBounds.Y - origin.Y + 1f);
				// When pinned, the size takes X and width from the origin, keeps its own Y and
				// stretches its bottom to the origin's bottom. Size Y=30, H=10 and origin bottom
				// 80 give a height of 10 + 80 - 40 = 50, so the bottom is 80.
				if (pinned)
					size = new RectangleF(origin.X, size.Y, origin.Width, size.Height + origin.Bottom - size.Bottom);

				BoundsBox2 holder = new BoundsBox2(holderBounds);
				Placement placement = new Placement();
				placement.SetHolder(holder);
				placement.SetOrigin(origin);
				placement.SetSize(size);
				placement.SetPinned(pinned);
				// One placement is appended per record, in native order, to assembler.Options.
				assembler.Options.Add(placement);
				current = new IntPtr(current.ToInt64() + headerSize);
			}
		}
		//-------------------------------------------------
		public static void ReadShapes(IntPtr items, int count, DocumentAssembler assembler)
		{
			// Each shape's bounds take X and width from its area, keep their own Y, and stretch
			// their bottom to the area's bottom. Bounds Y=5, H=20 with area bottom 60 give a
			// height of 55. One placement per record is appended to assembler.State.
			IntPtr current = items;
			for (int i = 0; i < count; i++)
			{
				int headerSize = Marshal.SizeOf(typeof(ShapeHeader));
				ShapeHeader header = (ShapeHeader)Marshal.PtrToStructure(current, typeof(ShapeHeader));
				RectangleF bounds = new RectangleF((float)header.X, (float)header.Y, (float)header.Width, (float)header.Height);
				RectangleF area = new RectangleF((float)header.AreaX, (float)header.AreaY, (float)header.AreaWidth, (float)header.AreaHeight);
				bounds = new RectangleF(area.X, bounds.Y, area.Width, bounds.Height + area.Bottom - bounds.Bottom);
				RectBox box = new RectBox(bounds);
				LinkedPlacement placement = new LinkedPlacement();
				placement.SetBox(box);
				placement.SetArea(area);
				assembler.State.Add(placement);
				current = new IntPtr(current.ToInt64() + headerSize);
			}
		}
		//-------------------------------------------------
		public static void ReadFormData(IntPtr items, int count, DocumentAssembler assembler, bool alternate)
		{
			// A form record is a FormDataHeader, then seven UTF-8 strings back to back with
			// lengths taken from the header, then PairCount name/value records. Each of those
			// records is a 4-byte name length, a 4-byte value length, the name bytes and the value
			// bytes. The record size therefore depends on all these lengths, and the walk must
			// follow them exactly.
			IntPtr current = items;
			for (int i = 0; i < count; i++)
			{
				int headerSize = Marshal.SizeOf(typeof(FormDataHeader));
				FormDataHeader header = (FormDataHeader)Marshal.PtrToStructure(current, typeof(FormDataHeader));
				RectangleF bounds = new RectangleF((float)header.X, (float)header.Y, (float)header.Width, (float)header.Height);
				IntPtr position = new IntPtr(current.ToInt64() + headerSize);

				string text1 = ReadUtf8(position, header.Text1Length);
				position = new IntPtr(position.ToInt64() + header.Text1Length);
				string text2 = ReadUtf8(position, header.Text2Length);
				position = new IntPtr(position.ToInt64() + header.Text2Length);
				string text3 = ReadUtf8(position, header.Text3Length);
				position = new IntPtr(position.ToInt64() + header.Text3Length);
				string text4 = ReadUtf8(position, header.Text4Length);
				position = new IntPtr(position.ToInt64() + header.Text4Length);
				string text5 = ReadUtf8(position, header.Text5Length);
				position = new IntPtr(position.ToInt64() + header.Text5Length);
				string text6 = ReadUtf8(position, header.Text6Length);
				position = new IntPtr(position.ToInt64() + header.Text6Length);
				string text7 = ReadUtf8(position, header.Text7Length);

				NameValueCollection values = new NameValueCollection();
				IntPtr pairPtr = new IntPtr(position.ToInt64() + header.Text7Length);
				// NameValueCollection.Add keeps earlier values under a repeated name, so duplicate
				// names from native code are merged under one key rather than overwritten.
				for (int j = 0; j < header.PairCount; j++)
				{
					int nameLength = Marshal.ReadInt32(pairPtr);
					IntPtr valueLengthPtr = new IntPtr(pairPtr.ToInt64() + Marshal.SizeOf(typeof(int)));
					int valueLength = Marshal.ReadInt32(valueLengthPtr);
					IntPtr namePtr = new IntPtr(valueLengthPtr.ToInt64() + Marshal.SizeOf(typeof(int)));
					string name = ReadUtf8(namePtr, nameLength);
					IntPtr valuePtr = new IntPtr(namePtr.ToInt64() + nameLength);
					string value = ReadUtf8(valuePtr, valueLength);
					pairPtr = new IntPtr(valuePtr.ToInt64() + valueLength);
					values.Add(name, value);
				}

				// alternate only selects which assembler method receives the block; parsing is the
				// same either way.
				if (!alternate)
					assembler.AddFormattedBlock(text1, text2, bounds, text3, text4, text5, text6, text7, values);
				else
					assembler.AddAlternateFormattedBlock(text1, text2, bounds, text3, text4, text5, text6, text7, values);

				// The next record starts right after the last pair; with PairCount 0 that is
				// directly after the seventh string.
				current = pairPtr;
			}
		}
		//-------------------------------------------------
		public static void ReadRectangles(IntPtr items, int count, DocumentAssembler assembler)
		{
			// Fixed-size rectangle records, each passed to AddSimpleItem in order.
			IntPtr current = items;
			for (int i = 0; i < count; i++)
			{
				int headerSize = Marshal.SizeOf(typeof(RectangleHeader));
				RectangleHeader header = (RectangleHeader)Marshal.PtrToStructure(current, typeof(RectangleHeader));
				RectangleF bounds = new RectangleF((float)header.X, (float)header.Y, (float)header.Width, (float)header.Height);
				assembler.AddSimpleItem(bounds);
				current = new IntPtr(current.ToInt64() + headerSize);
			}
		}
		//-------------------------------------------------
		public static void ReadStringTable(
			IntPtr header, int headerLength,
			IntPtr caption, int captionLength,
			IntPtr footer, int footerLength,
			IntPtr keywords, int keywordsLength,
			IntPtr note, int noteLength,
			DocumentAssembler assembler)
		{
			// Each of the five strings is read with its own byte length; a length of 0 gives an
			// empty string.
			assembler.HeaderText = ReadUtf8(header, headerLength);
			assembler.CaptionText = ReadUtf8(caption, captionLength);
			assembler.FooterText = ReadUtf8(footer, footerLength);
			assembler.KeywordsText = ReadUtf8(keywords, keywordsLength);
			assembler.NoteText = ReadUtf8(note, noteLength);
		}
		//---------------------------------------
		// HELPERS ----------------------------------
		//---------------------------------------
		private static byte ToByte(bool value)
		{
			// Used for every boolean packed into the native header and its sections.
			return (byte)(value ? 1 : 0);
		}
		//---------------------------------------
		private static string ReadUtf8(IntPtr source, int length)
		{
			// Copies exactly length bytes and decodes them as UTF-8, so invalid sequences become
			// U+FFFD. A negative length throws when the array is allocated.
			byte[] bytes = new byte[length];
			Marshal.Copy(source, bytes, 0, length);
			return Encoding.UTF8.GetString(bytes);
		}
		//---------------------------------------
		private static void WriteStructure(MemoryStream stream, object value)
		{
			// Marshals the boxed struct into a temporary unmanaged block and copies those bytes
			// out, so the stream receives the native layout, including any declared padding,
			// rather than the managed field values one by one.
			int size = Marshal.SizeOf(value);
			IntPtr ptr = Marshal.AllocHGlobal(size);
			Marshal.StructureToPtr(value, ptr, false);
			byte[] bytes = new byte[size];
			Marshal.Copy(ptr, bytes, 0, size);
			stream.Write(bytes, 0, bytes.Length);
			Marshal.FreeHGlobal(ptr);
		}
		//---------------------------------------
		private static void WriteSelectors(MemoryStream stream, string[] selectors)
		{
			// Each selector becomes an ItemIdentifier holding its UTF-8 byte length, followed by
			// those bytes. A null entry writes a zero length and no bytes, so the number of
			// records always equals the array length stored as the count.
			for (int i = 0; i < selectors.Length; i++)
			{
				string selector = selectors[i] == null ? string.Empty : selectors[i];
				byte[] bytes = Encoding.UTF8.GetBytes(selector);
				ItemIdentifier item = default(ItemIdentifier);
				item.Value = bytes.Length;
				WriteStructure(stream, item);
				stream.Write(bytes, 0, bytes.Length);
			}
		}
		//---------------------------------------
		private static void CopyBytes(byte[] bytes, IntPtr data, int offset, int count)
		{
			// offset is relative to the data area; count bytes are copied from the start of the
			// array.
			IntPtr target = new IntPtr(data.ToInt64() + offset);
			Marshal.Copy(bytes, 0, target, count);
		}
		//---------------------------------------
		private static void CopyStream(MemoryStream stream, IntPtr data, int offset)
		{
			// GetBuffer returns the stream's internal array, which may be longer than the data
			// written, so only Length bytes are copied. The stream is closed afterwards.
			byte[] bytes = stream.GetBuffer();
			IntPtr target = new IntPtr(data.ToInt64() + offset);
			Marshal.Copy(bytes, 0, target, (int)stream.Length);
			stream.Close();
		}
		//---------------------------------------
		// FIELDS ----------------------------------
		//---------------------------------------
		private bool m_enableHtmlConversion = true;
		/// <summary>
		/// Never null after construction; it is empty only when HTML conversion is off.
		/// </summary>
		private string m_url;
		private string m_html;
		private string m_baseUrl;
		private string m_mainPageContents;
		private string m_defaultText;
		private ConversionKind m_param;
		private uint m_renderingTimeout = 120000;
		private uint m_delayTime;
		private uint m_maxDelayTime;
		private EvoPdf.TriggeringMode m_triggeringMode;
		private int m_viewerWidth = 1024;
		private int m_viewerHeight;
		private int m_scale = 100;
		private bool m_fitWidth;
		private int m_pdfWidth;
		private int m_pdfHeight;
		private int m_pdfOrientation;
		private int m_pdfPageHeight = 32000;
		private bool m_showHeader = true;
		private bool m_proxyNorads;
		private bool m_htmlElementsNativeButton;
		private bool m_extraFlag1;
		private bool m_extraFlag2;
		private bool m_extraFlag3 = true;
		private bool m_showFooter = true;
		private bool m_pdfBackground = true;
		private int m_pdfDocumentStartPage;
		private bool m_renderBackground = true;
		private bool m_enableLinks = true;
		/// <summary>
		/// Never null after construction, though DefaultTitle and HtmlElementSelectors may be null;
		/// those become empty when packed.
		/// </summary>
		private EvoPdf.PdfBookmarkOptions m_bookmarkOptions;
        private EvoPdf.HtmlElementsMappingOptions m_htmlElementsMappingOptions;
        private bool m_stopLayoutElementsOnPageEnd;
		private EvoPdf.TableOfContentsOptions m_tableOfContentsOptions;
		/// <summary>
		/// Never null after construction; individual entries may be null and then pack as
		/// zero-length selectors.
		/// </summary>
		private string[] m_excludedSelectors;
		private string[] m_renderDelaySelectors;
		private string[] m_readyElementSelectors;
		private string[] m_disabledElementSelectors;
		private bool m_enableScript;
		/// <summary>
		/// Never null after construction. Its Username and Password may be null and then pack as
		/// empty, and its UseDefaultCredentials is packed as a header flag.
		/// </summary>
		private EvoPdf.AuthenticationOptions m_authenticationOptions;
		private EvoPdf.ImpersonationOptions m_impersonationOptions;
		/// <summary>
		/// These three collections are never null after construction; each packs as one record per
		/// distinct key.
		/// </summary>
		private NameValueCollection m_cookies;
		private NameValueCollection m_requestCookies;
		private NameValueCollection m_expiredDates;
		private bool m_isCookie = true;
		private bool m_isScroll = true;
		private bool m_enableJavaScript;
		private bool m_isImpersonation = true;
		private bool m_buttonVisiblePrintButton;
		private bool m_buttonVisiblePrevPage = true;
		private bool m_buttonVisibleNextPage;
		private bool m_trimWhitespace = true;
		private bool m_buttonPageSetup = true;
		private bool m_buttonJpeg = true;
		private bool m_buttonPdf;
        /// <summary>
        /// Never null after construction. Null HostName, Username, Password and BypassedHosts are
        /// replaced with empty values when packed.
        /// </summary>
        private EvoPdf.ProxyOptions m_proxy;
        private string m_proxyHostName;
        /// <summary>
        /// Empty after construction if null; when empty, no bytes are packed for it and its offset
        /// and length stay 0.
        /// </summary>
        private string m_proxyUserName;
		private bool m_proxyUseDefaultCredentials;
		private bool m_proxyCache = true;
		private bool m_proxyCacheDos = true;
		private bool m_extraFlag4;
		private bool m_proxyProtocol;
		private bool m_proxyController = true;
		private bool m_proxyCookieProtocol;
		private bool m_proxyIgnoreController;
		private bool m_proxyController2;
        /// <summary>
        /// Packed last in the data area, as a UTF-8 string with no terminator.
        /// </summary>
        private string m_htmlAnchorWord;
		private const int MainPageContents = 9;
	}
}
