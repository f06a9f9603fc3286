// Part of the stand-in for the HTML rendering engine nHtmlToPdf.exe: reads the request that
// ConversionSettings.ToNativeBuffer writes (NativeSettings, then the data it points into) from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using talvira;

namespace nHtmlToPdf
{
	internal class Request
	{
		public NativeSettings Settings;
		private byte[] data;

		public static Request Read(Stream input)
		{
			Request request = new Request();
			byte[] header = ReadExactly(input, Marshal.SizeOf(typeof(NativeSettings)));
			GCHandle pin = GCHandle.Alloc(header, GCHandleType.Pinned);
			try
			{
				request.Settings = (NativeSettings)Marshal.PtrToStructure(pin.AddrOfPinnedObject(), typeof(NativeSettings));
			}
			finally
			{
				pin.Free();
			}
			request.data = ReadExactly(input, request.Settings.DataSize);
			return request;
		}

		private static byte[] ReadExactly(Stream input, int count)
		{
			byte[] bytes = new byte[count];
			int done = 0;
			while (done < count)
			{
				int n = input.Read(bytes, done, count - done);
				if (n <= 0)
					throw new EndOfStreamException();
				done += n;
			}
			return bytes;
		}

		public int Int(int offset)
		{
			return BitConverter.ToInt32(this.data, offset);
		}

		public string Text(int offset, int length)
		{
			return length > 0 ? Encoding.UTF8.GetString(this.data, offset, length) : string.Empty;
		}

		//a list of {int length; bytes} (ItemIdentifier, ItemHandle)
		public string[] Texts(int offset, int count)
		{
			string[] texts = new string[count];
			for (int i = 0; i < count; i++)
			{
				int length = this.Int(offset);
				texts[i] = this.Text(offset + 4, length);
				offset += 4 + length;
			}
			return texts;
		}

		//a list of {int nameLength; int valueLength; name; value} (Offset2, Point2, Size2)
		public KeyValuePair<string, string>[] Pairs(int offset, int count)
		{
			KeyValuePair<string, string>[] pairs = new KeyValuePair<string, string>[count];
			for (int i = 0; i < count; i++)
			{
				int nameLength = this.Int(offset);
				int valueLength = this.Int(offset + 4);
				pairs[i] = new KeyValuePair<string, string>(this.Text(offset + 8, nameLength), this.Text(offset + 8 + nameLength, valueLength));
				offset += 8 + nameLength + valueLength;
			}
			return pairs;
		}

		public byte Byte(int offset)
		{
			return this.data[offset];
		}

		//the meanings of the settings
		public bool ConvertUrl { get { return this.Settings.EnableHtmlConversion != 0; } }
		public int Kind { get { return this.Settings.PageSetupKind; } }
		public int NavigationTimeout { get { return this.Settings.RenderingTimeout > 0 ? (int)Math.Min(this.Settings.RenderingTimeout, int.MaxValue) : 60000; } }
		public int Delay { get { return (int)Math.Min(this.Settings.DelayTime, int.MaxValue); } }
		public int ManualDelay { get { return (int)Math.Min(this.Settings.MaxDelayTime, int.MaxValue); } }
		public int Triggering { get { return this.Settings.TriggeringMode; } }
		public int ViewerWidth { get { return this.Settings.ViewerWidth > 0 ? this.Settings.ViewerWidth : 1024; } }
		public int ViewerHeight { get { return this.Settings.ViewerHeight; } }
		public int MaxViewerHeight { get { return this.Settings.PdfWidth; } }
		public int MinViewerHeight { get { return this.Settings.PdfHeight; } }
		public int InitialViewerHeight { get { return this.Settings.PdfOrientation; } }
		public int TileHeight { get { return this.Settings.PdfPageHeight; } }
		public int OutputResolution { get { return this.Settings.StartPage; } }
		public bool ClipView { get { return this.Settings.FitWidth != 0; } }
		public bool JavaScriptEnabled { get { return this.Settings.ShowHeader != 0; } }
		public bool OutputSize { get { return this.Settings.PdfBackground != 0; } }
		public bool Evaluation { get { return this.Settings.RenderBackground != 0; } }
		public bool EnableLinks { get { return this.Settings.EnableLinks != 0; } }
		public bool LivePdfForm { get { return this.Settings.StopLayoutOnPageEnd != 0; } }
		public bool AvoidImageBreak { get { return this.Settings.EnableScript != 0; } }
		public bool PersistentHeaders { get { return this.Settings.IsCookie != 0; } }
		public bool IgnoreSslErrors { get { return this.Settings.IsScroll != 0; } }
		public bool Tiled { get { return this.Settings.ButtonVisiblePrevPage != 0; } }
		public bool SingleImage { get { return this.Settings.ButtonVisibleNextPage != 0; } }
		public bool CoordinateLists { get { return this.Settings.TrimWhitespace != 0; } }
		public bool TransparentBackground { get { return this.Settings.ButtonPdf != 0; } }
		public bool LocalFilesAccess { get { return this.Settings.ExtraFlag3 != 0; } }
		public bool RepeatTableHeaders { get { return this.Settings.ButtonPageSetup != 0; } }
		public bool RepeatTableFooters { get { return this.Settings.ButtonJpeg != 0; } }

