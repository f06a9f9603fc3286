/*
 * Models a GDI-style drawing state on top of System.Drawing: it holds the selected pen, brush,
 * font, path and scale, and forwards position, arc, text and fill settings to a native device
 * handle. The handle comes from a Graphics lazily created over a 1x1 scratch bitmap, so it exists
 * only after the first call that needs it. Unset pens, brushes and fonts fall back to defaults
 * from a shared ResourceCache, and objects held by that cache are released through the cache
 * rather than disposed one by one. SaveState and RestoreStates keep snapshots of the context on a
 * stack.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace talvira
{
	internal class DeviceContext : IDisposable
	{
		private ResourceCache resources;
		private IntPtr deviceHandle;
		private Font textFont;
		private FontSpec fontSource;
		private Brush fillBrush;
		private Pen outlinePen;
		private GraphicsPath currentPath;
		private Bitmap surface;
		private GraphicsState savedGraphicsState;
		private Graphics canvas;
		private bool hasPath;
		private float scale;
		private Stack stateStack;
		private Bitmap scratchBitmap;
		private PointF resolution;

		public ResourceCache Resources()
		{ 
			if(resources == null)
				resources = new ResourceCache();
			return resources; 
		}

		/// <summary>
		/// The handle is fetched once and kept until Dispose, which releases it before disposing
		/// the canvas.
		/// </summary>
		public IntPtr DeviceHandle()
		{ 
			if(deviceHandle == IntPtr.Zero)
				deviceHandle = Canvas().GetHdc();
			return deviceHandle; 
		}

		public GraphicsState SavedGraphicsState()
		{ 
			return savedGraphicsState; 
		}

		public void SetSavedGraphicsState(GraphicsState value)
		{ 
			savedGraphicsState = value; 
		}

		/// <summary>
		/// These aliases forward to the lazy getters, so any of them may create a default object or
		/// the device handle on first use.
		/// </summary>
		public Pen Pen() => OutlinePen();
		public Pen GetPen() => OutlinePen();
		public Brush Brush() => FillBrush();
		public Brush ᜢ() => FillBrush();
		public bool InPath() => HasPath();
		public bool IsInPath() => HasPath();
		public GraphicsPath GetPath() => CurrentPath();
		public IntPtr GetDeviceContext() => DeviceHandle();
		public IntPtr ᜦ() => DeviceHandle();
		public Font ᜤ() => TextFont();
		public FontSpec ᜣ() => FontSource();
		public Color afj() => BackColor();
		public float afm() => Scale();
		public BrushRecord afg() => TextAlignment();

		/// <summary>
		/// A default font is loaded only when neither a font nor a font source is set, so with only
		/// a source set this returns null.
		/// </summary>
		public Font TextFont()
		{ 
			if(textFont == null && fontSource == null)
				textFont = Resources().GetResource(ResourceKey.DefaultFont) as Font;
			return textFont; 
		}

		/// <summary>
		/// Choosing a different font drops the font source, just as SetFontSource drops the font.
		/// </summary>
		public void SetTextFont(Font value)
		{
			if(textFont != value)
			    fontSource = null;
			textFont = value; 
		}

		public FontSpec FontSource()
		{ 
			return fontSource; 
		}

		public void SetFontSource(FontSpec value)
		{ 
			fontSource = value;
			textFont = null; 
		}
		
		public Brush FillBrush()
		{ 
			if(fillBrush == null)
				fillBrush = Resources().GetResource(ResourceKey.DefaultBrush) as Brush;
			return fillBrush; 
		}

		public void SetFillBrush(Brush value)
		{ 
			fillBrush = value; 
		}

		public Pen OutlinePen()
		{ 
			if(outlinePen == null)
				outlinePen = Resources().GetResource(ResourceKey.DefaultPen) as Pen;
			return outlinePen; 
		}

		public void SetOutlinePen(Pen value)
		{ 
			outlinePen = value; 
		}

		public GraphicsPath CurrentPath()
		{ 
			return currentPath; 
		}

		/// <summary>
		/// The replaced path is disposed unless the cache holds it, so a caller must not keep using
		/// a path after replacing it.
		/// </summary>
		public void SetCurrentPath(GraphicsPath value)
		{ 
			if(currentPath != value)
			{
				if(currentPath != null && !Resources().ContainsResource(currentPath))
					currentPath.Dispose();
				currentPath = value; 
			}
		}

		public Bitmap Surface()
		{ 
			return surface; 
		}

		public Graphics Canvas()
		{
			// Built over the 1x1 bitmap made in the constructor.
			if(canvas == null)
				canvas = Graphics.FromImage(scratchBitmap);

			return canvas;
		}

		/// <summary>
		/// Gets the location that drawing operations must start
		/// </summary>
		public PointF CurrentPosition()
		{
			BezierPoints position;
			position = new BezierPoints();
			// MoveToEx moves to (0,0) and writes the old position into position; if that worked,
			// the second call moves back, e.g. from (40,25) to (0,0) and back to (40,25), leaving
			// the device position as it was.
			bool moved = PathNative.MoveToEx(DeviceHandle(), 0, 0, ref position);
			GraphicsHandleBase.CheckResult(moved);
			if(moved)
			{
				BezierPoints previous;
				previous = new BezierPoints();
				GraphicsHandleBase.CheckResult(PathNative.MoveToEx(DeviceHandle(), position.X, position.Y, ref previous));
			}
			return BezierPoints.ToPointF(position);
		}

		public void SetCurrentPosition(PointF value)
		{ 
			BezierPoints previous;
			previous = new BezierPoints();
			// Coordinates are truncated toward zero, so (12.7, 3.9) becomes (12, 3).
			GraphicsHandleBase.CheckResult(PathNative.MoveToEx(DeviceHandle(), (int)value.X, (int)value.Y, ref previous));
		}

		public bool HasPath()
		{ 
			// True only when the flag is set and a path object exists.
			if(hasPath)
			{
			    return CurrentPath() != null;
			}
			return false;
		}

		public void SetHasPath(bool value)
		{
			if(hasPath != value)
			{
			    hasPath = value;
			}
		}

		/// <summary>
		/// Sets the direction that circles and arcs are drawn.
		/// </summary>
		public void SetArcDirection(ArcDirection value)
		{ 
			// A zero return from the native call signals failure, which is passed to CheckResult.
			if(PathNative.SetArcDirection(DeviceHandle(), (int)value) == 0)
				GraphicsHandleBase.CheckResult(false);
		}

		public BrushRecord TextAlignment()
		{ 
			return (BrushRecord)PathNative.GetTextAlign(DeviceHandle()); 
		}

		public void SetTextAlignment(BrushRecord value)
		{ 
			PathNative.SetTextAlign(DeviceHandle(), (int)value); 
		}

		public Color TextColor()
		{ 
			return ColorHelper.ColorFromBgr(PathNative.GetTextColor(DeviceHandle())); 
		}

		public void SetTextColor(Color value)
		{
			// ToWin32 packs the color as 0x00BBGGRR, which is why TextColor and BackColor read
			// values back through ColorFromBgr.
			int win32Color = ColorTranslator.ToWin32(value);
			PathNative.SetTextColor(DeviceHandle(), win32Color);
		}

		public Color BackColor()
		{ 
			//Retrieve the text background
			return ColorHelper.ColorFromBgr(PathNative.GetBkColor(DeviceHandle())); 
		}

		public void SetBackColor(Color value)
		{
			//Convert our color to a win32 color and set
			int win32Color = ColorTranslator.ToWin32(value);
			PathNative.SetBkColor(DeviceHandle(), win32Color);
		}

		public FillMode PolygonFillMode()
		{
			int mode = PathNative.GetPolyFillMode(DeviceHandle());
			// Native modes are one higher than FillMode values: native 1 maps to Alternate (0) and
			// 2 to Winding (1); zero means failure, which is reported before Winding is returned.
			if(mode > 0)
				return (FillMode)(mode - 1);
			GraphicsHandleBase.CheckResult(false);
			return FillMode.Winding;
		}

		public void SetPolygonFillMode(FillMode value)
		{
			// The same offset in reverse: Winding (1) is sent as 2.
			int mode = (int)value + 1;
			if(PathNative.SetPolyFillMode(DeviceHandle(), mode) == 0)
				GraphicsHandleBase.CheckResult(false);
		}

		public PointF Resolution()
		{ 
			return this.resolution; 
		}

		public float Scale()
		{ 
			return this.scale; 
		}

		public void SetScale(float value)
		{
			if(this.scale != value)
			{
			    this.scale = value;
			}
		}

		private Stack StateStack()
		{
			if(stateStack == null)
				stateStack = new Stack();
			return stateStack;
		}
		
		public DeviceContext()
		{
			this.scratchBitmap = new Bitmap(1, 1);
			// Resolution starts at 96 by 96, and nothing in this class changes it.
			this.resolution = new PointF(96f, 96f); 
		}

		public void Dispose()
		{
			// Only objects the cache does not hold are disposed here; cached ones are released by
			// ReleaseResources below.
			if(TextFont() != null && !Resources().ContainsResource(TextFont()))
				TextFont().Dispose();

			if(OutlinePen() != null && !Resources().ContainsResource(OutlinePen()))
				OutlinePen().Dispose();

			if(FillBrush() != null && !Resources().ContainsResource(FillBrush()))
				FillBrush().Dispose();

			if(CurrentPath() != null && !Resources().ContainsResource(CurrentPath()))
				CurrentPath().Dispose();

			// When a handle was taken, it is released before the canvas and the scratch bitmap are
			// disposed.
			if(deviceHandle != IntPtr.Zero && canvas != null)
			{
				GdiNative.ReleaseDC(IntPtr.Zero, deviceHandle);
				canvas.ReleaseHdc(deviceHandle);
				canvas.Dispose();
				canvas = null;
				scratchBitmap.Dispose();
				scratchBitmap = null;
			}
			
			if(scratchBitmap != null)
			{
			    scratchBitmap.Dispose();
			    scratchBitmap = null;
			}
			
			if(stateStack != null)
			{
			    stateStack.Clear();
			    stateStack = null;
			}

			ReleaseResources();

			// The fields are cleared so the getters no longer hand out the objects disposed above.
			textFont = null;
			outlinePen = null;
			fillBrush = null;
			currentPath = null;
		}

		/// <summary>
		/// Selects a GDI object
		/// </summary>
		public void SelectObject(object obj)
		{
			FontHandle handle;
			Pen pen;
			Font font;
			Brush brush;

			// Type tests run in the order pen, brush, font handle, font; any other type is
			// ignored.
			if(obj == null)
				return;

			pen = obj as Pen;
			if(pen != null)
			{
			    SetOutlinePen(pen);
			    return;
			}

			brush = obj as Brush;
			if(brush != null)
			{
			    SetFillBrush(brush);
			    return;
			}

			handle = obj as FontHandle;
			if(handle != null)
			{
				// A handle with a live font selects that font; an empty one selects its descriptor
				// as the font source instead. Either way the handle's Offset becomes the scale,
				// while a plain Font resets the scale to 0.
				if(!handle.IsEmpty())
					SetTextFont(handle.CurrentFont);
				else
					SetFontSource(handle.Descriptor);
				SetScale(handle.Offset);
				return;
			}

			font = obj as Font;
			if(font != null)
			{
				SetTextFont(font);
				SetScale(0f);
			}
		}

		public void ReleaseObject(object obj)
		{
			FontHandle handle;
			Pen pen;
			Font font;
			Brush brush;

			if(obj == null)
				return;

			// Disposes the object by type; unlike SelectObject, this leaves the context's current
			// selections untouched.
			pen = obj as Pen;
			if(pen != null)
			{
			    pen.Dispose();
			    return;
			}

			brush = obj as Brush;
			if(brush != null)
			{
			    brush.Dispose();
			    return;
			}

			handle = obj as FontHandle;
			if(handle != null)
			{
			    handle.Dispose();
			    return;
			}

			font = obj as Font;
			if(font != null)
			    font.Dispose();
		}

		public void SaveState()
		{ 
			DeviceContext state = new DeviceContext();
			CopyStateTo(state);
			// The path is cloned so later edits to the live path leave the snapshot unchanged; the
			// other members are shared by reference.
			if(currentPath != null)
				state.currentPath = (GraphicsPath)currentPath.Clone();
			StateStack().Push(state);
		}

		public void RestoreStates(int count)
		{
			int remaining;
			// A non-negative count keeps that many states: with 5 saved and count 2, three are
			// popped. A negative count pops -count states, capped at the stack size, so count -2
			// pops two.
			if(count >= 0)
			    remaining = Math.Max(StateStack().Count - count, 0);
			else
			    remaining = Math.Min(-count, StateStack().Count);

			if(remaining > 0)
			{
			    DeviceContext state = null;
				while(remaining-- != 0)
					state = (DeviceContext)StateStack().Pop();
				// Only the last popped snapshot is applied; those popped before it are discarded.
				state.CopyStateTo(this);
			}
		}

		private void CopyStateTo(DeviceContext target)
		{
			// A null target throws.
			if(target == null)
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
			
			//Save attributes
			target.resources = this.resources;
			// Fields are assigned directly rather than through the setters, so nothing in the
			// target is disposed, and the target shares the same objects, handle, canvas and
			// stack.
			target.deviceHandle = this.deviceHandle;
			target.textFont = this.textFont;
			target.fontSource = this.fontSource;
			target.fillBrush = this.fillBrush;
			target.outlinePen = this.outlinePen;
			target.currentPath = this.currentPath;
			target.surface = this.surface;
			target.savedGraphicsState = this.savedGraphicsState;
			target.canvas = this.canvas;
			target.hasPath = this.hasPath;
			target.scale = this.scale;
			target.stateStack = this.stateStack;
		}

		/// <summary>
		/// Releases the cached GDI objects
		/// </summary>
		private void ReleaseResources()
		{ 
			// Every non-null cached object is released by type, then the cache is emptied.
			if(Resources().Entries.Count > 0)
			{
				foreach(object key in Resources().Entries.Keys)
				{
					object entry = Resources().Entries[key];
					if(entry != null)
						ReleaseObject(entry);
				}
			}

			Resources().Clear();
		}
	}
}
