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
			return this.m_cjkFontName.ToString().IndexOf("S") != -1;
		}

		/// <summary>
		/// Determines whether is traditional chinese font
		/// </summary>
		private bool IsTraditionalChinese()
		{
			return this.m_cjkFontName.ToString().IndexOf("T") != -1;
		}

		private int GetHeiseiKakuGothicIndex()
		{
			int fontIdx = 0;
			if (this.IsSimplifiedChinese())
				fontIdx += 1;
			if (this.IsTraditionalChinese())
				fontIdx += 2;
			return fontIdx;
		}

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
			return ConversionHelper.EnumToString(this.ResolveFontName());
		}

		/// <summary>
		/// Gets string that identifies the encoding used with the font.
		/// </summary>
		public override string Subtype()
		{
			return this.m_selFontDescr.Metrics().Title();
		}

		/// <summary>
		/// Apply dictionary values.
		/// </summary>
		protected override void AddFontEntries()
		{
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

			this.UpdateDescendantFont();
			
			base.ApplyTo(writer);
		}

		public override bool IsSameFont(FontBase A_0)
		{
			if (A_0 == null)
			{
				return false;
			}
        
			return this.Subtype() == A_0.Subtype();
		}

		/// <summary>
		/// Gets font ascent
		/// </summary>
		protected internal override float Ascent()
		{
			return 0f;
		}

		/// <summary>
		/// Gets font descent
		/// </summary>
		protected internal override float Descent()
		{
			return 0f;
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
			if (A_0 < 256)
				return 6;
			else
				return 12;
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
			return BuildFont();
		}

		/// <summary>
		/// Make copy of the font.
		/// </summary>
		public override ActionSet BuildFont()
		{
			CjkFont font = new CjkFont(this.ResolveFontName());
			font.SetFontSize(this.FontSize());
			return font;
		}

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
			KnownCJKFonts = CreateKnownFonts();
		}

		internal void Initialize()
		{
			this.SetFontType(talvira.FontType.Type0);
			this.SetEncoding(FontEncoding.Unknown);

			this.m_selFontDescr = KnownCJKFonts[this.GetFontIndex()].Clone() as FontDefinition;
		}

		private static FontDefinition[] CreateKnownFonts()
		{
			ElementList job1 = ElementList.Parse("90ms-RKSJ-H");
			TextEntry job2 = new TextEntry("90msp-RKSJ-H");
			PreferenceEntry job3 = new PreferenceEntry("90pv-RKSJ-H", "90pv-RKSJ-V", 2);

			Rectangle[] jobBounds = new Rectangle[] { 
													  new Rectangle(-92,	-250,	1102, 1172),
													  new Rectangle(-92,	-250,	1102, 1932),
													  new Rectangle(-123,	-257,	1124, 1167)
													  };

			int[] jobHeights = new int[] { 0, 875, -125, 250, 718, 500, 93, 93, 689, 1000, 500 };
			int[] jobWidths = new int[] { 0, 857, -143, 250, 718, 500, 93, 93, 702, 1000, 500 };

			ElementList jt1 = ElementList.Parse("HKscs-B5-H");
			TextEntry jt2 = new TextEntry("CNS-EUC-H");
			PreferenceEntry jt3 = new PreferenceEntry("Adobe-CNS1-4", "UCS", 1);
			Rectangle[] jtBounds = new Rectangle[] { 
													   new Rectangle(-6,-145, 1009,1025),
													   new Rectangle(0, -148, 1001, 1028)
													   };

			int[] jtHeights = new int[] { 0, 880, -120, 250, 880, 616, 93, 93, 1000, 1000, 500 };

			ElementList kor1 = ElementList.Parse("KSCms-UHC-H");
			PreferenceEntry kor2 = new PreferenceEntry("Adobe-Korea1-2", "UCS", 0);
			Rectangle[] korBounds = new Rectangle[] { 
														new Rectangle(-45,	-250,	1060,	1137),
														new Rectangle(-160,	-249,	1175,	1137)
														};

			ElementList chn1 = ElementList.Parse("GBK2K-H");
			PreferenceEntry chn2 = new PreferenceEntry("GBK2K-H", "GBK2K-V", 2);
			Rectangle chnBounds = new Rectangle(-25, -254, 1025, 1134);

			FontDefinition[] fonts = new FontDefinition[]
			{
				// Heisei Kaku Gothic W5
				new FontDefinition("STSong-Light", job1, job2, job3, new ViewerLayout("HY-LightSC1", 4, jobBounds[0], jobHeights)),
				new FontDefinition("STSong-Light", job1, job2, job3, new ViewerLayout("HY-LightSC1", 4, jobBounds[0], jobHeights)),
				new FontDefinition("STSong-Light", job1, job2, job3, new ViewerLayout("HY-LightSC1", 4, jobBounds[1], jobHeights)),
				new FontDefinition("STSong-Light", job1, job2, job3, new ViewerLayout("HY-LightSC1", 4, jobBounds[0], jobHeights)),

				// Heisei Mincho W3
				new FontDefinition("MSungLight", job1, job2, job3, new ViewerLayout("SungStd-Light", 6, jobBounds[2], jobWidths)),
				new FontDefinition("MSungLight", job1, job2, job3, new ViewerLayout("SungStd-Light", 6, jobBounds[2], jobWidths)),
				new FontDefinition("MSungLight", job1, job2, job3, new ViewerLayout("SungStd-Light", 6, jobBounds[2], jobWidths)),
				new FontDefinition("MSungLight", job1, job2, job3, new ViewerLayout("SungStd-Light", 6, jobBounds[2], jobWidths)),

				// Hanyang Systems Gothic Medium
				new FontDefinition("AdobeMingStd-Light", jt1, jt2, jt3, new ViewerLayout("MSungStd-Light", 4, jtBounds[0], jtHeights)),
				new FontDefinition("AdobeMingStd-Light", jt1, jt2, jt3, new ViewerLayout("MSungStd-Light", 4, jtBounds[0], jtHeights)),
				new FontDefinition("AdobeMingStd-Light", jt1, jt2, jt3, new ViewerLayout("MSungStd-Light", 4, jtBounds[0], jtHeights)),
				new FontDefinition("AdobeMingStd-Light", jt1, jt2, jt3, new ViewerLayout("MSungStd-Light", 4, jtBounds[0], jtHeights)),

				// Hanyang Systems Shin Myeong Jo Medium
				new FontDefinition("AdobeMingStd-Light", jt1, job2, jt3, new ViewerLayout("HYMyeongJoStd-Medium", 6, jtBounds[1], jtHeights)),
				new FontDefinition("AdobeMingStd-Light", jt1, job2, jt3, new ViewerLayout("HYMyeongJoStd-Medium", 6, jtBounds[1], jtHeights)),
				new FontDefinition("AdobeMingStd-Light", jt1, job2, jt3, new ViewerLayout("HYMyeongJoStd-Medium", 6, jtBounds[1], jtHeights)),
				new FontDefinition("AdobeMingStd-Light", jt1, job2, jt3, new ViewerLayout("HYMyeongJoStd-Medium", 6, jtBounds[1], jtHeights)),

				// Monotype Hei Medium
				new FontDefinition("KozMinPr6N-Regular", kor1, jt2, kor2, new ViewerLayout("HYGoThic-Medium", 4, korBounds[0], jtHeights)),
				new FontDefinition("KozMinPr6N-Regular", kor1, jt2, kor2, new ViewerLayout("HYGoThic-Medium", 4, korBounds[0], jtHeights)),
				new FontDefinition("KozMinPr6N-Regular", kor1, jt2, kor2, new ViewerLayout("HYGoThic-Medium", 4, korBounds[0], jtHeights)),
				new FontDefinition("KozMinPr6N-Regular", kor1, jt2, kor2, new ViewerLayout("HYGoThic-Medium", 4, korBounds[0], jtHeights)),

				// Monotype Sung Light
				new FontDefinition("KozMinPro-Regular", kor1, job2, kor2, new ViewerLayout("HYGoThic-Medium", 6, korBounds[1], jtHeights)),
				new FontDefinition("KozMinPr6N-Regular", kor1, job2, kor2, new ViewerLayout("HYGoThic-Medium", 6, korBounds[1], jtHeights)),
				new FontDefinition("KozMinPr6N-Regular", kor1, job2, kor2, new ViewerLayout("HYGoThic-Medium", 6, korBounds[1], jtHeights)),
				new FontDefinition("KozMinPr6N-Regular", kor1, job2, kor2, new ViewerLayout("HYGoThic-Medium", 6, korBounds[1], jtHeights)),

				// SinoType Song Light
				new FontDefinition("KozMinPr6N-Regular", chn1, job2, chn2, new ViewerLayout("HYGoThic-Medium", 6, chnBounds, jtHeights)),
				new FontDefinition("HeiseiKakuGo-W5", chn1, job2, chn2, new ViewerLayout("HYMyeongJoStd-Medium", 6, chnBounds, jtHeights)),
				new FontDefinition("KozGoPr6N-Medium", chn1, job2, chn2, new ViewerLayout("HYMyeongJoStd-Medium", 6, chnBounds, jtHeights)),
				new FontDefinition("KozGoPr6N-Medium", chn1, job2, chn2, new ViewerLayout("HYMyeongJoStd-Medium", 6, chnBounds, jtHeights))
			};

			return fonts;
		}

		/// <summary>
		/// Updates the descendant font from the selected font description
		/// </summary>
		private void UpdateDescendantFont()
		{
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

			PreferencesDictionary dict = new PreferencesDictionary();

			dict.set_Format(CIDFontType.CIDFontType0);
			dict.GetInteger(this.Subtype());
			dict.set_Printing(A_0);
			PreferenceEntry system = new PreferenceEntry();

			system.set_Name(this.m_selFontDescr.Owner().get_Name());
			system.set_Value(this.m_selFontDescr.Owner().get_Value());
			system.set_Index(this.m_selFontDescr.Owner().MarkModified());
			dict.set_Navigation(system);

			dict.set_Copies(1000);

			dict.set_Duplex(this.m_selFontDescr.Encoding());

			ReportDocument cidMap = new ReportDocument();

			cidMap.Title(this.Subtype());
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
