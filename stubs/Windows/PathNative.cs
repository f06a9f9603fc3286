// Stand-in for the gdi32 functions that the EMF player reaches through PathNative: current position (MoveToEx, the
// end points of ArcTo, AngleArc, PolyBezierTo and of text drawn with TA_UPDATECP), world transform, text alignment
// and colours, background mode, polygon fill mode, arc direction, path calls and font creation. The state is the
// DC's GdiDeviceState (see GdiNative.Dc.cs); calls that only draw on the device return success.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace talvira
{
	internal static class PathNative
	{
		internal static bool MoveToEx(IntPtr hdc, int x, int y, ref BezierPoints previous)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			previous.X = state.PositionX;
			previous.Y = state.PositionY;
			state.PositionX = x;
			state.PositionY = y;
			return true;
		}

		internal static bool Arc(IntPtr hdc, int left, int top, int right, int bottom, int xStart, int yStart, int xEnd, int yEnd)
		{
			return true;
		}

		internal static bool ArcTo(IntPtr hdc, int left, int top, int right, int bottom, int xStart, int yStart, int xEnd, int yEnd)
		{
			return GdiNative.ArcTo(hdc, left, top, right, bottom, xStart, yStart, xEnd, yEnd);
		}

		// angles in degrees, counter-clockwise from the x axis; the position ends at start + sweep
		internal static bool AngleArc(IntPtr hdc, int x, int y, int radius, float startAngle, float sweepAngle)
		{
			if (radius < 0)
			{
				return false;
			}
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			double angle = (startAngle + sweepAngle) * Math.PI / 180.0;
			state.PositionX = (int)Math.Round(x + radius * Math.Cos(angle), MidpointRounding.AwayFromZero);
			state.PositionY = (int)Math.Round(y - radius * Math.Sin(angle), MidpointRounding.AwayFromZero);
			return true;
		}

		internal static bool PolyBezierTo(IntPtr hdc, NativePoint[] points, uint count)
		{
			if (points == null || count > points.Length || count % 3 != 0)
			{
				return false;
			}
			return GdiNative.PolylineTo(hdc, points, count);
		}

		internal static bool CloseFigure(IntPtr hdc)
		{
			return true;
		}

		internal static bool FillPath(IntPtr hdc)
		{
			return true;
		}

		internal static bool StrokePath(IntPtr hdc)
		{
			return true;
		}

		internal static bool StrokeAndFillPath(IntPtr hdc)
		{
			return true;
		}

		internal static bool GetWorldTransform(IntPtr hdc, ref ElementState xform)
		{
			xform = GdiDeviceState.Of(hdc).World;
			return true;
		}

		internal static bool SetWorldTransform(IntPtr hdc, ref ElementState xform)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			if (state.GraphicsMode != 2 || xform.ᜀ * xform.ᜃ - xform.ᜁ * xform.ᜂ == 0f)
			{
				return false;
			}
			state.World = xform;
			return true;
		}

		internal static int GetTextAlign(IntPtr hdc)
		{
			return GdiDeviceState.Of(hdc).TextAlign;
		}

		internal static int SetTextAlign(IntPtr hdc, int align)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			int previous = state.TextAlign;
			state.TextAlign = align;
			return previous;
		}

		internal static int GetTextColor(IntPtr hdc)
		{
			return GdiDeviceState.Of(hdc).TextColor;
		}

		internal static int SetTextColor(IntPtr hdc, int color)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			int previous = state.TextColor;
			state.TextColor = color & 0xFFFFFF;
			return previous;
		}

		internal static int GetBkColor(IntPtr hdc)
		{
			return GdiDeviceState.Of(hdc).BackColor;
		}

		internal static int SetBkColor(IntPtr hdc, int color)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			int previous = state.BackColor;
			state.BackColor = color & 0xFFFFFF;
			return previous;
		}

		internal static int SetBkMode(IntPtr hdc, int mode)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			if (mode != 1 && mode != 2)
			{
				return 0;
			}
			int previous = state.BackMode;
			state.BackMode = mode;
			return previous;
		}

		internal static int GetPolyFillMode(IntPtr hdc)
		{
			return GdiDeviceState.Of(hdc).PolyFillMode;
		}

		internal static int SetPolyFillMode(IntPtr hdc, int mode)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			if (mode != 1 && mode != 2)
			{
				return 0;
			}
			int previous = state.PolyFillMode;
			state.PolyFillMode = mode;
			return previous;
		}

		internal static int SetArcDirection(IntPtr hdc, int direction)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			if (direction != 1 && direction != 2)
			{
				return 0;
			}
			int previous = state.ArcDirection;
			state.ArcDirection = direction;
			return previous;
		}

		// With TA_UPDATECP the text starts at the current position, which moves by the advance of the text: the sum
		// of the dx array (x values of the pairs with ETO_PDY), or the extent of the text in the selected font.
		internal static bool ExtTextOut(IntPtr hdc, int x, int y, int options, ref BoundingBox rect, string text, int count, IntPtr dx)
		{
			GdiDeviceState state = GdiDeviceState.Of(hdc);
			if ((state.TextAlign & 1) == 0 || count <= 0)
			{
				return true;
			}
			double advance = 0.0;
			if (dx != IntPtr.Zero)
			{
				int step = (options & 0x2000) != 0 ? 8 : 4;
				for (int i = 0; i < count; i++)
				{
					advance += Marshal.ReadInt32(dx, i * step);
				}
			}
			else if (text != null)
			{
				Size extent = Size.Empty;
				if (GdiNative.GetTextExtentPoint32(hdc, text, Math.Min(count, text.Length), ref extent))
				{
					advance = extent.Width;
				}
			}
			int horizontal = state.TextAlign & 6;
			if (horizontal == 2)
			{
				state.PositionX -= (int)Math.Round(advance, MidpointRounding.AwayFromZero);
			}
			else if (horizontal == 0)
			{
				state.PositionX += (int)Math.Round(advance, MidpointRounding.AwayFromZero);
			}
			return true;
		}

		// a font made from the LOGFONT's face name, height (pixels), weight, italic, underline, strike-out and charset
		// (Mono's Font.FromLogFont takes only its own LOGFONT type); its ToHfont handle is the key of the GDI object
		internal static IntPtr CreateFontIndirect(ViewerSettings logFont)
		{
			Font font;
			try
			{
				FontStyle style = (logFont.ᜄ > 400 ? FontStyle.Bold : 0) | (logFont.ᜅ ? FontStyle.Italic : 0)
					| (logFont.ᜆ ? FontStyle.Underline : 0) | (logFont.ᜇ ? FontStyle.Strikeout : 0);
				font = new Font(logFont.ᜍ, Math.Abs(logFont.ᜀ), style, GraphicsUnit.Pixel, logFont.ᜈ);
			}
			catch (Exception)
			{
				Kernel32Native.SetLastError(87);
				return IntPtr.Zero;
			}
			return GdiNative.AddObject(font.ToHfont(), font);
		}

		internal static bool DeleteObject(IntPtr obj)
		{
			return GdiNative.DeleteObject(obj);
		}
	}
}
