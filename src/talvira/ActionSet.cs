/*
 * Declares the font contract that text drawing and measuring work with: size, style, embedding and
 * vertical flags, an encoding, width and size measurement, and subset creation for a Document2.
 * Two global aliases give the interface other names.
 */
global using FontInfo = talvira.ActionSet;
global using dw = talvira.ActionSet;
using System.Drawing;

namespace talvira
{
	internal interface ActionSet
	{
		float Size { get; set; }

		bool IsItalic { get; set; }

		bool IsBold { get; set; }

		bool IsEmbedded { get; set; }

		bool IsVertical { get; set; }

		FontKey Encoding { get; }

		float GetCharWidth(char character);

		float GetStringWidth(string text);

		float GetGlyphsWidth(ushort[] glyphs);

		SizeF MeasureStringSize(string text);

		Font GetDrawingFont();

		string GetFamilyName();

		string GetFontName();

		float GetFontSize();

		float FontSize();

		void SetFontSize(float size);

		ActionSet CreateFontSubset(Document2 document);
	}
}
