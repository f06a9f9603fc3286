/*
 * Fills text, closed curves, rectangles, paths and pies on this clip state and ends graphics
 * containers. Each fill first turns the brush into writer options through PdfGraphicsConverter,
 * returning early when the brush counts as transparent, then calls Render() before any drawing.
 * When centerWindow is false, the drawing goes to the single Renderer(). Otherwise the same call
 * is repeated on the Shape() of every entry in glyphRuns, fillParts and capSegments, in that
 * order, and a null array is skipped.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace talvira
{
	internal partial class ClipState : IGraphicsContext
	{
		public void BuildLayout(string text, ushort[] glyphs, bool useGlyphs, Font font, FontSpec fontSpec, bool asOutline, Brush brush, RectangleF layout, StringFormat format, float spacing, bool textFlag, RectangleF clip)
		{
			if (!useGlyphs && text == null)
			{
				// Text is required only when glyphs are not used; the glyph path below checks
				// glyphs instead.
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("䐅쬇켉᜿慁ᷗ㓉䳋컍軏벑ⳓᖕ籗㻙エ֝놟蓡ἣ", 5));
			}
			if (useGlyphs && glyphs == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
			}
			if (brush == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
			}
			if (format == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
			}
			IPdfWriterOptions options = PdfGraphicsConverter.CreateTextGraphics(this, brush, format);
			ColorValue background = options.Background();
			ActionSet outline;
			// A FontSpec takes priority, so font may be null only when fontSpec is supplied.
			if (fontSpec != null)
			{
				outline = this.GetObjectOutline(fontSpec);
			}
			else
			{
				if (font == null)
				{
					throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
				}
				outline = useGlyphs ? this.GetGlyphOutline(glyphs, font) : this.GetTextOutline(text, font);
			}
			if (!this.centerWindow)
			{
				outline.Size = this.Renderer().ᢌ(outline.Size, this.Renderer().ny(), BlendMode.ᜅ);
			}
			else if (this.glyphRuns != null && this.glyphRuns.Length != 0)
			{
				Slot[] slots = this.glyphRuns;
				outline.Size = slots[0].Shape().ᢌ(outline.Size, slots[0].Shape().ny(), BlendMode.ᜅ);
			}
			// A set background colour becomes the foreground and the background is reset to its
			// default, so the text is painted in that colour.
			if (!background.IsUnset)
			{
				options.Foreground(background);
				options.Background(ColorValue.DefaultValue);
			}
			// Spacing adds to the existing depth rather than replacing it.
			options.Depth(options.Depth() + spacing);
			this.Render();
			// RectangleF is a struct, so widening this local copy to int.MaxValue leaves the
			// caller's rectangle unchanged.
			layout.Width = 2147483647f;
			if (!this.centerWindow)
			{
				this.Renderer().ᜅ(layout, text, glyphs, useGlyphs, outline, options, clip, textFlag);
				return;
			}
			if (this.glyphRuns != null)
			{
				Slot[] slots = this.glyphRuns;
				for (int i = 0; i < slots.Length; i++)
				{
					slots[i].Shape().ᜅ(layout, text, glyphs, useGlyphs, outline, options, clip, textFlag);
				}
			}
			if (this.fillParts != null)
			{
				Cell[] cells = this.fillParts;
				for (int i = 0; i < cells.Length; i++)
				{
					cells[i].Shape().ᜅ(layout, text, glyphs, useGlyphs, outline, options, clip, textFlag);
				}
			}
			if (this.capSegments != null)
			{
				Tile[] tiles = this.capSegments;
				for (int i = 0; i < tiles.Length; i++)
				{
					tiles[i].Shape().ᜅ(layout, text, glyphs, useGlyphs, outline, options, clip, textFlag);
				}
			}
		}

		/// <summary>
		/// Throws on a null container before any rendering or state change.
		/// </summary>
		public void EndContainer2(GraphicsContainer container)
		{
			if (container == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
			}
			// The first call after isDirty2 is cleared runs RenderSegments twice, the extra pass
			// before the flag is set; later calls run it once.
			if (!this.isDirty2)
			{
				this.RenderSegments();
				this.isDirty2 = true;
			}
			this.RenderSegments();
			this.Canvas().EndContainer(container);
			// The container is closed before isDirty is set.
			this.isDirty = true;
		}

		public void FillClosedCurve(Brush brush, PointF[] points, FillMode fillMode, float tension)
		{
			// The temporary path is disposed once FillPath returns; null-brush checks happen
			// inside FillPath.
			using (GraphicsPath path = new GraphicsPath(fillMode))
			{
				path.AddClosedCurve(points, tension);
				this.FillPath(brush, path);
			}
		}

		public void FillRectangle(Brush brush, RectangleF rect)
		{
			if (brush == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
			}
			if (PdfGraphicsConverter.IsBrushTransparent(this, brush))
			{
				return;
			}
			IPdfWriterOptions options = PdfGraphicsConverter.ConvertBrush(this, brush);
			// Drawing is skipped only when both options and their container exist and sb() returns
			// zero.
			if (options == null || options.Container() == null || options.Container().sb() != 0)
			{
				this.Render();
				this.ApplyClip(rect, options);
			}
		}

		public void FillPath(Brush brush, GraphicsPath path)
		{
			if (brush == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			if (path == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			if (PdfGraphicsConverter.IsBrushTransparent(this, brush))
			{
				return;
			}
			IPdfWriterOptions options = PdfGraphicsConverter.ConvertBrush(this, brush);
			if (options == null || options.Container() == null || options.Container().sb() != 0)
			{
				this.Render();
				this.ApplyClip(path, options);
			}
		}

		public void FillPie(Brush brush, float x, float y, float width, float height, float startAngle, float sweepAngle)
		{
			RectangleF rect = new RectangleF(x, y, width, height);
			// Both angles are negated before use, so a start of 30 and sweep of 90 arrive as -30
			// and -90.
			startAngle *= -1f;
			sweepAngle *= -1f;
			if (PdfGraphicsConverter.IsBrushTransparent(this, brush))
			{
				return;
			}
			IPdfWriterOptions options = PdfGraphicsConverter.ConvertBrush(this, brush);
			// The same skip rule as FillRectangle, written as an early return.
			if (options != null && options.Container() != null && options.Container().sb() == 0)
			{
				return;
			}
			this.Render();
			if (!this.centerWindow)
			{
				// GetClipBounds() is called again for each target shape.
				this.Renderer().nv(rect, startAngle, sweepAngle, options, this.GetClipBounds());
				return;
			}
			if (this.glyphRuns != null && this.glyphRuns.Length != 0)
			{
				Slot[] slots = this.glyphRuns;
				for (int i = 0; i < slots.Length; i++)
				{
					slots[i].Shape().nv(rect, startAngle, sweepAngle, options, this.GetClipBounds());
				}
			}
			if (this.fillParts != null)
			{
				Cell[] cells = this.fillParts;
				for (int i = 0; i < cells.Length; i++)
				{
					cells[i].Shape().nv(rect, startAngle, sweepAngle, options, this.GetClipBounds());
				}
			}
			if (this.capSegments != null)
			{
				Tile[] tiles = this.capSegments;
				for (int i = 0; i < tiles.Length; i++)
				{
					tiles[i].Shape().nv(rect, startAngle, sweepAngle, options, this.GetClipBounds());
				}
			}
		}
	}
}
