/*
 * Draws a polygon from a caller-supplied point array onto the renderer's surface and reports where
 * it landed. The constructor and Points share the one array that Render reads. Render applies the
 * element's graphics state and draws the points clipped to ClipRectangle. It then builds an
 * AddElementResult from a page index, the page and a bounding box.
 */
using System;

using System.Drawing;

namespace EvoPdf
{
	/// <summary>
	/// The polygon element
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class PolygonElement : PageGraphicElement
	{
		#region Constructors

		/// <summary>
		/// Constructs a polygon element
		/// </summary>
		/// <param name="points">Points of the polygon</param>
		public PolygonElement(PointF[] points) : base()
		{
			this.points = points;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the points of the polygon
		/// </summary>
		public PointF[] Points
		{
			get { return points; }
			set { points = value; }
		}
		#endregion

		#region Internal implementation

		private PointF[] points;

		internal override AddElementResult Render(ElementsRenderer renderer)
		{
			talvira.IPdfGraphics renderingArgs = renderer.surface;
			talvira.IPdfWriterOptions graphics = this.Graphics;

			ApplyGraphicsState(renderingArgs);
			graphics.Theme(talvira.ColorMode.Rgb);

			// Any drawing failure is rethrown as PdfDocumentException with the inner message
			// appended.
			try
			{
				// render the polygon
				renderingArgs.DrawPolylineInBounds(points, graphics, this.ClipRectangle);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not render the polygon on the page. {0}", ex.Message));
			}

			//
			int targetPageIndex = graphics.MaxWidth();
			RectangleF boundingBox = graphics.Bounds();

			// The index starts from graphics.MaxWidth() and is replaced by Index only when the
			// renderer is a PdfPage.
			PdfPage targetPage = renderer as PdfPage;

			if (targetPage != null)
			{
				targetPageIndex = targetPage.Index;
			}

			// find the bounding box
			if (points.Length != 0)
			{
				// Starting min at MaxValue and max at MinValue lets the first point set all four;
				// for (1,2),(4,0),(3,5) the box is x 1, y 0, width 3, height 5.
				float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
				PointF p;

				for (int i = 0; i < points.Length; i++)
				{
					p = points[i];
					minX = Math.Min(minX, p.X);
					minY = Math.Min(minY, p.Y);
					maxX = Math.Max(maxX, p.X);
					maxY = Math.Max(maxY, p.Y);
				}

				boundingBox = new RectangleF(minX, minY, maxX - minX, maxY - minY);
			}

			// return the last page index	
			PdfPage lastPdfPage = null;

			// The result's page is null unless the renderer is a PdfPage and the index is
			// non-negative.
			if (targetPage != null && targetPageIndex >= 0)
				lastPdfPage = renderer.ParentDocument.Pages[targetPageIndex];

			return new AddElementResult(targetPageIndex, lastPdfPage, boundingBox);
		}
		#endregion

	}
}
