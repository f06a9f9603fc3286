/*
 * Renders the appearance of a list choice field. After the default appearance is written, and only
 * when CanResolve is true, it draws the items top-down inside the list's rectangle, one line per
 * item, and highlights the item equal to the caption.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal class PdfContentWriter : ChoiceField, IPageContent, IChoiceOptions, IFormControl
	{
		public PdfContentWriter(IRenderOptions options, RectangleF rect, string[] items, FontInfo action, ElementFactory factory) : base(options, rect, items, action)
		{
			Painter = factory;
		}

		protected override void WriteTo(Document2 document)
		{
			UseFormFont();
			ContentStreamWriter pdfText;
			IPdfWriterOptions options = WriteDefaultAppearance(out pdfText);

			if (CanResolve())
			{
				RectangleF area = GetOrCreateList().Rect();
				// Each line is the font size plus two, so a 10-point font gives 12-point lines.
				float lineHeight = Action.GetFontSize() + 2;
				float top = area.Y;
				if (!GetPage().HoverState.IsUnset)
					options.Foreground(GetPage().HoverState);
				// The loop stops at the last item or at the first line that would not fit whole.
				// For example, an area from 0 to 50 with 12-point lines draws four items, because
				// the fifth would end at 60.
				for (int i = 0; i < Items.Length && top + lineHeight <= area.Bottom; i++)
				{
					if (Items[i] == GetCaption())
					{
						IPdfWriterOptions selection = pdfText.CreateLayoutContext();
						selection.Background(ColorValue.FromColor(SystemColors.Highlight));
						selection.Theme(ColorMode.ᜁ);
						pdfText.DrawRectangleBoxStyled(new RectangleF(area.X, top, area.Width, lineHeight), selection);
					}
					pdfText.DrawTextAtWithState(area.X + 2, top + 1, Items[i], Action, options);
					top += lineHeight;
				}
			}
		}
	}
}
