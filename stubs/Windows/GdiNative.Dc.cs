// Stand-in for the gdi32 device-context functions (the part of GdiNative that keeps DC state, converts logical to
// device units, creates and deletes DCs and objects, decodes DIBs and converts a WMF into an EMF). The state lives in
// GdiDeviceState (the selected font in GdiNative.Fonts.cs); calls that only draw on the device do no drawing (the
// metafile player draws through its IGraphicsContext) and return success, keeping the current position gdi32 would
// leave. Objects created here are keys into a table: bitmaps (System.Drawing.Bitmap, read back with FromHbitmap)
// and fonts (a Font whose ToHfont handle is the key, like the handles callers make with Font.ToHfont). Failures are
// recorded with Kernel32Native.SetLastError.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace talvira
{
	internal static partial class GdiNative
	{
		private const uint ERROR_INVALID_HANDLE = 6;

		private const uint ERROR_INVALID_PARAMETER = 87;

		private static readonly Hashtable objects = new Hashtable();

		private static long nextObject = 0x0EDE0000;

		private static readonly int[] defaultPalette = new int[]
		{
			0x000000, 0x800000, 0x008000, 0x808000, 0x000080, 0x800080, 0x008080, 0xC0C0C0, 0xC0DCC0, 0xA6CAF0,
			0xFFFBF0, 0xA0A0A4, 0x808080, 0xFF0000, 0x00FF00, 0xFFFF00, 0x0000FF, 0xFF00FF, 0x00FFFF, 0xFFFFFF
		};

		private static IntPtr AddObject(object value)
		{
			lock (GdiNative.objects)
			{
				GdiNative.nextObject += 4;
				GdiNative.objects[GdiNative.nextObject] = value;
				return new IntPtr(GdiNative.nextObject);
			}
		}

		internal static IntPtr AddObject(IntPtr handle, object value)
		{
			lock (GdiNative.objects)
			{
				GdiNative.objects[handle.ToInt64()] = value;
				return handle;
			}
		}

		internal static object ObjectOf(IntPtr handle)
		{
			lock (GdiNative.objects)
			{
				return GdiNative.objects[handle.ToInt64()];
			}
		}

		/// <summary>
		/// The window handle is ignored and each call hands out a new state handle, where gdi32
		/// returns a DC for the given window, or for the screen when it is null.
		/// </summary>
		internal static IntPtr GetDC(IntPtr hwnd)
		{
			return GdiDeviceState.Create();
		}

		/// <summary>
		/// The reference DC is ignored and the new handle starts from the same default state as any
		/// other, where gdi32 makes a memory DC with a 1-by-1 monochrome bitmap selected.
		/// </summary>
		internal static IntPtr CreateCompatibleDC(IntPtr hdc)
		{
			return GdiDeviceState.Create();
		}

		internal static int ReleaseDC(IntPtr hwnd, IntPtr hdc)
		{
			return GdiNative.ReleaseState(hdc) ? 1 : 0;
		}

		internal static bool DeleteDC(IntPtr hdc)
		{
			if (!GdiNative.ReleaseState(hdc))
			{
				Kernel32Native.SetLastError(ERROR_INVALID_HANDLE);
				return false;
			}
			return true;
		}

		// objects made here are disposed; a handle from Font.ToHfont belongs to its Font
		internal static bool DeleteObject(IntPtr obj)
		{
			if (obj == IntPtr.Zero)
			{
				Kernel32Native.SetLastError(ERROR_INVALID_PARAMETER);
				return false;
			}
			object value;
			lock (GdiNative.objects)
			{
				value = GdiNative.objects[obj.ToInt64()];
				GdiNative.objects.Remove(obj.ToInt64());
			}
			IDisposable disposable = value as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			// A nonzero handle that is not in the table still gives true here, where gdi32 returns
			// false for a handle that is not a GDI object.
			return true;
		}

		// the DC's state here and its selected font (GdiNative.Fonts.cs)
		private static bool ReleaseState(IntPtr hdc)
		{
			lock (GdiNative.selectedFonts)
			{
				GdiNative.selectedFonts.Remove(hdc);
			}
			return GdiDeviceState.Release(hdc);
		}

		internal static int SaveDC(IntPtr hdc)
		{
			return GdiDeviceState.Of(hdc).Save();
		}

		internal static bool RestoreDC(IntPtr hdc, int savedDC)
		{
			return GdiDeviceState.Of(hdc).Restore(savedDC);
		}

		internal static int SetMapMode(IntPtr hdc, int mode)
		{
			return GdiDeviceState.Of(hdc).SetMapMode(mode);
		}

		internal static int GetGraphicsMode(IntPtr hdc)
		{
			return GdiDeviceState.Of(hdc).GraphicsMode;
		}

		internal static int SetGraphicsMode(IntPtr hdc, int mode)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			if ((mode != 1 && mode != 2) || (mode == 1 && !state.IsIdentity()))
			{
				return 0;
			}
			int previous = state.GraphicsMode;
			state.GraphicsMode = mode;
			return previous;
		}

		internal static bool ModifyWorldTransform(IntPtr hdc, ref ElementState xform, int mode)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			if (state.GraphicsMode != 2)
			{
				return false;
			}
			switch (mode)
			{
				case 1:
					state.World = GdiDeviceState.Identity();
					return true;
				case 2:
					state.World = GdiDeviceState.Multiply(xform, state.World);
					return true;
				case 3:
					state.World = GdiDeviceState.Multiply(state.World, xform);
					return true;
				case 4:
					state.World = xform;
					return true;
			}
			return false;
		}

		internal static bool LPtoDP(IntPtr hdc, NativePoint[] points, int count)
		{
			if (points == null || count > points.Length)
			{
				return false;
			}
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			for (int i = 0; i < count; i++)
			{
				double x;
				double y;
				state.ToDevice(points[i].X, points[i].Y, out x, out y);
				points[i].X = (int)Math.Round(x, MidpointRounding.AwayFromZero);
				points[i].Y = (int)Math.Round(y, MidpointRounding.AwayFromZero);
			}
			return true;
		}

		internal static bool SetWindowOrgEx(IntPtr hdc, int x, int y, ref NativePoint previous)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			previous = new NativePoint(state.WindowOrgX, state.WindowOrgY);
			state.WindowOrgX = x;
			state.WindowOrgY = y;
			return true;
		}

		internal static bool SetViewportOrgEx(IntPtr hdc, int x, int y, ref NativePoint previous)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			previous = new NativePoint(state.ViewportOrgX, state.ViewportOrgY);
			state.ViewportOrgX = x;
			state.ViewportOrgY = y;
			return true;
		}

		internal static bool SetWindowExtEx(IntPtr hdc, int x, int y, ref PointData previous)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			previous.X = state.WindowExtX;
			previous.Y = state.WindowExtY;
			if (!state.HasExtents())
			{
				return true;
			}
			if (x == 0 || y == 0)
			{
				return false;
			}
			state.WindowExtX = x;
			state.WindowExtY = y;
			state.FixIsotropic();
			return true;
		}

		internal static bool SetViewportExtEx(IntPtr hdc, int x, int y, ref PointData previous)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			previous.X = state.ViewportExtX;
			previous.Y = state.ViewportExtY;
			if (!state.HasExtents())
			{
				return true;
			}
			if (x == 0 || y == 0)
			{
				return false;
			}
			state.ViewportExtX = x;
			state.ViewportExtY = y;
			state.FixIsotropic();
			return true;
		}

		// the extents scaled by the two ratios, set as SetWindowExtEx sets them (a zero denominator gives a zero extent, refused)
		internal static bool ScaleWindowExtEx(IntPtr hdc, int xNum, int xDenom, int yNum, int yDenom, ref PointData previous)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			if (xDenom == 0 || yDenom == 0)
			{
				return SetWindowExtEx(hdc, 0, 0, ref previous);
			}
			return SetWindowExtEx(hdc, (int)((long)state.WindowExtX * xNum / xDenom), (int)((long)state.WindowExtY * yNum / yDenom), ref previous);
		}

		// the extents scaled by the two ratios, set as SetViewportExtEx sets them (a zero denominator gives a zero extent, refused)
		internal static bool ScaleViewportExtEx(IntPtr hdc, int xNum, int xDenom, int yNum, int yDenom, ref PointData previous)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			if (xDenom == 0 || yDenom == 0)
			{
				return SetViewportExtEx(hdc, 0, 0, ref previous);
			}
			return SetViewportExtEx(hdc, (int)((long)state.ViewportExtX * xNum / xDenom), (int)((long)state.ViewportExtY * yNum / yDenom), ref previous);
		}

		internal static bool LineTo(IntPtr hdc, int x, int y)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			state.PositionX = x;
			state.PositionY = y;
			return true;
		}

		internal static bool PolylineTo(IntPtr hdc, NativePoint[] points, uint count)
		{
			if (points == null || count > points.Length)
			{
				return false;
			}
			if (count > 0)
			{
				GdiNative.LineTo(hdc, points[count - 1].X, points[count - 1].Y);
			}
			return true;
		}

		// the current position ends where the ray from the centre through (xEnd, yEnd) meets the ellipse
		internal static bool ArcTo(IntPtr hdc, int left, int top, int right, int bottom, int xStart, int yStart, int xEnd, int yEnd)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			double centerX = (left + right) / 2.0;
			double centerY = (top + bottom) / 2.0;
			double radiusX = Math.Abs(right - left) / 2.0;
			double radiusY = Math.Abs(bottom - top) / 2.0;
			double angle = Math.Atan2((yEnd - centerY) * radiusX, (xEnd - centerX) * radiusY);
			state.PositionX = (int)Math.Round(centerX + radiusX * Math.Cos(angle), MidpointRounding.AwayFromZero);
			state.PositionY = (int)Math.Round(centerY + radiusY * Math.Sin(angle), MidpointRounding.AwayFromZero);
			return true;
		}

		internal static bool BeginPath(IntPtr hdc)
		{
			return true;
		}

		/// <summary>
		/// No path bracket is kept, so EndPath succeeds here even with no BeginPath before it,
		/// where gdi32 fails the call.
		/// </summary>
		internal static bool EndPath(IntPtr hdc)
		{
			return true;
		}

		internal static bool AbortPath(IntPtr hdc)
		{
			return true;
		}

		internal static int GetBkColor(IntPtr hdc)
		{
			return GdiDeviceState.Of(hdc).BackColor;
		}

		internal static bool SetMiterLimit(IntPtr hdc, float limit, out float previous)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			previous = state.MiterLimit;
			if (limit < 1f)
			{
				return false;
			}
			state.MiterLimit = limit;
			return true;
		}

		internal static bool GetMiterLimit(IntPtr hdc, out float limit)
		{
			limit = GdiDeviceState.Of(hdc).MiterLimit;
			return true;
		}

		internal static int SetStretchBltMode(IntPtr hdc, int mode)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			if (mode < 1 || mode > 4)
			{
				return 0;
			}
			int previous = state.StretchBltMode;
			state.StretchBltMode = mode;
			return previous;
		}

		internal static int SetICMMode(IntPtr hdc, int mode)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			if (mode < 1 || mode > 4)
			{
				return 0;
			}
			int previous = state.IcmMode;
			if (mode != 3)
			{
				state.IcmMode = mode;
			}
			return previous;
		}

		internal static int SetLayout(IntPtr hdc, int layout)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			int previous = state.Layout;
			state.Layout = layout;
			return previous;
		}

		// a device-dependent bitmap (32 bits a pixel, as the DC's surface) from a DIB
		internal static IntPtr CreateDIBitmap(IntPtr hdc, IntPtr header, uint init, byte[] bits, IntPtr info, uint usage)
		{
			// The result is always 32-bit, even for a DC from CreateCompatibleDC, where gdi32
			// makes a bitmap compatible with the DC, which for such a DC means monochrome.
			if (header == IntPtr.Zero)
			{
				Kernel32Native.SetLastError(ERROR_INVALID_PARAMETER);
				return IntPtr.Zero;
			}
			BitmapHeader bmih = (BitmapHeader)Marshal.PtrToStructure(header, typeof(BitmapHeader));
			Bitmap bitmap;
			if ((init & 4) != 0 && bits != null && info != IntPtr.Zero)
			{
				using (Bitmap dib = GdiNative.DecodeDib(info, bits, usage))
				{
					if (dib == null)
					{
						Kernel32Native.SetLastError(ERROR_INVALID_PARAMETER);
						return IntPtr.Zero;
					}
					bitmap = new Bitmap(dib.Width, dib.Height, PixelFormat.Format32bppRgb);
					using (Graphics graphics = Graphics.FromImage(bitmap))
					{
						graphics.DrawImage(dib, new Rectangle(0, 0, dib.Width, dib.Height));
					}
				}
			}
			else
			{
				bitmap = new Bitmap(Math.Max(1, bmih.Width), Math.Max(1, Math.Abs(bmih.Height)), PixelFormat.Format32bppRgb);
			}
			return GdiNative.AddObject(bitmap);
		}

		internal static IntPtr CreateBitmap(int width, int height, uint planes, uint bitCount, IntPtr bits)
		{
			// A zero width or height fails here, where gdi32 returns the handle of a 1-by-1
			// monochrome bitmap.
			if (width <= 0 || height <= 0)
			{
				Kernel32Native.SetLastError(ERROR_INVALID_PARAMETER);
				return IntPtr.Zero;
			}
			// Every depth but 1 bit becomes a 32-bit bitmap here and its source rows are read as 4
			// bytes a pixel, where gdi32 keeps the given planes and bit count and reads each row
			// in that format, padded to 16 bits.
			PixelFormat format = bitCount * planes == 1 ? PixelFormat.Format1bppIndexed : PixelFormat.Format32bppRgb;
			Bitmap bitmap = new Bitmap(width, height, format);
			if (bits != IntPtr.Zero)
			{
				int stride = format == PixelFormat.Format1bppIndexed ? (width + 15) / 16 * 2 : width * 4;
				BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, format);
				byte[] row = new byte[stride];
				for (int y = 0; y < height; y++)
				{
					Marshal.Copy(new IntPtr(bits.ToInt64() + (long)y * stride), row, 0, stride);
					Marshal.Copy(row, 0, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), Math.Min(stride, Math.Abs(data.Stride)));
				}
				bitmap.UnlockBits(data);
			}
			return GdiNative.AddObject(bitmap);
		}

		// copies DIB scan lines into a bitmap; into a monochrome bitmap a colour pixel becomes 1 when it has the DC's
		// background colour, a 1-bit DIB keeps its bits
		internal static int SetDIBits(IntPtr hdc, IntPtr hbitmap, uint start, uint lines, byte[] bits, IntPtr info, uint usage)
		{
			Bitmap target = GdiNative.ObjectOf(hbitmap) as Bitmap;
			if (target == null || bits == null || info == IntPtr.Zero)
			{
				Kernel32Native.SetLastError(ERROR_INVALID_HANDLE);
				return 0;
			}
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			BitmapHeader bmih = (BitmapHeader)Marshal.PtrToStructure(info, typeof(BitmapHeader));
			using (Bitmap dib = GdiNative.DecodeDib(info, bits, usage))
			{
				if (dib == null)
				{
					return 0;
				}
				int height = Math.Min(dib.Height, target.Height);
				int width = Math.Min(dib.Width, target.Width);
				int first = (int)Math.Min(start, (uint)height);
				int last = (int)Math.Min((long)start + lines, height);
				Color background = ColorHelper.ColorFromBgr(state.BackColor);
				bool mono = target.PixelFormat == PixelFormat.Format1bppIndexed;
				BitmapData data = target.LockBits(new Rectangle(0, 0, target.Width, target.Height), ImageLockMode.ReadWrite, target.PixelFormat);
				try
				{
					for (int line = first; line < last; line++)
					{
						// scan lines are counted from the bottom of a bottom-up DIB
						int y = bmih.Height < 0 ? line : dib.Height - 1 - line;
						if (y >= target.Height)
						{
							continue;
						}
						IntPtr row = new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride);
						for (int x = 0; x < width; x++)
						{
							Color color = dib.GetPixel(x, y);
							if (mono)
							{
								bool set = bmih.BitCount == 1 ? color.GetBrightness() >= 0.5f : (color.ToArgb() & 0xFFFFFF) == (background.ToArgb() & 0xFFFFFF);
								byte value = Marshal.ReadByte(row, x / 8);
								value = set ? (byte)(value | (0x80 >> (x % 8))) : (byte)(value & ~(0x80 >> (x % 8)));
								Marshal.WriteByte(row, x / 8, value);
							}
							else
							{
								Marshal.WriteInt32(row, x * 4, color.ToArgb());
							}
						}
					}
				}
				finally
				{
					target.UnlockBits(data);
				}
				return last - first;
			}
		}

		// the Image.FromHbitmap of a bitmap created here: a copy that the caller owns
		internal static Bitmap FromHbitmap(IntPtr hbitmap)
		{
			Bitmap bitmap = GdiNative.ObjectOf(hbitmap) as Bitmap;
			if (bitmap == null)
			{
				throw new ArgumentException("hbitmap");
			}
			return (Bitmap)bitmap.Clone();
		}

		// a packed DIB (BITMAPINFO with its colour table, then the bits) read as a BMP file
		private static Bitmap DecodeDib(IntPtr info, byte[] bits, uint usage)
		{
			BitmapHeader bmih = (BitmapHeader)Marshal.PtrToStructure(info, typeof(BitmapHeader));
			if (bmih.Compression == 4 || bmih.Compression == 5)
			{
				using (Image image = Image.FromStream(new MemoryStream(bits)))
				{
					return new Bitmap(image);
				}
			}
			int colors = 0;
			if (bmih.BitCount <= 8)
			{
				colors = bmih.ClrUsed != 0 ? (int)bmih.ClrUsed : 1 << bmih.BitCount;
			}
			else
			{
				colors = (int)bmih.ClrUsed;
			}
			int masks = bmih.Compression == 3 && bmih.Size == 40 ? 12 : 0;
			int tableSize = usage == 1 ? colors * 4 : masks + colors * 4;
			byte[] file = new byte[14 + bmih.Size + tableSize + bits.Length];
			file[0] = (byte)'B';
			file[1] = (byte)'M';
			BitConverter.GetBytes(file.Length).CopyTo(file, 2);
			BitConverter.GetBytes((int)(14 + bmih.Size + tableSize)).CopyTo(file, 10);
			Marshal.Copy(info, file, 14, (int)bmih.Size);
			int offset = 14 + (int)bmih.Size;
			if (usage == 1)
			{
				// DIB_PAL_COLORS: 16-bit indices into the DC's palette, the default one
				for (int i = 0; i < colors; i++)
				{
					int index = Marshal.ReadInt16(info, (int)bmih.Size + i * 2);
					int rgb = GdiNative.defaultPalette[Math.Min(Math.Max(index, 0), GdiNative.defaultPalette.Length - 1)];
					file[offset + i * 4] = (byte)rgb;
					file[offset + i * 4 + 1] = (byte)(rgb >> 8);
					file[offset + i * 4 + 2] = (byte)(rgb >> 16);
				}
			}
			else
			{
				Marshal.Copy(new IntPtr(info.ToInt64() + bmih.Size), file, offset, tableSize);
			}
			bits.CopyTo(file, 14 + bmih.Size + tableSize);
			using (MemoryStream stream = new MemoryStream(file))
			{
				using (Bitmap decoded = new Bitmap(stream))
				{
					return new Bitmap(decoded);
				}
			}
		}

		// The bits of a WMF handle (as Metafile.GetHenhmetafile gives for a WMF), rebuilt from the records that
		// System.Drawing enumerates: the 18-byte META_HEADER, then each record (size in words, function, parameters).
		internal static int GetMetaFileBitsEx(IntPtr hmf, int size, byte[] buffer)
		{
			// Only records that System.Drawing reports as WMF records are written back, so the
			// bytes can differ from the metafile that gdi32 holds for the handle and returns
			// unchanged.
			MemoryStream records = new MemoryStream();
			int objects = 0;
			int largest = 0;
			try
			{
				using (Metafile metafile = new Metafile(hmf, new WmfPlaceableFileHeader(), false))
				using (Bitmap bitmap = new Bitmap(1, 1))
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.EnumerateMetafile(metafile, PointF.Empty, delegate (EmfPlusRecordType type, int flags, int dataSize, IntPtr data, PlayRecordCallback callback)
					{
						int function = (int)type & 0xFFFF;
						if (((int)type & 0x10000) == 0)
						{
							return true;
						}
						int words = 3 + (dataSize + 1) / 2;
						byte[] parameters = new byte[words * 2 - 6];
						if (dataSize > 0 && data != IntPtr.Zero)
						{
							Marshal.Copy(data, parameters, 0, dataSize);
						}
						records.Write(BitConverter.GetBytes(words), 0, 4);
						records.Write(BitConverter.GetBytes((ushort)function), 0, 2);
						records.Write(parameters, 0, parameters.Length);
						largest = Math.Max(largest, words);
						// META_CREATEPALETTE, META_CREATEPATTERNBRUSH, META_DIBCREATEPATTERNBRUSH, META_CREATEPENINDIRECT,
						// META_CREATEFONTINDIRECT, META_CREATEBRUSHINDIRECT, META_CREATEREGION
						if (function == 0x00F7 || function == 0x01F9 || function == 0x0142 || function == 0x02FA || function == 0x02FB || function == 0x02FC || function == 0x06FF)
						{
							objects++;
						}
						return true;
					});
				}
			}
			catch (Exception)
			{
				Kernel32Native.SetLastError(ERROR_INVALID_HANDLE);
				return 0;
			}
			// META_EOF
			records.Write(BitConverter.GetBytes(3), 0, 4);
			records.Write(BitConverter.GetBytes((ushort)0), 0, 2);
			largest = Math.Max(largest, 3);
			int total = 18 + (int)records.Length;
			if (buffer == null)
			{
				return total;
			}
			if (size < total || buffer.Length < total)
			{
				return 0;
			}
			BitConverter.GetBytes((ushort)1).CopyTo(buffer, 0);
			BitConverter.GetBytes((ushort)9).CopyTo(buffer, 2);
			BitConverter.GetBytes((ushort)0x0300).CopyTo(buffer, 4);
			BitConverter.GetBytes(total / 2).CopyTo(buffer, 6);
			BitConverter.GetBytes((ushort)objects).CopyTo(buffer, 10);
			BitConverter.GetBytes(largest).CopyTo(buffer, 12);
			BitConverter.GetBytes((ushort)0).CopyTo(buffer, 16);
			records.ToArray().CopyTo(buffer, 18);
			return total;
		}

		// An EMF with the drawing of WMF bits: the WMF (given a placeable header from its own window origin and
		// extent) is played by System.Drawing into an EMF recording whose frame is the METAFILEPICT extent
		// (0.01 mm units in MM_ANISOTROPIC and MM_ISOTROPIC).
		internal static IntPtr SetWinMetaFileBits(int size, byte[] bits, IntPtr hdcRef, ref WinMetafileBits picture)
		{
			if (bits == null || size < 18 || bits.Length < size)
			{
				Kernel32Native.SetLastError(ERROR_INVALID_PARAMETER);
				return IntPtr.Zero;
			}
			short left = 0;
			short top = 0;
			short width = 0;
			short height = 0;
			int position = BitConverter.ToUInt16(bits, 2) * 2;
			while (position + 6 <= size)
			{
				int words = BitConverter.ToInt32(bits, position);
				int function = BitConverter.ToUInt16(bits, position + 4);
				if (words < 3 || function == 0)
				{
					break;
				}
				if (function == 0x020B && position + 10 <= size)
				{
					top = BitConverter.ToInt16(bits, position + 6);
					left = BitConverter.ToInt16(bits, position + 8);
				}
				else if (function == 0x020C && position + 10 <= size)
				{
					height = BitConverter.ToInt16(bits, position + 6);
					width = BitConverter.ToInt16(bits, position + 8);
				}
				position += words * 2;
			}
			if (width == 0 || height == 0)
			{
				Kernel32Native.SetLastError(ERROR_INVALID_PARAMETER);
				return IntPtr.Zero;
			}
			byte[] placeable = new byte[22 + size];
			BitConverter.GetBytes(0x9AC6CDD7u).CopyTo(placeable, 0);
			BitConverter.GetBytes(left).CopyTo(placeable, 6);
			BitConverter.GetBytes(top).CopyTo(placeable, 8);
			BitConverter.GetBytes((short)(left + width)).CopyTo(placeable, 10);
			BitConverter.GetBytes((short)(top + height)).CopyTo(placeable, 12);
			BitConverter.GetBytes((ushort)1440).CopyTo(placeable, 14);
			ushort checksum = 0;
			for (int i = 0; i < 20; i += 2)
			{
				checksum ^= BitConverter.ToUInt16(placeable, i);
			}
			BitConverter.GetBytes(checksum).CopyTo(placeable, 20);
			Array.Copy(bits, 0, placeable, 22, size);
			float frameWidth = picture.XExtent;
			float frameHeight = picture.YExtent;
			if (picture.MappingMode != 7 && picture.MappingMode != 8 || frameWidth <= 0f || frameHeight <= 0f)
			{
				frameWidth = Math.Abs(width) * 2540f / 1440f;
				frameHeight = Math.Abs(height) * 2540f / 1440f;
			}
			try
			{
				using (Metafile wmf = new Metafile(new MemoryStream(placeable)))
				{
					Metafile emf = new Metafile(hdcRef, new RectangleF(0f, 0f, frameWidth, frameHeight), MetafileFrameUnit.GdiCompatible, EmfType.EmfOnly);
					using (Graphics graphics = Graphics.FromImage(emf))
					{
						graphics.PageUnit = GraphicsUnit.Millimeter;
						graphics.DrawImage(wmf, new RectangleF(0f, 0f, frameWidth / 100f, frameHeight / 100f));
					}
					IntPtr handle = emf.GetHenhmetafile();
					emf.Dispose();
					return handle;
				}
			}
			catch (Exception)
			{
				Kernel32Native.SetLastError(ERROR_INVALID_PARAMETER);
				return IntPtr.Zero;
			}
		}

		// the handles come from System.Drawing (Metafile.GetHenhmetafile), which hands their ownership to the caller
		internal static bool DeleteEnhMetaFile(IntPtr hemf)
		{
			if (hemf == IntPtr.Zero)
			{
				Kernel32Native.SetLastError(ERROR_INVALID_HANDLE);
				return false;
			}
			try
			{
				using (Metafile metafile = new Metafile(hemf, true))
				{
				}
			}
			catch (Exception)
			{
				Kernel32Native.SetLastError(ERROR_INVALID_HANDLE);
				return false;
			}
			return true;
		}
	}
}
