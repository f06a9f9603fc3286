using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace EvoPdf
{

/**
 *	Represents the base class for all elements renderers.
 */
[ClassInterface(ClassInterfaceType.AutoDual)]
public abstract class ElementsRenderer
{

    /// <summary>
    /// Both fields stay null until a derived renderer assigns them. Until then ParentDocument
    /// returns null and ClientRectangle fails.
    /// </summary>
    internal Document document = null;

    internal talvira.IPdfGraphics surface = null;

    /**
     *	Classes that inherit from this class must override this method in order to support adding different elements 
     *	to the PDF document.
     */
    public abstract AddElementResult AddElement(PageElement pageElement);

    /**
     *	Returns the Document object of this renderer.
     */
    public Document ParentDocument
    {
        get
        {
            return document;
        }
    }

    /**
     *	Gets the rectangle that represents the page bounds of the rendering surface.
     */
    public RectangleF ClientRectangle
    {
        get
        {
            // Any failure, including a null surface, is rethrown as PdfDocumentException carrying
            // only the inner message.
            try
            {
                return surface.GetPageBounds();
            }
            catch (System.Exception ex)
            {
                throw new PdfDocumentException(string.Format("Could not get the client rectangle of the rendering surface. {0}", ex.Message));
            }
        }
    }
}

}
