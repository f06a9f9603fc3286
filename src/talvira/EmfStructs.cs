/*
 * Plain sequential structs for the GDI geometry that EMF records embed (rectangles, points,
 * transforms, pens and fonts), with small conversions to System.Drawing types. Some pairs share a
 * layout, such as RectangleConverter and BoundingBox or MatrixElements and ElementState, so either
 * member of a pair reads the same bytes. Alias members return the same values under a second name.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace talvira
{
	// RECTL
	[StructLayout(LayoutKind.Sequential)]
	internal struct BoundingBox
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public BoundingBox(int left, int top, int right, int bottom)
		{
			this.Left = left;
			this.Top = top;
			this.Right = right;
			this.Bottom = bottom;
		}

		public int ᜀ { get { return this.Left; } }
		public int ᜁ { get { return this.Top; } }
		public int ᜂ { get { return this.Right; } }
		public int ᜃ { get { return this.Bottom; } }

		/// <summary>
		/// Right minus Left with no +1, so Left 10 and Right 30 give 20; Height is negative when
		/// Top exceeds Bottom.
		/// </summary>
		public int Width()
		{
			return this.Right - this.Left;
		}

		public int Height()
		{
			return this.Bottom - this.Top;
		}

		public Point Location()
		{
			return new Point(this.Left, this.Top);
		}

		public int ᜊ() { return this.Width(); }
		public int ᜋ() { return this.Height(); }
		public Point ᜉ() { return this.Location(); }
		public int GetWidth() { return this.Width(); }
		public int GetHeight() { return this.Height(); }

		public static RectangleF ToRectangleF(BoundingBox box)
		{
			return new RectangleF(box.Left, box.Top, box.Right - box.Left, box.Bottom - box.Top);
		}

		public static Rectangle ToRectangle(BoundingBox box)
		{
			return new Rectangle(box.Left, box.Top, box.Right - box.Left, box.Bottom - box.Top);
		}

		public static RectangleF ᜉ(BoundingBox box) { return BoundingBox.ToRectangleF(box); }
	}

	// RECTL as read by PathRenderer.ReadIntRect; converts to and from BoundingBox.
	[StructLayout(LayoutKind.Sequential)]
	internal struct RectangleConverter
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public RectangleConverter(int left, int top, int right, int bottom)
		{
			this.Left = left;
			this.Top = top;
			this.Right = right;
			this.Bottom = bottom;
		}

		/// <summary>
		/// Both conversions copy all four fields, so a round trip loses nothing.
		/// </summary>
		public static implicit operator BoundingBox(RectangleConverter rect)
		{
			return new BoundingBox(rect.Left, rect.Top, rect.Right, rect.Bottom);
		}

		public static implicit operator RectangleConverter(BoundingBox box)
		{
			return new RectangleConverter(box.Left, box.Top, box.Right, box.Bottom);
		}

		public static RectangleF ToRectangleF(RectangleConverter rect) { return BoundingBox.ToRectangleF(rect); }
		public static Rectangle ToRectangle(RectangleConverter rect) { return BoundingBox.ToRectangle(rect); }
		public static RectangleF ᜉ(RectangleConverter rect) { return BoundingBox.ToRectangleF(rect); }
	}

	// POINTL
	[StructLayout(LayoutKind.Sequential)]
	internal struct NativePoint
	{
		public int X;
		public int Y;

		public NativePoint(int x, int y)
		{
			this.X = x;
			this.Y = y;
		}

		public static NativePoint FromPoint(Point point) { return new NativePoint(point.X, point.Y); }
		public static NativePoint Convert(Point point) { return new NativePoint(point.X, point.Y); }
		/// <summary>
		/// Ints convert to float exactly only up to 16,777,216 in magnitude, so 16,777,217 becomes
		/// 16,777,216.
		/// </summary>
		public static PointF Convert(NativePoint point) { return new PointF(point.X, point.Y); }
		public static Point ToPoint(NativePoint point) { return new Point(point.X, point.Y); }
		public static PointF ToPointF(NativePoint point) { return new PointF(point.X, point.Y); }
		public static PointF ᜂ(NativePoint point) { return new PointF(point.X, point.Y); }
	}

	// POINTL (also SIZEL) as a position or size
	[StructLayout(LayoutKind.Sequential)]
	internal struct BezierPoints
	{
		public int X;
		public int Y;

		public int ᜀ { get { return this.X; } }
		public int ᜁ { get { return this.Y; } }

		public static PointF ToPointF(BezierPoints point) { return new PointF(point.X, point.Y); }
		public static Point ToPoint(BezierPoints point) { return new Point(point.X, point.Y); }
		public static PointF ᜂ(BezierPoints point) { return new PointF(point.X, point.Y); }
		public static Point ᜃ(BezierPoints point) { return new Point(point.X, point.Y); }
	}

	// POINTS
	[StructLayout(LayoutKind.Sequential)]
	internal struct IntPoint
	{
		public short X;
		public short Y;

		public static PointF ToPointF(IntPoint point) { return new PointF(point.X, point.Y); }
	}

	// SIZEL / POINTL of the window and viewport calls
	[StructLayout(LayoutKind.Sequential)]
	internal struct PointData
	{
		public int X;
		public int Y;
	}

	// XFORM
	[StructLayout(LayoutKind.Sequential)]
	internal struct MatrixElements
	{
		/// <summary>
		/// XFORM maps x' = x * eM11 + y * eM21 + eDx and y' = x * eM12 + y * eM22 + eDy. With eM11
		/// = eM22 = 2 and eDx = 10, the point (1, 1) becomes (12, 2).
		/// </summary>
		public float eM11;
		public float eM12;
		public float eM21;
		public float eM22;
		public float eDx;
		public float eDy;
	}

	// XFORM (eM11, eM12, eM21, eM22, eDx, eDy)
	[StructLayout(LayoutKind.Sequential)]
	internal struct ElementState
	{
		/// <summary>
		/// Same six floats in the same order as MatrixElements, so the two read identical bytes.
		/// </summary>
		public float ᜀ;
		public float ᜁ;
		public float ᜂ;
		public float ᜃ;
		public float ᜄ;
		public float ᜅ;
	}

	// LOGPEN (lopnStyle, lopnWidth, lopnColor)
	[StructLayout(LayoutKind.Sequential)]
	internal struct ElementOptions
	{
		public uint ᜀ;
		public BezierPoints ᜁ;
		public int ᜂ;
	}

	// LOGFONTW
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct ViewerSettings
	{
		public int ᜀ;
		public int ᜁ;
		public int ᜂ;
		public int ᜃ;
		public int ᜄ;
		/// <summary>
		/// U1 marshals each bool as one byte to match LOGFONTW's BYTE fields; the default four-byte
		/// BOOL would shift every later field.
		/// </summary>
		[MarshalAs(UnmanagedType.U1)]
		public bool ᜅ;
		[MarshalAs(UnmanagedType.U1)]
		public bool ᜆ;
		[MarshalAs(UnmanagedType.U1)]
		public bool ᜇ;
		public byte ᜈ;
		public byte ᜉ;
		public byte ᜊ;
		public byte ᜋ;
		public byte ᜌ;
		/// <summary>
		/// A fixed 32-character UTF-16 buffer, so the struct marshals to 20 + 8 + 64 = 92 bytes; a
		/// face name must fit in 31 characters plus the terminator.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string ᜍ;

		public int Offset { get { return this.ᜂ; } }
	}
}
