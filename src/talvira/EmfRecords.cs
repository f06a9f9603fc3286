/*
 * Fixed-layout mirrors of EMF record bodies that let a reader walk record bytes into named fields.
 * With sequential layout, declared order and field types fix every offset, so reordering or
 * retyping one field moves all fields after it. Array fields hold variable-length data whose
 * length is the count read just before them. Alias properties give an existing field a second name
 * without changing the layout.
 */
using System;
using System.Runtime.InteropServices;

// Bodies of the EMF records (MS-EMF 2.3) after the 8-byte record header (type, size), as GDI+ enumerates them.
// Structures read field by field (PathRenderer.WriteStructure) keep their fields in record order, the point count
// as the only uint field; other names for the same field are properties.
namespace talvira
{
	// EMR_SETTEXTCOLOR, EMR_SETBKCOLOR
	[StructLayout(LayoutKind.Sequential)]
	internal struct ColorRecord
	{
		public int ᜀ;
	}

	// EMR_SETARCDIRECTION
	[StructLayout(LayoutKind.Sequential)]
	internal struct ClipHeader
	{
		/// <summary>
		/// Takes the ArcDirection values: 1 counterclockwise, 2 clockwise.
		/// </summary>
		public int Direction;
	}

	// EMR_SETMITERLIMIT
	[StructLayout(LayoutKind.Sequential)]
	internal struct MiterLimitData
	{
		public float Limit;
	}

	// EMR_SETWINDOWEXTEX, EMR_SETVIEWPORTEXTEX, EMR_SETWINDOWORGEX
	[StructLayout(LayoutKind.Sequential)]
	internal struct SizeRecord
	{
		public PointData Size;

		/// <summary>
		/// Origin reads the same field as Size, so one struct serves both the extent and the origin
		/// records.
		/// </summary>
		public PointData Origin { get { return this.Size; } }
	}

	// EMR_SETVIEWPORTORGEX
	[StructLayout(LayoutKind.Sequential)]
	internal struct PointRecord
	{
		public NativePoint Point;
	}

	// EMR_MOVETOEX, EMR_LINETO
	[StructLayout(LayoutKind.Sequential)]
	internal struct PointHolder
	{
		public NativePoint Point;
	}

	// EMR_OFFSETCLIPRGN
	[StructLayout(LayoutKind.Sequential)]
	internal struct ViewportData
	{
		public NativePoint Point;
	}

	// EMR_SCALEVIEWPORTEXTEX, EMR_SCALEWINDOWEXTEX
	[StructLayout(LayoutKind.Sequential)]
	internal struct ScaleRecord
	{
		/// <summary>
		/// Each axis scales as new extent = old extent * numerator / denominator, so an extent of
		/// 1000 with 3 and 2 becomes 1500.
		/// </summary>
		public int XNumerator;
		public int XDenominator;
		public int YNumerator;
		public int YDenominator;
	}

	// EMR_MODIFYWORLDTRANSFORM
	[StructLayout(LayoutKind.Sequential)]
	internal struct TransformData
	{
		public ElementState Transform;
		/// <summary>
		/// ModifyWorldTransform mode: 1 resets to identity, 2 multiplies Transform on the left of
		/// the current transform, 3 on the right.
		/// </summary>
		public uint Mode;
	}

	// LOGBRUSH32
	[StructLayout(LayoutKind.Sequential)]
	internal struct LogBrushData
	{
		public BrushStyle Style;
		public int Color;
		/// <summary>
		/// Hatch is meaningful only when Style is Hatched.
		/// </summary>
		public int Hatch;
	}

	// EMR_CREATEBRUSHINDIRECT
	[StructLayout(LayoutKind.Sequential)]
	internal struct BrushData
	{
		/// <summary>
		/// Slot in the metafile's object table; later select and delete records name the brush by
		/// this index.
		/// </summary>
		public int Index;
		public LogBrushData LogBrush;
	}

	// EMR_EXTCREATEPEN
	[StructLayout(LayoutKind.Sequential)]
	internal struct PenData
	{
		public int Index;
		/// <summary>
		/// Bitmap offsets count from the start of the whole record, including the 8-byte header
		/// read before this body, so an offset of 60 is byte 52 of the body.
		/// </summary>
		public int BitmapInfoOffset;
		public int BitmapInfoSize;
		public int BitsOffset;
		public int BitsSize;
		/// <summary>
		/// Combines a dash style in the low four bits (DashStyleKind), an end cap (PenEndKind) and
		/// a join (PenStyleKind). For example, 0x1201 is Dash with a Flat cap and a Bevel join.
		/// Round is 0 in both, so mask and compare rather than test bits.
		/// </summary>
		public int Style;
		public int Width;
		public int BrushStyle;
		public int Color;
		public int Hatch;
		/// <summary>
		/// StyleEntries holds EntryCount dash and gap lengths, read after this count.
		/// </summary>
		public uint EntryCount;
		public int[] StyleEntries;
	}

