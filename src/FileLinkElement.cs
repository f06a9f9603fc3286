/*
 * Places a link to a file path on a PDF page inside a given rectangle. Render checks that the
 * renderer is a PdfPage, passes the rectangle and path to the page's native document, and reports
 * the page index, page and rectangle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using talvira;

namespace EvoPdf
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class FileLinkElement : PageElement
	{
		private RectangleF linkRectangle;

		private string filePath;

		public RectangleF LinkRectangle
		{
			get
			{
				return this.linkRectangle;
			}
			set
			{
				this.linkRectangle = value;
			}
		}

		public string FilePath
		{
			get
			{
				return this.filePath;
			}
			set
			{
				this.filePath = value;
			}
		}

		/// <summary>
		/// FilePath is not validated here, and Render reads it at render time, so later property
		/// changes take effect.
		/// </summary>
		public FileLinkElement(RectangleF linkRectangle, string filePath)
		{
			this.linkRectangle = linkRectangle;
			this.filePath = filePath;
		}

		internal override AddElementResult Render(ElementsRenderer renderer)
		{
			int messageKey = 12;
			if (renderer == null)
			{
				throw new PdfDocumentException("The PDF page to add the file link to is null.");
			}
			PdfPage page = renderer as PdfPage;
			if (page == null)
			{
				throw new PdfDocumentException("A file link element can only be added to a PDF page.");
			}
			Document document = page.Document;
			try
			{
				document.NativeDocument.ln(page.NativePage, this.linkRectangle, this.filePath);
			}
			catch (Exception innerException)
			{
				throw new PdfDocumentException(string.Format("Could not add the file link to the page. {0}", new object[1]
				{
					innerException.Message
				}));
			}
			return new AddElementResult(page.Index, page, this.linkRectangle);
		}
	}
}
