using System;
using System.Collections;
using System.Drawing;
using System.Text;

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
			if (Painter != null)
			{
				if (!((Action as SynchronizedFont).GetGlyphFont() is EmbeddedFont))
				{
					Painter.ApplyFont(Action);
				}
				else
				{
					FontBase defaultFont = Painter.GetDefaultFont();
					if (defaultFont != null)
					{
						SynchronizedFont fieldFont = new SynchronizedFont(defaultFont);
						fieldFont.Size = Action.Size;
						fieldFont.IsItalic = Action.IsItalic;
						fieldFont.IsBold = Action.IsBold;
						fieldFont.IsVertical = Action.IsVertical;
						Action = fieldFont;
					}
				}
			}

			if (GetPage().Style != default(ResizeMode))
				DrawMarker(GetDocument().Metadata());
			else
				DrawElement(GetDocument().Metadata());

			StringBuilder asStr = new StringBuilder();
			ContentStreamWriter pdfText = GetDocument().Metadata() as ContentStreamWriter;
			IPdfWriterOptions options = pdfText.CreateLayoutContext();
			pdfText.WriteElement(options, GetPage().HoverState, asStr);
			pdfText.WriteObjectContent(Action, asStr);
			Add("DA", new TextString(asStr.ToString()));

			if (ReadOnly)
				Array.Sort(Items, Comparer.Default);

			if (CanResolve())
			{
				RectangleF area = GetOrCreateList().Rect();
				float lineHeight = Action.GetFontSize() + 2;
				float top = area.Y;
				if (!GetPage().HoverState.IsUnset)
					options.Foreground(GetPage().HoverState);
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