	// EMR_EXTCREATEFONTINDIRECTW (ihFont, LOGFONTW; the rest of the record is not read)
	[StructLayout(LayoutKind.Sequential)]
	internal struct FontRecord
	{
		public int ᜀ;
		public ViewerSettings ᜁ;
	}

	// EMR_ELLIPSE, EMR_RECTANGLE
	[StructLayout(LayoutKind.Sequential)]
	internal struct EllipseRecord
	{
		public BoundingBox Bounds;

		public BoundingBox ᜀ { get { return this.Bounds; } }
	}

	// EMR_ROUNDRECT (rclBox, szlCorner)
	[StructLayout(LayoutKind.Sequential)]
	internal struct RoundedShape
	{
		public RectangleConverter ᜀ;
		public BezierPoints ᜁ;
	}

	// EMR_CHORD, EMR_PIE (rclBox, ptlStart, ptlEnd)
	[StructLayout(LayoutKind.Sequential)]
	internal struct ArcShape
	{
		public RectangleConverter ᜀ;
		public NativePoint ᜁ;
		public NativePoint ᜂ;
	}

	// EMR_ARC, EMR_ARCTO
	[StructLayout(LayoutKind.Sequential)]
	internal struct PathRecord
	{
		/// <summary>
		/// The arc lies on the ellipse inscribed in Bounds. It runs from the ray through Start to
		/// the ray through End, both drawn from the ellipse's centre, in the current arc direction.
		/// </summary>
		public BoundingBox Bounds;
		public BezierPoints Start;
		public BezierPoints End;
	}

	// EMR_ANGLEARC (ptlCenter, nRadius, eStartAngle, eSweepAngle)
	[StructLayout(LayoutKind.Sequential)]
	internal struct ArcRecord
	{
		public BezierPoints ᜀ;
		public int ᜁ;
		public float ᜂ;
		public float ᜃ;
	}

	// EMR_FILLPATH, EMR_STROKEPATH, EMR_STROKEANDFILLPATH
	[StructLayout(LayoutKind.Sequential)]
	internal struct FigureRecord
	{
		/// <summary>
		/// Bounds only: the path being filled or stroked was built by earlier path records.
		/// </summary>
		public BoundingBox Bounds;
	}

	// EMR_EXCLUDECLIPRECT, EMR_INTERSECTCLIPRECT
	[StructLayout(LayoutKind.Sequential)]
	internal struct ClipData
	{
		public RectangleConverter Bounds;
	}

	// EMR_SETPIXELV
	[StructLayout(LayoutKind.Sequential)]
	internal struct CurveData
	{
		public NativePoint Position;
		/// <summary>
		/// COLORREF with red in the low byte, so 0x0000FF is pure red and 0xFF0000 pure blue.
		/// </summary>
		public int ColorRef;
	}

	// EMR_POLYBEZIER, EMR_POLYGON, EMR_POLYLINE, EMR_POLYBEZIERTO
	[StructLayout(LayoutKind.Sequential)]
	internal struct GlyphCurve
	{
		public BoundingBox ᜀ;
		public uint ᜁ;
		public NativePoint[] ᜂ;

		/// <summary>
		/// For EMR_POLYBEZIER, Count is 3n + 1, a start point plus three per curve, so 7 points
		/// make two curves. EMR_POLYBEZIERTO has 3n and starts at the current position.
		/// </summary>
		public uint Count { get { return this.ᜁ; } }
		public NativePoint[] Points { get { return this.ᜂ; } }
	}

	// EMR_POLYLINETO
	[StructLayout(LayoutKind.Sequential)]
	internal struct ShapeData
	{
		public BoundingBox Bounds;
		/// <summary>
		/// Lines run from the current position through each point, and the current position then
		/// moves to the last point.
		/// </summary>
		public uint Count;
		public NativePoint[] Points;
	}

	// EMR_POLYLINE16, EMR_POLYBEZIER16, EMR_POLYBEZIERTO16
	[StructLayout(LayoutKind.Sequential)]
	internal struct BezierRecord
	{
		public BoundingBox ᜀ;
		/// <summary>
		/// POINTS are 16-bit, so coordinates stay within -32768 to 32767 and each point takes 4
		/// bytes rather than 8.
		/// </summary>
		public uint Count;
		public IntPoint[] ᜂ;

		public IntPoint[] Points { get { return this.ᜂ; } }
	}

	// EMR_POLYGON16, EMR_POLYLINETO16
	[StructLayout(LayoutKind.Sequential)]
	internal struct PolygonRecord
	{
		public BoundingBox Bounds;
		/// <summary>
		/// EMR_POLYGON16 closes the outline back to its first point; EMR_POLYLINETO16 starts at the
		/// current position.
		/// </summary>
		public uint Count;
		public IntPoint[] Points;
	}

