using System;
using System.Drawing;
using System.Runtime.InteropServices;
namespace EvoPdf;

/// <summary>
/// Base class that wrap a PDF form field object
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
public class PdfFormField
{
    internal PdfFormField(talvira.IFormControl mPdfFormField, Document mDocument)
    {
        this.nativeField = mPdfFormField;
        this.document = mDocument;
    }

    public PdfAction Action
    {
        set
        {
            try
            {
                this.nativeField.ᜟ().ᜁ(value.nativeAction);
            }
            catch
            {
                throw new PdfDocumentException("Could not set the action of the form field. The action must not be null.");
            }
        }
    }

    /// <summary>
    /// Gets or sets the field name
    /// </summary>
    public string Name
    {
        get
        {
            return this.nativeField.FieldName();
        }
        set
        {
            try
            {
                this.nativeField.SetFieldName(value);
            }
            catch
            {
                throw new PdfDocumentException("Could not set the name of the form field. The name must not be null.");
            }
        }
    }

    /// <summary>
    /// Gets or sets the field's data
    /// </summary>
    public object Value
    {
        get
        {
            return this.nativeField.tj();
        }
        set
        {
            try
            {
                this.nativeField.tk(value);
            }
            catch
            {
                throw new PdfDocumentException("Could not set the value of the form field.");
            }
        }
    }

    /// <summary>
    /// Gets or sets the default value of the field.
    /// </summary>
    public object DefaultValue
    {
        get
        {
            return this.nativeField.DefaultValue();
        }
        set
        {
            try
            {
                this.nativeField.SetDefaultValue(value);
            }
            catch
            {
                throw new PdfDocumentException("Could not set the default value of the form field.");
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the user may not change the value of the field
    /// </summary>
    public bool ReadOnly
    {
        get
        {
            return this.nativeField.ᜎ();
        }
        set
        {
            try
            {
                this.nativeField.ᜏ(value);
            }
            catch
            {
                throw new PdfDocumentException("Could not set the ReadOnly property of the form field.");
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether a value must be provided for this field before the form is submitted
    /// </summary>
    public bool Required
    {
        get
        {
            return this.nativeField.ᜐ();
        }
        set
        {
            try
            {
                this.nativeField.ᜑ(value);
            }
            catch
            {
                throw new PdfDocumentException("Could not set the Required property of the form field.");
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the field's value will be included in form submissions
    /// </summary>
    public bool Export
    {
        get
        {
            return this.nativeField.atp();
        }
        set
        {
            try
            {
                this.nativeField.atq(value);
            }
            catch
            {
                throw new PdfDocumentException("Could not set the Export property of the form field.");
            }
        }
    }

    /// <summary>
    /// Gets or sets the field tooltip which is shown on the PDF Viewer when the cursor is hovering over the field
    /// </summary>
    public string ToolTip
    {
        get
        {
            return this.nativeField.atw();
        }
        set
        {
            try
            {
                this.nativeField.atx(value);
            }
            catch
            {
                throw new PdfDocumentException("Could not set the tooltip of the form field.");
            }
        }
    }

    /// <summary>
    /// Gets or sets the field settings regarding visual style
    /// </summary>
    public PdfFormFieldStyle Style
    {
        get
        {
            return PdfFormFieldStyle.FromNative(this.nativeField.ats());
        }
        set
        {
            try
            {
                this.nativeField.att(value.NativeStyle);
            }
            catch
            {
                throw new PdfDocumentException("Could not set the style of the form field. The style must not be null.");
            }
        }
    }

    /// <summary>
    /// Gets or sets the form field bounding rectangle. The bounding rectangle contains the form field widget annotation.
    /// </summary>
    public RectangleF BoundingRectangle
    {
        get
        {
            return this.nativeField.atu();
        }
        set
        {
            try
            {
                this.nativeField.atv(value);
            }
            catch
            {
                throw new PdfDocumentException("Could not set the bounding rectangle of the form field.");
            }
        }
    }

    /// <summary>
    /// Gets the page where the form field widget annotation is placed
    /// </summary>
    public PdfPage Page
    {
        get
        {
            PdfPage result;
            try
            {
                if (this.document == null)
                {
                    result = null;
                }
                else
                {
                    result = PdfPage.Create(this.document, this.nativeField.tp());
                }
            }
            catch
            {
                throw new PdfDocumentException("Could not get the page of the form field.");
            }
            return result;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the PDF form field widget annotation will be flattened (no longer interactive form field)
    /// </summary>
    public bool Flatten
    {
        get
        {
            return this.nativeField.tn();
        }
        set
        {
            try
            {
                this.nativeField.to(value);
            }
            catch
            {
                throw new PdfDocumentException("Could not set the Flatten property of the form field.");
            }
        }
    }

    internal talvira.IFormControl nativeField;
    internal Document document;
}
