// Stand-in for the gdi32 font structures: OUTLINETEXTMETRICA (FontFileInfo) with its TEXTMETRICA (FontTableSet) and
// ABC (GlyphAbcWidths), as GdiNative.GetOutlineTextMetrics and GetCharABCWidths fill them; its PANOSE (FontVersion),
// RECT and POINT are the ones of RecordSource (src/GalmeNix.HtmlConverter/Src/RendererProtocol.cs).
// The ValueNN/FieldNN members follow the structure order; the named members are the same fields.
using System.Runtime.InteropServices;

namespace talvira
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct FontFileInfo
	{
		public uint Value00;
		public FontTableSet Tables;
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
		/// <summary>
		/// Value28 to Value31 are the four name fields, which gdi32 declares as pointer-sized and
		/// fills with byte offsets from the start of the structure; here they are 32-bit uint.
		/// </summary>
		public uint Value28;
		public uint Value29;
		public uint Value30;
		public uint Value31;

		public uint Size { get { return this.Value00; } set { this.Value00 = value; } }
		public FontTableSet TextMetrics { get { return this.Tables; } set { this.Tables = value; } }
		public FontVersion Panose { get { return this.Value03; } set { this.Value03 = value; } }
		public uint Selection { get { return this.Value04; } set { this.Value04 = value; } }
		public uint EmbeddingType { get { return this.Value05; } set { this.Value05 = value; } }
		public int SlopeRise { get { return this.Value06; } set { this.Value06 = value; } }
		public int SlopeRun { get { return this.Value07; } set { this.Value07 = value; } }
		public int ItalicAngle { get { return this.Value08; } set { this.Value08 = value; } }
		public uint EmSquare { get { return this.Value09; } set { this.Value09 = value; } }
		public int Ascent { get { return this.Value10; } set { this.Value10 = value; } }
		public int Descent { get { return this.Value11; } set { this.Value11 = value; } }
		public uint LineGap { get { return this.Value12; } set { this.Value12 = value; } }
		public uint CapEmHeight { get { return this.Value13; } set { this.Value13 = value; } }
		public uint XHeight { get { return this.Value14; } set { this.Value14 = value; } }
		public RecordSource.Box FontBox { get { return this.Value15; } set { this.Value15 = value; } }
		public int MacAscent { get { return this.Value16; } set { this.Value16 = value; } }
		public int MacDescent { get { return this.Value17; } set { this.Value17 = value; } }
		public uint MacLineGap { get { return this.Value18; } set { this.Value18 = value; } }
		public uint StrikeoutSize { get { return this.Value24; } set { this.Value24 = value; } }
		public int StrikeoutPosition { get { return this.Value25; } set { this.Value25 = value; } }
		public int UnderscoreSize { get { return this.Value26; } set { this.Value26 = value; } }
		public int UnderscorePosition { get { return this.Value27; } set { this.Value27 = value; } }
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct FontTableSet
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
		public byte Field11;
		public byte Field12;
		public byte Field13;
		public byte Field14;
		public byte Field15;
		public byte Field16;
		public byte Field17;
		public byte Field18;
		public byte Field19;

		public int Height { get { return this.Field00; } set { this.Field00 = value; } }
		public int Ascent { get { return this.Field01; } set { this.Field01 = value; } }
		public int Descent { get { return this.Field02; } set { this.Field02 = value; } }
		public int InternalLeading { get { return this.Field03; } set { this.Field03 = value; } }
		public int ExternalLeading { get { return this.Field04; } set { this.Field04 = value; } }
		public int AveCharWidth { get { return this.Field05; } set { this.Field05 = value; } }
		public int MaxCharWidth { get { return this.Field06; } set { this.Field06 = value; } }
		public int Weight { get { return this.Field07; } set { this.Field07 = value; } }
		public byte FirstChar { get { return this.Field11; } set { this.Field11 = value; } }
		public byte LastChar { get { return this.Field12; } set { this.Field12 = value; } }
		public byte DefaultChar { get { return this.Field13; } set { this.Field13 = value; } }
		public byte BreakChar { get { return this.Field14; } set { this.Field14 = value; } }
		public byte Italic { get { return this.Field15; } set { this.Field15 = value; } }
		public byte PitchAndFamily { get { return this.Field18; } set { this.Field18 = value; } }
		public byte CharSet { get { return this.Field19; } set { this.Field19 = value; } }
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct GlyphAbcWidths
	{
		public int A;
		public uint B;
		public int C;
	}
}
