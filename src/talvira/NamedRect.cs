/*
 * Pairs a floating-point rectangle with a name, both set once by the constructor and then exposed
 * read-only.
 */
using System.Drawing;

namespace talvira
{
	internal class NamedRect
	{
		private RectangleF bounds;

		private string name;

		public NamedRect(RectangleF bounds, string name)
		{
			this.bounds = bounds;
			this.name = name;
		}

		public RectangleF Bounds
		{
			get
			{
				return bounds;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
		}
	}
}
