using System;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;

namespace EvoPdf
{
	/// <summary>
	/// Represents a link element that can be added on a page
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class LinkUrlElement : PageElement
	{
		#region Private Fields

		private RectangleF linkRectangle;
		private string linkURL;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="LinkUrlElement"/> class
		/// </summary>
		/// <param name="linkRectangle">The link rectangle</param>
		/// <param name="linkURL">The link URL</param>
		public LinkUrlElement(RectangleF linkRectangle, String linkURL)
		{
			this.linkRectangle = linkRectangle;
			this.linkURL = linkURL;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the link rectangle
		///	</summary>
		public RectangleF LinkRectangle
		{
			get { return linkRectangle; }
			set { linkRectangle = value; }
		}

		/// <summary>
		/// Gets or sets the link URL
		/// </summary>
		public String LinkURL
		{
			get { return linkURL; }
			set { linkURL = value; }
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Adds this element at the specified position in the PDF document
		/// </summary>
		/// <param name="renderer">The renderer on which the element is rendered</param>
		/// <returns>An AddElementResult that contains info about the doc lement pagination</returns>
		internal override AddElementResult Render(ElementsRenderer renderer)
		{
			Document doc;
			PdfPage pdfPage;

			if (renderer == null)
				throw new PdfDocumentException(PdfResourcesManager.GetString("RendererMissing"));

			if (renderer is PdfPage)
			{
				pdfPage = (PdfPage)renderer;
				doc = pdfPage.Document;
			}
			else
				throw new PdfDocumentException(PdfResourcesManager.GetString("LinkNotAddedOnPage"));

			// add the link
			try
			{
				doc.NativeDocument.AddUrlLink(pdfPage.NativePage, this.LinkRectangle, this.LinkURL);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(String.Format(PdfResourcesManager.GetString("ErrorAddPageURL"), ex.Message));
			}

			// the page element is completly on only one page
			return new AddElementResult(pdfPage.Index, pdfPage, this.LinkRectangle);
		}
		#endregion
	}
}
