using System;
using System.Runtime.InteropServices;

namespace EvoPdf
{


/**
 *	Represents the document's open action. When the document is opened it executes the associated action 
 *	(if it is supported by the PDF viewer). A document's open action can be a ActionGoTo, ActionJavaScript, 
 *	ActionSubmitForm, ActionResetForm or None.
 */
[ClassInterface(ClassInterfaceType.AutoDual)]
public class DocumentOpenAction
{
    private Document document;

    internal DocumentOpenAction(Document document)
    {
        if (document == null)
            throw new PdfDocumentException("The document cannot be null.");

        this.document = document;
    }

    /// <summary>
    /// The getter tests the native action's runtime type in a fixed order and the first match wins.
    /// An object that implements several of these interfaces is returned as the earliest one. An
    /// unrecognised type gives null.
    /// </summary>
    public PdfAction Action
    {
      get
      {
        try
        {
          if (document.NativeDocument.ᝊ().ᜁ() == null)
            return (PdfAction) null;
          if (document.NativeDocument.ᝊ().ᜁ() is talvira.IPlaceableSource)
            return PdfActionGoTo.FromNative(document.NativeDocument.ᝊ().ᜁ() as talvira.IPlaceableSource);
          if (document.NativeDocument.ᝊ().ᜁ() is talvira.IUriAction)
            return PdfActionJavaScript.FromNative(document.NativeDocument.ᝊ().ᜁ() as talvira.IUriAction);
          if (document.NativeDocument.ᝊ().ᜁ() is talvira.IFormFieldData)
            return PdfSubmitFormAction.FromNativeAction(document.NativeDocument.ᝊ().ᜁ() as talvira.IFormFieldData);
          if (document.NativeDocument.ᝊ().ᜁ() is talvira.IOutlineContainer)
            return PdfResetFormAction.FromNative(document.NativeDocument.ᝊ().ᜁ() as talvira.IOutlineContainer);
        }
        catch
        {
          // Any failure during the mapping, including inside a FromNative call, becomes this
          // exception. The original exception and its message are dropped.
          throw new PdfDocumentException("Could not get the document open action.");
        }
        return (PdfAction) null;
      }
      set
      {
          // Null is rejected instead of clearing the action. Once set, the open action can be
          // replaced but not removed through this property.
          if (value == null)
          {
              throw new PdfDocumentException("The document open action cannot be null.");
          }
          document.NativeDocument.ᝊ().ᜁ(value.nativeAction);
      }
    }
}


}
