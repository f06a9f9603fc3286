// Stand-in for the state that gdi32 keeps in a device context, for GdiNative and PathNative: mapping mode, window and
// viewport origin and extent, graphics mode and world transform, current position, text alignment and colours,
// background mode, polygon fill mode, arc direction, miter limit, SaveDC/RestoreDC, and the conversion from logical
// to device units. The state is found by the DC handle the caller holds (a handle from Graphics.GetHdc, or one that
// GetDC/CreateCompatibleDC hand out) and lives until ReleaseDC/DeleteDC.
using System;
using System.Collections;

namespace talvira
{
	internal class GdiDeviceState
	{
		private const int DotsPerInch = 96;

		private static readonly Hashtable states = new Hashtable();

		private static long nextHandle = 0x0EDC0000;

		public int MapMode = 1;

		public int GraphicsMode = 1;

		public int WindowOrgX;

		public int WindowOrgY;

		public int WindowExtX = 1;

		public int WindowExtY = 1;

		public int ViewportOrgX;

		public int ViewportOrgY;

		public int ViewportExtX = 1;

		public int ViewportExtY = 1;

		public ElementState World = GdiDeviceState.Identity();

		public int PositionX;

		public int PositionY;

		public int TextAlign;

		public int TextColor;

		public int BackColor = 0xFFFFFF;

		public int BackMode = 2;

		public int PolyFillMode = 1;

		public int ArcDirection = 1;

		public float MiterLimit = 10f;

		public int StretchBltMode = 1;

		public int IcmMode = 1;

		public int Layout;

		private Stack saved;

		/// <summary>
		/// A handle with no state yet gets a fresh default state here, so calls on any unknown
		/// handle succeed, where gdi32 fails a call whose handle is not a DC.
		/// </summary>
		public static GdiDeviceState Of(IntPtr hdc)
		{
			lock (GdiDeviceState.states)
			{
				GdiDeviceState state = GdiDeviceState.states[hdc.ToInt64()] as GdiDeviceState;
				if (state == null)
				{
					state = new GdiDeviceState();
					GdiDeviceState.states[hdc.ToInt64()] = state;
				}
				return state;
			}
		}

		public static IntPtr Create()
		{
			lock (GdiDeviceState.states)
			{
				GdiDeviceState.nextHandle += 4;
				GdiDeviceState.states[GdiDeviceState.nextHandle] = new GdiDeviceState();
				return new IntPtr(GdiDeviceState.nextHandle);
			}
		}

		public static bool Release(IntPtr hdc)
		{
			lock (GdiDeviceState.states)
			{
				if (!GdiDeviceState.states.ContainsKey(hdc.ToInt64()))
				{
					return false;
				}
				GdiDeviceState.states.Remove(hdc.ToInt64());
				return true;
			}
		}

		public static ElementState Identity()
		{
			ElementState identity = default(ElementState);
			identity.ᜀ = 1f;
			identity.ᜃ = 1f;
			return identity;
		}

		// a then b, for row vectors (x, y, 1)
		public static ElementState Multiply(ElementState a, ElementState b)
		{
			ElementState result = default(ElementState);
			result.ᜀ = a.ᜀ * b.ᜀ + a.ᜁ * b.ᜂ;
			result.ᜁ = a.ᜀ * b.ᜁ + a.ᜁ * b.ᜃ;
			result.ᜂ = a.ᜂ * b.ᜀ + a.ᜃ * b.ᜂ;
			result.ᜃ = a.ᜂ * b.ᜁ + a.ᜃ * b.ᜃ;
			result.ᜄ = a.ᜄ * b.ᜀ + a.ᜅ * b.ᜂ + b.ᜄ;
			result.ᜅ = a.ᜄ * b.ᜁ + a.ᜅ * b.ᜃ + b.ᜅ;
			return result;
		}

		public bool IsIdentity()
		{
			return this.World.ᜀ == 1f && this.World.ᜁ == 0f && this.World.ᜂ == 0f && this.World.ᜃ == 1f && this.World.ᜄ == 0f && this.World.ᜅ == 0f;
		}

