/*
 * Drives the HTML converters end to end: pages built by Page and Tall are converted to PDF, PNG or
 * SVG. The PDFs are then inspected with qpdf, pdfinfo, pdftotext and pdftoppm through Tools.Run on
 * a temporary file. Tool validates every PDF with qpdf --check before running the requested tool,
 * and Objects rewrites a PDF into qpdf's QDF form so object dictionaries can be searched as text.
 * Converter properties read after conversion, such as the document info, mapping results, summary
 * and events, are checked next to the file content.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EvoPdf;
using Xunit;
using static Tools;

// HTML conversion through the renderer stand-in nHtmlToPdf.exe (next to EvoPdf.dll)
public class HtmlConversionTests
{
    /// <summary>
    /// Text stamped in evaluation mode; the PDF test looks for it as a literal string in
    /// parentheses.
    /// </summary>
    private const string Watermark = "This output was made in evaluation mode.";

    /// <summary>
    /// The fixed title and keywords let tests compare the document information; the body margin is
    /// set explicitly to 8px.
    /// </summary>
    private static string Page(string body)
    {
        return "<html><head><title>Test Page</title><meta name='keywords' content='alpha, beta'></head><body style='margin:8px'>" + body + "</body></html>";
    }

    /// <summary>
    /// The height of the spacer div controls how many pages the HTML covers, with Top and Bottom
    /// marking the first and last content.
    /// </summary>
    private static string Tall(int height)
    {
        return Page("<h1>Top</h1><div style='height:" + height + "px;background:#9cf'></div><p>Bottom</p>");
    }

    // runs a tool on the PDF after qpdf --check accepted it
    private static string Tool(byte[] pdf, string tool, string arguments)
    {
        string path = Path.Combine(Path.GetTempPath(), "evopdf-html-" + Guid.NewGuid().ToString("N") + ".pdf");
        File.WriteAllBytes(path, pdf);
        try
        {
            int exitCode;
            string check = Run("qpdf", "--check \"" + path + "\"", out exitCode);
            // Every PDF must pass qpdf --check before the requested tool runs; the check output
            // becomes the failure message.
            Assert.True(exitCode == 0, check);
            return Run(tool, string.Format(arguments, "\"" + path + "\""), out exitCode);
        }
        finally
        {
            File.Delete(path);
        }
    }

    private static int PageCount(byte[] pdf)
    {
        return int.Parse(Regex.Match(Tool(pdf, "pdfinfo", "{0}"), @"Pages:\s+(\d+)").Groups[1].Value);
    }

    /// <summary>
    /// QDF form with object streams disabled writes each object uncompressed and puts a '%% Page n'
    /// comment before each page object; the link and table-of-contents tests match on those
    /// comments.
    /// </summary>
    private static string Objects(byte[] pdf)
    {
        string path = Path.Combine(Path.GetTempPath(), "evopdf-html-" + Guid.NewGuid().ToString("N"));
        // qpdf writes the result to the .qdf file; the text Tool returns is not used.
        Tool(pdf, "qpdf", "--qdf --object-streams=disable {0} \"" + path + ".qdf\"");
        try
        {
            return Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(path + ".qdf"));
        }
        finally
        {
            File.Delete(path + ".qdf");
        }
    }

    [Fact]
    public void HtmlStringConvertsToPdfWithTheHtmlTitle()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        byte[] pdf = converter.ConvertHtml(Page("<h1 style='color:red'>Heading</h1><table><tr><td>cell</td></tr></table>"), null);

        Assert.Equal(1, PageCount(pdf));
        // pdfinfo must report the HTML title element as the PDF title.
        Assert.Matches(@"Title:\s+Test Page\n", Tool(pdf, "pdfinfo", "{0}"));
        Assert.Equal("Test Page", converter.HtmlDocumentInfo.HtmlDocTitle);
        Assert.Equal("alpha, beta", converter.HtmlDocumentInfo.HtmlDocKeywords);
    }

    [Fact]
    public void HtmlFileConvertsToPdfFile()
    {
        string html = Path.Combine(Path.GetTempPath(), "evopdf-html-" + Guid.NewGuid().ToString("N") + ".html");
        string pdf = Path.ChangeExtension(html, ".pdf");
        File.WriteAllText(html, Page("<p>From a file</p>"));
        try
        {
            new HtmlToPdfConverter().ConvertHtmlFileToFile(html, pdf);
            Assert.Equal(1, PageCount(File.ReadAllBytes(pdf)));
        }
        finally
        {
            File.Delete(html);
            File.Delete(pdf);
        }
    }

    [Fact]
    public void HeaderAndFooterShowPageNumberAndPageCount()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        converter.PdfDocumentOptions.ShowHeader = true;
        // The &p; and &P; tokens are expected to become the page number and page count. Either the
        // HTML header or the text footer produces the checked strings.
        converter.PdfHeaderOptions.AddElement(new HtmlToPdfVariableElement("<b>Page &p; of &P;</b>", null));
        converter.PdfDocumentOptions.ShowFooter = true;
        converter.PdfFooterOptions.AddElement(new TextElement(0, 5, "Page &p; of &P;", new Font("Arial", 10)));
        byte[] pdf = converter.ConvertHtml(Tall(1500), null);

        string text = Tool(pdf, "pdftotext", "-layout {0} -");
        Assert.Contains("Page 1 of 2", text);
        Assert.Contains("Page 2 of 2", text);
        Assert.Equal(2, PageCount(pdf));
    }

    [Fact]
    public void TallPageIsTiledOverPagesAndShortPageFitsOnOne()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        converter.ImagePartSize = 700;
        // The handler asserts inside the event, so content shorter than 4000 pixels fails the
        // conversion.
        converter.NavigationCompletedEvent += e => Assert.True(e.HtmlContentHeightPx > 4000);
        byte[] tall = converter.ConvertHtml(Tall(4000), null);

        // The page count from pdfinfo and the converter's ConversionSummary must agree.
        Assert.Equal(3, PageCount(tall));
        Assert.Equal(3, converter.ConversionSummary.PdfPageCount);
        Assert.Equal(1, PageCount(new HtmlToPdfConverter().ConvertHtml(Page("<p>short</p>"), null)));
    }

    [Fact]
    public void ForcedPageBreakMovesTheElementToTheNextPage()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        // The same selector is also mapped, so the page of the element after the break can be read
        // back.
        converter.PdfDocumentOptions.PageBreakBeforeHtmlElementsSelectors = new string[] { "#second" };
        converter.HtmlElementsMappingOptions.HtmlElementSelectors = new string[] { "#second" };
        byte[] pdf = converter.ConvertHtml(Page("<p>first</p><p id='second'>second</p>"), null);

        Assert.Equal(2, PageCount(pdf));
        HtmlElementMapping mapping = converter.HtmlElementsMappingOptions.HtmlElementsMappingResult.GetElementByHtmlId("second");
        // PageIndex is zero-based, so 1 is the second page.
        Assert.Equal(1, mapping.PdfRectangles[0].PageIndex);
    }

    [Fact]
    public void ElementThatMustNotBreakStartsOnTheNextPage()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        converter.PdfDocumentOptions.AvoidHtmlElementsBreakSelectors = new string[] { ".keep" };
        converter.HtmlElementsMappingOptions.HtmlElementSelectors = new string[] { ".keep" };
        // A 1300px spacer comes before a 300px block marked .keep; the block is expected on page
        // index 1 as one rectangle at the top of that page.
        converter.ConvertHtml(Page("<div style='height:1300px'></div><div class='keep' id='k' style='height:300px;background:#fc9'>kept together</div>"), null);

        HtmlElementPdfRectangle[] rectangles = converter.HtmlElementsMappingOptions.HtmlElementsMappingResult.GetElementByHtmlId("k").PdfRectangles;
        Assert.Single(rectangles);
        Assert.Equal(1, rectangles[0].PageIndex);
        Assert.InRange(rectangles[0].Rectangle.Y, 0, 2);
    }

    [Fact]
    public void PageEventsAreRaisedForTheRenderedPages()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        int before = 0, after = 0;
        // Each handler counts one call per rendered page, and Tall(1500) is expected to give two
        // pages.
        converter.BeforeRenderPdfPageEvent += e => { before++; Assert.NotNull(e.Page); };
        converter.AfterRenderPdfPageEvent += e => after++;
        converter.ConvertHtml(Tall(1500), null);

        Assert.Equal(2, before);
        Assert.Equal(2, after);
    }

    [Fact]
    public void HtmlConvertsToPngImage()
    {
        // 800 is the image width in pixels, which the decoded PNG must match.
        byte[] png = new HtmlToImageConverter(800).ConvertHtml(Page("<p>image</p>"), null, ImageFormat.Png);

        using (Bitmap image = new Bitmap(new MemoryStream(png)))
        {
            Assert.Equal(800, image.Width);
        }
    }

    [Fact]
    public void HtmlConvertsToSvg()
    {
        string svg = Encoding.UTF8.GetString(new HtmlToSvgConverter().ConvertHtml(Page("<p>svg</p>"), null));

        Assert.Contains("<svg", svg);
        // No licence key is set, so the SVG carries the watermark text.
        Assert.Contains(Watermark, svg);
    }

    [Fact]
    public void HtmlElementRendersIntoADocumentPageAndContinuesOnNewPages()
    {
        Document document = new Document();
        PdfPage page = document.AddPage(PdfPageSize.A4, new Margins(0), PdfPageOrientation.Portrait);
        // The page has zero margins, so the element starts at the page corner. Content that
        // overflows adds pages to the document, with one rendered rectangle per page.
        HtmlToPdfElement element = new HtmlToPdfElement(0, 0, Tall(1500), null);
        page.AddElement(element);

        Assert.Equal(2, document.Pages.Count);
        Assert.Equal(2, element.RenderedPagesRectangles.Length);
        MemoryStream stream = new MemoryStream();
        document.Save(stream);
        Assert.Equal(2, PageCount(stream.ToArray()));
    }

    [Fact]
    public void RendererErrorsFailTheConversion()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        // The short navigation timeout keeps the unreachable URL from holding up the test.
        converter.NavigationTimeout = 5;

        // Assert.Throws accepts only exactly Exception, not a subtype.
        Assert.Throws<Exception>(() => converter.ConvertUrl("http://127.0.0.1:9/unreachable.html"));
        Assert.Throws<Exception>(() => new HtmlToImageConverter().ConvertUrl("http://127.0.0.1:9/unreachable.html", ImageFormat.Png));
    }

    [Fact]
    public void RendererFailureMessageNamesTheCause()
    {
        Exception error = Assert.Throws<Exception>(() => new HtmlToPdfConverter().ConvertUrl("file:///no/such.html"));
        Assert.Contains("the web page could not be loaded because the file was not found", error.Message);
    }

    [Fact]
    public void WithoutAValidLicenceKeyTheOutputCarriesTheEvaluationWatermark()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        // Base64 of 64 'x' bytes is well formed as Base64 but is not a valid key.
        converter.LicenseKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(new string('x', 64)));
        byte[] pdf = converter.ConvertHtml(Page("<p>licensed?</p>"), null);
        Assert.Contains("(" + Watermark + ")", Objects(pdf));

        HtmlToImageConverter imageConverter = new HtmlToImageConverter(600);
        imageConverter.LicenseKey = "not a key";
        using (Bitmap image = (Bitmap)imageConverter.ConvertHtmlToImageObject(Page("<div style='height:100px'></div>"), null))
        {
            bool red = false;
            // Scans the top-left 200 by 20 pixels for a strongly red pixel, which the test takes
            // as the image watermark.
            for (int x = 0; x < 200 && !red; x++)
                for (int y = 0; y < 20 && !red; y++)
                {
                    Color pixel = image.GetPixel(x, y);
                    red = pixel.R > 200 && pixel.G < 80 && pixel.B < 80;
                }
            Assert.True(red);
        }
    }

    [Fact]
    public void LinksBecomeUriAndInternalLinkAnnotations()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        // The page break puts the target on the second page, so the link's destination page can be
        // checked.
        converter.PdfDocumentOptions.PageBreakBeforeHtmlElementsSelectors = new string[] { "#target" };
        string objects = Objects(converter.ConvertHtml(Page("<a href='http://example.com/x'>out</a> <a href='#target'>in</a><p id='target'>target</p>"), null));

        Assert.Matches(@"/S /URI\s+/URI \(http://example.com/x\)", objects);
        // An internal link is written as /Dest [page /XYZ ...], where the first element is a
        // reference to the target page object.
        Match dest = Regex.Match(objects, @"/Dest \[\s+(\d+) 0 R\s+/XYZ");
        Assert.True(dest.Success);
        // QDF writes '%% Page n' and the original object ID just before each page's 'obj' line, so
        // the destination must be the object of page 2.
        Assert.Matches(@"%% Page 2\n%% Original object ID: \d+ 0\n" + dest.Groups[1].Value + " 0 obj", objects);

        // an element's links to its internal links base URL stay in the document
        Document document = new Document();
        // The link URL is the base URL plus a fragment, so it resolves to the 'end' element within
        // the same document.
        document.AddPage().AddElement(new HtmlToPdfElement(Page("<a href='http://example.com/doc.html#end'>in</a><p id='end'>end</p>"), null, "http://example.com/doc.html"));
        MemoryStream stream = new MemoryStream();
        document.Save(stream);
        objects = Objects(stream.ToArray());
        Assert.DoesNotContain("/URI", objects);
        Assert.Contains("/Dest", objects);
    }

    [Fact]
    public void HeadingsBecomeHierarchicalBookmarks()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        converter.PdfBookmarkOptions.AutoBookmarksEnabled = true;
        byte[] pdf = converter.ConvertHtml(Page("<h1>Chapter</h1><h2>Section</h2><h1>Next</h1>"), null);

        // Whitespace runs collapse to single spaces and dest arrays are removed, leaving only the
        // kids and title keys to match.
        string outline = Regex.Replace(Regex.Replace(Tool(pdf, "qpdf", "--json --json-key=outlines {0}"), @"\s+", " "), @"""dest"": \[[^\]]*\],", "");
        // Chapter's kids must hold one entry titled Section with empty kids, so an h2 nests under
        // the h1 before it.
        Assert.Matches(@"""kids"": \[ \{[^\[\]]*""kids"": \[\][^\[\]]*""title"": ""Section"" \} \][^\[\]]*""title"": ""Chapter""", outline);
        Assert.Contains("\"title\": \"Next\"", outline);
    }

    [Fact]
    public void TableOfContentsIsInsertedWithLinksToTheHeadings()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        converter.TableOfContentsOptions.AutoTocItemsEnabled = true;
        converter.PdfDocumentOptions.PageBreakBeforeHtmlElementsSelectors = new string[] { "#two" };
        byte[] pdf = converter.ConvertHtml(Page("<h1>One</h1><h1 id='two'>Two</h1>"), null);

        // One table-of-contents page plus the two heading pages.
        Assert.Equal(3, PageCount(pdf));
        Assert.Equal(0, converter.TableOfContentsOptions.StartPageIndex);
        string objects = Objects(pdf);
        string firstPage = Regex.Match(objects, @"%% Page 1\n[\s\S]*?/Annots \[([^\]]*)\]").Groups[1].Value;
        // The first page is the table of contents and carries one link annotation per heading.
        Assert.Equal(2, Regex.Matches(firstPage, @"\d+ 0 R").Count);
    }

    [Fact]
    public void MappedElementReportsItsPageAndRectangle()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        converter.HtmlElementsMappingOptions.HtmlElementSelectors = new string[] { ".box" };
        converter.ConvertHtml(Page("<div id='b' class='box' data-x='1' style='position:absolute;left:100px;top:200px;width:400px;height:100px'>Box</div>"), null);

        HtmlElementMapping mapping = converter.HtmlElementsMappingOptions.HtmlElementsMappingResult.GetElementByHtmlId("b");
        // The tag name is compared in upper case, so either case reported by the renderer passes.
        Assert.Equal("DIV", mapping.HtmlElementTagName.ToUpper());
        Assert.Equal("box", mapping.HtmlElementCssClassName);
        Assert.Equal("Box", mapping.HtmlElementText);
        Assert.Equal("1", mapping.HtmlElementAttributes["data-x"]);
        RectangleF rectangle = mapping.PdfRectangles[0].Rectangle;
        // The test takes 1024 HTML pixels as the 595-point page width. Left 100px is about 58.1
        // points, top 200px about 116.2 and width 400px about 232.4, each within 1 point.
        float scale = 595f / 1024f;
        Assert.Equal(0, mapping.PdfRectangles[0].PageIndex);
        Assert.InRange(rectangle.X, 100 * scale - 1, 100 * scale + 1);
        Assert.InRange(rectangle.Y, 200 * scale - 1, 200 * scale + 1);
        Assert.InRange(rectangle.Width, 400 * scale - 1, 400 * scale + 1);
    }

    [Fact]
    public void HtmlFormBecomesPdfFormFields()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        converter.PdfFormOptions.AutoPdfFormEnabled = true;
        byte[] pdf = converter.ConvertHtml(Page("<form><input type='text' name='who' value='Ann'/><input type='checkbox' name='ok' checked='checked'/>"
            + "<select name='pick'><option>a</option><option selected='selected'>b</option></select><textarea name='note'>hi</textarea></form>"), null);

        string fields = Regex.Replace(Tool(pdf, "qpdf", "--json --json-key=acroform {0}"), @"\s+", " ");
        // qpdf's JSON prefixes Unicode string values with 'u:'. A checkbox value is a name, so
        // only its leading '/' is checked.
        Assert.Matches(@"""fullname"": ""who""[^{}]*""value"": ""u:Ann""", fields);
        Assert.Matches(@"""fullname"": ""ok""[^{}]*""value"": ""/", fields);
        Assert.Matches(@"""fullname"": ""pick""[^{}]*""value"": ""u:b""", fields);
        Assert.Matches(@"""fullname"": ""note""[^{}]*""value"": ""u:hi""", fields);
    }

    [Fact]
    public void TableHeaderRowBeginsEveryPageUnlessItsRepeatIsTurnedOff()
    {
        // 120 rows make the table span more than one page.
        string rows = string.Concat(Enumerable.Range(1, 120).Select(i => "<tr><td>row " + i + "</td></tr>"));
        string html = Page("<table style='width:100%'><thead><tr><th style='background:#f00'>Head</th></tr></thead><tbody>" + rows + "</tbody></table>");
        foreach (bool repeat in new[] { true, false })
        {
            HtmlToPdfConverter converter = new HtmlToPdfConverter();
            converter.PdfDocumentOptions.TableHeaderRepeatEnabled = repeat;
            string prefix = Path.Combine(Path.GetTempPath(), "evopdf-html-" + Guid.NewGuid().ToString("N"));
            // pdftoppm renders each page at 36 dpi to a PNG named with the prefix and the page
            // number.
            Tool(converter.ConvertHtml(html, null), "pdftoppm", "-png -r 36 {0} \"" + prefix + "\"");
            string[] pages = Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(prefix) + "-*.png").OrderBy(f => f).ToArray();
            Assert.True(pages.Length > 1);
            for (int i = 0; i < pages.Length; i++)
            {
                using (Bitmap image = new Bitmap(pages[i]))
                {
                    // the red header row, three quarters across the top of the page
                    bool red = Enumerable.Range(0, image.Height / 12).Select(y => image.GetPixel(image.Width * 3 / 4, y)).Any(p => p.R > 200 && p.G < 80 && p.B < 80);
                    // With repeat on, every page must show red at the top; with it off, only the
                    // first page does.
                    Assert.True(red == (repeat || i == 0), "page " + (i + 1) + ", repeat " + repeat);
                }
                File.Delete(pages[i]);
            }
        }
    }

    [Fact]
    public void HiddenElementsAreNotShownAndTheirLinksAreNotLive()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        converter.HiddenHtmlElementsSelectors = new string[] { ".secret" };
        string objects = Objects(converter.ConvertHtml(Page("<a href='http://example.com/shown'>shown</a><div class='secret'><a href='http://example.com/hidden'>hidden</a></div>"), null));

        Assert.Contains("http://example.com/shown", objects);
        // The hidden element's link must be absent from the file entirely, not just covered up.
        Assert.DoesNotContain("http://example.com/hidden", objects);
    }
}
