using System;
using talvira;

namespace EvoPdf
{
    /// <summary>
    /// PDF Line element which can be added to an PDF page
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class LineElement : PageGraphicElement
    {
        /// <summary>
        /// Constructs a new PDF line element
        /// </summary>
        /// <param name="startX">X coordinate of starting point</param>
        /// <param name="startY">Y coordinate of starting point</param>
        /// <param name="endX">X coordinate of ending point</param>
        /// <param name="endY">Y coordinate of ending point</param>
        public LineElement(float startX, float startY, float endX, float endY)
        {
            this.startX = startX;
            this.startY = startY;
            this.endX = endX;
            this.endY = endY;
        }

        /// <summary>
        /// Gets or sets the starting X coordinate
        /// </summary>
        public float StartX
        {
            get { return startX; }
            set { startX = value; }
        }

        /// <summary>
        /// Gets or sets the starting Y coordinate
        /// </summary>
        public float StartY
        {
            get { return startY; }
            set { startY = value; }
        }

        /// <summary>
        /// Gets or sets the ending X coordinate
        /// </summary>
        public float EndX
        {
            get { return endX; }
            set { endX = value; }
        }

        /// <summary>
        /// Gets or sets the ending Y coordinate
        /// </summary>
        public float EndY
        {
            get { return endY; }
            set { endY = value; }
        }

        #region Private and internal methods and fields

        float startX;
        float startY;
        float endX;
        float endY;

        /// <summary>
        /// renderer must not be null, because its surface is read before anything else.
        /// </summary>
        internal override AddElementResult Render(ElementsRenderer renderer)
        {
            IPdfGraphics painter = renderer.surface;
            IPdfWriterOptions options = Graphics;

            // The graphics state goes onto the painter before the stroke mode is set, so both are
            // in effect when the line is drawn.
            ApplyGraphicsState(painter);
            options.Theme(ColorMode.Stroke);

            int pageIndex = -1;
            System.Drawing.RectangleF rectangle = System.Drawing.RectangleF.Empty;

            try
            {
                painter.DrawLineCoordsFull(startX, startY, endX, endY, options,
                        ClipRectangle);
            }
            catch (Exception ex)
            {
                // Only the inner message survives the wrap.
                throw new PdfDocumentException(string.Format(
                    "Could not render the line on the page. {0}",
                    ex.Message));
            }

            pageIndex = options.MaxWidth();
            options.Bounds();

            // When the renderer is a PdfPage, its own index replaces the value set above.
            PdfPage page = renderer as PdfPage;
            if (page != null)
                pageIndex = page.Index;

            // The bounds are normalised so width and height are never negative, whatever the
            // line's direction. For example, start (10, 50) and end (30, 20) give x 10, y 20,
            // width 20, height 30. A horizontal or vertical line gives a zero height or width.
            float left = Math.Min(startX, endX);
            float top = Math.Min(startY, endY);
            float right = Math.Max(startX, endX);
            float bottom = Math.Max(startY, endY);

            rectangle = new System.Drawing.RectangleF(
                left,
                top,
                right - left,
                bottom - top);

            PdfPage resultPage = null;
            // A page is looked up only for a PdfPage renderer with a non-negative index. In every
            // other case the result carries a null page.
            if (page != null && pageIndex >= 0)
                resultPage = renderer.ParentDocument.Pages[pageIndex];

            return new AddElementResult(pageIndex, resultPage,
                 rectangle);
        }

        #endregion
    }
}
