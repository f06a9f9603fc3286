/*
 * Builds clip geometry from the current GDI+ clip state and sends it to every drawing target: the
 * catalog's slots when centerWindow is set, otherwise the main renderer, then the trailer's cells
 * and the info tiles. DrawPaths takes each path from GetClipPaths, converts its point types and
 * fill mode, and passes them with writer options to each target. GetClipPaths reads boundsRegion
 * when isClipped is set, otherwise clipRegion, and turns it into rectangles. The outline methods
 * clone the font and hand it, with flags, to a font-adding call on the document.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using EvoPdf;

namespace talvira
{
	internal partial class ClipState : IGraphicsContext
	{
		/// <summary>
		/// Visits the same targets in the same order as DrawPaths and calls ᜆ then ᜅ on each one.
		/// When centerWindow is set and there are no slots, neither the slots nor the renderer get
		/// a call.
		/// </summary>
		private void RenderSegments()
		{
			if (this.centerWindow)
			{
				Slot[] slots = this.geometry.Catalog().ᜁ();
				if (slots != null && slots.Length != 0)
				{
					foreach (Slot slot in slots)
					{
						slot.Shape().ᜆ();
						slot.Shape().ᜅ();
					}
				}
			}
			else
			{
				this.Renderer().ᜆ();
				this.Renderer().ᜅ();
			}
			Cell[] cells = this.geometry.Trailer().ᜃ();
			if (cells != null)
			{
				foreach (Cell cell in cells)
				{
					cell.Shape().ᜆ();
					cell.Shape().ᜅ();
				}
			}
			Tile[] tiles = this.geometry.Info().ᜃ();
			if (tiles != null)
			{
				foreach (Tile tile in tiles)
				{
					tile.Shape().ᜆ();
					tile.Shape().ᜅ();
				}
			}
		}

		/// <summary>
		/// ResetFlags and ClearFlags both only set isDirty to true, so they have the same effect.
		/// </summary>
		private void ResetFlags()
		{
			this.isDirty = true;
		}

		private void ClearFlags()
		{
			this.isDirty = true;
		}

		public void DrawPaths()
		{
			GraphicsPath[] array = this.GetClipPaths();
			for (int i = 0; i < array.Length; i++)
			{
				GraphicsPath sp = array[i];
				// The first entry is null when the region produced no rectangles, so that case
				// draws only clipPath, if present.
				if (sp == null)
				{
					continue;
				}
				IPdfWriterOptions options = this.Document().Source2();
				PointF[] pathPoints = sp.PathPoints;
				PathPointType[] path = this.GetPathPointTypes(sp);
				// The fill mode is stored on the options before any target receives them, and the
				// same options object goes to every target for this path.
				options.Handler(this.GetFillMode(sp));
				if (this.centerWindow)
				{
					Slot[] slots = this.geometry.Catalog().ᜁ();
					if (slots != null && slots.Length != 0)
					{
						foreach (Slot slot in slots)
						{
							slot.Shape().ᜅ(pathPoints, path, options);
						}
					}
				}
				else
				{
					this.Renderer().ᜅ(pathPoints, path, options);
				}
				Cell[] cells = this.geometry.Trailer().ᜃ();
				if (cells != null)
				{
					foreach (Cell cell in cells)
					{
						cell.Shape().ᜅ(pathPoints, path, options);
					}
				}
				Tile[] tiles = this.geometry.Info().ᜃ();
				if (tiles != null)
				{
					foreach (Tile tile in tiles)
					{
						tile.Shape().ᜅ(pathPoints, path, options);
					}
				}
			}
		}

		private PathPointType[] GetPathPointTypes(GraphicsPath path)
		{
			if (path == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("obnepNqCW3/u19twKe", 15));
			}
			// Each byte is cast as it is, so GDI+ flag bits such as the close-subpath marker stay
			// combined with the point type.
			byte[] pathTypes = path.PathTypes;
			PathPointType[] array = new PathPointType[pathTypes.Length];
			for (int i = 0; i < pathTypes.Length; i++)
			{
				PathPointType pathPointType = (PathPointType)pathTypes[i];
				array[i] = pathPointType;
			}
			return array;
		}

		private ImageScaling GetFillMode(GraphicsPath path)
		{
			if (path == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("wobu`{mxjdpv", 16));
			}
			ImageScaling result;
			// Winding maps to ᜀ, and every other mode, such as Alternate, maps to ᜁ.
			if (path.FillMode == FillMode.Winding)
			{
				result = ImageScaling.ᜀ;
			}
			else
			{
				result = ImageScaling.ᜁ;
			}
			return result;
		}

		private GraphicsPath[] GetClipPaths()
		{
			RectangleF[] array = null;
			GraphicsPath graphicsPath = null;
			Region region = null;
			GraphicsPath[] result;
			if (this.isClipped)
			{
				region = this.boundsRegion;
			}
			else
			{
				region = this.clipRegion;
			}
			if (!region.IsEmpty(this.Canvas()))
			{
				// An identity matrix returns the scans in the region's own coordinates.
				array = region.GetRegionScans(new Matrix());
			}
			else
			{
				// An empty region becomes one 1x1 rectangle at (-1048576, -1048576), so the path
				// encloses only a point far from the origin.
				array = new RectangleF[]
				{
					new RectangleF(-1048576f, -1048576f, 1f, 1f)
				};
			}
			if (array != null && array.Length != 0)
			{
				graphicsPath = new GraphicsPath(FillMode.Winding);
				graphicsPath.AddRectangles(array);
			}
			// When clipped, the region path and clipPath are returned as separate entries, and
			// DrawPaths sends each one to every target in turn.
			if (this.isClipped)
			{
				result = new GraphicsPath[]
				{
					graphicsPath,
					this.clipPath
				};
			}
			else
			{
				result = new GraphicsPath[]
				{
					graphicsPath
				};
			}
			return result;
		}

		public ActionSet GetTextOutline(string text, Font font)
		{
			if (text == null)
			{
				throw new Exception("The text is null.");
			}
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("oo{efpmPkyyzk", 18));
			}
			bool hasMultibyte = ConversionHelper.HasMultibyteChars(text);
			font = (Font)font.Clone();
			bool flag;
			// Multibyte text forces true. Otherwise the flag comes from ShowStatusBar, or is false
			// with no geometry: "abc" with null geometry gives false.
			if (hasMultibyte)
			{
				flag = true;
			}
			else if (this.geometry == null)
			{
				flag = false;
			}
			else
			{
				flag = this.geometry.ShowStatusBar();
			}
			return this.Document().lv().AddFontWithOptions(font, null, false, flag);
		}

		public ActionSet GetGlyphOutline(ushort[] glyphs, Font font)
		{
			if (glyphs == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("jhyq|eTg,w3H:<m8u1;", 18));
			}
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("L7]ET0NAV@LJE", 18));
			}
			font = (Font)font.Clone();
			// Glyph requests always pass true as the last flag. The glyph values are only checked
			// for null.
			return this.Document().lv().AddFontWithOptions(font, null, false, true);
		}

		public ActionSet GetObjectOutline(FontSpec spec)
		{
			if (spec == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("DFGI\u0007", 1));
			}
			return this.Document().lv().AddFontWithOptions(null, spec, true, true);
		}
	}
}
