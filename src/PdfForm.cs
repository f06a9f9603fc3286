using System;
using System.Runtime.InteropServices;
using talvira;
using System.Drawing;

namespace EvoPdf
{
	/// <summary>
	/// Class that encupsulates the logic for adding form fields to PDF documents.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PdfForm
	{
		/// <summary>
		/// Created once in the constructor. It asks the native form for its fields on every access,
		/// so it always shows the current native field list.
		/// </summary>
		private PdfFormFieldsCollection fields;
		internal Document hostDocument;
		internal NativeForm nativeForm;

		/// <summary>
		/// Gets the pdf document currntely used
		/// </summary>
		public Document Document
		{
			get
			{
				return this.hostDocument;
			}
		}

		/// <summary>
		/// hostDocument must be assigned before the fields collection is built, because the
		/// collection's constructor reads form.Document and keeps that value.
		/// </summary>
		internal PdfForm(Document document, NativeForm pdfForm)
		{
			this.hostDocument = document;
			this.nativeForm = pdfForm;
			this.fields = new PdfFormFieldsCollection(this);
		}



		/// <summary>
		/// Gets the fields that belong to this form
		/// </summary>
		public PdfFormFieldsCollection Fields
		{
			get { return this.fields; }
		}

		/// <summary>
		/// Creates a field style that can be used for customizing the style of a field
		/// </summary>
		public PdfFormFieldStyle CreateFieldStyle()
		{
			AppearanceBase fieldStyle;
			// Any exception from the native call becomes a PdfDocumentException with a fixed
			// message, and the original exception is not attached.
			try
			{
				fieldStyle = this.nativeForm.ᦢ();
			}
			catch
			{
				throw new PdfDocumentException(String.Format("Could not create the form field style."));
			}
			// FromNative throws on null, so this check turns a null native style into a null
			// return instead of an exception.
			if (fieldStyle == null)
				return null;
			return PdfFormFieldStyle.FromNative(fieldStyle);
		}

		/// <summary>
		/// Adds a check box to the specified page of this form document
		/// </summary>
		/// <param name="pdfPage">The page where to add the form check box</param>
		/// <param name="box">The check box area in pdf page units</param>
		public PdfFormCheckBox AddCheckBox(PdfPage pdfPage, RectangleF box)
		{
			NativeCheckBox pdfCheckBox;
			try
			{
				// A null pdfPage fails while reading NativePage inside the try, so it is reported
				// through the message below and not as a NullReferenceException.
				pdfCheckBox = this.nativeForm.ᦣ(pdfPage.NativePage, box);
			}
			catch
			{
				throw new PdfDocumentException(String.Format("Could not add the form check box to the page. The page must not be null."));
			}
			// A null native check box gives a null result, not an exception.
			if (pdfCheckBox == null)
				return null;
			return PdfFormCheckBox.Create(pdfCheckBox, this.hostDocument);
		}

		/// <summary>
		/// Adds a list box to the specified page of this form document
		/// </summary>
		/// <param name="pdfPage">The page where to add the form list box</param>
		/// <param name="box">The list box area in pdf page units</param>
		/// <param name="items">The items content of the list box</param>
		/// <param name="pdfFont">The font to be used for this form list box</param>
		public PdfFormListBox AddListBox(PdfPage pdfPage, RectangleF box, String[] items, PdfFont pdfFont)
		{
			IPageContent pdfListBox;
			try
			{
				// A null page or font fails inside the try when NativePage or NativeFont is read.
				// A null items array is passed on to the native call.
				pdfListBox = this.nativeForm.ᦧ(pdfPage.NativePage, box, items, pdfFont.NativeFont);
			}
			catch
			{
				throw new PdfDocumentException(String.Format("Could not add the form list box to the page. The page, the items and the font must not be null."));
			}
			// PdfFormListBox.Create throws on null, so this check is what makes a null native list
			// box a null return.
			if (pdfListBox == null)
				return null;
			return PdfFormListBox.Create(pdfListBox, this.hostDocument);
		}

		/// <summary>
		/// Adds a button to the specified page of this form document
		/// </summary>
		/// <param name="pdfPage">The page where to add the form button</param>
		/// <param name="box">The button area in pdf page units</param>
		/// <param name="text">The caption of the button</param>
		/// <param name="pdfFont">The font to be used for this form button</param>
		public PdfFormButton AddButton(PdfPage pdfPage, RectangleF box, String text, PdfFont pdfFont)
		{
			IActionable pdfButton;
			try
			{
				// A null page or font fails inside the try and is reported with the message below.
				// The text is passed on unchanged.
				pdfButton = this.nativeForm.asu(pdfPage.NativePage, box, text, pdfFont.NativeFont);
			}
			catch
			{
				throw new PdfDocumentException(String.Format("Could not add the form button to the page. The page and the font must not be null."));
			}
			// A null native button gives a null result, not an exception.
			if (pdfButton == null)
				return null;
			return PdfFormButton.Create(pdfButton, this.hostDocument);
		}

		/// <summary>
		/// Adds a text box to the specified page of this form document
		/// </summary>
		/// <param name="pdfPage">The page where to add the form text box</param>
		/// <param name="box">The text box area in pdf page units</param>
		/// <param name="text">The content of this text box</param>
		/// <param name="pdfFont">The font to be used for this form text box</param>
		public PdfFormTextBox AddTextBox(PdfPage pdfPage, RectangleF box, String text, PdfFont pdfFont)
		{
			IDisplayItem pdfTextBox;
			try
			{
				pdfTextBox = this.nativeForm.ᦫ(pdfPage.NativePage, box, text, pdfFont.NativeFont);
			}
			catch
			{
				throw new PdfDocumentException(String.Format("Could not add the form text box to the page. The page, the text and the font must not be null."));
			}
			// A null native text box gives a null result, not an exception.
			if (pdfTextBox == null)
				return null;
			return PdfFormTextBox.Create(pdfTextBox, this.hostDocument);
		}

		/// <summary>
		/// Adds a combo box to the specified page of this form document
		/// </summary>
		/// <param name="pdfPage">The page where to add the form combo box</param>
		/// <param name="box">The combo box area in pdf page units</param>
		/// <param name="items">The items content of the combo box</param>
		/// <param name="pdfFont">The font to be used for this form combo box</param>
		public PdfFormComboBox AddComboBox(PdfPage pdfPage, RectangleF box, String[] items, PdfFont pdfFont)
		{
			IMultiSelectable pdfComboBox;
			try
			{
				pdfComboBox = this.nativeForm.ᦩ(pdfPage.NativePage, box, items, pdfFont.NativeFont);
			}
			catch
			{
				throw new PdfDocumentException(String.Format("Could not add the form combo box to the page. The page, the items and the font must not be null."));
			}
			// PdfFormComboBox.Create throws on null, so this check keeps a null native result as a
			// null return.
			if (pdfComboBox == null)
				return null;
			return PdfFormComboBox.Create(pdfComboBox, this.hostDocument);
		}

		/// <summary>
		/// Creates a group of radio buttons to the specified page of this form document
		/// </summary>
		/// <param name="pdfPage">The page where to add the group of radio buttons</param>
		public PdfFormRadioButtonsGroup AddRadioButtonsGroup(PdfPage pdfPage)
		{
			ITextCollection pdfRadioButtons;
			try
			{
				// A null page fails inside the try while NativePage is read.
				pdfRadioButtons =  this.nativeForm.ᦤ(pdfPage.NativePage);
			}
			catch
			{
				throw new PdfDocumentException(String.Format("Could not add the form radio buttons group to the page. The page must not be null."));
			}
			// PdfFormRadioButtonsGroup.Create throws on null, so this check is what makes a null
			// native group a null return.
			if (pdfRadioButtons == null)
				return null;
			return PdfFormRadioButtonsGroup.Create(pdfRadioButtons, this.hostDocument);
		}

		/// <summary>
		/// Flattens all the fields within the form to non editable form fields
		/// </summary>
		public void FlattenFields()
		{
			try
			{
				// Any native failure is reported as a PdfDocumentException without the inner
				// exception.
				this.nativeForm.asv();
			}
			catch
			{
				throw new PdfDocumentException(String.Format("Could not flatten the form fields."));
			}
		}
	}
}
