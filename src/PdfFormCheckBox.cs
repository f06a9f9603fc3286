/*
 * Wraps a native check box as a form field whose checked state is read and written directly on the
 * native object. Create rejects a null native object with PdfDocumentException.
 */
using System.Runtime.InteropServices;
namespace EvoPdf;

/// <summary>
/// Class that wrap a PDF form check box object
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
public class PdfFormCheckBox : PdfFormField
{
    internal PdfFormCheckBox(talvira.NativeCheckBox mPdfFormCheckBox, Document mDocument) : base(mPdfFormCheckBox, mDocument)
    {
        this.nativeCheckBox = mPdfFormCheckBox;
    }

    internal static PdfFormCheckBox Create(talvira.NativeCheckBox mPdfFormCheckBox, Document mDocument)
    {
        if (mPdfFormCheckBox == null)
        {
            throw new PdfDocumentException("Could not create the form check box.");
        }
        return new PdfFormCheckBox(mPdfFormCheckBox, mDocument);
    }

    /// <summary>
    /// Neither accessor catches failures, unlike most base field setters, so any native exception
    /// reaches the caller unchanged.
    /// </summary>
    public bool Checked
    {
        get
        {
            return this.nativeCheckBox.ᦶ();
        }
        set
        {
            this.nativeCheckBox.ᦷ(value);
        }
    }

    internal talvira.NativeCheckBox nativeCheckBox;
}
