/*
 * Turns a TrueType or OpenType program into a PDF composite font. The program comes from a GDI
 * font, a file, a FontSpec entry or a FontResource. Each constructor loads the whole program into
 * fontData, then Initialize reads its metrics through a FontTableReader that later measures and
 * subsets it. GetInteger and RegisterGlyphs record the characters and glyph ids to keep.
 * AddFontEntries snapshots those sets once and builds the widths array, the subset and the
 * ToUnicode CMap from that one snapshot, so the three agree. BuildFont makes a fresh instance from
 * the same source, and that instance starts with empty usage sets.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace talvira
{
	//a TrueType font embedded as a subset: a Type0 font with the Identity-H encoding over a CIDFontType2 font whose
	//CIDs are the glyph indices, with the /W widths of the used glyphs and a ToUnicode CMap for text extraction
	//(an OpenType font with CFF outlines is embedded whole, as a CIDFontType0 font)
	internal class EmbeddedFont : FontBase
	{
		/// <summary>
		/// Serializes ExtractFontData across every instance, so only one memory DC at a time has a
		/// font selected for reading its data.
		/// </summary>
		private static readonly object syncRoot = new object();

		/// <summary>
		/// Windows-1252 is used both for every BinaryReader over fontData and for the
		/// FontTableReader; a BinaryReader only consults it when reading chars or strings.
		/// </summary>
		private static readonly Encoding fileEncoding = System.Text.Encoding.GetEncoding(1252);

		/// <summary>
		/// Exactly one of sourceFont, fileName, spec and resource is set, by whichever constructor
		/// ran; BuildFont tests them in this order to rebuild the font from the same source.
		/// </summary>
		private Font sourceFont;

		private string fileName;

		private FontSpec spec;

		private FontResource resource;

		private FontStyle style;

		/// <summary>
		/// The complete font program; every constructor either sets it or throws, and OpenReader
		/// wraps it read-only for each pass over it.
		/// </summary>
		private byte[] fontData;

		private FontTableReader fontFile;

		/// <summary>
		/// Read once in Initialize; the measuring methods scale its values by 0.001 * FontSize(),
		/// so they are thousandths of the font size.
		/// </summary>
		private Panel metrics;

		/// <summary>
		/// Characters to keep, stored as keys with null values so a repeated character collapses to
		/// one entry; guarded by locking the table itself.
		/// </summary>
		private Hashtable usedChars = new Hashtable();

		/// <summary>
		/// Glyph ids to keep, as boxed ints in first-seen order without duplicates; guarded by
		/// locking the list itself.
		/// </summary>
		private ArrayList glyphs = new ArrayList();

		/// <summary>
		/// Cache for Subtype(), filled on its first call and reused after that.
		/// </summary>
		private string baseFontName;

		public EmbeddedFont(Font font)
		{
			if (font == null)
			{
				throw new ArgumentNullException("font");
			}
			this.sourceFont = font;
			this.style = font.Style;
			FontFileInfo info = default(FontFileInfo);
			// ToHfont creates a GDI handle that this constructor owns, so the finally deletes it
			// even when extraction throws.
			IntPtr hfont = font.ToHfont();
			try
			{
				this.fontData = EmbeddedFont.ExtractFontData(hfont, ref info).ToArray();
			}
			finally
			{
				GdiNative.DeleteObject(hfont);
			}
			this.Initialize(font.SizeInPoints);
		}

		public EmbeddedFont(FontSpec spec)
		{
			if (spec == null || spec.Entry() == null || spec.Entry().ContentStream() == null)
			{
				throw new ArgumentNullException("spec");
			}
			this.spec = spec;
			this.style = spec.Style();
			this.fontData = spec.Entry().ContentStream().ToArray();
			this.Initialize(spec.Size());
		}

		public EmbeddedFont(string fileName, float size, FontStyle style)
		{
			if (fileName == null || fileName.Length == 0)
			{
				throw new ArgumentNullException("fileName");
			}
			this.fileName = fileName;
			this.style = style;
			using (Stream stream = FontTableReader.OpenFileStream(fileName))
			{
				this.fontData = new byte[stream.Length];
				int total = 0;
				// Stream.Read may return fewer bytes than asked, so the loop keeps reading until
				// the buffer is full; a result of 0 before that means the file ended early and
				// throws EndOfStreamException.
				while (total < this.fontData.Length)
				{
					int read = stream.Read(this.fontData, total, this.fontData.Length - total);
					if (read <= 0)
					{
						throw new EndOfStreamException(fileName);
					}
					total += read;
				}
			}
			this.Initialize(size);
		}

		public EmbeddedFont(FontResource resource)
		{
			if (resource == null || resource.Data() == null)
			{
				throw new ArgumentNullException("resource");
			}
			this.resource = resource;
			this.style = resource.Style();
			this.fontData = resource.Data();
			this.Initialize(resource.Size());
		}

		private void Initialize(float size)
		{
			this.SetFontType(talvira.FontType.Type0);
			this.SetEncoding(FontEncoding.IdentityH);
			this.SetFontSize(size);
			this.fontFile = new FontTableReader(EmbeddedFont.fileEncoding, this);
			this.metrics = this.fontFile.ReadResult(this.OpenReader());
			// Fixed pitch and serif are taken from the Underline and Strikeout style bits;
			// GetSystemFont puts them back on the same bits.
			this.SetFixedPitch((this.style & FontStyle.Underline) != 0);
			this.SetSerif((this.style & FontStyle.Strikeout) != 0);
			// Bold is flagged only when the style asks for it and metrics.Dirty is false.
			this.SetBold((this.style & FontStyle.Bold) != 0 && !this.metrics.Dirty);
			// Italic is flagged only when the style asks for it and the metrics would not already
			// set descriptor flag 64. This is the same Focused or nonzero OffsetX test that
			// CreateDescriptor uses.
			this.SetItalic((this.style & FontStyle.Italic) != 0 && !this.metrics.Focused && this.metrics.OffsetX == 0f);
		}

		private BinaryReader OpenReader()
		{
			// A new read-only stream on each call, so each pass starts at offset 0 and no two
			// readers share a position.
			return new BinaryReader(new MemoryStream(this.fontData, false), EmbeddedFont.fileEncoding);
		}

		//the font program of a GDI font and its outline metrics
		internal static MemoryStream ExtractFontData(IntPtr hfont, ref FontFileInfo info)
		{
			lock (EmbeddedFont.syncRoot)
			{
				// The screen DC is needed only to create a compatible memory DC and is released at
				// once; the font is selected into the memory DC.
				IntPtr screen = GdiNative.GetDC(IntPtr.Zero);
				IntPtr dc = GdiNative.CreateCompatibleDC(screen);
				GdiNative.ReleaseDC(IntPtr.Zero, screen);
				IntPtr previous = GdiNative.SelectObject(dc, hfont);
				try
				{
					// A null buffer with size 0 asks GetFontData for the length of the whole font
					// (table 0, offset 0); uint.MaxValue is GDI_ERROR, and the second call then
					// fills a buffer of exactly that size.
					uint size = GdiNative.GetFontData(dc, 0u, 0u, null, 0u);
					if (size == uint.MaxValue)
					{
						throw new Exception("The font program of the font could not be read.");
					}
					byte[] data = new byte[size];
					GdiNative.GetFontData(dc, 0u, 0u, data, size);
					GdiNative.GetOutlineTextMetrics(dc, Marshal.SizeOf(typeof(FontFileInfo)), ref info);
					return new MemoryStream(data);
				}
				finally
				{
					// Selecting the previous object back before DeleteDC leaves the caller's font
					// unselected, so the caller can delete its handle.
					GdiNative.SelectObject(dc, previous);
					GdiNative.DeleteDC(dc);
				}
			}
		}

		public Font SourceFont()
		{
			return this.sourceFont;
		}

		public string FileName()
		{
			return this.fileName;
		}

		public EmbeddedFont FontFace()
		{
			return this;
		}

		public bool NeedsEmbedding()
		{
			// Every constructor sets fontData or throws, so this is true for any constructed
			// instance.
			return this.fontData != null;
		}

		public FontTableReader FontFile()
		{
			return this.fontFile;
		}

		//the characters of the text are kept in the subset
		public new void GetInteger(string text)
		{
			if (text == null)
			{
				return;
			}
			// Pairs with the clone taken under the same lock in AddFontEntries.
			lock (this.usedChars)
			{
				for (int i = 0; i < text.Length; i++)
				{
					this.usedChars[text[i]] = null;
				}
			}
		}

		//the glyphs of shaped text are kept in the subset
		public void RegisterGlyphs(ushort[] glyphIds)
		{
			if (glyphIds == null)
			{
				return;
			}
			lock (this.glyphs)
			{
				for (int i = 0; i < glyphIds.Length; i++)
				{
					// Widening to int makes Contains compare boxed ints and lets BuildToUnicode
					// unbox entries as int; Contains is a linear scan of the list.
					int glyph = glyphIds[i];
					if (!this.glyphs.Contains(glyph))
					{
						this.glyphs.Add(glyph);
					}
				}
			}
		}

		public override float LineHeight()
		{
			// The numerator is OffsetY minus Opacity plus SelectedIndex, in thousandths. With 800,
			// -200 and 100 at 12 pt, (800 + 200 + 100) * 0.001 * 12 = 13.2.
			return (this.metrics.OffsetY - this.metrics.Opacity + this.metrics.SelectedIndex) * 0.001f * this.FontSize();
		}

		protected internal override float Ascent()
		{
			return this.metrics.OffsetY * 0.001f * this.FontSize();
		}

		protected internal override float Descent()
		{
			return this.metrics.Opacity * 0.001f * this.FontSize();
		}

		protected internal override float CapHeight()
		{
			return 0f;
		}

		public override float GetCharWidth(char ch)
		{
			// GetCharIndex yields a value in thousandths of the size: 500 at 10 pt gives 5.
			return this.fontFile.GetCharIndex(ch) * 0.001f * this.FontSize();
		}

		public override float ReadGlyphs(ushort[] glyphIds)
		{
			if (glyphIds == null)
			{
				throw new ArgumentNullException("glyphIds");
			}
			float width = 0f;
			for (int i = 0; i < glyphIds.Length; i++)
			{
				// Glyph widths are summed first and scaled once at the end; an empty array gives
				// 0.
				width += this.fontFile.LookupGlyph(glyphIds[i]);
			}
			return width * 0.001f * this.FontSize();
		}

		public override int[] Widths()
		{
			// Returns the metrics array itself, not a copy, so a change to it also changes
			// CreateDescriptor's average and maximum.
			return this.metrics.ColumnWidths;
		}

		//the PostScript name, with the tag of the subset when the font program is subset
		public override string Subtype()
		{
			if (this.baseFontName == null)
			{
				// Uses metrics.Title, or, when that is null or empty, the family name with its
				// spaces removed.
				string name = this.metrics.Title == null || this.metrics.Title.Length == 0 ? this.GetFamilyName().Replace(" ", string.Empty) : this.metrics.Title;
				// The tag comes from a multiply-by-33 hash that wraps modulo 2^32, written in base
				// 26 with the lowest digit first. For the name "A", 5381 * 33 + 65 = 177638 gives
				// the digits 6, 20, 2, 10, 0, 0, so the tag is GUCKAA. The same name always gives
				// the same tag.
				uint hash = 5381u;
				for (int i = 0; i < name.Length; i++)
				{
					hash = hash * 33u + name[i];
				}
				char[] tag = new char[6];
				for (int i = 0; i < tag.Length; i++)
				{
					tag[i] = (char)('A' + hash % 26u);
					hash /= 26u;
				}
				// Only fonts whose metrics.Enabled is set get the tag; the same flag makes
				// AddFontEntries write a subset rather than the whole program.
				this.baseFontName = this.metrics.Enabled ? new string(tag) + "+" + name : name;
			}
			return this.baseFontName;
		}

		public override string GetFamilyName()
		{
			if (this.sourceFont != null)
			{
				return this.sourceFont.FontFamily.Name;
			}
			// Without a GDI font, the family name comes from the metrics.
			return this.metrics.Subtitle;
		}

		public override Font GetSystemFont()
		{
			// Only Bold and Italic of the stored style are kept; Underline and Strikeout are
			// rebuilt from the fixed-pitch and serif flags that Initialize set from them.
			FontStyle fontStyle = this.style & (FontStyle.Bold | FontStyle.Italic);
			if (this.IsFixedPitch())
			{
				fontStyle |= FontStyle.Underline;
			}
			if (this.IsSerif())
			{
				fontStyle |= FontStyle.Strikeout;
			}
			if (this.sourceFont != null)
			{
				return new Font(this.sourceFont.FontFamily, this.FontSize(), fontStyle, GraphicsUnit.Point);
			}
			return new Font(this.GetFamilyName(), this.FontSize(), fontStyle, GraphicsUnit.Point);
		}

		public override bool IsSameFont(FontBase other)
		{
			EmbeddedFont font = other as EmbeddedFont;
			if (font == null)
			{
				return false;
			}
			// Fonts match when their title, family name, italic flag and bold flag agree and their
			// programs have the same byte length; the bytes themselves are not compared. A null or
			// non-EmbeddedFont argument gives false.
			return font.metrics.Title == this.metrics.Title && font.GetFamilyName() == this.GetFamilyName() && font.IsItalic() == this.IsItalic() && font.IsBold() == this.IsBold() && font.fontData.Length == this.fontData.Length;
		}

		public override FontInfo CreateFont(Document2 document)
		{
			return this.BuildFont();
		}

		public override FontInfo BuildFont()
		{
			// The new instance reloads the program from the same source, reading the file again or
			// extracting the GDI font again, and it has empty usage sets.
			EmbeddedFont font;
			if (this.sourceFont != null)
			{
				font = new EmbeddedFont(this.sourceFont);
			}
			else if (this.fileName != null)
			{
				font = new EmbeddedFont(this.fileName, this.FontSize(), this.style);
			}
			else if (this.spec != null)
			{
				font = new EmbeddedFont(this.spec);
			}
			else
			{
				font = new EmbeddedFont(this.resource);
			}
			font.SetDescriptor(FontKind.TrueTypeEmbedded);
			// Replaces the size the constructor took from its source with this font's current
			// size.
			font.SetFontSize(this.FontSize());
			return font;
		}

		protected override void AddFontEntries()
		{
			base.AddFontEntries();
			Hashtable chars;
			ArrayList glyphList;
			// Both sets are cloned under their locks, so registrations made while writing don't
			// change this output, and the widths, the subset and the ToUnicode map all see the
			// same characters and glyphs.
			lock (this.usedChars)
			{
				chars = (Hashtable)this.usedChars.Clone();
			}
			lock (this.glyphs)
			{
				glyphList = (ArrayList)this.glyphs.Clone();
			}
			ViewerLayout descriptor = this.CreateDescriptor();
			PreferencesDictionary cidFont = new PreferencesDictionary();
			cidFont.GetInteger(this.Subtype());
			cidFont.set_Printing(descriptor);
			// Registry Adobe, Ordering Identity, Supplement 0 goes with the Identity-H encoding
			// set in Initialize, under which codes in the text are glyph ids.
			cidFont.set_Navigation(new PreferenceEntry("Adobe", "Identity", 0));
			// The width of glyph 0, from the same lookup that ReadGlyphs uses; CreateDescriptor
			// also passes it to Margin.
			cidFont.set_Copies(this.fontFile.LookupGlyph(0));
			cidFont.set_Duplex(this.fontFile.BuildEntries(chars, glyphList));
			ContentBuffer program = new ContentBuffer();
			if (this.metrics.Enabled)
			{
				cidFont.set_Format(CIDFontType.CIDFontType2);
				// The subset comes from a fresh reader over fontData and the snapshot sets;
				// Length1 records its byte length, which PDF requires for an embedded TrueType
				// program.
				byte[] subset = this.fontFile.WriteDocumentFromReader(this.OpenReader(), chars, false, glyphList, false);
				program.LoadBytes(subset);
				program.Put("Length1", new PdfNumber((long)subset.Length));
				descriptor.Parent(program);
			}
			else
			{
				cidFont.set_Format(CIDFontType.CIDFontType0);
				// Otherwise the program is embedded unchanged, so the snapshot sets only shape the
				// widths and ToUnicode.
				program.LoadBytes(this.fontData);
				descriptor.Enabled(true);
				descriptor.Root(program);
			}
			ElementList descendants = new ElementList();
			descendants.AppendItem(new Wrapper(cidFont));
			this.Put("DescendantFonts", descendants);
			ContentBuffer toUnicode = new ContentBuffer();
			toUnicode.WriteText(this.BuildToUnicode(chars, glyphList));
			this.Put("ToUnicode", new Wrapper(toUnicode));
		}

		private ViewerLayout CreateDescriptor()
		{
			Panel panel = this.metrics;
			// These are PDF font descriptor flags: 1 is fixed pitch when Locked; 4 is symbolic
			// when IsExpanded, otherwise 32 is nonsymbolic; 64 is italic when Focused or OffsetX
			// is nonzero. For example, Locked alone gives 1 | 32 = 33.
			int flags = (panel.Locked ? 1 : 0) | (panel.IsExpanded ? 4 : 32) | (panel.Focused || panel.OffsetX != 0f ? 64 : 0);
			int average = 0;
			int maximum = 0;
			int count = 0;
			// The average counts only positive widths and truncates; the maximum looks at every
			// entry. Widths {0, 500, 600, 700} give (500 + 600 + 700) / 3 = 600 and 700; an empty
			// or all-zero array leaves both at 0.
			for (int i = 0; i < panel.ColumnWidths.Length; i++)
			{
				int width = panel.ColumnWidths[i];
				if (width > 0)
				{
					average += width;
					count++;
				}
				maximum = Math.Max(maximum, width);
			}
			if (count > 0)
			{
				average /= count;
			}
			ViewerLayout descriptor = new ViewerLayout();
			descriptor.HasName(this.Subtype());
			descriptor.PageMode(flags);
			// Stored as left, bottom, width, height, with Top above Bottom: Left -100, Bottom
			// -200, Right 1000 and Top 900 give (-100, -200, 1100, 1100).
			descriptor.Bounds(new Rectangle(panel.Bounds.Left, panel.Bounds.Bottom, panel.Bounds.Right - panel.Bounds.Left, panel.Bounds.Top - panel.Bounds.Bottom));
			descriptor.Magnification((int)panel.OffsetX);
			descriptor.Columns((int)panel.OffsetY);
			descriptor.Rotation((int)panel.Opacity);
			// The same sum as LineHeight's numerator, but the difference is truncated before
			// SelectedIndex is added.
			descriptor.Zoom((int)(panel.OffsetY - panel.Opacity) + panel.SelectedIndex);
			// A negative MinWidth is clamped to 0.
			descriptor.Layout(Math.Max(0, (int)panel.MinWidth));
			descriptor.PageIndex(0);
			descriptor.Duration((int)panel.Zoom);
			descriptor.Transition((int)panel.Zoom);
			descriptor.Flags(average);
			descriptor.Scale(maximum);
			descriptor.Margin(this.fontFile.LookupGlyph(0));
			return descriptor;
		}

		//the CMap from the glyph indices written in the text to the characters they show
		private string BuildToUnicode(Hashtable chars, ArrayList glyphList)
		{
			// Keyed by CID in ascending order. Characters are added first, so they win over a
			// glyph entry for the same CID. When two characters share a CID, Hashtable enumeration
			// order decides which one stays.
			SortedList map = new SortedList();
			foreach (object key in chars.Keys)
			{
				char ch = (char)key;
				SortKey entry = this.fontFile.GetEntry(ch);
				if (entry != null && !map.ContainsKey(entry.Level()))
				{
					map.Add(entry.Level(), ch.ToString());
				}
			}
			foreach (object item in glyphList)
			{
				int glyph = (int)item;
				SortKey entry = this.fontFile.GetAlternateEntry(glyph);
				if (entry != null && !map.ContainsKey(glyph))
				{
					// ConvertFromUtf32 turns a code point above U+FFFF into a surrogate pair, so
					// the hex written below is UTF-16BE; U+1F600 becomes <D83DDE00>. It throws for
					// a surrogate value or one above U+10FFFF.
					map.Add(glyph, char.ConvertFromUtf32(entry.Index()));
				}
			}
			StringBuilder builder = new StringBuilder();
			builder.Append("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n");
			builder.Append("/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n");
			builder.Append("/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n");
			// Two-byte codes, matching the Identity-H encoding.
			builder.Append("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");
			int index = 0;
			while (index < map.Count)
			{
				// A bfchar block holds at most 100 entries, so 250 mappings give blocks of 100,
				// 100 and 50. An empty map leaves a CMap with only the codespace range.
				int count = Math.Min(100, map.Count - index);
				builder.Append(count).Append(" beginbfchar\n");
				for (int i = index; i < index + count; i++)
				{
					builder.Append('<').Append(((int)map.GetKey(i)).ToString("X4")).Append("> <");
					string text = (string)map.GetByIndex(i);
					for (int j = 0; j < text.Length; j++)
					{
						builder.Append(((int)text[j]).ToString("X4"));
					}
					builder.Append(">\n");
				}
				builder.Append("endbfchar\n");
				index += count;
			}
			builder.Append("endcmap\nCMapName currentdict /CMapName get exch /CMap defineresource pop\nend\nend\n");
			return builder.ToString();
		}
	}
}
