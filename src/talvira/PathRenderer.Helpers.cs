/*
 * Replays individual drawing records onto the GDI+ canvas. Each handler reads a raw record from an
 * unmanaged pointer through ReadStructure and then stores a brush, applies a device-context mode
 * or draws. Text records are not drawn; their bounds, shifted by the context's Rotation, are added
 * to the outline list. Pixel records set borders, fills and paths on the ClipState for one
 * polyline draw and then clear them.
 */
using System;
using System.Collections;
using System.Text;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;


namespace talvira
{


	internal partial class PathRenderer : GraphicsHandleBase
	{
	private void DrawShapes(Slot[] A_0)
	{
		((ClipState) base.GetContext()).SetBorders(A_0);
	}

	private void DrawLines(Cell[] A_0)
	{
		((ClipState) base.GetContext()).SetFills(A_0);
	}

	private void DrawPaths(Tile[] A_0)
	{
		((ClipState) base.GetContext()).SetPaths(A_0);
	}

	private Graphics GetGraphics()
	{
		return ((ClipState) base.GetContext()).Canvas();
	}

	private void ReadEmbeddedData(System.IntPtr A_0, bool A_1)
	{
		// Data offsets inside the record are measured from a point two int sizes before A_0, so
		// each one is reduced by 2 * IntSize before it is added to A_0.
		BitmapInfo record = (BitmapInfo) this.ReadStructure(A_0, typeof (BitmapInfo));
		RectangleF bounds = RectangleConverter.ToRectangleF(record.Bounds);
		int charCount = record.Text.CharCount;
		int offset = record.Text.StringOffset - (2 * GraphicsHandleBase.IntSize);
		IntPtr dataPointer = new IntPtr(A_0.ToInt64() + offset);
		// A_1 marks wide text, which uses two bytes per character; otherwise each character is one
		// byte, read as ASCII.
		int totalDataBytes = A_1 ? charCount * 2 : charCount;
		byte[] bitmapData = new byte[totalDataBytes];
		Marshal.Copy(dataPointer, bitmapData, 0, totalDataBytes);
		bool isGlyphRun = false;
		ushort[] glyphs = null;
		string text = string.Empty;
		// When option bit 16 is set, the bytes are glyph indices rather than characters, and the
		// later whitespace check is skipped.
		if ((record.Text.Options & 16) != 0)
		{
			isGlyphRun = true;
			glyphs = this.DecodeUnicode(bitmapData);
			if ((glyphs == null) || (glyphs.Length == 0))
			{
				return;
			}
		}
		else
		{
			text = A_1 ? Encoding.Unicode.GetString(bitmapData) : Encoding.ASCII.GetString(bitmapData);
			if ((text == null) || (text.Length == 0))
			{
				return;
			}
		}
		// A record whose width and height are both negative and whose location is the origin is
		// ignored.
		if ((record.Bounds.Height() < 0) && (record.Bounds.Width() < 0))
		{
			Point srcPoint = record.Bounds.Location();
			if ((srcPoint.X == 0) && (record.Bounds.Location().Y == 0))
			{
				return;
			}
		}
		if (record.Bounds.Width() == 0)
		{
			return;
		}
		if (!isGlyphRun && (text.Trim() == string.Empty))
		{
			return;
		}
		if ((this.context == null) || (this.context.Outlines() == null))
		{
			return;
		}
		RectangleF area = bounds;
		// Only the stored rectangle is shifted by Rotation; the text itself is never drawn here.
		area.Y += this.context.Rotation();
		this.context.Outlines().Add(area, (string) null);
	}

	private ushort[] DecodeUnicode(byte[] A_0)
	{
		// Pairs are read little-endian and a trailing odd byte is dropped: {0x41, 0x00, 0x42}
		// gives the single value 0x0041.
		ushort[] result = new ushort[A_0.Length / 2];
		int num2 = 0;
		int num4 = 0;
		while (num2 + 1 < A_0.Length)
		{
			ushort item = (ushort) (A_0[num2++] + (A_0[num2++] << 8));
			result[num4++] = item;
		}
		return result;
	}

	private void CreateDibPatternBrush(IntPtr A_0)
	{
		BitmapHeader2 data = (BitmapHeader2) this.ReadStructure(A_0, typeof (BitmapHeader2));
		int num2 = data.InfoOffset;
		num2 -= 2 * GraphicsHandleBase.IntSize;
		IntPtr infoPointer = new IntPtr(A_0.ToInt64() + num2);
		int usage = data.Usage;
		uint infoSize = data.InfoSize;
		// A null bitmap leaves the resource slot at ObjectIndex unchanged.
		Bitmap bitmap = this.CreateBitmapFromDib(usage, infoSize, A_0, infoPointer, data.BitsOffset);
		if (bitmap != null)
		{
			TextureBrush brush = new TextureBrush((Image) bitmap);
			int index = data.ObjectIndex;
			this.GetCanvas().Resources().Store((object) brush, index);
		}
	}

	private void SetStretchMode(IntPtr A_0)
	{
		global::ClipRecord data = (global::ClipRecord) this.ReadStructure(A_0, typeof (global::ClipRecord));
		GdiNative.SetStretchBltMode(this.GetCanvas().DeviceHandle(), data.Mode);
	}

	private void SetLayoutMode(IntPtr A_0)
	{
		global::ClipRecord data = (global::ClipRecord) this.ReadStructure(A_0, typeof (global::ClipRecord));
		GdiNative.SetLayout(this.GetCanvas().DeviceHandle(), data.Mode);
	}

