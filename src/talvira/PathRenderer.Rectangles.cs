/*
 * Paints rectangle records and the page background through GDI+ Graphics. Before a rectangle is
 * painted, the slots, cells and tiles in its area are fetched from the context, with Rotation()
 * added to Y. They are passed to DrawShapes, DrawLines and DrawPaths, and after painting each of
 * those is called again with null. Slots are used only in advanced mode, where the page size comes
 * from the context's Actions(); otherwise it comes from the ClipState renderer's current element.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal partial class PathRenderer : GraphicsHandleBase
	{
		private void FillPageBackground()
		{
			// With no context drawing goes ahead; a context that is not selectable suppresses the
			// white background entirely.
			bool selectable = this.context == null || this.context.Selectable();
			if (!selectable)
			{
				return;
			}

			RectangleF pageBounds = RectangleF.Empty;
			bool hasBounds = false;
			if (this.isAdvanced)
			{
				if (this.context.Actions() != null)
				{
					pageBounds = new RectangleF(0f, 0f, (float)this.context.Actions().PageSize.Width, (float)this.context.Actions().PageSize.Height);
					hasBounds = true;
				}
			}
			else
			{
				ClipState clip = base.GetGraphics() as ClipState;
				IPlaceableElement element = null;
				if (clip != null)
				{
					element = clip.Renderer().CurrentElement();
				}
				if (element != null)
				{
					pageBounds = new RectangleF(0f, 0f, element.Size().Width, element.Size().Height);
					hasBounds = true;
				}
			}

			// Neither source gave a size, so there is no page area to paint.
			if (!hasBounds)
			{
				return;
			}

			if (this.isAdvanced)
			{
				// GetSlots takes only a vertical band (Y and height), whereas the cell and tile
				// queries take the page index plus the full rectangle.
				Slot[] slots = this.context.Catalog().GetSlots((double)(this.context.Rotation() + pageBounds.Y), this.context.Actions().PageIndex, (double)pageBounds.Height);
				this.DrawShapes(slots);
			}
			if (this.context.Trailer().Count() > 0)
			{
				Cell[] cells = this.context.Trailer().GetCells(this.context.Actions().PageIndex, (double)pageBounds.X, (double)(this.context.Rotation() + pageBounds.Y), (double)pageBounds.Width, (double)pageBounds.Height);
				this.DrawLines(cells);
			}
			if (this.context.Info().Count() > 0)
			{
				Tile[] tiles = this.context.Info().GetTiles(this.context.Actions().PageIndex, (double)pageBounds.X, (double)(this.context.Rotation() + pageBounds.Y), (double)pageBounds.Width, (double)pageBounds.Height);
				this.DrawPaths(tiles);
			}

			// The brush is disposed as soon as the single page rectangle is filled.
			using (SolidBrush brush = new SolidBrush(Color.White))
			{
				base.GetGraphics().FillRectangles(brush, new RectangleF[] { pageBounds });
			}

			if (this.isAdvanced)
			{
				this.DrawShapes((Slot[])null);
			}
			this.DrawLines((Cell[])null);
			this.DrawPaths((Tile[])null);
		}

		private void RenderRectangle(IntPtr handle)
		{
			// The record is read from unmanaged memory at handle as an EllipseRecord, and
			// TransformRectangle maps its bounds into device space.
			EllipseRecord record = (EllipseRecord)this.ReadStructure(handle, typeof(EllipseRecord));
			RectangleF bounds = this.TransformRectangle(BoundingBox.ToRectangleF(record.Bounds));

			// While a path is being built, the rectangle only extends that path and nothing is
			// filled or outlined here.
			if (this.GetCanvas().HasPath())
			{
				this.GetCanvas().CurrentPath().AddRectangle(bounds);
				return;
			}

			if (this.GetCanvas().FillBrush() != null)
			{
				if (this.context != null)
				{
					// Shrinks the fill by one converted unit times Scale() on each side, only when
					// the rectangle is wider and higher than twice that margin. For example,
					// margins of 0.5 turn (0,0,10,4) into (0.5,0.5,9,3), while a 0.8-wide
					// rectangle is left as is. The reassigned bounds also feed the outline below.
					float marginX = this.ConvertWidth(1f) * this.context.Scale();
					float marginY = this.ConvertHeight(1f) * this.context.Scale();
					if (bounds.Width > 2f * marginX && bounds.Height > 2f * marginY)
					{
						bounds = new RectangleF(bounds.Left + marginX, bounds.Top + marginY, bounds.Width - 2f * marginX, bounds.Height - 2f * marginY);
					}
				}

				RectangleF[] fillRects = new RectangleF[] { bounds };
				bool selectable = this.context == null || this.context.Selectable();
				bool isPageBackground = false;

				if (this.isAdvanced)
				{
					// Compares the raw record size, before transformation, with the page size, and
					// requires an exact match.
					if (this.context.Actions() != null
						&& record.Bounds.GetWidth() == this.context.Actions().PageSize.Width
						&& record.Bounds.GetHeight() == this.context.Actions().PageSize.Height)
					{
						isPageBackground = true;
					}
				}
				else
				{
					ClipState clip = base.GetGraphics() as ClipState;
					IPlaceableElement element = null;
					if (clip != null)
					{
						element = clip.Renderer().CurrentElement();
					}
					// Element sizes are truncated to int before comparing, so a 100.7-wide element
					// matches a record width of 100.
					if (element != null
						&& record.Bounds.GetWidth() == (int)element.Size().Width
						&& record.Bounds.GetHeight() == (int)element.Size().Height)
					{
						isPageBackground = true;
					}
				}

				// A page-sized rectangle is skipped only when the context is not selectable; any
				// other rectangle goes on to be drawn.
				if (selectable || !isPageBackground)
				{
					RectangleF fillBounds = bounds;
					bool excluded = false;
					if (this.context.Resources().Count() > 0)
					{
						// An area that Resources() reports as excluded gets neither overlays nor
						// fill.
						excluded = this.context.Resources().IsExcluded(fillBounds.X, this.context.Rotation() + fillBounds.Y, fillBounds.Width, fillBounds.Height);
					}

					if (!excluded)
					{
						if (this.isAdvanced)
						{
							Slot[] slots = this.context.Catalog().GetSlots((double)(this.context.Rotation() + bounds.Y), this.context.Actions().PageIndex, (double)bounds.Height);
							this.DrawShapes(slots);
						}
						if (this.context.Trailer().Count() > 0)
						{
							Cell[] cells = this.context.Trailer().GetCells(this.context.Actions().PageIndex, (double)bounds.X, (double)(this.context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
							this.DrawLines(cells);
						}
						if (this.context.Info().Count() > 0)
						{
							Tile[] tiles = this.context.Info().GetTiles(this.context.Actions().PageIndex, (double)bounds.X, (double)(this.context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
							this.DrawPaths(tiles);
						}
						// Overlays are still drawn when Editable() is false; only the fill itself
						// is left out.
						if (this.context.Editable())
						{
							base.GetGraphics().FillRectangles(this.GetCanvas().FillBrush(), fillRects);
						}
						if (this.isAdvanced)
						{
							this.DrawShapes((Slot[])null);
						}
						this.DrawLines((Cell[])null);
						this.DrawPaths((Tile[])null);
					}
				}
			}

			// The outline runs whether or not a fill happened, including for a page-sized
			// rectangle whose fill was skipped.
			if (this.GetCanvas().OutlinePen() == null)
			{
				return;
			}

			RectangleF[] outlineRects = new RectangleF[] { bounds };
			RectangleF outlineBounds = bounds;
			bool hidden = false;
			// Exclusion is checked again here because the fill branch may not have run.
			if (this.context.Resources().Count() > 0)
			{
				hidden = this.context.Resources().IsExcluded(outlineBounds.X, this.context.Rotation() + outlineBounds.Y, outlineBounds.Width, outlineBounds.Height);
			}
			if (hidden)
			{
				return;
			}

			if (this.isAdvanced)
			{
				Slot[] slots = this.context.Catalog().GetSlots((double)(this.context.Rotation() + bounds.Y), this.context.Actions().PageIndex, (double)bounds.Height);
				this.DrawShapes(slots);
			}
			if (this.context.Trailer().Count() > 0)
			{
				Cell[] cells = this.context.Trailer().GetCells(this.context.Actions().PageIndex, (double)outlineBounds.X, (double)(this.context.Rotation() + outlineBounds.Y), (double)outlineBounds.Width, (double)outlineBounds.Height);
				this.DrawLines(cells);
			}
			if (this.context.Info().Count() > 0)
			{
				Tile[] tiles = this.context.Info().GetTiles(this.context.Actions().PageIndex, (double)outlineBounds.X, (double)(this.context.Rotation() + outlineBounds.Y), (double)outlineBounds.Width, (double)outlineBounds.Height);
				this.DrawPaths(tiles);
			}

			base.GetGraphics().DrawRectangles(this.GetCanvas().OutlinePen(), outlineRects);

			// Closes the overlay bracket opened before DrawRectangles, in the same order as the
			// fill branch.
			if (this.isAdvanced)
			{
				this.DrawShapes((Slot[])null);
			}
			this.DrawLines((Cell[])null);
			this.DrawPaths((Tile[])null);
		}
	}
}
