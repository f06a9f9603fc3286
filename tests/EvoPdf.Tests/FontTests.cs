/*
 * Checks font handling by adding text elements to pages, saving to a temporary file and reading
 * the result back with pdffonts and pdftotext; some tests instead query PdfFont widths directly.
 * The tests cover standard, non-embedded TrueType, embedded subset and CJK fonts, plus wrapping,
 * alignment, right-to-left order, pagination and the document's font collection. Save also closes
 * the document, so each test builds everything before saving.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using EvoPdf;
using Xunit;

public class FontTests
{
	/// <summary>
	/// Mixes accented Latin letters with Greek and Cyrillic words, so one single-byte encoding
	/// cannot hold the text and it needs an embedded font with a Unicode mapping.
	/// </summary>
	private const string UnicodeText = "Zw\u00f6lf Boxk\u00e4mpfer \u039e\u03b5\u03c3\u03ba\u03b5\u03c0\u03ac\u03b6\u03c9 \u0421\u044a\u0435\u0448\u044c \u0431\u0443\u043b\u043e\u043a";

	/// <summary>
	/// Saves to a unique temporary path and closes the document; the tools read the returned path
	/// afterwards.
	/// </summary>
	private static string Save(Document document)
	{
		string file = Path.Combine(Path.GetTempPath(), "fonttest-" + Guid.NewGuid().ToString("N") + ".pdf");
		document.Save(file);
		document.Close();
		return file;
	}

	/// <summary>
	/// Captures only standard output and ignores the exit code. The output is read as UTF-8 so that
	/// extracted non-ASCII text compares equal to C# strings.
	/// </summary>
	private static string Run(string tool, string arguments)
	{
		ProcessStartInfo info = new ProcessStartInfo(tool, arguments);
		info.UseShellExecute = false;
		info.RedirectStandardOutput = true;
		info.StandardOutputEncoding = System.Text.Encoding.UTF8;
		using (Process process = Process.Start(info))
		{
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}

	/// <summary>
	/// Giving pdftotext the same first and last page, with '-' as the output file, prints just that
	/// page's text.
	/// </summary>
	private static string Text(string file, int page)
	{
		return Run("pdftotext", "-f " + page + " -l " + page + " \"" + file + "\" -");
	}

	private static float WordRight(string file, string word)
	{
		// With -bbox, pdftotext prints HTML with one element per word carrying its bounding box.
		// The regex takes the xMax of the element whose text is exactly the word.
		string html = Run("pdftotext", "-bbox \"" + file + "\" -");
		Match match = Regex.Match(html, "xMax=\"([0-9.]+)\"[^>]*>" + word + "<");
		Assert.True(match.Success, word);
		// The invariant culture is used because the tool writes a dot as the decimal separator.
		return float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
	}

	[Fact]
	public void StandardFontTextIsWrittenInTheBaseFont()
	{
		Document document = new Document();
		PdfPage page = document.AddPage();
		PdfFont font = document.AddFont(StdFontBaseFamily.TimesBold);
		page.AddElement(new TextElement(50, 50, "Caf\u00e9 \u20ac 10 \u2013 done", font));
		// Passing false to AddFont leaves this TrueType font unembedded.
		page.AddElement(new TextElement(50, 80, "Serif", document.AddFont(new Font("Liberation Serif", 12f), false)));
		string file = Save(document);

		string fonts = Run("pdffonts", "\"" + file + "\"");
		Assert.Contains("Times-Bold", fonts);
		// a TrueType font that is not embedded is named by its PostScript name, without spaces
		Assert.Matches(@"\nLiberationSerif +TrueType +WinAnsi +no", fonts);
		// The euro sign and en dash are outside Latin-1 but inside WinAnsi, so a standard font can
		// still write them and extraction returns them.
		Assert.Contains("Caf\u00e9 \u20ac 10 \u2013 done", Text(file, 1));
	}

	[Fact]
	public void SystemFontIsEmbeddedAsSubset()
	{
		Document document = new Document();
		PdfPage page = document.AddPage();
		PdfFont font = document.AddFont(new Font(FontFamily.GenericSansSerif, 12f), true);
		page.AddElement(new TextElement(50, 50, UnicodeText, font));
		string file = Save(document);

		string fonts = Run("pdffonts", "\"" + file + "\"");
		// The pdffonts columns read: a six-letter subset tag before '+', type CID TrueType,
		// encoding Identity-H, then embedded, subset and ToUnicode all yes.
		Assert.Matches(@"[A-Z]{6}\+\S+\s+CID TrueType\s+Identity-H\s+yes\s+yes\s+yes", fonts);
	}

	[Fact]
	public void EmbeddedFontTextIsExtractedThroughToUnicode()
	{
		Document document = new Document();
		PdfPage page = document.AddPage();
		// The System.Drawing.Font is passed straight to the element instead of a PdfFont from
		// AddFont.
		page.AddElement(new TextElement(50, 50, UnicodeText, new Font(FontFamily.GenericSansSerif, 12f)));
		string file = Save(document);

		// The glyphs are written as glyph IDs, so extraction gives back the source text only
		// through the font's ToUnicode map.
		Assert.Contains(UnicodeText, Text(file, 1));
	}

	// in right-to-left text a percent sign that ends the text stays after its number
	[Fact]
	public void RightToLeftTextKeepsATerminatorAfterItsNumber()
	{
		Document document = new Document();
		TextElement text = new TextElement(50, 50, 300, "\u05e9\u05dc\u05d5\u05dd 50%", document.AddFont(new Font("DejaVu Sans", 12f), true));
		text.RightToLeftLanguage = true;
		document.AddPage().AddElement(text);
		// With -raw, text comes out in content-stream order; '50% ' shows the percent sign stayed
		// after its number.
		Assert.Contains("50% ", Run("pdftotext", "-raw \"" + Save(document) + "\" -"));
	}

	[Fact]
	public void LongTextContinuesOnTheNextPage()
	{
		Document document = new Document();
		PdfPage page = document.AddPage();
		PdfFont font = document.AddFont(StdFontBaseFamily.Helvetica);
		string text = "";
		// Sixty sentences in a 300-point-wide column that starts at y 500 need more room than the
		// first page has left.
		for (int i = 1; i <= 60; i++)
		{
			text += "Sentence " + i + " of a text longer than one page. ";
		}
		TextElement element = new TextElement(50, 500, 300, text, font);
		AddElementResult result = page.AddElement(element);
		string file = Save(document);

		// EndPageIndex is zero-based, so 1 means the text ends on a second page that the document
		// did not have before.
		Assert.Equal(1, result.EndPageIndex);
		Assert.Contains("Sentence 1 of", Text(file, 1));
		Assert.DoesNotContain("Sentence 60 of", Text(file, 1));
		Assert.Contains("Sentence 60 of", Text(file, 2));
	}

	[Fact]
	public void StandardFontWidthsFollowTheFontMetrics()
	{
		Document document = new Document();
		PdfFont helvetica = document.AddFont(StdFontBaseFamily.Helvetica);
		helvetica.Size = 10;
		PdfFont courier = document.AddFont(StdFontBaseFamily.Courier);
		courier.Size = 10;

		// A width is font units per 1000 times the size: H is 722 units, so 722 × 10 / 1000 =
		// 7.22. The euro sign is 556 units.
		Assert.Equal(7.22f, helvetica.GetCharWidth('H'), 3);
		Assert.Equal(5.56f, helvetica.GetCharWidth('\u20ac'), 3);
		// 'Hello' sums H 722, e 556, l 222, l 222 and o 556 to 2278 units, which is 22.78 points
		// at size 10.
		Assert.Equal(22.78f, helvetica.GetTextWidth("Hello"), 3);
		// Courier is monospaced at 600 units, so any five characters at size 10 measure 30 points.
		Assert.Equal(30f, courier.GetTextWidth("iiWWi"), 3);
	}

	[Fact]
	public void TextWrapsAtTheWidthOfTheBox()
	{
		Document document = new Document();
		PdfPage page = document.AddPage();
		PdfFont font = document.AddFont(StdFontBaseFamily.Courier);
		font.Size = 10;
		// At 6 points per Courier character, 130 points hold 21 characters. 'alpha beta gamma' is
		// 16, and adding ' delta' would make 22, so the line breaks before delta.
		page.AddElement(new TextElement(50, 50, 130, "alpha beta gamma delta epsilon", font));
		string file = Save(document);

		string[] lines = Text(file, 1).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		Assert.Contains("alpha beta gamma", lines);
		Assert.Contains("delta epsilon", lines);
	}

	[Fact]
	public void AlignmentPlacesTheTextInTheBox()
	{
		Document document = new Document();
		PdfPage page = document.AddPage();
		PdfFont font = document.AddFont(StdFontBaseFamily.Helvetica);
		font.Size = 12;
		TextElement right = new TextElement(50, 50, 400, "RightWord", font);
		right.TextAlign = HorizontalTextAlign.Right;
		page.AddElement(right);
		TextElement center = new TextElement(50, 80, 400, "CenterWord", font);
		center.TextAlign = HorizontalTextAlign.Center;
		page.AddElement(center);
		float centerWidth = font.GetTextWidth("CenterWord");
		string file = Save(document);

		// The box spans x 50 to 450, so right-aligned text must end near 450.
		Assert.InRange(WordRight(file, "RightWord"), 448f, 451f);
		// Centered text must end half its width to the right of the box center at 250.
		Assert.InRange(WordRight(file, "CenterWord"), 250f + centerWidth / 2f - 2f, 250f + centerWidth / 2f + 2f);
	}

	[Fact]
	public void TextThatMayNotBePaginatedMovesWholeToTheNextPage()
	{
		Document document = new Document();
		PdfPage page = document.AddPage();
		PdfFont font = document.AddFont(StdFontBaseFamily.Courier);
		string text = "";
		for (int i = 1; i <= 20; i++)
		{
			text += "Sentence " + i + " of a text kept in one piece. ";
		}
		// The text starts at y 780, and the test expects it not to fit below there; with Paginate
		// off, none of it stays on the first page.
		TextElement element = new TextElement(50, 780, 300, text, font);
		element.Paginate = false;
		AddElementResult result = page.AddElement(element);
		string file = Save(document);

		Assert.Equal(1, result.EndPageIndex);
		Assert.DoesNotContain("Sentence", Text(file, 1));
		Assert.Contains("Sentence 1 of", Text(file, 2));
		Assert.Contains("Sentence 20 of", Text(file, 2));
	}

	[Fact]
	public void StandardCjkFontWritesUnicodeThroughItsCMap()
	{
		Document document = new Document();
		PdfPage page = document.AddPage();
		PdfFont font = document.AddFont(StandardCJKFont.HeiseiKakuGothicW5);
		font.Size = 14;
		page.AddElement(new TextElement(50, 50, "\u65e5\u672c\u8a9e", font));

		string pdf = string.Join("\n", Tools.Objects(document));

		// The font must be written as a Type 0 font with a predefined CMap and an Adobe-Japan1
		// descendant, and no embedded font program.
		Assert.Matches(@"/BaseFont /HeiseiKakuGo-W5\s+/DescendantFonts \[\s+\d+ 0 R\s+\]\s+/Encoding /UniJIS-UCS2-H", pdf);
		Assert.Matches(@"/Ordering \(Japan1\)\s+/Registry \(Adobe\)", pdf);
		// The UniJIS-UCS2-H CMap takes two-byte UCS-2 codes, so each character appears as its own
		// four hex digits.
		Assert.Contains("<65e5672c8a9e>", pdf);
		// Each ideograph is 1000 units wide, so 3 characters × 14 = 42 points.
		Assert.Equal(42f, font.GetTextWidth("\u65e5\u672c\u8a9e"), 3);
	}

	[Fact]
	public void FontCollectionAddsFindsRemovesAndEnumerates()
	{
		Document document = new Document();
		PdfFont times = document.Fonts.Add(StdFontBaseFamily.TimesRoman);
		PdfFont courier = document.Fonts.Add(StdFontBaseFamily.CourierBold);
		Assert.True(document.Fonts.Contains(courier));
		// Indexes follow the order of adding: TimesRoman is 0 and CourierBold is 1.
		Assert.Equal(1, document.Fonts.IndexOf(courier));

		document.Fonts.Remove(times);
		PdfPage page = document.AddPage();
		page.AddElement(new TextElement(50, 50, "kept", courier));
		// Two slots cover every font that was added; count records how many the enumeration
		// actually yields.
		StdFontBaseFamily[] families = new StdFontBaseFamily[2];
		int count = 0;
		foreach (PdfFont font in document.Fonts)
		{
			families[count++] = font.FontBaseFamily;
		}
		bool timesKept = document.Fonts.Contains(times);
		string file = Save(document);

		Assert.False(timesKept);
		Assert.Equal(1, count);
		Assert.Equal(StdFontBaseFamily.CourierBold, families[0]);
		string fonts = Run("pdffonts", "\"" + file + "\"");
		// The saved file holds only the remaining font, and Times-Roman must not appear in it.
		Assert.Contains("Courier-Bold", fonts);
		Assert.DoesNotContain("Times-Roman", fonts);
	}
}
