/*
 * Holds a mutable pair of an area rectangle and a RectBox, both set through plain accessors. The
 * box stays null until SetBox is called.
 */
using System.Drawing;

namespace talvira
{
	internal class LinkedPlacement
	{
		public RectangleF GetArea()
		{
			return this.area;
		}

		public void SetArea(RectangleF area)
		{
			this.area = area;
		}

		public RectBox GetBox()
		{
			return this.box;
		}

		public void SetBox(RectBox box)
		{
			this.box = box;
		}

		private RectangleF area;

		private RectBox box;
	}
}
