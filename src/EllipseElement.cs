using System;
using System.Drawing;

namespace EvoPdf
{
	/// <summary>
	/// Page graphic element drawing an ellipse in the specified position and having the specified X and Y radiuses
	/// onto the page rendering the element.
	/// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class EllipseElement : PageGraphicElement
	{
		#region Members

        /// <summary>
        /// The centre and radii are stored as given. Nothing here checks for negative or zero
        /// radii.
        /// </summary>
        private float x;
        private float y;
        private float xRadius;
        private float yRadius;

		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public EllipseElement()
		{
			// The default ellipse sits at the origin with zero radii until the properties are set.
			this.x = 0;
			this.y = 0;
			this.xRadius = 0;
			this.yRadius = 0;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="x">The x coordinate of the ellipse center</param>
		/// <param name="y">The y coordinate of the ellipse center</param>
		/// <param name="xRadius">The x radius</param>
		/// <param name="yRadius">The y radius</param>
		public EllipseElement(float x, float y, float xRadius, float yRadius)
		{
			this.x = x;
			this.y = y;
			this.xRadius = xRadius;
			this.yRadius = yRadius;
		}
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets the x coordinate of the ellipse center
        /// </summary>
        public float X
		{
			get 
			{ 
				return x; 
			}
			set 
			{ 
				x = value; 
			}
		}

        /// <summary>
        /// Gets or sets the y coordinate of the ellipse center
        /// </summary>
        public float Y
        {
			get 
			{ 
				return y; 
			}
			set 
			{ 
				y = value; 
			}
		}

        /// <summary>
        /// Gets or sets the x radius
        /// </summary>
        public float XRadius
		{
			get 
			{ 
				return xRadius; 
			}
			set 
			{ 
				xRadius = value; 
			}
		}

        /// <summary>
        /// Gets or sets the y radius
        /// </summary>
        public float YRadius
        {
			get 
			{ 
				return yRadius; 
			}
			set 
			{ 
				yRadius = value; 
			}
		}
        #endregion

        #region Internal methods
        internal override AddElementResult Render(ElementsRenderer renderer)
        {
            int ResourceNumber = 0;

            talvira.IPdfGraphics graphics = renderer.surface;

            talvira.IPdfWriterOptions path = this.Graphics;

            // The element's graphics state is applied to the surface, and the colour mode is set,
            // before any drawing.
            ApplyGraphicsState(graphics);
            path.Theme(talvira.ColorMode.Rgb);

            // The smaller radius becomes r, and the extra length on the longer axis goes to rcx or
            // rcy. For example, xRadius 50 and yRadius 30 give r = 30, rcx = 20, rcy = 0. Equal
            // radii give rcx = rcy = 0.
            float r = (float)Math.Min(xRadius, yRadius);
            float rcx = (float)xRadius - r;
            float rcy = (float)yRadius - r;
            
            int page = -1;

            System.Drawing.RectangleF elemBounds = System.Drawing.RectangleF.Empty;
            
            try
            {
                // Native drawing errors are rethrown as PdfDocumentException with the inner
                // message.
                graphics.DrawEllipseFull(this.x, this.y, r, rcx, rcy, path, this.ClipRectangle);
            }
            catch(Exception ex)
            {
                throw new PdfDocumentException(String.Format("Could not render the ellipse on the page. {0}", ex.Message));
            }            

            // The page index and bounds are read only after drawing succeeds. A negative index
            // means no page was reported.
            page = path.MaxWidth();
            elemBounds = path.Bounds();

            PdfPage outPage = renderer as PdfPage;

            // A result page is resolved only when the renderer is a PdfPage and the index is
            // non-negative. Otherwise it is null, but the index and bounds are still returned.
            if(outPage != null && page >= 0)
            {
                // The page is looked up by index in the parent document, so it can differ from the
                // renderer page itself.
                outPage = renderer.ParentDocument.Pages[page];
            }
            else
            {
                outPage = null;
            }

            return new AddElementResult(page, outPage, elemBounds);

        }
        #endregion
    }
}
