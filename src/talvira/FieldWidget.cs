using System;
using System.Drawing;
using EvoPdf;

namespace talvira
{
	/// <summary>
	/// Widget that belongs to a page.
	/// </summary>
	internal class FieldWidget:PdfElement
	{

		private PdfPageWriter pageWriter;

		/// <summary>
		/// Gets the widget type name
		/// </summary>
		protected internal override string GetRootKey()
		{
			return "Sig";
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="page">Page that will contain the widget</param>
		/// <param name="rect">Widget's location</param>
		/// <param name="writer">Writer of the page</param>
		/// <exception cref="System.Exception">Thrown when input parameters are not correctly specified</exception>
		public FieldWidget(IRenderOptions page, System.Drawing.RectangleF rect, PdfPageWriter writer) : base(page, rect)
		{
			// A null writer is rejected because initialization wraps it into the V entry.
			if (writer == null)
				throw new Exception(ViewerPreferences .DecryptString("ƗÌ×/ʠͬĦͱԩǻèÓ˙ɛ;шθΝͲñᶆáʠǽŜÝϰä.¬ǁֳֈкȰǶίǬϧ", 18));
			pageWriter = writer;

			// Must run after pageWriter is assigned, since WritePageEntry wraps that field.
			this.Initialize();
		}
		protected override void WriteTo(Document2 document)
		{
			
		}

		/// <summary>
		/// Only widgets with non-empty bounds are laid out
		/// </summary>
		/// <param name="widget">Current form widget</param>
		protected override void LayoutChildren(FormWidget widget)
		{
			if (!this.GetBounds().IsEmpty)
			{
				base.LayoutChildren(widget);
			}
		}
		private void Initialize()
		{
			this.WritePageEntry();
		}

		/// <summary>
		/// Writes the entry that refers to the page writer
		/// </summary>
		private void WritePageEntry()
		{
			Wrapper page = new Wrapper(pageWriter);
			// V is set once at construction and always refers to the writer given then.
			this.Put("V", page);
		}
	}
}
