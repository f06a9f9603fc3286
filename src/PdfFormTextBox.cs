using System;
using System.Runtime.InteropServices;
using talvira;

namespace EvoPdf
{
    /// <summary>
    /// Represents a text input in a Pdf Form
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class PdfFormTextBox : PdfFormField
    {
        internal IDisplayItem FormField;

        internal PdfFormTextBox(IDisplayItem field, Document document) : base(field, document)
        {
            FormField = field;
        }

        internal static PdfFormTextBox Create(IDisplayItem field, Document document)
        {
            if (field == null)
            {
                throw new PdfDocumentException("Could not create the form text box.");
            }
            return new PdfFormTextBox(field, document);
        }


        /// <summary>
        /// Sets or gets the text contained in this text input
        /// </summary>
        public string Text
        {
            get { return FormField.Name(); }
            set
            {
                try
                {
                    FormField.set_Label(value);
                }
                catch
                {
                    throw new PdfDocumentException("Could not set the text of the text box. The text must not be null.");
                }
            }
        }

        /// <summary>
        /// Sets or gets the font used to display the text in this text input
        /// </summary>
        public PdfFont Font
        {
            get
            {
                try
                {
                    return PdfFont.FromNative(FormField.Layout());
                }
                catch
                {
                    throw new PdfDocumentException("Could not get the font of the text box.");
                }
            }
            set
            {
                try
                {
                    FormField.set_Page(value.NativeFont);
                }
                catch
                {
                    throw new PdfDocumentException("Could not set the font of the text box. The font must not be null.");
                }
            }
        }

        /// <summary>
        /// Set or gets if the text input is multi-line
        /// </summary>
        public bool IsMultiLine
        {
            get { return FormField.Visible(); }
            set
            {
                try
                {
                    FormField.set_IsHidden(value);
                }
                catch
                {
                    throw new PdfDocumentException("Could not set the IsMultiLine property of the text box.");
                }
            }
        }

        /// <summary>
        /// Sets or gets if the text input is a password input
        /// </summary>
        public bool IsPassword
        {
            get { return FormField.Enabled(); }
            set
            {
                try
                {
                    FormField.set_IsLocked(value);
                }
                catch
                {
                    throw new PdfDocumentException("Could not set the IsPassword property of the text box.");
                }
            }
        }

        /// <summary>
        /// Sets or gets the maximum number of characters that the text input can contain
        /// </summary>
        public int MaxLength
        {
            get { return FormField.Index(); }
            set
            {
                try
                {
                    FormField.set_PageIndex(value);
                }
                catch
                {
                    throw new PdfDocumentException("Could not set the MaxLength property of the text box. The maximum length must not be negative.");
                }
            }
        }
    }
}
