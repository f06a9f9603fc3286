/*
 * Replays recorded path and region drawing records onto the canvas and graphics of a partial
 * PathRenderer class. Poly-draw records are built into a GraphicsPath from point and flag data,
 * while region records are built as a union of transformed rectangles. A shape is appended to the
 * canvas's open path when one exists; otherwise it is drawn. Each draw is first checked against
 * the context's Resources() bounds and is skipped if Contains matches. Around each render,
 * DrawShapes, DrawLines and DrawPaths are called with items found for the shape's bounds, then
 * called again with null once the render is done.
 */
using System;

using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Printing;
using System.Drawing.Design;

namespace talvira
{
	internal partial class PathRenderer : GraphicsHandleBase
	{
		/// <summary>
		/// Builds a path from poly-draw data: a bounding rectangle that is read and ignored, a
		/// 32-bit point count, the points, and then one flag byte per point.
		/// </summary>
		private void PlayPolyDraw(byte[] data, bool compressed)
		{
			if (data == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ࠟࠞ", 14));
			}
			int offset = 0;
			int intSize = IntSize;
			this.ReadIntRect(data, ref offset);
			int count = BitConverter.ToInt32(data, offset);
			offset += intSize;
			Point[] points = this.ReadPointArray(data, count, ref offset, compressed);
			// Takes only as many flag bytes as there are points and also as remain in the buffer,
			// so reading never runs past the end of data.
			int length = Math.Min(points.Length, data.Length - offset);
			this.GetCanvas().CurrentPosition();
			byte[] types = new byte[length];
			for (int index = 0; index < length; index++)
			{
				byte flags = data[offset + index];
				PathPointType type = PathPointType.Start;
				// Bit 0 adds CloseSubpath. Bits 1–2 choose the segment kind: 2 gives Line, 4 gives
				// Bezier, and any other value leaves Start. For example, a flag of 3 gives (3 & 6)
				// == 2, so the type is Line | CloseSubpath.
				if ((flags & 1) > 0)
				{
					type |= PathPointType.CloseSubpath;
				}
				if ((flags & 6) == 2)
				{
					type |= PathPointType.Line;
				}
				if ((flags & 6) == 4)
				{
					type |= PathPointType.Bezier;
				}
				types[index] = (byte)type;
			}
			GraphicsPath path = new GraphicsPath(points, types);
			path.FillMode = this.GetCanvas().PolygonFillMode();
			// While a path is open on the canvas, the shape is added to that path without being
			// drawn. Without an outline pen, nothing is drawn.
			if (this.GetCanvas().HasPath())
			{
				this.GetCanvas().CurrentPath().AddPath(path, false);
				return;
			}
			if (this.GetCanvas().OutlinePen() == null)
			{
				return;
			}
			RectangleF bounds = path.GetBounds(this.GetGraphics().Transform);
			bool excluded = false;
			// The Y coordinate is offset by Rotation() before each lookup, and the same offset is
			// used in every query below. A Contains match skips the whole draw.
			if (this.context.Resources().Count() > 0)
			{
				excluded = this.context.Resources().Contains(bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
			}
			if (!excluded)
			{
				if (this.isAdvanced)
				{
					RectangleF pathBounds = path.GetBounds(this.GetGraphics().Transform);
					Slot[] slots = this.context.Catalog().FindSlots(this.context.Rotation() + pathBounds.Y, this.context.Actions().PageIndex, pathBounds.Height);
					this.DrawShapes(slots);
				}
				if (this.context.Trailer().Count() > 0)
				{
					Cell[] cells = this.context.Trailer().FindCells(this.context.Actions().PageIndex, bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
					this.DrawLines(cells);
				}
				if (this.context.Info().Count() > 0)
				{
					Tile[] tiles = this.context.Info().FindTiles(this.context.Actions().PageIndex, bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
					this.DrawPaths(tiles);
				}
				// The null calls after the render mirror the lookups made before it. DrawLines and
				// DrawPaths run even when their lists were empty.
				base.GetGraphics().RenderPath(this.GetCanvas().OutlinePen(), path);
				if (this.isAdvanced)
				{
					this.DrawShapes(null);
				}
				this.DrawLines(null);
				this.DrawPaths(null);
			}
			path.Dispose();
		}

		private void SetArcDirection(IntPtr record)
		{
			Type headerType = typeof(ClipHeader);
			// The header's Direction value is cast straight to ArcDirection and stored on the
			// canvas, so later arcs use it.
			ArcDirection direction = (ArcDirection)((ClipHeader)this.ReadStructure(record, headerType)).Direction;
			this.GetCanvas().SetArcDirection(direction);
		}

		private void FlattenPath(IntPtr record)
		{
			// Flattening only happens when the canvas has a current path; otherwise the record has
			// no effect.
			if (this.GetCanvas().CurrentPath() != null)
			{
				this.GetCanvas().CurrentPath().Flatten();
			}
		}

		/// <summary>
		/// Widen turns the current path into the outline traced by the outline pen. Both the path
		/// and the pen must be present for this to happen.
		/// </summary>
		private void WidenPath(IntPtr record)
		{
			if (this.GetCanvas().CurrentPath() == null)
			{
				return;
			}
			if (this.GetCanvas().OutlinePen() == null)
			{
				return;
			}
			this.GetCanvas().CurrentPath().Widen(this.GetCanvas().OutlinePen());
		}

		/// <summary>
		/// Rectangle data starts right after the marshalled RegionHeader. The brush is chosen by
		/// the header's index into the canvas's resource items.
		/// </summary>
		private void FillRegion(byte[] data, IntPtr record)
		{
			if (data == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ࠟࠞ", 10));
			}
			Type headerType = typeof(RegionHeader);
			RegionHeader header = (RegionHeader)this.ReadStructure(record, headerType);
			int headerSize = Marshal.SizeOf(headerType);
			int rectangleCount = header.Region.Header.Count;
			int position = headerSize;
			// Each rectangle takes four ints. For example, with a count of 3 and an IntSize of 4
			// this gives 48 bytes, which is reduced if less data remains. The loop then advances
			// by the BoundingBox size.
			int length = Math.Min(rectangleCount * IntSize * 4, data.Length - position);
			int rectangleSize = Marshal.SizeOf(typeof(BoundingBox));
			Region region = new Region(Rectangle.Empty);
			for (int read = 0; read < length; read += rectangleSize)
			{
				RectangleF rectangle = BoundingBox.ToRectangleF(this.ReadIntRect(data, ref position));
				rectangle = this.TransformRectangle(rectangle);
				// The region starts empty, so its shape is exactly the union of the transformed
				// rectangles.
				region.Union(rectangle);
			}
			int brushIndex = header.BrushIndex;
			Brush brush = this.GetCanvas().Resources().Items()[brushIndex] as Brush;
			// A resource that is not a Brush makes the "as" cast yield null, and nothing is drawn.
			if (brush != null)
			{
				RectangleF bounds = region.GetBounds(this.GetGraphics());
				bool excluded = false;
				if (this.context.Resources().Count() > 0)
				{
					excluded = this.context.Resources().Contains(bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
				}
				if (!excluded)
				{
					if (this.isAdvanced)
					{
						RectangleF regionBounds = region.GetBounds(this.GetGraphics());
						Slot[] slots = this.context.Catalog().FindSlots(this.context.Rotation() + regionBounds.Y, this.context.Actions().PageIndex, regionBounds.Height);
						this.DrawShapes(slots);
					}
					if (this.context.Trailer().Count() > 0)
					{
						Cell[] cells = this.context.Trailer().FindCells(this.context.Actions().PageIndex, bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
						this.DrawLines(cells);
					}
					if (this.context.Info().Count() > 0)
					{
						Tile[] tiles = this.context.Info().FindTiles(this.context.Actions().PageIndex, bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
						this.DrawPaths(tiles);
					}
					base.GetGraphics().RenderRegion(brush, region);
					if (this.isAdvanced)
					{
						this.DrawShapes(null);
					}
					this.DrawLines(null);
					this.DrawPaths(null);
				}
			}
			region.Dispose();
		}

		/// <summary>
		/// Parses rectangles the same way as FillRegion but paints with the canvas's current fill
		/// brush instead of an indexed resource.
		/// </summary>
		private void PaintRegion(byte[] data, IntPtr record)
		{
			if (data == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ࠟࠞ", 18));
			}
			Type headerType = typeof(BrushHeader);
			BrushHeader header = (BrushHeader)this.ReadStructure(record, headerType);
			int headerSize = Marshal.SizeOf(headerType);
			int rectangleCount = header.Region.Header.Count;
			int position = headerSize;
			int length = Math.Min(rectangleCount * IntSize * 4, data.Length - position);
			int rectangleSize = Marshal.SizeOf(typeof(BoundingBox));
			Region region = new Region(Rectangle.Empty);
			for (int read = 0; read < length; read += rectangleSize)
			{
				RectangleF rectangle = BoundingBox.ToRectangleF(this.ReadIntRect(data, ref position));
				rectangle = this.TransformRectangle(rectangle);
				region.Union(rectangle);
			}
			if (this.GetCanvas().FillBrush() != null)
			{
				RectangleF bounds = region.GetBounds(this.GetGraphics());
				bool excluded = false;
				if (this.context.Resources().Count() > 0)
				{
					excluded = this.context.Resources().Contains(bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
				}
				if (!excluded)
				{
					if (this.isAdvanced)
					{
						RectangleF regionBounds = region.GetBounds(this.GetGraphics());
						Slot[] slots = this.context.Catalog().FindSlots(this.context.Rotation() + regionBounds.Y, this.context.Actions().PageIndex, regionBounds.Height);
						this.DrawShapes(slots);
					}
					if (this.context.Trailer().Count() > 0)
					{
						Cell[] cells = this.context.Trailer().FindCells(this.context.Actions().PageIndex, bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
						this.DrawLines(cells);
					}
					if (this.context.Info().Count() > 0)
					{
						Tile[] tiles = this.context.Info().FindTiles(this.context.Actions().PageIndex, bounds.X, this.context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
						this.DrawPaths(tiles);
					}
					// The region is only rendered when the context is Editable(). The lookup and
					// null calls still run either way.
					if (this.context.Editable())
					{
						base.GetGraphics().RenderRegion(this.GetCanvas().FillBrush(), region);
					}
					if (this.isAdvanced)
					{
						this.DrawShapes(null);
					}
					this.DrawLines(null);
					this.DrawPaths(null);
				}
			}
			region.Dispose();
		}
	}
}
