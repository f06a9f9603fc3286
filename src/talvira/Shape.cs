using System.Drawing;

namespace talvira
{
	//a region of the HTML page left out of the PDF: records drawn over it are skipped
	internal class Shape
	{
		private RectangleF bounds;

		public Shape(RectangleF bounds)
		{
			this.bounds = bounds;
		}

		public RectangleF ᜁ()
		{
			return this.bounds;
		}

		/// <summary>
		/// Any overlap counts, even a partial one; edges that only touch do not, because
		/// RectangleF.IntersectsWith requires positive overlap.
		/// </summary>
		public bool ᜁ(double x, double y, double width, double height)
		{
			RectangleF area = new RectangleF((float)x, (float)y, (float)width, (float)height);
			return area.IntersectsWith(this.bounds);
		}
	}
}
