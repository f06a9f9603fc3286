using System;
using System.Runtime.InteropServices;

namespace EvoPdf
{


/**
 *	Represents the PDF trailer /Info dictionary where it is stored information about the document, 
 *	like the creation date and creator name. Please see chapter 10.2.1, &apos;Document Information Dictionary&apos;, from PDF 
 *	Reference, second edition and chapter 13.3.3, &apos;Document Metadata&apos;, from PDF Reference, sixth edition, for more 
 *	information about the Document Information Dictionary.
 */
[ClassInterface(ClassInterfaceType.AutoDual)]
public class DocumentInformation
{
    private Document document;

    /// <summary>
    /// Only the library creates this wrapper. A null document is rejected here, so every property
    /// below can use it without a further check.
    /// </summary>
    internal DocumentInformation(Document document)
    {
      if (document == null)
      {
        throw new PdfDocumentException("The document cannot be null.");
      }
      this.document = document;
    }

    public string Title
    {
      get
      {
        // Every property reads or writes the native document on each access. This class keeps no
        // copy, so values always reflect the current native state.
        return this.document.NativeDocument.lx().mf();
      }
      set
      {
        this.document.NativeDocument.lx().mg(value);
      }
    }

    public string Author
    {
      get
      {
        return this.document.NativeDocument.lx().mh();
      }
      set
      {
        this.document.NativeDocument.lx().mi(value);
      }
    }

    public string Subject
    {
      get
      {
        return this.document.NativeDocument.lx().mj();
      }
      set
      {
        this.document.NativeDocument.lx().mk(value);
      }
    }

    public string Keywords
    {
      get
      {
        return this.document.NativeDocument.lx().ml();
      }
      set
      {
        this.document.NativeDocument.lx().mm(value);
      }
    }

    /// <summary>
    /// Producer has no setter, so it can't be changed through this class.
    /// </summary>
    public string Producer
    {
      get
      {
        return this.document.NativeDocument.lx().mn();
      }
    }

    public DateTime CreationDate
    {
      get
      {
        return this.document.NativeDocument.lx().mp();
      }
      set
      {
        this.document.NativeDocument.lx().mq(value);
      }
    }
}


}
