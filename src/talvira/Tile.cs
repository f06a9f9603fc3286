/*
 * Keeps one rectangular region with its box element, index and three numbers; only the canvas can
 * be swapped later through SetCanvas. Shape casts the canvas metadata to ContentStreamWriter,
 * giving null on a type mismatch. Intersects checks whether a query rectangle, converted to
 * floats, overlaps the stored bounds.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal class Tile
	{
		private BoxElement canvas;

		private RectangleF bounds = RectangleF.Empty;

		private int index;

		private double offset;

		private double step;

		private double span;

		public Tile(RectangleF bounds, BoxElement canvas, double offset, int index, double step, double span)
		{
			this.bounds = bounds;
			this.canvas = canvas;
			this.index = index;
			this.offset = offset;
			this.step = step;
			this.span = span;
		}

		public RectangleF Bounds()
		{
			return this.bounds;
		}

		public int Index()
		{
			return this.index;
		}

		public double Offset()
		{
			return this.offset;
		}

		public double Step()
		{
			return this.step;
		}

		public double Span()
		{
			return this.span;
		}

		public BoxElement Canvas()
		{
			return this.canvas;
		}

		public void SetCanvas(BoxElement canvas)
		{
			this.canvas = canvas;
		}

		public ContentStreamWriter Shape()
		{
			return this.canvas.Metadata() as ContentStreamWriter;
		}

		public bool Intersects(double x, double y, double width, double height)
		{
			RectangleF rectangleF = new RectangleF((float)x, (float)y, (float)width, (float)height);
			// A query with zero height or width would never intersect under RectangleF rules, so
			// one dimension is set to 1. Only height is widened when both are zero, which leaves
			// width 0 and the result false.
			if (rectangleF.Height == 0f)
			{
				rectangleF.Height = 1f;
			}
			else
			{
				if (rectangleF.Width == 0f)
				{
					rectangleF.Width = 1f;
				}
			}
			return rectangleF.IntersectsWith(this.bounds);
		}
	}
}
