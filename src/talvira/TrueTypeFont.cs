/*
 * Exposes a System.Drawing font as a PDF TrueType font resource, measured through Windows GDI. The
 * constructor keeps the font and opens a device context on a 1x1 bitmap for measuring. Setup runs
 * LoadMetrics, which selects a copy of the font scaled to 1000 pixels per em, reads its outline
 * text metrics and glyph widths, then builds the font descriptor and the final character range.
 * AddFontEntries later writes the descriptor reference, FirstChar, LastChar and Widths into the
 * font dictionary. The width and height methods scale these thousandths by the font size, so they
 * need Setup to have run first.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;

namespace talvira
{
	internal class TrueTypeFont : FontBase
	{
		/// <summary>
		/// GDI character set value for Shift-JIS; fonts with it get CID font entries instead of
		/// WinAnsi encoding.
		/// </summary>
		private const int ShiftJisCharSet = 128;

		private Font font;
		private string baseFontName;
		private int[] widths;
		private FontFileInfo metrics;
		private int lastChar;
		private int firstChar;
		private ViewerLayout fontDescriptor;
		/// <summary>
		/// Line height per point of font size, in em units: ascent minus descent plus line gap,
		/// times 0.001.
		/// </summary>
		float fontHeight;
		float maxWidth;
		private static readonly Encoding win1252Encoding = System.Text.Encoding.GetEncoding(1252);
		private Graphics graphics;
		private static string[] encodingNames = new string[]
		{
			"",
			"90ms-RKSJ-H",
			"90ms-RKSJ-V",
			"90msp-RKSJ-H",
			"90msp-RKSJ-V"
		};
		/// <summary>
		/// Fixed-width fonts write these six numbers as their width array instead of measured
		/// widths.
		/// </summary>
		private static int[] defaultWidths = new int[] { 231, 389, 500, 631, 631, 500 };

		public TrueTypeFont()
		{
			// The 1x1 bitmap gives a device context for GDI calls without drawing to a screen or
			// printer.
			Bitmap bitmap = new Bitmap(1, 1);
			graphics = Graphics.FromImage(bitmap);
		}

		public TrueTypeFont(Font font) : this()
		{
			if (font == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
			this.font = font;
			baseFontName = BuildFontName(this.font);
			SetFontSize(this.font.SizeInPoints);
		}

		public Font SourceFont()
		{
			return font;
		}

		public override bool IsSerif()
		{
			return font.Strikeout;
		}

		public override bool IsFixedPitch()
		{
			return font.Underline;
		}

		public override bool IsItalic()
		{
			return false;
		}

		public override bool IsBold()
		{
			return false;
		}

		private FontTableSet GetTextMetrics()
		{
			return metrics.TextMetrics;
		}

		private bool IsSymbolic()
		{
			return GetTextMetrics().CharSet == 2;
		}

		private bool IsFixedWidth()
		{
			// In GDI, a set low pitch bit means variable pitch, so a clear bit means fixed width.
			return !((GetTextMetrics().PitchAndFamily & 1) == 1);
		}

		private bool IsScript()
		{
			return (GetTextMetrics().PitchAndFamily & 64) == 64;
		}

		private bool IsSansSerif()
		{
			return (GetTextMetrics().PitchAndFamily & 32) == 32;
		}

		private bool IsMonospaced()
		{
			return GetPanose().Proportion == 9;
		}

		private FontVersion GetPanose()
		{
			return metrics.Panose;
		}

		private int TableFirstChar()
		{
			return GetTextMetrics().FirstChar;
		}

		private int TableLastChar()
		{
			return GetTextMetrics().LastChar;
		}

		protected int LastChar()
		{
			return lastChar;
		}

		protected void SetLastChar(int value)
		{
			if (lastChar != value)
				lastChar = value;
		}

		protected int FirstChar()
		{
			return firstChar;
		}

		protected void SetFirstChar(int value)
		{
			if (firstChar != value)
				firstChar = value;
		}

		protected ViewerLayout FontDescriptor()
		{
			return fontDescriptor;
		}

		protected void SetFontDescriptor(ViewerLayout value)
		{
			if ((object)fontDescriptor != (object)value)
				fontDescriptor = value;
		}

		/// <summary>
		/// Builds PDF descriptor flags: 1 fixed pitch, 2 serif, 4 symbolic, 8 script, 32
		/// nonsymbolic, 64 italic. For example, a fixed-width, non-sans, non-symbolic upright font
		/// gives 1 | 2 | 32 = 35.
		/// </summary>
		private int GetFlags()
		{
			int flags = 0;

			if (IsFixedWidth())
				flags |= 1;
			if (!IsSansSerif())
				flags |= 2;
			if (IsSymbolic())
				flags |= 4;
			if (IsScript())
				flags |= 8;
			if (!IsSymbolic())
				flags |= 32;
			if (font.Italic)
				flags |= 64;

			return flags;
		}

		private Rectangle GetFontBox()
		{
			int left = metrics.FontBox.Left;
			int right = metrics.FontBox.Right;
			int bottom = metrics.MacDescent;
			// The top includes the line gap, so with MacAscent 900, MacDescent -200 and gap 100
			// the box starts at y -200 with height 1200.
			int top = metrics.MacAscent + (int)metrics.MacLineGap;
			return new Rectangle(left, bottom, right - left, top - bottom);
		}

		protected internal override float Ascent()
		{
			// Metrics are in thousandths of an em, so MacAscent 900 at 12 points gives 900 * 0.001
			// * 12 = 10.8.
			return metrics.MacAscent * 0.001f * FontSize();
		}

		protected internal override float Descent()
		{
			return metrics.MacDescent * 0.001f * FontSize();
		}

		protected internal override float CapHeight()
		{
			return 0f;
		}

		internal Encoding TextEncoding()
		{
			return win1252Encoding;
		}

		public override string GetFamilyName()
		{
			return SourceFont().FontFamily.Name;
		}

		public override float GetCharWidth(char ch)
		{
			// Widths are indexed from the table's first char, so with FirstChar 32, 'A' (65) reads
			// index 33; a width of 722 at 12 points gives 8.664.
			int index = FontBase.ToWinAnsi(ch) - TableFirstChar();
			float width = 0f;
			if (index >= 0 && index < Widths().Length)
				width = Widths()[index];
			else if (FontDescriptor() != null)
				width = FontDescriptor().Flags();
			return width * 0.001f * FontSize();
		}

		public override int[] Widths()
		{
			return widths;
		}

		public override string Subtype()
		{
			return baseFontName;
		}

		public override FontInfo CreateFont(Document2 document)
		{
			return BuildFont();
		}

		public override FontInfo BuildFont()
		{
			EmbeddedFont embeddedFont = new EmbeddedFont(font);
			((FontInfo)embeddedFont).SetFontSize(FontSize());
			return embeddedFont;
		}

		public override bool IsSameFont(FontBase other)
		{
			if (other == null)
				return false;
			return Subtype() == other.Subtype();
		}

		public override float LineHeight()
		{
			return fontHeight * FontSize();
		}

		/// <summary>
		/// Each added entry checks for an existing key, so repeated calls add nothing twice.
		/// </summary>
		protected override void AddFontEntries()
		{
			base.AddFontEntries();
			Keys();
			AddFlags();
			AddLastCharEntry();
			MarkModified();
		}

		public override Font GetSystemFont()
		{
			if (SourceFont() == null)
				return base.GetSystemFont();

			FontStyle style = SourceFont().Style;
			if (IsFixedPitch())
				style |= FontStyle.Underline;
			if (IsSerif())
				style |= FontStyle.Strikeout;
			return new Font(SourceFont().Name, FontSize(), style);
		}

		protected internal override void Setup(Document2 document)
		{
			base.Setup(document);
			LoadMetrics();
		}

		private void LoadMetrics()
		{
			IsOutlined();
			SetFixedPitch((SourceFont().Style & FontStyle.Underline) == FontStyle.Underline);
			SetSerif((SourceFont().Style & FontStyle.Strikeout) == FontStyle.Strikeout);
			SetFontSize(font.SizeInPoints);
			baseFontName = BuildFontName(font);
			// Size must hold the structure size before GetOutlineTextMetrics, which fills the rest
			// of metrics.
			metrics.Size = 212u;

			// 72000 / DpiX points is 1000 pixels at the device resolution, so every GDI metric
			// comes back in thousandths of an em; at 96 DPI this is 750 points.
			float emSize = 72000f / graphics.DpiX;
			Font scaledFont = new Font(font.Name, emSize, font.Style, GraphicsUnit.Point);
			// The scaled font must stay selected in the context while metrics and widths are read.
			IntPtr hdc = graphics.GetHdc();
			IntPtr hFont = scaledFont.ToHfont();
			IntPtr oldFont = GdiNative.SelectObject(hdc, hFont);
			if (GdiNative.GetOutlineTextMetrics(hdc, 212, ref metrics) != 0)
			{
				firstChar = GetTextMetrics().FirstChar;
				lastChar = GetTextMetrics().LastChar;
				fontHeight = (metrics.MacAscent - metrics.MacDescent + (int)metrics.MacLineGap) * 0.001f;
				LoadWidths(hdc);
				// LoadWidths keeps the largest absolute A spacing in pixels; this turns it into em
				// units.
				maxWidth *= 0.001f;
			}
			// Restoring the old font before DeleteObject keeps a selected HFONT from being
			// deleted, and the HDC must be released before Graphics is used again.
			GdiNative.SelectObject(hdc, oldFont);
			GdiNative.DeleteObject(hFont);
			graphics.ReleaseHdc(hdc);
			scaledFont.Dispose();
			BuildDescriptor();
		}

		private void LoadWidths(IntPtr hdc)
		{
			// The range is inclusive, so chars 32 through 255 give 224 entries.
			int count = lastChar - firstChar + 1;
			widths = new int[count];
			GlyphAbcWidths abc = default(GlyphAbcWidths);
			int code = firstChar;

			if (Environment.OSVersion.Platform < PlatformID.Win32NT)
			{
				Size size = Size.Empty;
				for (int i = 0; i < widths.Length; i++)
				{
					int charCode = FirstChar() + i;
					string text = charCode.ToString();
					GdiNative.GetTextExtentPoint32(hdc, text, text.Length, ref size);
					widths[i] = size.Width;
					if (GdiNative.GetCharABCWidths(hdc, code, code, ref abc))
						maxWidth = Math.Max(maxWidth, (float)Math.Abs(abc.A));
					code++;
				}
			}
			else
			{
				// GetCharWidth32 fills the whole widths array for the range in one call; the loop
				// only gathers A spacings.
				GdiNative.GetCharWidth32(hdc, FirstChar(), LastChar(), widths);
				for (int i = 0; i < count; i++)
				{
					if (GdiNative.GetCharABCWidths(hdc, code, code, ref abc))
						maxWidth = Math.Max(maxWidth, (float)Math.Abs(abc.A));
					code++;
				}
			}
		}

		private void BuildDescriptor()
		{
			// The first descriptor is kept, so a later Setup will not rebuild it.
			if (FontDescriptor() != null)
				return;

			ViewerLayout descriptor = CreateDescriptor();
			if (font.GdiCharSet == ShiftJisCharSet)
			{
				descriptor.Destination(new TextEntry());
				descriptor.Destination().GetInteger(BuildPanose());
			}

			int first = TableFirstChar();
			int last = TableLastChar();
			if (IsFixedWidth())
				last = first;

			if (font.GdiCharSet == ShiftJisCharSet)
				AddCidFontEntries(descriptor);
			else if (font.Name != "Symbol")
				base.SetEncoding(FontEncoding.WinAnsiEncoding);

			SetFontDescriptor(descriptor);
			SetFirstChar(first);
			SetLastChar(last);
			widths = getWidths(first == last);
		}

		private string EncodeName(string name)
		{
			if (name == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));

			StringBuilder builder = new StringBuilder();
			// Names are encoded as Windows-1252 bytes; letters and digits stay, while any other
			// byte becomes #XX, so "A&B" becomes "A#26B".
			byte[] bytes = TextEncoding().GetBytes(name);
			for (int i = 0; i < bytes.Length; i++)
			{
				byte value = bytes[i];
				if (IsAlphanumericByte(value))
					builder.Append((char)value);
				else
					builder.AppendFormat("#{0:X2}", value);
			}
			return builder.ToString();
		}

		private int[] getWidths(bool single)
		{
			if (single)
				return new int[] { widths[0] };
			return widths;
		}

		private ElementList BuildWidthArray()
		{
			ElementList list = new ElementList();
			if (IsFixedWidth())
			{
				PdfNumber[] numbers = PdfNumber.CreateArray(defaultWidths);
				list.AppendItems(numbers);
				return list;
			}

			// Up to 194 widths go out as one flat list. Larger tables, which are only written for
			// Shift-JIS fonts, are split into two groups: widths[2..95] after a start code of
			// FirstChar - 29, and widths[130..193].
			if (widths.Length <= 194)
			{
				for (int i = 0; i < widths.Length; i++)
				{
					PdfNumber width = PdfNumber.Create(widths[i]);
					list.AppendItem(width);
				}
				return list;
			}

			ElementList group = new ElementList();
			PdfNumber number = PdfNumber.Create(GetTextMetrics().FirstChar - 29);
			group.AppendItem(number);
			for (int i = 0; i < 94; i++)
			{
				number = PdfNumber.Create(widths[i + 2]);
				group.AppendItem(number);
			}
			list.AppendItem(group);

			group = new ElementList();
			for (int i = 0; i < 64; i++)
			{
				number = PdfNumber.Create(widths[i + 130]);
				group.AppendItem(number);
			}
			list.AppendItem(group);
			return list;
		}

		private void AddCidFontEntries(ViewerLayout descriptor)
		{
			if (descriptor == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));

			PreferencesDictionary cidFont = new PreferencesDictionary();
			cidFont.set_Format(CIDFontType.CIDFontType2);
			cidFont.GetInteger(baseFontName);
			cidFont.set_Printing(descriptor);

			PreferenceEntry systemInfo = new PreferenceEntry();
			systemInfo.set_Name("Adobe");
			systemInfo.set_Value("Japan1");
			systemInfo.set_Index(2);
			cidFont.set_Navigation(systemInfo);
			cidFont.set_Copies(metrics.FontBox.Left + metrics.FontBox.Right);
			cidFont.set_Duplex(BuildWidthArray());

			ReportDocument fontDictionary = new ReportDocument();
			fontDictionary.Title(baseFontName);
			ElementList descendants = new ElementList();
			Wrapper reference = new Wrapper(cidFont);
			descendants.AppendItem(reference);
			fontDictionary.Owner(descendants);

			// Fixed width selects 1 and proportional selects 3, plus 1 for vertical fonts, so a
			// proportional vertical font picks "90msp-RKSJ-V"; entry 0 is never chosen.
			int index = (IsFixedWidth() ? 1 : 3) + (font.GdiVerticalFont ? 1 : 0);
			fontDictionary.Subject(encodingNames[index]);
		}

		private string BuildPanose()
		{
			// This produces 24 hex digits: four zeros, family, serif style and weight, "09" for
			// monospaced or "03" otherwise, then twelve zeros. For example, family 2, serif 11 and
			// weight 6 on a proportional font give "0000020B0603000000000000".
			StringBuilder builder = new StringBuilder("0000");
			builder.Append(GetPanose().FamilyType.ToString("X2"));
			builder.Append(GetPanose().SerifStyle.ToString("X2"));
			builder.Append(GetPanose().Weight.ToString("X2"));
			builder.Append(IsMonospaced()
				? "09"
				: "03");
			builder.Append("000000000000");
			return builder.ToString();
		}

		private ViewerLayout CreateDescriptor()
		{
			ViewerLayout descriptor = new ViewerLayout();
			descriptor.HasName(baseFontName);
			descriptor.PageMode(GetFlags());
			descriptor.Bounds(GetFontBox());
			descriptor.Margin(GetTextMetrics().AveCharWidth);
			descriptor.Duration(font.Bold ? 144 : 72);
			descriptor.Transition(font.Bold ? 144 : 72);
			// GDI gives the italic angle in tenths of a degree, so -120 becomes -12; upright fonts
			// write 0.
			descriptor.Magnification(font.Italic ? metrics.ItalicAngle / 10 : 0);
			descriptor.Layout((int)metrics.CapEmHeight);
			descriptor.PageIndex((int)metrics.XHeight);
			descriptor.Columns(metrics.Ascent);
			descriptor.Rotation(metrics.Descent);
			// This is the same ascent minus descent plus gap total that fontHeight uses, kept here
			// in thousandths.
			descriptor.Zoom(metrics.MacAscent - metrics.MacDescent + (int)metrics.MacLineGap);
			descriptor.Scale(GetTextMetrics().MaxCharWidth);
			descriptor.Flags(GetTextMetrics().AveCharWidth);
			return descriptor;
		}

		private string BuildFontName(Font font)
		{
			if (font == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 16));

			StringBuilder builder = new StringBuilder();
			// Spaces are removed before encoding and style suffixes are added, so bold italic
			// "Times New Roman" becomes "TimesNewRoman,BoldItalic".
			builder.Append(EncodeName(font.Name.Replace(" ", string.Empty)));
			if (font.Bold && font.Italic)
				builder.Append(",BoldItalic");
			else if (font.Bold)
				builder.Append(",Bold");
			else if (font.Italic)
				builder.Append(",Italic");
			return builder.ToString();
		}

		protected void IsOutlined()
		{
			base.SetFontType(talvira.FontType.TrueType);
		}

		protected bool IsAlphanumeric(char ch)
		{
			return char.IsLetter(ch) || char.IsNumber(ch);
		}

		protected bool IsAlphanumericByte(byte value)
		{
			char ch = (char)value;
			return IsAlphanumeric(ch);
		}

		protected void Keys()
		{
			if (ContainsName("FontDescriptor"))
				return;
			// Type0 fonts get no direct descriptor reference here.
			if (base.FontType() == talvira.FontType.Type0)
				return;
			Wrapper reference = new Wrapper(FontDescriptor());
			Add("FontDescriptor", (IStreamState)reference);
		}

		protected void AddFlags()
		{
			if (ContainsName("FirstChar"))
				return;
			// A first char of 0 is treated as unset, so no FirstChar entry is written;
			// AddLastCharEntry does the same for LastChar.
			if (FirstChar() == 0)
				return;
			PdfNumber number = new PdfNumber((long)FirstChar());
			Add("FirstChar", (IStreamState)number);
		}

		protected void AddLastCharEntry()
		{
			if (ContainsName("LastChar"))
				return;
			if (LastChar() == 0)
				return;
			PdfNumber number = new PdfNumber((long)LastChar());
			Add("LastChar", (IStreamState)number);
		}

		protected void MarkModified()
		{
			if (ContainsName("Widths"))
				return;

			// Widths are written as they stand after BuildDescriptor, so a fixed-width font writes
			// a single entry.
			PdfNumber[] numbers = new PdfNumber[Widths().Length];
			int count = Widths().Length;
			for (int i = 0; i < count; i++)
				numbers[i] = new PdfNumber((long)Widths()[i]);

			ElementList list = new ElementList(new ElementCollection2((ICollection)numbers));
			Add("Widths", (IStreamState)list);
		}
	}
}
