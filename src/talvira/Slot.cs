/*
 * Records where one placeable element sits: its box element, position, size, offsets, extent,
 * margin, bounds and index, all fixed at construction. Shape returns the element's metadata as a
 * ContentStreamWriter, or null if it is another type. Overlaps compares a horizontal interval
 * against the slot's x-range and ignores y.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal class Slot
	{
		private BoxElement element;

		private int index;

		private double x;

		private double y;

		private double width;

		private double height;

		private double offsetX;

		private double offsetY;

		private RectangleF bounds = RectangleF.Empty;

		private double extent;

		private double margin;

		private bool enabled = true;

		private IPlaceableElement placeable;

		public Slot(BoxElement element, IPlaceableElement placeable, double x, double y, double width, double height, double offsetX, double offsetY, double extent, double margin, RectangleF bounds, int index)
		{
			this.element = element;
			this.placeable = placeable;
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			this.offsetX = offsetX;
			this.offsetY = offsetY;
			this.extent = extent;
			this.margin = margin;
			this.bounds = bounds;
			this.index = index;
		}

		public int Index()
		{
			return this.index;
		}

		public double Extent()
		{
			return this.extent;
		}

		public double Margin()
		{
			return this.margin;
		}

		public ContentStreamWriter Shape()
		{
			return this.element.Metadata() as ContentStreamWriter;
		}

		public bool Overlaps(double start, double length)
		{
			bool result;
			// With x=10 and width=5, start 12 hits this first case; start 5 with length 8 ends at
			// 13 inside the range; start 5 with length 10 ends at 15 and spans it. Start 5 with
			// length 5 ends at 10 and start 15 lies at the end, so both only touch the range and
			// return false.
			if (start >= this.x && start < this.x + this.width)
			{
				result = true;
			}
			else
			{
				if (start + length > this.x && start + length < this.x + this.width)
				{
					result = true;
				}
				else
				{
					if (start < this.x && start + length >= this.x + this.width)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}
	}
}
