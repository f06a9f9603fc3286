/*
 * Holds one page and its zero-based index for code that runs before a template is rendered on that
 * page, plus a CancelRender flag that starts false and can be set by the receiver.
 */
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
namespace EvoPdf
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class BeforeRenderTemplateInPdfPageParams
	{
		// Fields
		private PdfPage _page;
		private bool _cancelRender = false;
		private int _pageIndex = -1;

		// Constructors
		internal BeforeRenderTemplateInPdfPageParams( PdfPage page, int pageIndex )
		{
			this._page = page;
			this._pageIndex = pageIndex;

		}

		// Properties
		public PdfPage Page
		{
			get
			{
				return this._page;
			}
		}

		public int PageNumber
		{
			get
			{
				// Turns the zero-based index into a one-based number, so index 0 is reported as
				// page 1.
				return this._pageIndex + 1;
			}
		}

		public bool CancelRender
		{
			get
			{
				return this._cancelRender;
			}
			set
			{
				this._cancelRender = value;
			}
		}

	}
}