	// EMRTEXT (ptlReference, nChars, offString, fOptions, rcl, offDx)
	[StructLayout(LayoutKind.Sequential)]
	internal struct TextRun
	{
		public BezierPoints ᜀ;
		public int ᜁ;
		public int ᜂ;
		public int ᜃ;
		public BoundingBox ᜄ;
		public int ᜅ;

		/// <summary>
		/// The string and spacing offsets count from the start of the enclosing EMR_EXTTEXTOUT
		/// record, not from this structure. In EMR_EXTTEXTOUTW each character takes two bytes, so 5
		/// characters take 10.
		/// </summary>
		public int CharCount { get { return this.ᜁ; } }
		public int StringOffset { get { return this.ᜂ; } }
		public int Options { get { return this.ᜃ; } }
	}

	// EMR_EXTTEXTOUTA, EMR_EXTTEXTOUTW (rclBounds, iGraphicsMode, exScale, eyScale, emrtext)
	[StructLayout(LayoutKind.Sequential)]
	internal struct BitmapInfo
	{
		/// <summary>
		/// The two scale factors after the graphics mode apply only in GM_COMPATIBLE mode (1).
		/// </summary>
		public BoundingBox ᜀ;
		public uint ᜁ;
		public float ᜂ;
		public float ᜃ;
		public TextRun ᜄ;

		public BoundingBox Bounds { get { return this.ᜀ; } }
		public TextRun Text { get { return this.ᜄ; } }
	}

	// EMR_BITBLT
	[StructLayout(LayoutKind.Sequential)]
	internal struct BitmapRecord
	{
		/// <summary>
		/// Its bitmap offsets, like PenData's, count from the start of the whole record, header
		/// included.
		/// </summary>
		public BoundingBox ᜀ;
		public int ᜁ;
		public int ᜂ;
		public int ᜃ;
		public int ᜄ;
		public BlendMode ᜅ;
		public int ᜆ;
		public int ᜇ;
		public ElementState ᜈ;
		public int ᜉ;
		public int ᜊ;
		public int ᜋ;
		public int ᜌ;
		public int ᜍ;
		public uint ᜎ;
	}

	// EMR_STRETCHBLT
	[StructLayout(LayoutKind.Sequential)]
	internal struct TextRecord
	{
		/// <summary>
		/// Has the same fields in the same order as BitmapRecord plus two trailing ints, so the
		/// shared leading fields sit at the same offsets.
		/// </summary>
		public BoundingBox ᜀ;
		public int ᜁ;
		public int ᜂ;
		public int ᜃ;
		public int ᜄ;
		public BlendMode ᜅ;
		public int ᜆ;
		public int ᜇ;
		public ElementState ᜈ;
		public int ᜉ;
		public int ᜊ;
		public int ᜋ;
		public int ᜌ;
		public int ᜍ;
		public uint ᜎ;
		public int ᜏ;
		public int ᜐ;
	}

	// EMR_ALPHABLEND (ᜅ is the BLENDFUNCTION)
	[StructLayout(LayoutKind.Sequential)]
	internal struct ShapeRecord
	{
		/// <summary>
		/// Same size and field order as TextRecord, except that the sixth field is an int rather
		/// than a BlendMode.
		/// </summary>
		public BoundingBox ᜀ;
		public int ᜁ;
		public int ᜂ;
		public int ᜃ;
		public int ᜄ;
		public int ᜅ;
		public int ᜆ;
		public int ᜇ;
		public ElementState ᜈ;
		public int ᜉ;
		public int ᜊ;
		public int ᜋ;
		public int ᜌ;
		public int ᜍ;
		public uint ᜎ;
		public int ᜏ;
		public int ᜐ;
	}

	// EMR_STRETCHDIBITS
	[StructLayout(LayoutKind.Sequential)]
	internal struct DrawRectRecord
	{
		public BoundingBox ᜀ;
		public int ᜁ;
		public int ᜂ;
		public int ᜃ;
		public int ᜄ;
		public int ᜅ;
		public int ᜆ;
		public int ᜇ;
		public int ᜈ;
		public int ᜉ;
		public uint ᜊ;
		public int ᜋ;
		public int ᜌ;
		public int ᜍ;
		public int ᜎ;
	}

	// EMR_MASKBLT
	[StructLayout(LayoutKind.Sequential)]
	internal struct PageInfo
	{
		public BoundingBox ᜀ;
		public int ᜁ;
		public int ᜂ;
		public int ᜃ;
		public int ᜄ;
		public int ᜅ;
		public int ᜆ;
		public int ᜇ;
		/// <summary>
		/// MatrixElements has the same six floats in the same order as ElementState, so this field
		/// occupies the same bytes as the transform in the other blit records.
		/// </summary>
		public MatrixElements ᜈ;
		public int ᜉ;
		public int ᜊ;
		public int ᜋ;
		public int ᜌ;
		public int ᜍ;
		public uint ᜎ;
		public int ᜏ;
		public int ᜐ;
		public int ᜑ;
		public int yv;
		public int yw;
		public int yx;
		public uint yy;
	}

