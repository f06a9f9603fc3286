using System.Runtime.InteropServices;

namespace EvoPdf
{
    /// <summary>
    /// Returns the PDF form options 
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class PdfFormOptions
    {
        bool autoPdfFormEnabled;

        PdfFormAutoFieldStyle submitButtonStyle = new PdfFormAutoFieldStyle();
        PdfFormAutoFieldStyle textBoxStyle = new PdfFormAutoFieldStyle();
        PdfFormAutoFieldStyle multilineTextBoxStyle = new PdfFormAutoFieldStyle();
        PdfFormAutoFieldStyle passwordTextBoxStyle = new PdfFormAutoFieldStyle();
        PdfFormAutoFieldStyle comboBoxStyle = new PdfFormAutoFieldStyle();
        PdfFormAutoFieldStyle listBoxStyle = new PdfFormAutoFieldStyle();
        PdfFormAutoFieldStyle checkBoxStyle = new PdfFormAutoFieldStyle();
        PdfFormAutoFieldStyle radioButtonsGroupStyle = new PdfFormAutoFieldStyle();

        /// <summary>
        /// Gets or sets a value indicating if auto generation of pdf form fields is enabled
        /// </summary>
        public bool AutoPdfFormEnabled
        {
            get { return autoPdfFormEnabled; }
            set { autoPdfFormEnabled = value; }
        }

        /// <summary>
        /// Gets the style of the submit button
        /// </summary>
        public PdfFormAutoFieldStyle SubmitButtonStyle
        {
            get { return submitButtonStyle; }
        }

        /// <summary>
        /// Gets the style of the text boxes
        /// </summary>
        public PdfFormAutoFieldStyle TextBoxStyle
        {
            get { return textBoxStyle; }
        }

        /// <summary>
        /// Gets the style of the multiline text boxes
        /// </summary>
        public PdfFormAutoFieldStyle MultilineTextBoxStyle
        {
            get { return multilineTextBoxStyle; }
        }

        /// <summary>
        /// Gets the style of the password text boxes
        /// </summary>
        public PdfFormAutoFieldStyle PasswordTextBoxStyle
        {
            get { return passwordTextBoxStyle; }
        }

        /// <summary>
        /// Gets the style of the combo boxes
        /// </summary>
        public PdfFormAutoFieldStyle ComboBoxStyle
        {
            get { return comboBoxStyle; }
        }

        /// <summary>
        /// Gets the style of the list boxes
        /// </summary>
        public PdfFormAutoFieldStyle ListBoxStyle
        {
            get { return listBoxStyle; }
        }

        /// <summary>
        /// Gets the style of the check boxes
        /// </summary>
        public PdfFormAutoFieldStyle CheckBoxStyle
        {
            get { return checkBoxStyle; }
        }

        /// <summary>
        /// Gets the style of the radio buttons groups
        /// </summary>
        public PdfFormAutoFieldStyle RadioButtonsGroupStyle
        {
            get { return radioButtonsGroupStyle; }
        }
    }
}
