using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
namespace EvoPdf
{
	/// <summary>
	/// Draws an axis-aligned rectangle from its top-left corner and size. The values are stored as
	/// given, without validation.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class RectangleElement : PageGraphicElement
	{
		// Fields
		private float _x;
		private float _y;
		private float _width;
		private float _height;

		// Constructors
		public RectangleElement( float x, float y, float width, float height )
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;

		}

		public RectangleElement( RectangleF rectangle ) : this( rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height )
		{
		}

		// Properties

		public float X
		{
			get
			{
				return this._x;
			}
			set
			{
				this._x = value;
			}
		}

		public float Y
		{
			get
			{
				return this._y;
			}
			set
			{
				this._y = value;
			}
		}

		public float Width
		{
			get
			{
				return this._width;
			}
			set
			{
				this._width = value;
			}
		}

		public float Height
		{
			get
			{
				return this._height;
			}
			set
			{
				this._height = value;
			}
		}

		internal override AddElementResult Render( ElementsRenderer renderer )
		{
			// Get the PDF surface used to render the element
			talvira.IPdfGraphics pdfDocument = renderer.surface;

			// Get the PDF graphics object used to render the element
			talvira.IPdfWriterOptions pdfGraphics = this.Graphics;

			// Apply the graphics state
			this.ApplyGraphicsState( pdfDocument );
			pdfGraphics.Theme( talvira.ColorMode.ᜁ );

			int pageIndex = -1;
			RectangleF boundsAfterRender = RectangleF.Empty;

			try
			{
				// Draw the rectangle element
				pdfDocument.DrawRectangleCoordsFull( _x, _y, _width, _height, pdfGraphics, this.ClipRectangle );
			}
			catch( Exception ex )
			{
				throw new PdfDocumentException( String.Format( "Could not render the rectangle on the page. {0}", ex.Message ) );
			}

			// Get the page index
			pageIndex = pdfGraphics.MaxWidth();

			// Get the bounds of the element after rendering
			boundsAfterRender = pdfGraphics.Bounds();

			// Get the page
			PdfPage page = renderer as PdfPage;
			// For a page renderer, the page's own index replaces the index read from the graphics
			// object.
			if( page != null )
			{
				pageIndex = page.Index;
			}

			// The reported bounds are always the element's own rectangle as given, whatever the
			// clip rectangle.
			boundsAfterRender = new RectangleF( _x, _y, _width, _height );

			PdfPage renderedPage = null;
			// The page is looked up only for a page renderer with a non-negative index. Otherwise
			// it stays null.
			if( page != null && pageIndex >= 0 )
			{
				renderedPage = renderer.ParentDocument.Pages[ pageIndex ];
			}

			return new AddElementResult( pageIndex, renderedPage, boundsAfterRender );
		}

	}
}