	// EMR_CREATEDIBPATTERNBRUSHPT (ihBrush, iUsage, offBmi, cbBmi, offBits, cbBits); PathRenderer.DrawTiledImage
	// reads them under the names ObjectIndex, BitsOffset, InfoOffset, -, Usage, InfoSize.
	[StructLayout(LayoutKind.Sequential)]
	internal struct BitmapHeader2
	{
		public int ObjectIndex;
		public int BitsOffset;
		public int InfoOffset;
		public int InfoLength;
		public int Usage;
		public uint InfoSize;
	}

	// BITMAPINFOHEADER
	[StructLayout(LayoutKind.Sequential)]
	internal struct BitmapHeader
	{
		public uint Size;
		public int Width;
		/// <summary>
		/// A negative Height marks a top-down bitmap, so -100 means 100 rows with the first row at
		/// the top.
		/// </summary>
		public int Height;
		public ushort Planes;
		/// <summary>
		/// Rows are padded to 4 bytes: a 10-pixel row at 24 bits takes ((10 * 24 + 31) / 32) * 4 =
		/// 32 bytes.
		/// </summary>
		public ushort BitCount;
		public uint Compression;
		public uint SizeImage;
		public int XPelsPerMeter;
		public int YPelsPerMeter;
		/// <summary>
		/// With BitCount of 8 or less, 0 means the full 2^BitCount palette, so 8 bits with 0 give
		/// 256 entries, or 1024 bytes.
		/// </summary>
		public uint ClrUsed;
		public uint ClrImportant;
	}

	// RGNDATAHEADER (dwSize, iType, nCount, nRgnSize, rcBound)
	[StructLayout(LayoutKind.Sequential)]
	internal struct RegionDataHeader
	{
		public int ᜀ;
		public int ᜁ;
		public int ᜂ;
		public int ᜃ;
		public BoundingBox ᜄ;

		/// <summary>
		/// Count rectangles of 16 bytes each follow the header, so 3 rectangles take 48 bytes.
		/// </summary>
		public int Count { get { return this.ᜂ; } }
	}

	// RGNDATA without its rectangles
	[StructLayout(LayoutKind.Sequential)]
	internal struct RegionData
	{
		/// <summary>
		/// Holds only the header because the number of rectangles varies; they are read after it.
		/// </summary>
		public RegionDataHeader Header;

		public RegionDataHeader ᜀ { get { return this.Header; } }
	}

	// EMR_FILLRGN
	[StructLayout(LayoutKind.Sequential)]
	internal struct RegionHeader
	{
		public BoundingBox Bounds;
		public int RegionSize;
		/// <summary>
		/// Object-table slot of the brush that fills the region.
		/// </summary>
		public int BrushIndex;
		public RegionData Region;
	}

	// EMR_PAINTRGN
	[StructLayout(LayoutKind.Sequential)]
	internal struct BrushHeader
	{
		public BoundingBox Bounds;
		public int RegionSize;
		public RegionData Region;
	}

	// EMR_EXTSELECTCLIPRGN (cbRgnData, iMode, RGNDATA)
	[StructLayout(LayoutKind.Sequential)]
	internal struct RecordHeader
	{
		/// <summary>
		/// The mode takes the ClipMode values. With mode 5 and a zero data size, the clip region
		/// returns to its default.
		/// </summary>
		public int ᜀ;
		public int ᜁ;
		public RegionData ᜂ;
	}

	// METAFILEPICT
	[StructLayout(LayoutKind.Sequential)]
	internal struct WinMetafileBits
	{
		public int MappingMode;
		public int XExtent;
		public int YExtent;
		/// <summary>
		/// IntPtr is 4 or 8 bytes depending on the process, so this struct's size differs between
		/// 32-bit and 64-bit.
		/// </summary>
		public IntPtr Handle;
	}
}

// EMR_SETMAPMODE, EMR_SETPOLYFILLMODE, EMR_SETSTRETCHBLTMODE, EMR_SETLAYOUT, EMR_SELECTCLIPPATH, EMR_SETICMMODE,
// EMR_SETBKMODE, EMR_SETTEXTALIGN: one 32-bit value
[StructLayout(LayoutKind.Sequential)]
internal struct ClipRecord
{
	/// <summary>
	/// Declared in the global namespace; Mode and ᜀ both return this value.
	/// </summary>
	public int Value;

	public int Mode { get { return this.Value; } }
	public int ᜀ { get { return this.Value; } }
}
