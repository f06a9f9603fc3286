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
            try
            {
                return surface.GetPageBounds();
            }
            catch (System.Exception ex)
            {
                throw new PdfDocumentException(string.Format(ViewerPreferences.DecryptString("乥椩散敲⁩晩⁴瑨⁥潤畣敭⁴畤敲摯慬敩㩹", 18), ex.Message));
            }
        }
    }
}

}
