using System;
using talvira;

namespace EvoPdf
{
    #region EllipseArcElement class

    /// <summary>
    /// Represents a ellipse arc element that can be added to a PDF document
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class EllipseArcElement : PageGraphicElement
    {
        private float x;
        private float y;
        private float width;
        private float height;
        private float startAngle;
        private float sweepAngle;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        /// <param name="width">The width of the elipse</param>
        /// <param name="height">The height of the elipse</param>
        /// <param name="startAngle">The start angle</param>
        /// <param name="sweepAngle">The sweep angle</param>
        public EllipseArcElement(float x, float y, float width, float height,
            float startAngle, float sweepAngle)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.startAngle = startAngle;
            this.sweepAngle = sweepAngle;
        }

        /// <summary>
        /// Gets or sets the X coordinate
        /// </summary>
        public float X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// Gets or sets the Y coordinate
        /// </summary>
        public float Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// Gets or sets the width
        /// </summary>
        public float Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// Gets or sets the height
        /// </summary>
        public float Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Gets or sets the start angle
        /// </summary>
        public float StartAngle
        {
            get { return startAngle; }
            set { startAngle = value; }
        }

        /// <summary>
        /// Gets or sets sweep angle
        /// </summary>
        public float SweepAngle
        {
            get { return sweepAngle; }
            set { sweepAngle = value; }
        }


        internal override AddElementResult Render(ElementsRenderer renderer)
        {

            IPdfGraphics g = renderer.surface;
            IPdfWriterOptions options = Graphics;

            ApplyGraphicsState(g);
            options.Theme(ColorMode.Stroke);

            try
            {
                g.LayoutLines(new System.Drawing.RectangleF(x, y, width, height),
                    startAngle, sweepAngle, options, ClipRectangle);
            }
            catch (Exception ex)
            {
                throw new PdfDocumentException(string.Format("Could not render the ellipse arc on the page. {0}", ex.Message));
            }

            int pageIndex = options.MaxWidth();
            System.Drawing.RectangleF elementBounds = options.Bounds();

            // return the element bounds

            int retPageIndex = pageIndex;
            PdfPage retPage = renderer is PdfPage && pageIndex >= 0
                                  ? renderer.ParentDocument.Pages[pageIndex]
                                  : null;

            return new AddElementResult(retPageIndex, retPage, elementBounds);
        }
    }
    #endregion
}
