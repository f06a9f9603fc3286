// Stand-in for the gdi32 font functions (SelectObject of a font, GetFontData, GetOutlineTextMetrics, GetCharWidth32,
// GetCharABCWidths, GetTextExtentPoint32). The font selected into a device context is a System.Drawing font handle
// (Font.ToHfont); its family and style are read back from libgdiplus, fontconfig resolves them to the font file, and
// every answer is computed from that file's TrueType tables at the font's size in pixels (96 dpi).
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace talvira
{
	internal static partial class GdiNative
	{
		private static readonly Hashtable selectedFonts = new Hashtable();

		private static readonly Hashtable fontFaces = new Hashtable();

		/// <summary>
		/// Any hdc is accepted and any handle is stored without checking that it is a font. Passing
		/// IntPtr.Zero clears the selection and returns the previous handle, unlike gdi32, which
		/// fails on a null object and returns NULL.
		/// </summary>
		internal static IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj)
		{
			lock (GdiNative.selectedFonts)
			{
				object previous = GdiNative.selectedFonts[hdc];
				if (hgdiobj == IntPtr.Zero)
				{
					GdiNative.selectedFonts.Remove(hdc);
				}
				else
				{
					GdiNative.selectedFonts[hdc] = hgdiobj;
				}
				return previous == null ? IntPtr.Zero : (IntPtr)previous;
			}
		}

		internal static uint GetFontData(IntPtr hdc, uint table, uint offset, byte[] buffer, uint length)
		{
			float pixels;
			GdiNative.FontFace face = GdiNative.SelectedFace(hdc, out pixels);
			if (face == null)
			{
				return uint.MaxValue;
			}
			int start;
			int size;
			if (table == 0u)
			{
				start = face.Start;
				size = face.Data.Length - face.Start;
			}
			else
			{
				string tag = Encoding.ASCII.GetString(BitConverter.GetBytes(table));
				if (!face.Tables.ContainsKey(tag))
				{
					return uint.MaxValue;
				}
				int[] entry = (int[])face.Tables[tag];
				start = entry[0];
				size = entry[1];
			}
			if (offset > size)
			{
				return uint.MaxValue;
			}
			int count = size - (int)offset;
			if (buffer == null || length == 0u)
			{
				return (uint)count;
			}
			count = Math.Min(count, Math.Min((int)length, buffer.Length));
			Buffer.BlockCopy(face.Data, start + (int)offset, buffer, 0, count);
			return (uint)count;
		}

		/// <summary>
		/// cbData is ignored and the structure is always filled. The returned size covers only the
		/// structure itself, while gdi32's size also counts the family, face, style and full name
		/// strings it places after the structure.
		/// </summary>
		internal static int GetOutlineTextMetrics(IntPtr hdc, int cbData, ref FontFileInfo metrics)
		{
			float pixels;
			GdiNative.FontFace face = GdiNative.SelectedFace(hdc, out pixels);
			if (face == null)
			{
				return 0;
			}
			bool underline;
			bool strikeout;
			GdiNative.SelectedStyle(hdc, out underline, out strikeout);
			float scale = pixels / face.UnitsPerEm;
			FontTableSet text = default(FontTableSet);
			text.Ascent = GdiNative.Scale(face.WinAscent, scale);
			text.Descent = GdiNative.Scale(face.WinDescent, scale);
			text.Height = text.Ascent + text.Descent;
			text.InternalLeading = text.Height - (int)Math.Round(pixels);
			text.ExternalLeading = Math.Max(0, GdiNative.Scale(face.HheaAscender - face.HheaDescender + face.HheaLineGap, scale) - text.Height);
			text.AveCharWidth = GdiNative.Scale(face.AverageWidth, scale);
			text.MaxCharWidth = GdiNative.Scale(face.MaxAdvance, scale);
			text.Weight = face.WeightClass;
			// The digitized aspect is fixed at 96 by 96, where gdi32 reports the resolution of the
			// device context.
			text.Field09 = 96;
			text.Field10 = 96;
			text.FirstChar = (byte)(face.Symbolic ? Math.Min(face.FirstChar & 0xFF, 32) : 32);
			text.LastChar = (byte)(face.Symbolic ? Math.Min(face.LastChar & 0xFF, 255) : 255);
			text.DefaultChar = 31;
			text.BreakChar = 32;
			text.Italic = (byte)((face.Selection & 1) != 0 ? 255 : 0);
			text.Field16 = (byte)(underline ? 255 : 0);
			text.Field17 = (byte)(strikeout ? 255 : 0);
			text.PitchAndFamily = face.PitchAndFamily();
			// Only ANSI (0) or symbol (2) is reported, decided by the font's cmap alone, whatever
			// charset the font was created with; gdi32 reports the charset it mapped the font to.
			text.CharSet = (byte)(face.Symbolic ? 2 : 0);
			metrics.Size = (uint)Marshal.SizeOf(typeof(FontFileInfo));
			metrics.TextMetrics = text;
			metrics.Panose = face.Panose;
			metrics.Selection = (uint)face.Selection;
			metrics.EmbeddingType = (uint)face.EmbeddingType;
			metrics.SlopeRise = face.CaretRise;
			metrics.SlopeRun = face.CaretRun;
			metrics.ItalicAngle = (int)Math.Round(face.ItalicAngle * 10f);
			metrics.EmSquare = (uint)face.UnitsPerEm;
			metrics.Ascent = GdiNative.Scale(face.TypoAscender, scale);
			metrics.Descent = GdiNative.Scale(face.TypoDescender, scale);
			metrics.LineGap = (uint)Math.Max(0, GdiNative.Scale(face.TypoLineGap, scale));
			metrics.CapEmHeight = (uint)Math.Max(0, GdiNative.Scale(face.CapHeight, scale));
			metrics.XHeight = (uint)Math.Max(0, GdiNative.Scale(face.XHeight, scale));
			RecordSource.Box box = default(RecordSource.Box);
			box.Left = GdiNative.Scale(face.XMin, scale);
			box.Top = GdiNative.Scale(face.YMax, scale);
			box.Right = GdiNative.Scale(face.XMax, scale);
			box.Bottom = GdiNative.Scale(face.YMin, scale);
			metrics.FontBox = box;
			metrics.MacAscent = GdiNative.Scale(face.HheaAscender, scale);
			metrics.MacDescent = GdiNative.Scale(face.HheaDescender, scale);
			metrics.MacLineGap = (uint)Math.Max(0, GdiNative.Scale(face.HheaLineGap, scale));
			metrics.Value19 = (uint)face.LowestPpem;
			metrics.StrikeoutSize = (uint)Math.Max(0, GdiNative.Scale(face.StrikeoutSize, scale));
			metrics.StrikeoutPosition = GdiNative.Scale(face.StrikeoutPosition, scale);
			metrics.UnderscoreSize = GdiNative.Scale(face.UnderlineThickness, scale);
			metrics.UnderscorePosition = GdiNative.Scale(face.UnderlinePosition, scale);
			return (int)metrics.Size;
		}

		internal static int GetOutlineTextMetrics(IntPtr hdc, int cbData, IntPtr metrics)
		{
			FontFileInfo info = default(FontFileInfo);
			int size = GdiNative.GetOutlineTextMetrics(hdc, cbData, ref info);
			if (size == 0 || metrics == IntPtr.Zero)
			{
				return size;
			}
			if (cbData < size)
			{
				return 0;
			}
			Marshal.StructureToPtr(info, metrics, false);
			return size;
		}

		/// <summary>
		/// At most widths.Length entries are written here, while gdi32 writes one width for every
		/// code from first to last.
		/// </summary>
		internal static bool GetCharWidth32(IntPtr hdc, int first, int last, int[] widths)
		{
			float pixels;
			GdiNative.FontFace face = GdiNative.SelectedFace(hdc, out pixels);
			if (face == null || widths == null || last < first)
			{
				return false;
			}
			float scale = pixels / face.UnitsPerEm;
			for (int code = first; code <= last && code - first < widths.Length; code++)
			{
				widths[code - first] = GdiNative.Scale(face.Advance(face.GlyphOfAnsi(code)), scale);
			}
			return true;
		}

		/// <summary>
		/// Only the entry for first is filled, since abc is a single structure, and last is only
		/// checked against first. gdi32 writes one ABC triple for each code from first to last.
		/// </summary>
		internal static bool GetCharABCWidths(IntPtr hdc, int first, int last, ref GlyphAbcWidths abc)
		{
			float pixels;
			GdiNative.FontFace face = GdiNative.SelectedFace(hdc, out pixels);
			if (face == null || last < first)
			{
				return false;
			}
			float scale = pixels / face.UnitsPerEm;
			int glyph = face.GlyphOfAnsi(first);
			int xMin;
			int xMax;
			face.GlyphExtent(glyph, out xMin, out xMax);
			abc.A = GdiNative.Scale(xMin, scale);
			abc.B = (uint)Math.Max(0, GdiNative.Scale(xMax - xMin, scale));
			abc.C = GdiNative.Scale(face.Advance(glyph), scale) - abc.A - (int)abc.B;
			return true;
		}

		internal static bool GetTextExtentPoint32(IntPtr hdc, string text, int count, ref Size size)
		{
			float pixels;
			GdiNative.FontFace face = GdiNative.SelectedFace(hdc, out pixels);
			if (face == null || text == null)
			{
				return false;
			}
			float scale = pixels / face.UnitsPerEm;
			int width = 0;
			for (int i = 0; i < count && i < text.Length; i++)
			{
				width += face.Advance(face.GlyphOf(text[i]));
			}
			size.Width = GdiNative.Scale(width, scale);
			size.Height = GdiNative.Scale(face.WinAscent, scale) + GdiNative.Scale(face.WinDescent, scale);
			return true;
		}

		private static int Scale(int value, float scale)
		{
			return (int)Math.Round(value * scale);
		}

		/// <summary>
		/// hdc only selects which font is used; its resolution and mapping mode are never read. The
		/// pixel size comes from the font alone at a fixed 96 dpi, and Pixel, World, Display and
		/// other units are taken as pixels, while gdi32 maps the font height through the device
		/// context.
		/// </summary>
		private static GdiNative.FontFace SelectedFace(IntPtr hdc, out float pixels)
		{
			pixels = 0f;
			IntPtr hfont;
			lock (GdiNative.selectedFonts)
			{
				object selected = GdiNative.selectedFonts[hdc];
				if (selected == null)
				{
					return null;
				}
				hfont = (IntPtr)selected;
			}
			IntPtr family;
			if (hfont == IntPtr.Zero || GdiNative.GdipGetFamily(hfont, out family) != 0)
			{
				return null;
			}
			StringBuilder name = new StringBuilder(64);
			GdiNative.GdipGetFamilyName(family, name, 0);
			GdiNative.GdipDeleteFontFamily(family);
			int style;
			float size;
			int unit;
			GdiNative.GdipGetFontStyle(hfont, out style);
			GdiNative.GdipGetFontSize(hfont, out size);
			GdiNative.GdipGetFontUnit(hfont, out unit);
			switch ((GraphicsUnit)unit)
			{
			case GraphicsUnit.Point:
				pixels = size * 96f / 72f;
				break;
			case GraphicsUnit.Inch:
				pixels = size * 96f;
				break;
			case GraphicsUnit.Document:
				pixels = size * 96f / 300f;
				break;
			case GraphicsUnit.Millimeter:
				pixels = size * 96f / 25.4f;
				break;
			default:
				pixels = size;
				break;
			}
			string key = name.ToString() + ":" + (style & 3);
			lock (GdiNative.fontFaces)
			{
				GdiNative.FontFace face = GdiNative.fontFaces[key] as GdiNative.FontFace;
				if (face == null)
				{
					face = GdiNative.FontFace.Load(name.ToString(), (style & 1) != 0, (style & 2) != 0);
					if (face == null)
					{
						return null;
					}
					GdiNative.fontFaces[key] = face;
				}
				return face;
			}
		}

		private static void SelectedStyle(IntPtr hdc, out bool underline, out bool strikeout)
		{
			underline = false;
			strikeout = false;
			object selected;
			lock (GdiNative.selectedFonts)
			{
				selected = GdiNative.selectedFonts[hdc];
			}
			int style;
			if (selected != null && GdiNative.GdipGetFontStyle((IntPtr)selected, out style) == 0)
			{
				underline = (style & 4) != 0;
				strikeout = (style & 8) != 0;
			}
		}

		[DllImport("gdiplus.dll")]
		private static extern int GdipGetFamily(IntPtr font, out IntPtr family);

		[DllImport("gdiplus.dll", CharSet = CharSet.Unicode)]
		private static extern int GdipGetFamilyName(IntPtr family, StringBuilder name, int language);

		[DllImport("gdiplus.dll")]
		private static extern int GdipDeleteFontFamily(IntPtr family);

		[DllImport("gdiplus.dll")]
		private static extern int GdipGetFontStyle(IntPtr font, out int style);

		[DllImport("gdiplus.dll")]
		private static extern int GdipGetFontSize(IntPtr font, out float size);

		[DllImport("gdiplus.dll")]
		private static extern int GdipGetFontUnit(IntPtr font, out int unit);

		[DllImport("libfontconfig.so.1")]
		private static extern IntPtr FcPatternCreate();

		[DllImport("libfontconfig.so.1")]
		private static extern int FcPatternAddString(IntPtr pattern, string name, byte[] value);

		[DllImport("libfontconfig.so.1")]
		private static extern int FcPatternAddInteger(IntPtr pattern, string name, int value);

		[DllImport("libfontconfig.so.1")]
		private static extern int FcConfigSubstitute(IntPtr config, IntPtr pattern, int kind);

		[DllImport("libfontconfig.so.1")]
		private static extern void FcDefaultSubstitute(IntPtr pattern);

		[DllImport("libfontconfig.so.1")]
		private static extern IntPtr FcFontMatch(IntPtr config, IntPtr pattern, out int result);

		[DllImport("libfontconfig.so.1")]
		private static extern int FcPatternGetString(IntPtr pattern, string name, int index, out IntPtr value);

		[DllImport("libfontconfig.so.1")]
		private static extern int FcPatternGetInteger(IntPtr pattern, string name, int index, out int value);

		[DllImport("libfontconfig.so.1")]
		private static extern void FcPatternDestroy(IntPtr pattern);

		private sealed class FontFace
		{
			internal byte[] Data;
			internal int Start;
			internal Hashtable Tables = new Hashtable();
			internal int UnitsPerEm = 1000;
			internal int XMin;
			internal int YMin;
			internal int XMax;
			internal int YMax;
			internal int LowestPpem;
			internal bool LongLoca;
			internal int HheaAscender;
			internal int HheaDescender;
			internal int HheaLineGap;
			internal int MaxAdvance;
			internal int CaretRise = 1;
			internal int CaretRun;
			internal int MetricCount;
			internal int AverageWidth;
			internal int WeightClass = 400;
			internal int EmbeddingType;
			internal int Selection;
			internal FontVersion Panose;
			internal int FirstChar = 32;
			internal int LastChar = 255;
			internal int TypoAscender;
			internal int TypoDescender;
			internal int TypoLineGap;
			internal int WinAscent;
			internal int WinDescent;
			internal int XHeight;
			internal int CapHeight;
			internal int StrikeoutSize;
			internal int StrikeoutPosition;
			internal float ItalicAngle;
			internal int UnderlinePosition;
			internal int UnderlineThickness;
			internal bool FixedPitch;
			internal bool Symbolic;
			internal Hashtable CharToGlyph = new Hashtable();

			internal static GdiNative.FontFace Load(string family, bool bold, bool italic)
			{
				int index;
				string file = GdiNative.FontFace.Resolve(family, bold, italic, out index);
				if (file == null || !File.Exists(file))
				{
					return null;
				}
				GdiNative.FontFace face = new GdiNative.FontFace();
				face.Data = File.ReadAllBytes(file);
				if (face.U32(0) == 0x74746366u)
				{
					face.Start = (int)face.U32(12 + 4 * (index & 0xFFFF));
				}
				return face.Parse() ? face : null;
			}

			/// <summary>
			/// The face is fontconfig's best match, which can substitute another family when the
			/// name is not installed, so it can differ from the font gdi32's mapper would choose.
			/// </summary>
			private static string Resolve(string family, bool bold, bool italic, out int index)
			{
				index = 0;
				IntPtr pattern = GdiNative.FcPatternCreate();
				GdiNative.FcPatternAddString(pattern, "family", Encoding.UTF8.GetBytes(family + "\0"));
				GdiNative.FcPatternAddInteger(pattern, "weight", bold ? 200 : 80);
				GdiNative.FcPatternAddInteger(pattern, "slant", italic ? 100 : 0);
				GdiNative.FcConfigSubstitute(IntPtr.Zero, pattern, 0);
				GdiNative.FcDefaultSubstitute(pattern);
				int result;
				IntPtr match = GdiNative.FcFontMatch(IntPtr.Zero, pattern, out result);
				GdiNative.FcPatternDestroy(pattern);
				if (match == IntPtr.Zero)
				{
					return null;
				}
				string file = null;
				IntPtr value;
				if (GdiNative.FcPatternGetString(match, "file", 0, out value) == 0)
				{
					file = GdiNative.FontFace.Utf8(value);
				}
				if (GdiNative.FcPatternGetInteger(match, "index", 0, out index) != 0)
				{
					index = 0;
				}
				GdiNative.FcPatternDestroy(match);
				return file;
			}

			private static string Utf8(IntPtr value)
			{
				int length = 0;
				while (Marshal.ReadByte(value, length) != 0)
				{
					length++;
				}
				byte[] bytes = new byte[length];
				Marshal.Copy(value, bytes, 0, length);
				return Encoding.UTF8.GetString(bytes);
			}

			private bool Parse()
			{
				uint version = this.U32(this.Start);
				if (version != 0x00010000u && version != 0x74727565u && version != 0x4F54544Fu)
				{
					return false;
				}
				int count = this.U16(this.Start + 4);
				for (int i = 0; i < count; i++)
				{
					int record = this.Start + 12 + 16 * i;
					string tag = Encoding.ASCII.GetString(this.Data, record, 4);
					this.Tables[tag] = new int[] { (int)this.U32(record + 8), (int)this.U32(record + 12) };
				}
				int head = this.Offset("head");
				int hhea = this.Offset("hhea");
				if (head < 0 || hhea < 0 || this.Offset("hmtx") < 0)
				{
					return false;
				}
				this.UnitsPerEm = this.U16(head + 18);
				this.XMin = this.S16(head + 36);
				this.YMin = this.S16(head + 38);
				this.XMax = this.S16(head + 40);
				this.YMax = this.S16(head + 42);
				this.LowestPpem = this.U16(head + 46);
				this.LongLoca = this.S16(head + 50) != 0;
				this.HheaAscender = this.S16(hhea + 4);
				this.HheaDescender = this.S16(hhea + 6);
				this.HheaLineGap = this.S16(hhea + 8);
				this.MaxAdvance = this.U16(hhea + 10);
				this.CaretRise = this.S16(hhea + 18);
				this.CaretRun = this.S16(hhea + 20);
				this.MetricCount = this.U16(hhea + 34);
				this.TypoAscender = this.HheaAscender;
				this.TypoDescender = this.HheaDescender;
				this.TypoLineGap = this.HheaLineGap;
				this.WinAscent = this.HheaAscender;
				this.WinDescent = -this.HheaDescender;
				this.StrikeoutSize = this.UnitsPerEm / 20;
				this.StrikeoutPosition = this.UnitsPerEm / 4;
				int os2 = this.Offset("OS/2");
				if (os2 >= 0)
				{
					int os2Version = this.U16(os2);
					this.AverageWidth = this.S16(os2 + 2);
					this.WeightClass = this.U16(os2 + 4);
					this.EmbeddingType = this.U16(os2 + 8);
					this.StrikeoutSize = this.S16(os2 + 26);
					this.StrikeoutPosition = this.S16(os2 + 28);
					this.Panose.FamilyType = this.Data[os2 + 32];
					this.Panose.SerifStyle = this.Data[os2 + 33];
					this.Panose.Weight = this.Data[os2 + 34];
					this.Panose.Proportion = this.Data[os2 + 35];
					this.Panose.Contrast = this.Data[os2 + 36];
					this.Panose.StrokeVariation = this.Data[os2 + 37];
					this.Panose.ArmStyle = this.Data[os2 + 38];
					this.Panose.Letterform = this.Data[os2 + 39];
					this.Panose.Midline = this.Data[os2 + 40];
					this.Panose.XHeight = this.Data[os2 + 41];
					this.Selection = this.U16(os2 + 62);
					this.FirstChar = this.U16(os2 + 64);
					this.LastChar = this.U16(os2 + 66);
					this.TypoAscender = this.S16(os2 + 68);
					this.TypoDescender = this.S16(os2 + 70);
					this.TypoLineGap = this.S16(os2 + 72);
					this.WinAscent = this.U16(os2 + 74);
					this.WinDescent = this.U16(os2 + 76);
					if (os2Version >= 2)
					{
						this.XHeight = this.S16(os2 + 86);
						this.CapHeight = this.S16(os2 + 88);
					}
				}
				int post = this.Offset("post");
				if (post >= 0)
				{
					this.ItalicAngle = this.S16(post + 4) + this.U16(post + 6) / 65536f;
					this.UnderlinePosition = this.S16(post + 8);
					this.UnderlineThickness = this.S16(post + 10);
					this.FixedPitch = this.U32(post + 12) != 0u;
				}
				if (this.AverageWidth == 0)
				{
					this.AverageWidth = this.Advance(this.GlyphOf('x'));
				}
				this.ReadCharacterMap();
				return true;
			}

			private void ReadCharacterMap()
			{
				int cmap = this.Offset("cmap");
				if (cmap < 0)
				{
					return;
				}
				int count = this.U16(cmap + 2);
				int unicode = -1;
				int symbol = -1;
				for (int i = 0; i < count; i++)
				{
					int record = cmap + 4 + 8 * i;
					int platform = this.U16(record);
					int encoding = this.U16(record + 2);
					int table = cmap + (int)this.U32(record + 4);
					int format = this.U16(table);
					if (platform == 3 && encoding == 10 && format == 12)
					{
						unicode = table;
					}
					else if (((platform == 3 && encoding == 1) || platform == 0) && format == 4 && unicode < 0)
					{
						unicode = table;
					}
					else if (platform == 3 && encoding == 0 && format == 4)
					{
						symbol = table;
					}
				}
				this.Symbolic = unicode < 0 && symbol >= 0;
				int selected = unicode >= 0 ? unicode : symbol;
				if (selected < 0)
				{
					return;
				}
				if (this.U16(selected) == 12)
				{
					int groups = (int)this.U32(selected + 12);
					for (int i = 0; i < groups; i++)
					{
						int group = selected + 16 + 12 * i;
						uint start = this.U32(group);
						uint end = this.U32(group + 4);
						uint glyph = this.U32(group + 8);
						for (uint code = start; code <= end && code <= 0xFFFFu; code++)
						{
							this.CharToGlyph[(int)code] = (int)(glyph + code - start);
						}
					}
					return;
				}
				int segments = this.U16(selected + 6) / 2;
				int ends = selected + 14;
				int starts = ends + 2 * segments + 2;
				int deltas = starts + 2 * segments;
				int ranges = deltas + 2 * segments;
				for (int i = 0; i < segments; i++)
				{
					int end = this.U16(ends + 2 * i);
					int start = this.U16(starts + 2 * i);
					int delta = this.S16(deltas + 2 * i);
					int range = this.U16(ranges + 2 * i);
					for (int code = start; code <= end && code != 0xFFFF; code++)
					{
						int glyph;
						if (range == 0)
						{
							glyph = (code + delta) & 0xFFFF;
						}
						else
						{
							int position = ranges + 2 * i + range + 2 * (code - start);
							glyph = this.U16(position);
							if (glyph != 0)
							{
								glyph = (glyph + delta) & 0xFFFF;
							}
						}
						this.CharToGlyph[code] = glyph;
					}
				}
			}

			internal byte PitchAndFamily()
			{
				int family;
				if (this.FixedPitch || this.Panose.Proportion == 9)
				{
					family = 0x30;
				}
				else if (this.Panose.FamilyType == 3)
				{
					family = 0x40;
				}
				else if (this.Panose.FamilyType == 4 || this.Panose.FamilyType == 5)
				{
					family = 0x50;
				}
				else if (this.Panose.SerifStyle >= 11 && this.Panose.SerifStyle <= 13)
				{
					family = 0x20;
				}
				else
				{
					family = 0x10;
				}
				return (byte)(family | 4 | 2 | (this.FixedPitch ? 0 : 1));
			}

			internal int GlyphOf(int code)
			{
				object glyph = this.CharToGlyph[code];
				if (glyph == null && this.Symbolic)
				{
					glyph = this.CharToGlyph[0xF000 | (code & 0xFF)];
				}
				return glyph == null ? 0 : (int)glyph;
			}

			internal int GlyphOfAnsi(int code)
			{
				if (this.Symbolic || code < 0x80 || code > 0xFF)
				{
					return this.GlyphOf(code);
				}
				return this.GlyphOf(Encoding.GetEncoding(1252).GetChars(new byte[] { (byte)code })[0]);
			}

			internal int Advance(int glyph)
			{
				int hmtx = this.Offset("hmtx");
				if (this.MetricCount == 0)
				{
					return 0;
				}
				if (glyph >= this.MetricCount)
				{
					glyph = this.MetricCount - 1;
				}
				return this.U16(hmtx + 4 * glyph);
			}

			internal void GlyphExtent(int glyph, out int xMin, out int xMax)
			{
				xMin = 0;
				xMax = this.Advance(glyph);
				int loca = this.Offset("loca");
				int glyf = this.Offset("glyf");
				if (loca < 0 || glyf < 0)
				{
					return;
				}
				int start = this.LongLoca ? (int)this.U32(loca + 4 * glyph) : this.U16(loca + 2 * glyph) * 2;
				int end = this.LongLoca ? (int)this.U32(loca + 4 * glyph + 4) : this.U16(loca + 2 * glyph + 2) * 2;
				if (end <= start)
				{
					xMax = 0;
					return;
				}
				xMin = this.S16(glyf + start + 2);
				xMax = this.S16(glyf + start + 6);
			}

			private int Offset(string tag)
			{
				int[] entry = this.Tables[tag] as int[];
				return entry == null ? -1 : entry[0];
			}

			private uint U32(int position)
			{
				return (uint)(this.Data[position] << 24 | this.Data[position + 1] << 16 | this.Data[position + 2] << 8 | this.Data[position + 3]);
			}

			private int U16(int position)
			{
				return this.Data[position] << 8 | this.Data[position + 1];
			}

			private int S16(int position)
			{
				return (short)this.U16(position);
			}
		}
	}
}
