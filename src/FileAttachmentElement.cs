/*
 * Places a file attachment on a PDF page inside a given rectangle, taking the file either from a
 * path or from a stream with a name. Render first checks that the target renderer is a PdfPage. It
 * then passes the page, rectangle and file source to the page's native document and applies the
 * icon kind, color and text to the returned IAttachable. Any failure on the way comes out as a
 * PdfDocumentException, and success reports the page index, page and rectangle.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using talvira;

namespace EvoPdf
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class FileAttachmentElement : PageElement
	{
		private string filePath;

		private string attachmentName;

		private string text;

		/// <summary>
		/// Set only by the stream constructor; when present it takes precedence over filePath in
		/// Render.
		/// </summary>
		private Stream fileStream;

		private RectangleF linkRectangle = RectangleF.Empty;

		private FileAttachmentIcon iconType = FileAttachmentIcon.Paperclip;

		private Color iconColor = Color.Black;

		public FileAttachmentIcon IconType
		{
			get
			{
				return this.iconType;
			}
			set
			{
				this.iconType = value;
			}
		}

		public Color IconColor
		{
			get
			{
				return this.iconColor;
			}
			set
			{
				this.iconColor = value;
			}
		}

		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				this.text = value;
			}
		}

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

		/// <summary>
		/// Leaves fileStream and attachmentName null, so Render takes the path branch.
		/// </summary>
		public FileAttachmentElement(RectangleF linkRectangle, string filePath)
		{
			this.linkRectangle = linkRectangle;
			this.filePath = filePath;
		}

		public FileAttachmentElement(RectangleF linkRectangle, Stream fileStream, string attachmentName)
		{
			this.linkRectangle = linkRectangle;
			this.fileStream = fileStream;
			this.attachmentName = attachmentName;
		}

		internal override AddElementResult Render(ElementsRenderer renderer)
		{
			int messageKey = 19;
			if (renderer == null)
			{
				throw new PdfDocumentException("The PDF page to add the file attachment to is null.");
			}
			PdfPage page = renderer as PdfPage;
			if (page == null)
			{
				throw new PdfDocumentException("A file attachment element can only be added to a PDF page.");
			}
			Document document = page.Document;
			IAttachable attachment = null;
			try
			{
				// A stream wins over a path; if both are null the exception below is raised and
				// then rewrapped by the catch.
				if (this.fileStream != null)
				{
					attachment = document.NativeDocument.ln(page.NativePage, this.linkRectangle, this.fileStream, this.attachmentName);
				}
				else if (this.filePath != null)
				{
					attachment = document.NativeDocument.lp(page.NativePage, this.linkRectangle, this.filePath);
				}
				else
				{
					throw new PdfDocumentException("The file attachment element has neither a file path nor a stream.");
				}
				int attachmentIcon;
				// Only Paperclip maps to kind 3; every other icon value falls through to kind 0.
				if (this.iconType == FileAttachmentIcon.Paperclip)
				{
					attachmentIcon = 3;
				}
				else
				{
					attachmentIcon = 0;
				}
				attachment.ឯ((AttachmentKind)attachmentIcon);
				attachment.ᜅ(this.iconColor);
				attachment.ᜃ(this.text);
			}
			catch (Exception innerException)
			{
				throw new PdfDocumentException(string.Format("Could not add the file attachment to the page. {0}", new object[1]
				{
					innerException.Message
				}));
			}
			return new AddElementResult(page.Index, page, this.linkRectangle);
		}
	}
}
