using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace EvoPdf
{
    /// <summary>
    /// Represents the style of the auto form field
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class PdfFormAutoFieldStyle
    {
        /// <summary>
        /// Unset colors stay null and the border style stays Default. HasBorder and CopyStyleTo
        /// treat those values as not specified.
        /// </summary>
        private PdfBorderStyle borderStyle = PdfBorderStyle.Default;
        private PdfColor backColor;
        private PdfColor foreColor;
        private PdfColor borderColor;

        /// <summary>
        /// Only one font source is meant to be active. Every SetFont overload clears the other
        /// sources, and Custom in standardFont means no standard font was chosen.
        /// </summary>
        internal Font systemFont;
        internal StdFontBaseFamily standardFont;
        internal PdfFont pdfFont;
        /// <summary>
        /// Starts as true, and every SetFont overload overwrites it.
        /// </summary>
        internal bool embedFont = true;
        string systemFontFamilyName;
        byte[] systemFontData;
        /// <summary>
        /// Only the byte-array and family-name overloads set this, and CreateFont reads it only on
        /// those two paths.
        /// </summary>
        System.Drawing.FontStyle systemFontStyle;

        private bool flatten;
        private bool readOnly = false;
        private bool required = false;
        private bool export = true;

        /// <summary>
        /// Gets or sets the border style. The default value is PdfBorderStyle.Default
        /// </summary>
        public PdfBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set { borderStyle = value; }
        }

        /// <summary>
        /// Gets or sets the background color for form field widgets
        /// </summary>
        public PdfColor BackColor
        {
            get { return backColor; }
            set { backColor = value; }
        }

        /// <summary>
        /// Gets or sets the foreground color for form field widgets
        /// </summary>
        public PdfColor ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; }
        }

        /// <summary>
        /// Gets or sets the border color for form field widgets
        /// </summary>
        public PdfColor BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }

        /// <summary>
        /// Set the font of the form field using a system Font. The parameter embedSystemFont specifies if the system font should be embedded in the document or not
        /// </summary>
        /// <param name="systemFont"></param>
        public void SetFont(System.Drawing.Font systemFont, bool embedSystemFont)
        {
            this.systemFont = systemFont;
            this.embedFont = embedSystemFont;

            // Custom marks the standard font as unused, so CreateFont moves on past the
            // standard-font branch.
            this.standardFont = StdFontBaseFamily.Custom;
            this.pdfFont = null;

            this.systemFontData = null;
            this.systemFontFamilyName = null;
        }

        /// <summary>
        /// Set the field font using a standard font
        /// </summary>
        /// <param name="standardFont"></param>
        public void SetFont(StdFontBaseFamily standardFont)
        {
            this.systemFont = null;
            // A standard font is always stored with embedding turned off.
            this.embedFont = false;

            this.standardFont = standardFont;
            this.pdfFont = null;

            this.systemFontData = null;
            this.systemFontFamilyName = null;
        }

        /// <summary>
        /// Set the field font using a PdfFont
        /// </summary>
        /// <param name="pdfFont"></param>
        public void SetFont(PdfFont pdfFont)
        {
            this.systemFont = null;
            this.embedFont = false;

            // CreateFont hands back this PdfFont as it is, without adding it to the document
            // again.
            this.standardFont = StdFontBaseFamily.Custom;
            this.pdfFont = pdfFont;

            this.systemFontData = null;
            this.systemFontFamilyName = null;
        }

        /// <summary>
        /// Set the field font using a TrueType font. The parameter fontData contains the TrueType font program. The parameters fontStyle sets the font style
        /// </summary>
        /// <param name="fontData"></param>
        public void SetFont(byte[] fontData, System.Drawing.FontStyle fontStyle)
        {
            this.systemFont = null;
            this.embedFont = true;

            this.standardFont = StdFontBaseFamily.Custom;
            this.pdfFont = null;

            // Only the reference is kept, so changes to the array before CreateFont runs are seen
            // by it.
            this.systemFontData = fontData;
            this.systemFontFamilyName = null;
            this.systemFontStyle = fontStyle;
        }

        /// <summary>
        /// Set the field using a true type font. The parameter familyName specifies the family name of the true type font.The parameter fontStyle sets the font style. The parameter embedSystemFont sets if the font needs to be embedded in the document
        /// </summary>
        /// <param name="familyName"></param>
        /// <param name="fontStyle"></param>
        /// <param name="embedSystemFont"></param>
        public void SetFont(string familyName, System.Drawing.FontStyle fontStyle, bool embedSystemFont)
        {
            this.systemFont = null;
            this.embedFont = embedSystemFont;

            this.standardFont = StdFontBaseFamily.Custom;
            this.pdfFont = null;

            this.systemFontData = null;
            this.systemFontFamilyName = familyName;
            this.systemFontStyle = fontStyle;
        }

        /// <summary>
        /// If a form field is flatten the field will not be editable in interactive PDF viewers like Acrobat Reader. The default value is false
        /// </summary>
        public bool Flatten
        {
            get { return flatten; }
            set { flatten = value; }
        }

        /// <summary>
        /// If true the form field will be readonly in interactive viewers
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        /// <summary>
        /// If true the form field will be mandatory for a form submition
        /// </summary>
        public bool Required
        {
            get { return required; }
            set { required = value; }
        }

        /// <summary>
        /// If false the form field will be excluded at form submition
        /// </summary>
        public bool Export
        {
            get { return export; }
            set { export = value; }
        }

        /// <summary>
        /// These internal members forward to the named methods below.
        /// </summary>
        internal bool ᜁ() { return HasFont(); }

        internal bool ᜀ() { return HasBorder(); }

        internal PdfFont ᜀ(Document doc) { return CreateFont(doc); }

        internal void ᜀ(PdfFormFieldStyle fieldStyle) { CopyStyleTo(fieldStyle); }

        internal void ᜀ(PdfFormField formField) { CopyFlagsTo(formField); }

        /// <summary>
        /// True when any of the five font sources is set, including a standard font other than
        /// Custom.
        /// </summary>
        internal bool HasFont()
        {
            return this.standardFont != StdFontBaseFamily.Custom || this.systemFont != null
                || this.pdfFont != null || this.systemFontData != null || this.systemFontFamilyName != null;
        }

        /// <summary>
        /// True when any appearance value was given, including ForeColor and BackColor and not only
        /// border settings.
        /// </summary>
        internal bool HasBorder()
        {
            return this.foreColor != null || this.borderColor != null || borderStyle != PdfBorderStyle.Default
                || this.backColor != null;
        }

        /// <summary>
        /// Copies only values that were set. Values left null or Default keep whatever the target
        /// style already has.
        /// </summary>
        internal void CopyStyleTo(PdfFormFieldStyle fieldStyle)
        {
            if (borderStyle != PdfBorderStyle.Default)
                fieldStyle.BorderStyle = borderStyle;
            if (backColor != null)
                fieldStyle.BackColor = backColor;
            if (foreColor != null)
                fieldStyle.ForeColor = foreColor;
            if (borderColor != null)
                fieldStyle.BorderColor = borderColor;
        }
        
        /// <summary>
        /// All four flags are always copied, defaults included, so they overwrite the target
        /// field's current flags.
        /// </summary>
        internal void CopyFlagsTo(PdfFormField formField)
        {
            formField.Flatten = this.flatten;
            formField.ReadOnly = this.readOnly;
            formField.Required = this.required;
            formField.Export = this.export;            
        }

        /// <summary>
        /// Sources are tried in this order: system font, standard font, PdfFont, family name, font
        /// data. If nothing was set, it returns null and adds no font to the document.
        /// </summary>
        internal PdfFont CreateFont(Document doc)
        {
            PdfFont pdfFont = null; ;
            // set the font used by the control
            if (systemFont != null)
                pdfFont = doc.AddFont(systemFont, embedFont);
            else if (standardFont != StdFontBaseFamily.Custom)
                pdfFont = doc.AddFont(standardFont);
            else if (this.pdfFont != null)
                pdfFont = this.pdfFont;
            else if (systemFontFamilyName != null)
            {
                try
                {
                    // The size is fixed at 10 on this path and on the font data path.
                    System.Drawing.Font systemFont = new Font(this.systemFontFamilyName, 10, this.systemFontStyle);
                    pdfFont = doc.AddFont(systemFont, this.embedFont);
                }
                catch (Exception )
                {
                    // Any failure to build or add the font is reported with the family name in the
                    // message.
                    throw new PdfDocumentException(String.Format("The font {0} could not be loaded.", this.systemFontFamilyName));
                }
            }
            else if (systemFontData != null)
            {
                try
                {
                    // The font data goes to AddFont without embedFont. This path always sets
                    // embedFont to true.
                    pdfFont = doc.AddFont(systemFontData, 10, this.systemFontStyle);
                } 
                catch (Exception )
                {
                    throw new PdfDocumentException(String.Format("The font could not be loaded."));
                }
            }

            return pdfFont;
        }
    }
}