		public int SetMapMode(int mode)
		{
			if (mode < 1 || mode > 8)
			{
				return 0;
			}
			int previous = this.MapMode;
			this.MapMode = mode;
			int unitsPerInch;
			switch (mode)
			{
				case 1:
					this.WindowExtX = this.WindowExtY = 1;
					this.ViewportExtX = this.ViewportExtY = 1;
					return previous;
				case 3:
					unitsPerInch = 2540;
					break;
				case 4:
					unitsPerInch = 100;
					break;
				case 5:
					unitsPerInch = 1000;
					break;
				case 6:
					unitsPerInch = 1440;
					break;
				case 8:
					return previous;
				default:
					unitsPerInch = 254;
					break;
			}
			// Fixed mapping modes scale by a constant 96 dots per inch here, where gdi32 takes the
			// scale from the device's physical size and resolution, so a logical unit can come out
			// as a different number of pixels.
			this.WindowExtX = this.WindowExtY = unitsPerInch;
			this.ViewportExtX = DotsPerInch;
			this.ViewportExtY = -DotsPerInch;
			this.FixIsotropic();
			return previous;
		}

		public bool HasExtents()
		{
			return this.MapMode == 7 || this.MapMode == 8;
		}

		// MM_ISOTROPIC keeps one unit equally long on both axes by shrinking one viewport extent
		public void FixIsotropic()
		{
			if (this.MapMode != 7)
			{
				return;
			}
			double scaleX = Math.Abs((double)this.ViewportExtX / this.WindowExtX);
			double scaleY = Math.Abs((double)this.ViewportExtY / this.WindowExtY);
			if (scaleX > scaleY)
			{
				int extent = Math.Max(1, (int)Math.Round(Math.Abs(this.WindowExtX) * scaleY));
				this.ViewportExtX = this.ViewportExtX < 0 ? -extent : extent;
			}
			else if (scaleY > scaleX)
			{
				int extent = Math.Max(1, (int)Math.Round(Math.Abs(this.WindowExtY) * scaleX));
				this.ViewportExtY = this.ViewportExtY < 0 ? -extent : extent;
			}
		}

		// world space -> page space -> device space
		public void ToDevice(double x, double y, out double deviceX, out double deviceY)
		{
			double pageX = x * this.World.ᜀ + y * this.World.ᜂ + this.World.ᜄ;
			double pageY = x * this.World.ᜁ + y * this.World.ᜃ + this.World.ᜅ;
			deviceX = (pageX - this.WindowOrgX) * this.ViewportExtX / this.WindowExtX + this.ViewportOrgX;
			deviceY = (pageY - this.WindowOrgY) * this.ViewportExtY / this.WindowExtY + this.ViewportOrgY;
		}

		public int Save()
		{
			if (this.saved == null)
			{
				this.saved = new Stack();
			}
			// Only the fields of this class are saved, so RestoreDC here leaves the selected font
			// kept by GdiNative as it is, unlike gdi32, which also restores the objects that were
			// selected at SaveDC.
			GdiDeviceState copy = (GdiDeviceState)this.MemberwiseClone();
			copy.saved = null;
			this.saved.Push(copy);
			return this.saved.Count;
		}

		// level > 0: the state saved at that level; level < 0: that many levels back
		public bool Restore(int level)
		{
			int count = this.saved == null ? 0 : this.saved.Count;
			int target = level < 0 ? count + level + 1 : level;
			if (level == 0 || target < 1 || target > count)
			{
				return false;
			}
			GdiDeviceState state = null;
			while (this.saved.Count >= target)
			{
				state = (GdiDeviceState)this.saved.Pop();
			}
			Stack stack = this.saved;
			this.MapMode = state.MapMode;
			this.GraphicsMode = state.GraphicsMode;
			this.WindowOrgX = state.WindowOrgX;
			this.WindowOrgY = state.WindowOrgY;
			this.WindowExtX = state.WindowExtX;
			this.WindowExtY = state.WindowExtY;
			this.ViewportOrgX = state.ViewportOrgX;
			this.ViewportOrgY = state.ViewportOrgY;
			this.ViewportExtX = state.ViewportExtX;
			this.ViewportExtY = state.ViewportExtY;
			this.World = state.World;
			this.PositionX = state.PositionX;
			this.PositionY = state.PositionY;
			this.TextAlign = state.TextAlign;
			this.TextColor = state.TextColor;
			this.BackColor = state.BackColor;
			this.BackMode = state.BackMode;
			this.PolyFillMode = state.PolyFillMode;
			this.ArcDirection = state.ArcDirection;
			this.MiterLimit = state.MiterLimit;
			this.StretchBltMode = state.StretchBltMode;
			this.IcmMode = state.IcmMode;
			this.Layout = state.Layout;
			this.saved = stack;
			return true;
		}
	}
}
