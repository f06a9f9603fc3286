/*
 * Keeps the rectangle given at construction, and ᜁ returns a copy of it because RectangleF is a
 * value type.
 */
using System.Drawing;

namespace talvira
{
	internal class BoundsBox2
	{
		public BoundsBox2(RectangleF bounds)
		{
			this.bounds = bounds;
		}

		public RectangleF ᜁ()
		{
			return this.bounds;
		}

		private RectangleF bounds;
	}
}
