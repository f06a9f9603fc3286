using System.Runtime.InteropServices;
using talvira;

namespace EvoPdf
{
	/// <summary>
	/// Base class for the all char elements added to pdf document, abstract
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class PdfElement
	{
		/// <summary>
		/// Subclasses decide how to interpret the untyped renderer and param.
		/// </summary>
		internal abstract void Render(object renderer, object param);
	}

}