	private void PlaySetPixel(IntPtr A_0)
	{
		// The pixel is drawn as a polyline whose two points are the same device point.
		CurveData record = (CurveData) this.ReadStructure(A_0, typeof (CurveData));
		Color color = ColorHelper.ColorFromBgr(record.ColorRef);
		PointF point = this.ToDevicePoint(NativePoint.Convert(record.Position));
		PointF[] array = new PointF[] { point, point };
		using (Pen pen = new Pen(color))
		{
			float minX = float.MaxValue;
			float maxX = 0f;
			float minY = float.MaxValue;
			float maxY = 0f;
			PointF[] points = array;
			for (int num2 = 0; num2 < points.Length; num2++)
			{
				PointF value = points[num2];
				if (value.Y < minY)
				{
					minY = value.Y;
				}
				if (value.X < minX)
				{
					minX = value.X;
				}
				if (value.Y > maxY)
				{
					maxY = value.Y;
				}
				if (value.X > maxX)
				{
					maxX = value.X;
				}
			}
			// With both points at (10, 20), the box is (10, 20, 0, 0).
			RectangleF rectangleF = new RectangleF(minX, minY, maxX - minX, maxY - minY);
			bool flag = false;
			// If a stored resource already covers the box, shifted by Rotation, nothing is drawn.
			if (this.context.Resources().Count() > 0)
			{
				flag = this.context.Resources().Contains(rectangleF.X, this.context.Rotation() + rectangleF.Y, rectangleF.Width, rectangleF.Height);
			}
			if (flag)
			{
				return;
			}
			if (this.isAdvanced)
			{
				float top = Math.Min(point.Y, point.Y);
				// Both operands are the same point, so the height passed to Find is always zero.
				float height = Math.Abs(point.Y - point.Y);
				Slot[] slots = this.context.Catalog().Find((double) (this.context.Rotation() + top), this.context.Actions().PageIndex, (double) height);
				this.DrawShapes(slots);
			}
			if (this.context.Trailer().Count() > 0)
			{
				Cell[] cells = this.context.Trailer().Find(this.context.Actions().PageIndex, (double) rectangleF.X, (double) (this.context.Rotation() + rectangleF.Y), (double) rectangleF.Width, (double) rectangleF.Height);
				this.DrawLines(cells);
			}
			if (this.context.Info().Count() > 0)
			{
				Tile[] tiles = this.context.Info().Find(this.context.Actions().PageIndex, (double) rectangleF.X, (double) (this.context.Rotation() + rectangleF.Y), (double) rectangleF.Width, (double) rectangleF.Height);
				this.DrawPaths(tiles);
			}
			// Borders, fills and paths are set just before this draw and reset to null just after,
			// so they apply only to this pixel.
			base.GetContext().DrawPolyline(pen, array);
			if (this.isAdvanced)
			{
				this.DrawShapes((Slot[]) null);
			}
			this.DrawLines((Cell[]) null);
			this.DrawPaths((Tile[]) null);
		}
	}

	private ValueType ReadStructure(IntPtr A_0, Type A_1)
	{
		// Decryption key for the error message raised when no type is given.
		int num = 6;
		if ((object) A_1 == null)
		{
			throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", num));
		}
		return (ValueType) Marshal.PtrToStructure(A_0, A_1);
	}

	/// <summary>
	/// Reads fields in declaration order from consecutive memory and sets them on a boxed copy,
	/// which is returned. A uint field sets the element count for any array field that follows it.
	/// Each pointer step is the marshaled size of the field or element.
	/// </summary>
	private ValueType WriteStructure(IntPtr A_0, ValueType A_1)
	{
		object target = A_1;
		Type type = A_1.GetType();
		IntPtr ptr = new IntPtr(A_0.ToInt64());
		FieldInfo[] fields = type.GetFields();
		uint count = 0u;
		for (int i = 0; i < fields.Length; i++)
		{
			FieldInfo field = fields[i];
			Type fieldType = field.FieldType;
			if (fieldType.IsArray)
			{
				Type elementType = fieldType.GetElementType();
				int elementSize = Marshal.SizeOf(elementType);
				ArrayList items = new ArrayList();
				// Before any uint field is read, the count is zero, so such an array comes out
				// empty.
				for (int j = 0; j < (long) (ulong) count; j++)
				{
					object item = null;
					item = Marshal.PtrToStructure(ptr, elementType);
					items.Add(item);
					ptr = new IntPtr(ptr.ToInt64() + elementSize);
				}
				Array values = items.ToArray(elementType);
				field.SetValue(target, (object) values, BindingFlags.Instance, (Binder) null, CultureInfo.InvariantCulture);
			}
			else
			{
				object value = Marshal.PtrToStructure(ptr, fieldType);
				// The boxed object is modified, so the caller must use the returned value, not the
				// struct it passed in.
				field.SetValue(target, value, BindingFlags.Public, (Binder) null, CultureInfo.InvariantCulture);
				if ((object) fieldType == (object) typeof (uint))
				{
					count = (uint) value;
				}
				int size = Marshal.SizeOf(fieldType);
				ptr = new IntPtr(ptr.ToInt64() + size);
			}
		}
		A_1 = (ValueType) target;
		return A_1;
	}

	private PointF ToDevicePoint(PointF A_0)
	{
		// The point is truncated to whole logical units before mapping, so (3.7, 2.2) is mapped as
		// (3, 2).
		Point point = Point.Truncate(A_0);
		NativePoint[] points = new NativePoint[] { NativePoint.Convert(point) };
		GdiNative.LPtoDP(this.GetCanvas().DeviceHandle(), points, 1);
		point = NativePoint.ToPoint(points[0]);
		return (PointF) point;
	}

	}
}