		public string Url { get { return this.Text(this.Settings.UrlOffset, this.Settings.UrlLength); } }
		public string Html { get { return this.Text(this.Settings.HtmlOffset, this.Settings.HtmlLength); } }
		public string BaseUrl { get { return this.Text(this.Settings.BaseUrlOffset, this.Settings.BaseUrlLength); } }
		public string InternalLinksBaseUrl { get { return this.Text(this.Settings.MainPageOffset, this.Settings.MainPageLength); } }
		public string UserName { get { return this.Text(this.Settings.AuthUserNameOffset, this.Settings.AuthUserNameLength); } }
		public string Password { get { return this.Text(this.Settings.AuthPasswordOffset, this.Settings.AuthPasswordLength); } }
		public KeyValuePair<string, string>[] PostFields { get { return this.Pairs(this.Settings.RequestCookiesOffset, this.Settings.RequestCookiesCount); } }
		public KeyValuePair<string, string>[] Headers { get { return this.Pairs(this.Settings.ExpiredDatesOffset, this.Settings.ExpiredDatesCount); } }
		public KeyValuePair<string, string>[] Cookies { get { return this.Pairs(this.Settings.CookiesOffset, this.Settings.CookiesCount); } }
		public string[] MappingSelectors { get { return this.Texts(this.Settings.MappingSelectorsOffset, this.Settings.MappingSelectorsCount); } }
		public string[] HiddenSelectors { get { return this.Texts(this.Settings.ExcludedSelectorsOffset, this.Settings.ExcludedSelectorsCount); } }
		public string[] AvoidBreakSelectors { get { return this.Texts(this.Settings.RenderDelaySelectorsOffset, this.Settings.RenderDelaySelectorsCount); } }
		public string[] BreakBeforeSelectors { get { return this.Texts(this.Settings.ReadySelectorsOffset, this.Settings.ReadySelectorsCount); } }
		public string[] BreakAfterSelectors { get { return this.Texts(this.Settings.DisabledSelectorsOffset, this.Settings.DisabledSelectorsCount); } }
		public string ProxyHost { get { return this.Text(this.Settings.ProxyHostOffset, this.Settings.ProxyHostLength); } }
		public string ProxyUser { get { return this.Text(this.Settings.ProxyUserOffset, this.Settings.ProxyUserLength); } }
		public string ProxyPassword { get { return this.Text(this.Settings.ProxyPasswordOffset, this.Settings.ProxyPasswordLength); } }
		public string[] BypassedHosts { get { return this.Texts(this.Settings.BypassedHostsOffset, this.Settings.BypassedHostsCount); } }
		public string RenderedElementSelector { get { return this.Text(this.Settings.ProxyHostNameOffset, this.Settings.ProxyHostNameLength); } }
		public string MediaType { get { return this.Text(this.Settings.ProxyUserNameOffset, this.Settings.ProxyUserNameLength).TrimEnd('\0'); } }
		public string UserAgent { get { return this.Text(this.Settings.AnchorWordOffset, this.Settings.AnchorWordLength); } }

		//bookmark options: ImageHeader {byte enabled; int maxTitleLength; byte allowDefaultTitle; byte; int; int titleLength;
		//int titleLength; int selectorCount} (28 bytes), the default title, the selectors
		public bool AutoBookmarks { get { return this.Byte(this.Settings.BookmarkOptionsOffset) != 0; } }
		public int MaxBookmarkTitleLength { get { return this.Int(this.Settings.BookmarkOptionsOffset + 4); } }
		public bool AllowDefaultTitle { get { return this.Byte(this.Settings.BookmarkOptionsOffset + 8) != 0; } }
		public string DefaultTitle { get { return this.Text(this.Settings.BookmarkOptionsOffset + 28, this.Int(this.Settings.BookmarkOptionsOffset + 16)); } }
		public string[] BookmarkSelectors
		{
			get
			{
				int offset = this.Settings.BookmarkOptionsOffset;
				return this.Texts(offset + 28 + this.Int(offset + 16), this.Int(offset + 24));
			}
		}

		//table of contents options: ChunkHeader {byte enabled; int maxTitleLength} (8 bytes)
		public bool AutoTocItems { get { return this.Byte(this.Settings.TocOptionsOffset) != 0; } }
		public int MaxTocTitleLength { get { return this.Int(this.Settings.TocOptionsOffset + 4); } }
	}
}
