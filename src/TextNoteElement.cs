using System;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;
using talvira;

namespace EvoPdf
{
	/// <summary>
	/// Represents a note element that can be added on a page
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class TextNoteElement : PageElement
	{
		#region Private Fields

		private RectangleF m_linkRectangle;
		private string m_text;
		/// <summary>
		/// A new note starts closed.
		/// </summary>
		private bool m_open = false;
		private TextNoteIcon m_icon;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TextNoteElement"/> class
		/// </summary>
		/// <param name="linkRectangle">The link rectangle</param>
		/// <param name="text">The note text</param>
		public TextNoteElement(RectangleF linkRectangle, String text)
		{
			this.m_linkRectangle = linkRectangle;
			this.m_text = text;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the note rectangle
		/// </summary>
		public RectangleF LinkRectangle
		{
			get { return m_linkRectangle; }
			set { m_linkRectangle = value; }
		}

		/// <summary>
		/// Gets or sets the note text
		/// </summary>
		public String Text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		/// <summary>
		/// Gets or sets a flag indicating whether the note is initially open
		/// </summary>
		public bool Open
		{
			get { return m_open; }
			set { m_open = value; }
		}

		/// <summary>
		/// Gets or sets the note icon
		/// </summary>
		public TextNoteIcon NoteIcon
		{
			get { return m_icon; }
			set { m_icon = value; }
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

			// A null renderer and a non-page renderer both throw, with messages looked up by id.
			// Each id must match a case in PdfResourcesManager exactly, or the id itself becomes
			// the message.
			if (renderer == null)
				throw new PdfDocumentException(PdfResourcesManager.GetString("RendererMissing"));

			if (renderer is PdfPage)
			{
				pdfPage = (PdfPage)renderer;
				doc = pdfPage.Document;
			}
			else
				throw new PdfDocumentException(PdfResourcesManager.GetString("NototeNotAddedOnPage"));

			// add the note
			IBorderProperties note;
			try
			{
				note = doc.NativeDocument.AddTextNote(pdfPage.NativePage, this.m_linkRectangle, this.m_text);
			}
			catch (Exception ex)
			{
				// The message template has one {0} placeholder, which receives the native
				// exception text.
				throw new PdfDocumentException(String.Format(PdfResourcesManager.GetString("ErrorAddPageNote"), ex.Message));
			}

			// set note properties
			note.IsOpen = this.m_open;
			// The public icon enum is translated to the native one, not cast directly.
			note.Icon = EnumMapper.ConvertTextNoteIcon(this.m_icon);

			// the page element is completly on only one page
			return new AddElementResult(pdfPage.Index, pdfPage, this.LinkRectangle);
		}
		#endregion
	}
}
