using System.Runtime.InteropServices;
namespace EvoPdf
{
	/// <summary>
	/// Base class for page elements like HtmlToPdfElement and UrlToPdfElement
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class PageElement
	{ 
		//
		// Instance methods 
		//
		internal abstract AddElementResult Render(ElementsRenderer renderer);
    }
}
