/*
 * Keeps the rectangle given at construction, and ᜁ returns it by value with no way to change it.
 */
using System.Drawing;

namespace talvira
{
	internal class RectBox
	{
		public RectBox(RectangleF bounds)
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
