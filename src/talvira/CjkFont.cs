/*
 * Represents one of a fixed set of predefined CJK fonts as a Type0 font whose glyphs go through a
 * CID-keyed descendant font. A static table of seven FontDefinition rows is built once. Initialize
 * picks one row by the integer value of the StandardCJKFontName and keeps a Clone() of it as
 * m_selFontDescr, which every metric, name and subtype method reads. When ApplyTo writes the font,
 * UpdateDescendantFont first builds the descendant CIDFontType0 dictionary into m_descendantFonts.
 * AddFontEntries then puts the name and that list into the font dictionary. Character widths are
 * approximated from the font size alone.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

namespace talvira
{
	/// <summary>
	/// Class that represents a predefined CJK font with CID-Keyed glyph mapping.
	/// </summary>
	internal class CjkFont: FontBase
	{
		/// <summary>
		/// CJK font name
		/// </summary>
		StandardCJKFontName m_cjkFontName;
		/// <summary>
		/// Known CJK fonts
		/// </summary>
		static FontDefinition[] KnownCJKFonts;

		/// <summary>
		/// Descendant fonts array
		/// </summary>
		ElementList m_descendantFonts;
		/// <summary>
		/// Selected font description
		/// </summary>
		FontDefinition m_selFontDescr;

		/// <summary>
		/// Gets CJK font name
		/// </summary>
		public StandardCJKFontName ResolveFontName()
		{
			return this.m_cjkFontName;
		}

		/// <summary>
		/// Gets the descendant font dictionary of the selected font description
		/// </summary>
		private ViewerLayout GetMetrics()
		{
			return this.m_selFontDescr.Metrics();
		}

		/// <summary>
		/// Determines whether is simplified chinese font
		/// </summary>
		private bool IsSimplifiedChinese()
		{
			// The check looks for a capital S anywhere in the enum member's name text;
			// IndexOf(string) is case-sensitive, so a lowercase s does not count.
			return this.m_cjkFontName.ToString().IndexOf("S") != -1;
		}

		/// <summary>
		/// Determines whether is traditional chinese font
		/// </summary>
		private bool IsTraditionalChinese()
		{
			// Same test for a capital T anywhere in the name text.
			return this.m_cjkFontName.ToString().IndexOf("T") != -1;
		}

		/// <summary>
		/// Each Get...Index method starts from its own base (0, 4, 8 and so on up to 24). It adds 1
		/// when the name contains S and 2 when it contains T, giving an offset of 0 to 3 within a
		/// block of four. HeiseiKakuGothicW5 contains neither letter, so its result is 0.
		/// </summary>
		private int GetHeiseiKakuGothicIndex()
		{
			int fontIdx = 0;
			if (this.IsSimplifiedChinese())
				fontIdx += 1;
			if (this.IsTraditionalChinese())
				fontIdx += 2;
			return fontIdx;
		}

		/// <summary>
		/// Same scheme from base 4; a name containing both letters would give 7.
		/// </summary>
		private int GetHeiseiMinchoIndex()
		{
			int fontIdx = 4;
			if (this.IsSimplifiedChinese())
				fontIdx += 1;
			if (this.IsTraditionalChinese())
				fontIdx += 2;
			return fontIdx;
		}

		private int GetHanyangGothicIndex()
		{
			int fontIdx = 8;
			if (this.IsSimplifiedChinese())
				fontIdx += 1;
			if (this.IsTraditionalChinese())
				fontIdx += 2;
			return fontIdx;
		}

		private int GetHanyangMyeongJoIndex()
		{
			int fontIdx = 12;
			if (this.IsSimplifiedChinese())
				fontIdx += 1;
			if (this.IsTraditionalChinese())
				fontIdx += 2;
			return fontIdx;
		}

		private int GetMonotypeHeiIndex()
		{
			int fontIdx = 16;
			if (this.IsSimplifiedChinese())
				fontIdx += 1;
			if (this.IsTraditionalChinese())
				fontIdx += 2;
			return fontIdx;
		}

		private int GetMonotypeSungIndex()
		{
			int fontIdx = 20;
			if (this.IsSimplifiedChinese())
				fontIdx += 1;
			if (this.IsTraditionalChinese())
				fontIdx += 2;
			return fontIdx;
		}

		/// <summary>
		/// Highest base, so the largest result any of these methods can return is 27.
		/// </summary>
		private int GetSinoTypeSongIndex()
		{
			int fontIdx = 24;
			if (this.IsSimplifiedChinese())
				fontIdx += 1;
			if (this.IsTraditionalChinese())
				fontIdx += 2;
			return fontIdx;
		}

		/// <summary>
		/// Gets the index in the KnownCJKFonts array
		/// </summary>
		private int GetFontIndex()
		{
			// -1 remains the result for any name that no case below matches.
			int fontIdx = -1;
			switch (this.ResolveFontName())
			{
				case StandardCJKFontName.HeiseiKakuGothicW5:
					fontIdx = this.GetHeiseiKakuGothicIndex();
					break;
				case StandardCJKFontName.HeiseiMinchoW3:
					fontIdx = this.GetHeiseiMinchoIndex();
					break;
				case StandardCJKFontName.HanyangSystemsGothicMedium:
					fontIdx = this.GetHanyangGothicIndex();
					break;
				case StandardCJKFontName.HanyangSystemsShinMyeongJoMedium:
					fontIdx = this.GetHanyangMyeongJoIndex();
					break;
				case StandardCJKFontName.MonotypeHeiMedium:
					fontIdx = this.GetMonotypeHeiIndex();
					break;
				case StandardCJKFontName.MonotypeSungLight:
					fontIdx = this.GetMonotypeSungIndex();
					break;
				case StandardCJKFontName.SinoTypeSongLight:
					fontIdx = this.GetSinoTypeSongIndex();
					break;
				default:
					break;
			}
			return fontIdx;
		}

		/// <summary>
		/// Gets the font CJKName
		/// </summary>
		private string GetFontName()
		{
			return this.m_selFontDescr.Name();
		}

		/// <summary>
		/// Gets the descendant fonts
		/// </summary>
		private ElementList GetDescendantFonts()
		{
			return this.m_descendantFonts;
		}

		public override string GetFamilyName()
		{
			// The family name is the enum member's own text, not the Name() of the selected
			// definition.
			return ConversionHelper.EnumToString(this.ResolveFontName());
		}

		/// <summary>
		/// Gets string that identifies the encoding used with the font.
		/// </summary>
		public override string Subtype()
		{
			// IsSameFont and SetDescendantFont both depend on this value, which comes from the
			// title of the selected definition's metrics.
			return this.m_selFontDescr.Metrics().Title();
		}

		/// <summary>
		/// Apply dictionary values.
		/// </summary>
		protected override void AddFontEntries()
		{
			// SetDescendantFonts throws while m_descendantFonts is still null, and only
			// SetDescendantFont assigns it, so UpdateDescendantFont must have run before this
			// point.
			base.AddFontEntries();
			this.SetFontName(this.GetFontName());
			this.SetDescendantFonts(this.GetDescendantFonts());
		}

		/// <summary>
		/// Writes the font
		/// </summary>
		public override void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null)
				throw new Exception("Dictionary object may not be null.");

			// Must come before base.ApplyTo: it rebuilds m_descendantFonts from the selected
			// definition on every write.
			this.UpdateDescendantFont();
			
			base.ApplyTo(writer);
		}

		public override bool IsSameFont(FontBase A_0)
		{
			if (A_0 == null)
			{
				return false;
			}
        
			// Any FontBase, not only a CjkFont, matches when its Subtype string is equal.
			return this.Subtype() == A_0.Subtype();
		}

		/// <summary>
		/// Gets font ascent
		/// </summary>
		protected internal override float Ascent()
		{
			// Metric values are thousandths of the font size. For example, a Columns() of 880 at
			// size 12 gives 880 * 0.001 * 12 = 10.56.
			return this.GetMetrics().Columns() * 0.001f * this.FontSize();
		}

		/// <summary>
		/// Gets font descent
		/// </summary>
		protected internal override float Descent()
		{
			// Same scaling applied to Rotation(); a negative value yields a negative descent.
			return this.GetMetrics().Rotation() * 0.001f * this.FontSize();
		}

		/// <summary>
		/// Gets font height
		/// </summary>
		protected internal override float CapHeight()
		{
			return 0f;
		}

		/// <summary>
		/// Gets character width
		/// </summary>
		public override float GetCharWidth(char A_0)
		{
			// There is no per-glyph lookup. At size 10, 'A' gets 5, and any character from 256
			// upward gets 10.
			if (A_0 < 256)
				return 0.5f * this.FontSize();
			else
				return this.FontSize();
		}

		/// <summary>
		/// Gets line height
		/// </summary>
		public override float LineHeight()
		{
			return this.FontSize();
		}

		/// <summary>
		/// Gets font widths.
		/// </summary>
		public override int[] Widths()
		{
			return new int[0];
		}

		/// <summary>
		/// Creates a copy of the font for a document.
		/// </summary>
		public override ActionSet CreateFont(Document2 A_0)
		{
			// The document argument is not used, so the result is the same as calling BuildFont.
			return BuildFont();
		}

		/// <summary>
		/// Make copy of the font.
		/// </summary>
		public override ActionSet BuildFont()
		{
			// The constructor runs Initialize again, so the copy takes its own Clone() of the
			// table row; apart from the name, only the font size is carried over.
			CjkFont font = new CjkFont(this.ResolveFontName());
			font.SetFontSize(this.FontSize());
			return font;
		}

		/// <summary>
		/// Leaves m_selFontDescr null, so Initialize must run before any metric, name or write
		/// method; otherwise they throw NullReferenceException.
		/// </summary>
		public CjkFont()
		{
		}

		public CjkFont(StandardCJKFontName fontName): this()
		{
			this.m_cjkFontName = fontName;
			this.Initialize();
		}

		static CjkFont()
		{
			// A static constructor runs once, before the type is first used, so every instance
			// reads the same table.
			KnownCJKFonts = CreateKnownFonts();
		}

		internal void Initialize()
		{
			this.SetFontType(talvira.FontType.Type0);
			this.SetEncoding(FontEncoding.Unknown);

			// The enum's integer value is the array index, so the enum order must match the table
			// order, and a value outside 0 to 6 throws IndexOutOfRangeException. If Clone returns
			// anything other than a FontDefinition, the as cast yields null.
			this.m_selFontDescr = KnownCJKFonts[(int)this.m_cjkFontName].Clone() as FontDefinition;
		}

		private static FontDefinition[] CreateKnownFonts()
		{
			// Each of these four entries is shared by the rows of one script: the two Japanese
			// rows, the two Korean rows, the two CNS rows and the single GB row.
			PreferenceEntry japan = new PreferenceEntry("Adobe", "Japan1", 2);
			PreferenceEntry korea = new PreferenceEntry("Adobe", "Korea1", 1);
			PreferenceEntry taiwan = new PreferenceEntry("Adobe", "CNS1", 0);
			PreferenceEntry china = new PreferenceEntry("Adobe", "GB1", 2);

			// Row order is the lookup order used by Initialize: HeiseiKakuGo-W5, HeiseiMin-W3, the
			// two HY fonts, MHei-Medium, MSung-Light, then STSong-Light.
			FontDefinition[] fonts = new FontDefinition[]
			{
				new FontDefinition("UniJIS-UCS2-H", ElementList.Parse("1 95 500 231 632 500"), new TextEntry("0801020b0600000000000000"), japan,
					new ViewerLayout("HeiseiKakuGo-W5", 4, new Rectangle(-92, -250, 1102, 1172), new int[] { 0, 752, -221, 0, 737, 0, 114, 114, 500, 1000, 1000 })),
				new FontDefinition("UniJIS-UCS2-H", ElementList.Parse("1 95 500 231 632 500"), new TextEntry("010502020400000000000000"), japan,
					new ViewerLayout("HeiseiMin-W3", 6, new Rectangle(-123, -257, 1124, 1167), new int[] { 0, 723, -241, 0, 709, 0, 69, 69, 500, 1000, 1000 })),
				new FontDefinition("UniKS-UCS2-H", ElementList.Parse("1 95 500"), new TextEntry(), korea,
					new ViewerLayout("HYGoThic-Medium", 4, new Rectangle(-6, -145, 1009, 1025), new int[] { 0, 880, -120, 0, 880, 0, 93, 93, 500, 1000, 1000 })),
				new FontDefinition("UniKS-UCS2-H", ElementList.Parse("1 95 500"), new TextEntry(), korea,
					new ViewerLayout("HYSMyeongJo-Medium", 6, new Rectangle(0, -148, 1001, 1028), new int[] { 0, 880, -120, 0, 880, 0, 91, 91, 500, 1000, 1000 })),
				new FontDefinition("UniCNS-UCS2-H", ElementList.Parse("1 95 500"), new TextEntry(), taiwan,
					new ViewerLayout("MHei-Medium", 4, new Rectangle(-45, -250, 1060, 1137), new int[] { 0, 880, -120, 0, 880, 0, 93, 93, 500, 1000, 1000 })),
				new FontDefinition("UniCNS-UCS2-H", ElementList.Parse("1 95 500"), new TextEntry(), taiwan,
					new ViewerLayout("MSung-Light", 6, new Rectangle(-160, -249, 1175, 1137), new int[] { 0, 880, -120, 0, 880, 0, 93, 93, 500, 1000, 1000 })),
				new FontDefinition("UniGB-UCS2-H", ElementList.Parse("1 95 500"), new TextEntry(), china,
					new ViewerLayout("STSong-Light", 6, new Rectangle(-25, -254, 1025, 1134), new int[] { 0, 880, -120, 0, 880, 0, 93, 93, 500, 1000, 1000 }))
			};

			return fonts;
		}

		/// <summary>
		/// Updates the descendant font from the selected font description
		/// </summary>
		private void UpdateDescendantFont()
		{
			// The descendant dictionary is built first; afterwards the selected definition's
			// widths are handed to the metrics through Destination.
			this.SetDescendantFont(this.GetMetrics());
			this.GetMetrics().Destination(this.m_selFontDescr.Widths());
		}

		/// <summary>
		/// Sets descendant font dictionary
		/// </summary>
		private void SetDescendantFont(ViewerLayout A_0)
		{
			if (A_0 == null)
				throw new Exception("Null descendant font dictionary.");

			// Assembles the descendant dictionary from the CIDFontType0 format, the subtype, the
			// metrics, a system entry, the value 1000 and the definition's encoding.
			PreferencesDictionary dict = new PreferencesDictionary();

			dict.set_Format(CIDFontType.CIDFontType0);
			dict.GetInteger(this.Subtype());
			dict.set_Printing(A_0);
			// A fresh PreferenceEntry is filled from the three values of the definition's Owner()
			// rather than passing Owner() itself.
			PreferenceEntry system = new PreferenceEntry();

			system.set_Name(this.m_selFontDescr.Owner().get_Name());
			system.set_Value(this.m_selFontDescr.Owner().get_Value());
			system.set_Index(this.m_selFontDescr.Owner().MarkModified());
			dict.set_Navigation(system);

			dict.set_Copies(1000);

			dict.set_Duplex(this.m_selFontDescr.Encoding());

			ReportDocument cidMap = new ReportDocument();

			cidMap.Title(this.Subtype());
			// The dictionary is wrapped and becomes the only item of a new list, which replaces
			// any list left from an earlier call.
			ElementList cidStream = new ElementList();
			Wrapper cidsb = new Wrapper(dict);
			cidStream.AppendItem(cidsb);
			this.m_descendantFonts = cidStream;
			cidMap.Owner(cidStream);
			cidMap.Subject(this.m_selFontDescr.Name());
			cidMap.Title(this.Subtype());
		}

		/// <summary>
		/// Sets font descriptor by name
		/// </summary>
		private void SetFontName(string A_0)
		{
			// The name is wrapped in a ViewerPreference and stored under the "Encoding" key of
			// this font dictionary.
			ViewerPreference descriptor = new ViewerPreference(A_0);
			this.Put("Encoding", descriptor);
		}

		/// <summary>
		/// Sets descendant font descriptor
		/// </summary>
		private void SetDescendantFonts(ElementList A_0)
		{
			if (A_0 == null)
				throw new Exception("Missing descendant font descriptor object.");
			
			this.Put("DescendantFonts", A_0);
		}
	}
}
