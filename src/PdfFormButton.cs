/*
 * Wraps a native actionable form object as a button field. The object is handed to the base field
 * wrapper and also kept here under its own type for the button-only Text and Font members.
 * Instances come only through Create, which rejects a null native object with PdfDocumentException
 * before construction. The Text setter and both Font accessors catch any failure from the native
 * call and rethrow it as PdfDocumentException, so the original exception is not passed on.
 */
using System.Runtime.InteropServices;
namespace EvoPdf;

/// <summary>
/// Class that wrap a PDF form button object
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
public class PdfFormButton : PdfFormField
{
    internal PdfFormButton(talvira.IActionable mPdfFormButton, Document mDocument) : base(mPdfFormButton, mDocument)
    {
        // The same object is held twice: the base class keeps it as a form control, and this field
        // keeps the actionable view that Text and Font need.
        this.nativeButton = mPdfFormButton;
    }

    internal static PdfFormButton Create(talvira.IActionable mPdfFormButton, Document mDocument)
    {
        if (mPdfFormButton == null)
        {
            throw new PdfDocumentException("Could not create the form button.");
        }
        return new PdfFormButton(mPdfFormButton, mDocument);
    }

    /// <summary>
    /// Gets or sets the text of the button
    /// </summary>
    public string Text
    {
        get
        {
            // The getter has no try block, so native errors reach the caller unchanged.
            return this.nativeButton.asy();
        }
        set
        {
            try
            {
                this.nativeButton.ᦰ(value);
            }
            catch
            {
                throw new PdfDocumentException("Could not set the text of the button.");
            }
        }
    }

    /// <summary>
    /// Gets or sets the font of the button
    /// </summary>
    public PdfFont Font
    {
        get
        {
            try
            {
                return PdfFont.FromNative(this.nativeButton.ᦱ());
            }
            catch
            {
                throw new PdfDocumentException("Could not get the font of the button.");
            }
        }
        set
        {
            try
            {
                // A null value fails at NativeFont inside the try block, so it also surfaces as
                // PdfDocumentException.
                this.nativeButton.ᦲ(value.NativeFont);
            }
            catch
            {
                throw new PdfDocumentException("Could not set the font of the button. The font must not be null.");
            }
        }
    }

    internal talvira.IActionable nativeButton;
}
