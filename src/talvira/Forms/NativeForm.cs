/*
 * Form that builds controls on a page at given bounds, with list and text controls also taking
 * items or text and a font. It exposes its appearance and its fields.
 */
using System.Drawing;

namespace talvira
{
	internal interface NativeForm
	{
		AppearanceBase ᦢ();

		NativeCheckBox ᦣ(IRenderOptions page, RectangleF bounds);

		IPageContent ᦧ(IRenderOptions page, RectangleF bounds, string[] items, ActionSet font);

		IActionable asu(IRenderOptions page, RectangleF bounds, string text, ActionSet font);

		IDisplayItem ᦫ(IRenderOptions page, RectangleF bounds, string text, ActionSet font);

		IMultiSelectable ᦩ(IRenderOptions page, RectangleF bounds, string[] items, ActionSet font);

		ITextCollection ᦤ(IRenderOptions page);

		void asv();

		IElementCollection GetFields();
	}
}
