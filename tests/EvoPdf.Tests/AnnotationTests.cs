/*
 * Checks that EvoPdf writes links, sounds, attachments, notes, bookmarks, open actions and page
 * templates into the PDF as the expected objects. Most tests build a Document in memory and match
 * regular expressions against the object texts that Objects returns. They follow indirect
 * references from one object to the next with Number and Single. The template tests instead save
 * the document and read its text back with pdftotext, and one attachment test reads the file with
 * qpdf; both tools are started through Run. Rectangles and points are given from the top-left of
 * the page and come out in PDF space, measured up from the bottom of the 842-point-high A4 page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EvoPdf;
using Xunit;
using static Tools;

public class AnnotationTests
{

    /// <summary>
    /// Saves to a uniquely named temporary PDF and returns pdftotext's layout-preserving output,
    /// which the "-" argument sends to standard output. The exit code is not checked, and the
    /// finally deletes the file even when Run throws. Callers split the result on form feeds, which
    /// pdftotext writes after each page.
    /// </summary>
    private static string Text(Document document)
    {
        string path = Path.Combine(Path.GetTempPath(), "evopdf-annot-" + Guid.NewGuid().ToString("N") + ".pdf");
        document.Save(path);
        try
        {
            int exitCode;
            return Run("pdftotext", "-layout \"" + path + "\" -", out exitCode);
        }
        finally
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Asserts that exactly one object text matches, so a missing or duplicated object fails with
    /// its count in the message instead of the test silently taking the first of several.
    /// </summary>
    private static string Single(string[] objects, string pattern)
    {
        string[] found = objects.Where(o => Regex.IsMatch(o, pattern)).ToArray();
        Assert.True(found.Length == 1, pattern + " found " + found.Length + " times");
        return found[0];
    }

    /// <summary>
    /// Builds a pattern for a /Rect array that allows any whitespace between entries. The numbers
    /// go in through float.ToString, and every caller passes whole values, which print without a
    /// decimal point, e.g. 792f gives "792".
    /// </summary>
    private static string Rect(float left, float bottom, float right, float top)
    {
        return @"/Rect \[\s+" + left + @"\s+" + bottom + @"\s+" + right + @"\s+" + top + @"\s+\]";
    }

    /// <summary>
    /// Returns the object number of the indirect reference stored under the key, e.g. "/Sound 12 0
    /// R" gives "12". The space after the key keeps /F from matching /FS, and an absent key gives
    /// an empty string.
    /// </summary>
    private static string Number(string obj, string key)
    {
        return Regex.Match(obj, "/" + key + @" (\d+) 0 R").Groups[1].Value;
    }

    /// <summary>
    /// A 100 by 30 rectangle at (10, 20) from the top-left becomes /Rect [10 792 110 822]: right is
    /// 10 + 100, top is 842 - 20 and bottom is 842 - 20 - 30.
    /// </summary>
    [Fact]
    public void UrlLinkIsALinkAnnotationWithAnUriAction()
    {
        Document document = new Document();
        PdfPage page = document.AddPage(PdfPageSize.A4, new Margins(0), PdfPageOrientation.Portrait);
        page.AddElement(new LinkUrlElement(new RectangleF(10, 20, 100, 30), "http://www.example.com/"));

        string link = Single(Objects(document), "/Subtype /Link");
        Assert.Matches(@"/S /URI\s+/URI \(http://www.example.com/\)", link);
        Assert.Matches(Rect(10, 792, 110, 822), link);
    }

    [Fact]
    public void InternalLinkGoesToTheDestinationPageAndPoint()
    {
        Document document = new Document();
        PdfPage first = document.AddPage(PdfPageSize.A4, new Margins(0), PdfPageOrientation.Portrait);
        PdfPage second = document.AddPage(PdfPageSize.A4, new Margins(0), PdfPageOrientation.Portrait);
        first.AddElement(new InternalLinkElement(new RectangleF(0, 0, 50, 20), new ExplicitDestination(second, new PointF(30, 100))));

        string[] objects = Objects(document);
        string link = Single(objects, "/Subtype /Link");
        // The point (30, 100) becomes /XYZ 30 742 0, since 742 = 842 - 100; in PDF a zoom of 0
        // leaves the viewer's zoom unchanged.
        Match dest = Regex.Match(link, @"/Dest \[\s+(\d+) 0 R\s+/XYZ\s+30\s+742\s+0\s+\]");
        Assert.True(dest.Success, link);
        // The referenced object must be the one the output marks with "%% Page 2", so the link
        // leads to the second page and not the first.
        Assert.Contains("%% Page 2\n%% Original object ID: ", objects.First(o => o.Contains("\n" + dest.Groups[1].Value + " 0 obj\n")));
    }

    /// <summary>
    /// Each view mode keeps only the coordinate it uses: FitH keeps the top, 842 - 42 = 800, FitBV
    /// keeps the left, 15, and Fit takes none. The three links are expected in the order they were
    /// added.
    /// </summary>
    [Fact]
    public void DestinationViewModesAreWrittenWithTheirPdfNames()
    {
        Document document = new Document();
        PdfPage page = document.AddPage(PdfPageSize.A4, new Margins(0), PdfPageOrientation.Portrait);
        page.AddElement(new InternalLinkElement(new RectangleF(0, 0, 50, 20), new ExplicitDestination(page, new PointF(0, 42), DestinationViewMode.FitH)));
        page.AddElement(new InternalLinkElement(new RectangleF(0, 30, 50, 20), new ExplicitDestination(page, new PointF(15, 0), DestinationViewMode.FitBV)));
        page.AddElement(new InternalLinkElement(new RectangleF(0, 60, 50, 20), new ExplicitDestination(page, new PointF(0, 0), DestinationViewMode.Fit)));

        string[] links = Objects(document).Where(o => o.Contains("/Subtype /Link")).ToArray();
        Assert.Equal(3, links.Length);
        Assert.Matches(@"/Dest \[\s+\d+ 0 R\s+/FitH\s+800\s+\]", links[0]);
        Assert.Matches(@"/Dest \[\s+\d+ 0 R\s+/FitBV\s+15\s+\]", links[1]);
        Assert.Matches(@"/Dest \[\s+\d+ 0 R\s+/Fit\s+\]", links[2]);
    }

    [Fact]
    public void FileLinkLaunchesTheFile()
    {
        string file = Path.Combine(Path.GetTempPath(), "evopdf-launch-" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(file, "launched");
        try
        {
            Document document = new Document();
            PdfPage page = document.AddPage();
            page.AddElement(new FileLinkElement(new RectangleF(0, 0, 50, 20), file));

            string[] objects = Objects(document);
            string link = Single(objects, "/Subtype /Link");
            Assert.Contains("/S /Launch", link);
            // The link's /F reference leads to a /Filespec object whose /F string is the path
            // exactly as it was passed to FileLinkElement.
            string spec = Single(objects, "\n" + Number(link, "F") + " 0 obj\n");
            Assert.Contains("/Type /Filespec", spec);
            Assert.Contains("/F (" + file + ")", spec);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void SoundLinkEmbedsTheSamplesOfAWaveFile()
    {
        // Writes a minimal PCM WAVE file in memory. The RIFF size of 40 is the 36 bytes of headers
        // after the size field plus the 4 data bytes. The fmt chunk gives 2 channels at 11025 Hz
        // with 16 bits per sample (byte rate 11025 * 4, block align 4), and the data chunk holds
        // one 4-byte frame.
        MemoryStream wave = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(wave);
        writer.Write(Encoding.ASCII.GetBytes("RIFF"));
        writer.Write(36 + 4);
        writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        writer.Write(16);
        writer.Write((short)1);
        writer.Write((short)2);
        writer.Write(11025);
        writer.Write(11025 * 4);
        writer.Write((short)4);
        writer.Write((short)16);
        writer.Write(Encoding.ASCII.GetBytes("data"));
        writer.Write(4);
        // BinaryWriter writes little-endian, so these two samples are stored as the bytes 02 01 04
        // 03.
        writer.Write((short)0x0102);
        writer.Write((short)0x0304);
        writer.Flush();
        wave.Position = 0;

        Document document = new Document();
        PdfPage page = document.AddPage();
        page.AddElement(new SoundLinkElement(new RectangleF(0, 0, 20, 20), wave));

        string[] objects = Objects(document);
        string annotation = Single(objects, "/Subtype /Sound");
        string sound = Single(objects, "\n" + Number(annotation, "Sound") + " 0 obj\n");
        Assert.Contains("/Type /Sound", sound);
        Assert.Contains("/R 11025", sound);
        Assert.Contains("/C 2", sound);
        Assert.Contains("/B 16", sound);
        Assert.Contains("/E /Signed", sound);
        // The stream must hold 01 02 03 04, so each 16-bit sample's two bytes are swapped into
        // big-endian order. /R, /C and /B repeat the rate, channel count and sample size of the
        // fmt chunk.
        Assert.Contains("stream\n\x01\x02\x03\x04", sound);
    }

    [Fact]
    public void SoundLinkRejectsAFileThatIsNotAWave()
    {
        Document document = new Document();
        PdfPage page = document.AddPage();
        // The 64 zero bytes have no RIFF header. The constructor and AddElement are both inside
        // the lambda, so either of them may throw the PdfDocumentException.
        Assert.Throws<PdfDocumentException>(() => page.AddElement(new SoundLinkElement(new RectangleF(0, 0, 20, 20), new MemoryStream(new byte[64]))));
    }

    /// <summary>
    /// The annotation's /FS leads to the file specification, whose /EF /F entry leads to the
    /// embedded stream; /Size 5 is the length of "hello".
    /// </summary>
    [Fact]
    public void FileAttachmentOnAPageEmbedsTheFileWithIconAndText()
    {
        Document document = new Document();
        PdfPage page = document.AddPage();
        FileAttachmentElement attachment = new FileAttachmentElement(new RectangleF(0, 0, 20, 20), new MemoryStream(Encoding.ASCII.GetBytes("hello")), "hello.txt");
        attachment.IconType = FileAttachmentIcon.Paperclip;
        attachment.Text = "greeting";
        page.AddElement(attachment);

        string[] objects = Objects(document);
        string annotation = Single(objects, "/Subtype /FileAttachment");
        Assert.Contains("/Name /Paperclip", annotation);
        Assert.Contains("/Contents (greeting)", annotation);
        string spec = Single(objects, "\n" + Number(annotation, "FS") + " 0 obj\n");
        Assert.Contains("/F (hello.txt)", spec);
        string file = Single(objects, "\n" + Regex.Match(spec, @"/EF <<\s+/F (\d+) 0 R").Groups[1].Value + " 0 obj\n");
        Assert.Contains("/Type /EmbeddedFile", file);
        Assert.Contains("/Size 5", file);
        Assert.Contains("stream\nhello", file);
    }

    [Fact]
    public void DocumentAttachmentsAreInTheEmbeddedFilesNameTree()
    {
        Document document = new Document();
        document.AddPage();
        document.AddFileAttachment(new MemoryStream(new byte[] { 1, 2, 3 }), "b.bin", "second");
        document.AddFileAttachment(new MemoryStream(new byte[] { 4 }), "a.bin", "first");

        string path = Path.Combine(Path.GetTempPath(), "evopdf-attach-" + Guid.NewGuid().ToString("N") + ".pdf");
        document.Save(path);
        try
        {
            int exitCode;
            string list = Run("qpdf", "--list-attachments \"" + path + "\"", out exitCode);
            Assert.Equal(0, exitCode);
            // b.bin is added before a.bin, yet qpdf must list a.bin first, so the embedded files
            // name tree is ordered by name and not by the order of the calls.
            Assert.Matches(@"(?s)a\.bin -> .*b\.bin -> ", list);
            string content = Run("qpdf", "--show-attachment=b.bin \"" + path + "\"", out exitCode);
            // qpdf prints the attachment's raw bytes, which are compared here as the three
            // characters 1, 2 and 3.
            Assert.Equal("\x01\x02\x03", content);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void TextNoteHasItsIconAndOpenState()
    {
        Document document = new Document();
        PdfPage page = document.AddPage();
        TextNoteElement note = new TextNoteElement(new RectangleF(0, 0, 20, 20), "remember");
        note.NoteIcon = TextNoteIcon.Key;
        note.Open = true;
        page.AddElement(note);

        string annotation = Single(Objects(document), "/Subtype /Text");
        Assert.Contains("/Contents (remember)", annotation);
        Assert.Contains("/Name /Key", annotation);
        Assert.Contains("/Open true", annotation);
    }

    [Fact]
    public void BookmarksFormATreeInTheirOrder()
    {
        Document document = new Document();
        PdfPage first = document.AddPage(PdfPageSize.A4, new Margins(0), PdfPageOrientation.Portrait);
        PdfPage second = document.AddPage(PdfPageSize.A4, new Margins(0), PdfPageOrientation.Portrait);
        Bookmark one = document.AddBookmark("One", new ExplicitDestination(first));
        Bookmark three = document.AddBookmark("Three", new ExplicitDestination(second));
        // Inserting at index 1 puts Two between One and Three, giving the top-level order One,
        // Two, Three. Its point (0, 42) becomes /XYZ 0 800 0.
        Bookmark two = document.Bookmarks.InsertNewBookmark(1, "Two", new ExplicitDestination(second, new PointF(0, 42)));
        document.AddBookmark("One.1", new ExplicitDestination(first), one);
        document.AddBookmark("One.2", new ExplicitDestination(first), one).Style = PdfBookmarkStyle.Bold;
        two.Color = new PdfColor(Color.Red);
        Bookmark gone = document.AddBookmark("Gone", new ExplicitDestination(first));
        // Gone is removed before saving, so no object may carry its title.
        document.Bookmarks.Remove(gone);

        Assert.Equal(new[] { "One", "Two", "Three" }, document.Bookmarks.Cast<Bookmark>().Select(b => b.Text).ToArray());
        Assert.Equal("One", one.DescendantBookmarks[1].ParentBookmark.Text);

        string[] objects = Objects(document);
        Func<string, string> item = title => Single(objects, @"/Title \(" + Regex.Escape(title) + @"\)");
        Func<string, string> number = title => Regex.Match(item(title), @"\n(\d+) 0 obj\n").Groups[1].Value;
        string root = Single(objects, "/Type /Catalog");
        string outlines = Single(objects, "\n" + Number(root, "Outlines") + " 0 obj\n");
        // 5 counts the three top-level items plus One's two children; One's own /Count 2 counts
        // just those children.
        Assert.Contains("/Count 5", outlines);
        Assert.Equal(number("One"), Number(outlines, "First"));
        Assert.Equal(number("Three"), Number(outlines, "Last"));
        Assert.Equal(number("Two"), Number(item("One"), "Next"));
        Assert.Equal(number("Three"), Number(item("Two"), "Next"));
        Assert.Equal(number("Two"), Number(item("Three"), "Prev"));
        Assert.Equal(number("One"), Number(item("Two"), "Prev"));
        Assert.DoesNotContain("/Prev", item("One"));
        Assert.DoesNotContain("/Next", item("Three"));
        Assert.Contains("/Count 2", item("One"));
        Assert.Equal(number("One.1"), Number(item("One"), "First"));
        Assert.Equal(number("One"), Number(item("One.2"), "Parent"));
        Assert.Equal(Number(root, "Outlines"), Number(item("Two"), "Parent"));
        // /F 2 is the bold bit of the outline item flags, and the red PdfColor becomes /C [1 0 0].
        Assert.Contains("/F 2", item("One.2"));
        Assert.Matches(@"/C \[\s+1\s+0\s+0\s+\]", item("Two"));
        Assert.Matches(@"/Dest \[\s+\d+ 0 R\s+/XYZ\s+0\s+800\s+0\s+\]", item("Two"));
        Assert.DoesNotContain("(Gone)", string.Join("", objects));
    }

    [Fact]
    public void BookmarksOfALoadedDocumentAreKept()
    {
        Document document = new Document();
        PdfPage first = document.AddPage(PdfPageSize.A4, new Margins(0), PdfPageOrientation.Portrait);
        PdfPage second = document.AddPage(PdfPageSize.A4, new Margins(0), PdfPageOrientation.Portrait);
        Bookmark one = document.AddBookmark("One", new ExplicitDestination(first));
        document.AddBookmark("One.1", new ExplicitDestination(second, new PointF(0, 42)), one);
        // Save without a path gives the PDF bytes, which are loaded back into a new Document.
        Document loaded = new Document(new MemoryStream(document.Save()));

        Assert.Equal(1, loaded.Bookmarks.Count);
        Assert.Equal("One.1", loaded.Bookmarks[0].DescendantBookmarks[0].Text);
        // Index counts from zero, so 1 is the second page, the one that One.1 pointed at.
        Assert.Equal(1, loaded.Bookmarks[0].DescendantBookmarks[0].Destination.DestPage.Index);
        loaded.AddBookmark("Two", new ExplicitDestination(loaded.Pages[1]));

        string[] objects = Objects(loaded);
        string root = Single(objects, "/Type /Catalog");
        string outlines = Single(objects, "\n" + Number(root, "Outlines") + " 0 obj\n");
        // 3 counts One, One.1 and the new Two. The /Next of One being Two shows that the added
        // bookmark goes after the loaded ones at the top level.
        Assert.Contains("/Count 3", outlines);
        Assert.Matches(@"/Dest \[\s+\d+ 0 R\s+/XYZ\s+0\s+800\s+0\s+\]", Single(objects, @"/Title \(One.1\)"));
        Assert.Equal(Regex.Match(Single(objects, @"/Title \(Two\)"), @"\n(\d+) 0 obj\n").Groups[1].Value, Number(Single(objects, @"/Title \(One\)"), "Next"));
    }

    [Fact]
    public void OpenActionRunsTheActionWhenTheDocumentOpens()
    {
        Document document = new Document();
        PdfPage page = document.AddPage();
        document.AddPage();
        document.OpenAction.Action = new PdfActionJavaScript("app.alert('opened');");
        Assert.IsType<PdfActionJavaScript>(document.OpenAction.Action);

        string root = Single(Objects(document), "/Type /Catalog");
        // The parentheses of the script are escaped inside the PDF literal string, which the
        // pattern matches as \( and \).
        Assert.Matches(@"/OpenAction <<\s+/JS \(app.alert\\\('opened'\\\);\)\s+/S /JavaScript", root);

        // Setting a GoTo action replaces the JavaScript one; the catalog is then read again from a
        // fresh Objects call.
        document.OpenAction.Action = new PdfActionGoTo(new ExplicitDestination(page));
        Assert.IsType<PdfActionGoTo>(document.OpenAction.Action);
        root = Single(Objects(document), "/Type /Catalog");
        Assert.Matches(@"/OpenAction <<\s+/D \[\s+\d+ 0 R\s+/XYZ", root);
        Assert.Contains("/S /GoTo", root);
    }

    /// <summary>
    /// The header and footer templates are added after the pages and still appear on all three.
    /// &amp;p; and &amp;P; in the footer text become the page number and the page count, e.g. "Page
    /// 2 of 3" on the second page.
    /// </summary>
    [Fact]
    public void HeaderAndFooterAreDrawnOnEveryPageWithPageNumbers()
    {
        Document document = new Document();
        Font font = new Font("DejaVu Sans", 10);
        for (int i = 0; i < 3; i++)
            document.AddPage(PdfPageSize.A4, new Margins(0), PdfPageOrientation.Portrait).AddElement(new TextElement(0, 0, "Body " + (i + 1), font));
        document.AddHeaderTemplate(40).AddElement(new TextElement(0, 5, "The header", font));
        Template footer = document.AddFooterTemplate(40);
        footer.AddElement(new TextElement(0, 5, "Page &p; of &P;", font));
        footer.AddElement(new LineElement(0, 1, 500, 1));

        string[] pages = Text(document).Split('\f');
        for (int i = 0; i < 3; i++)
        {
            Assert.Contains("The header", pages[i]);
            Assert.Contains("Body " + (i + 1), pages[i]);
            Assert.Contains("Page " + (i + 1) + " of 3", pages[i]);
        }
    }

    [Fact]
    public void TemplatesFollowTheFirstOddAndEvenPageRules()
    {
        Document document = new Document();
        Font font = new Font("DejaVu Sans", 10);
        for (int i = 0; i < 4; i++)
            document.AddPage();
        Template odd = document.AddTemplate(200, 20);
        odd.AddElement(new TextElement(0, 0, "ODDMARK", font));
        odd.DrawOnEvenPages = false;
        Template even = document.AddTemplate(new RectangleF(0, 100, 200, 20));
        even.AddElement(new TextElement(0, 0, "EVENMARK", font));
        even.DrawOnOddPages = false;
        Template later = document.AddTemplate(new RectangleF(0, 200, 200, 20));
        later.AddElement(new TextElement(0, 0, "LATERMARK", font));
        later.DrawOnFirstPage = false;
        // The render is cancelled where PageNumber is 3. Together with DrawOnFirstPage set to
        // false, this leaves LATERMARK only on pages 2 and 4, which shows that PageNumber counts
        // from 1.
        later.BeforeRenderInPdfPageEvent += delegate (BeforeRenderTemplateInPdfPageParams e) { e.CancelRender = e.PageNumber == 3; };

        string[] pages = Text(document).Split('\f');
        // ODDMARK is off for even pages, so it shows on pages 1 and 3; EVENMARK is off for odd
        // pages, so it shows on pages 2 and 4.
        Assert.Equal(new[] { true, false, true, false }, pages.Take(4).Select(p => p.Contains("ODDMARK")).ToArray());
        Assert.Equal(new[] { false, true, false, true }, pages.Take(4).Select(p => p.Contains("EVENMARK")).ToArray());
        Assert.Equal(new[] { false, true, false, true }, pages.Take(4).Select(p => p.Contains("LATERMARK")).ToArray());
    }

    [Fact]
    public void PageHeaderReplacesTheDocumentHeaderAndCanBeHidden()
    {
        Document document = new Document();
        Font font = new Font("DejaVu Sans", 10);
        PdfPage first = document.AddPage();
        PdfPage second = document.AddPage();
        PdfPage third = document.AddPage();
        // The document header is added after the pages and still reaches the first page, which has
        // no header of its own.
        document.AddHeaderTemplate(30).AddElement(new TextElement(0, 0, "DOCHEADER", font));
        second.AddHeaderTemplate(30).AddElement(new TextElement(0, 0, "OWNHEADER", font));
        third.ShowHeader = false;

        string[] pages = Text(document).Split('\f');
        Assert.Contains("DOCHEADER", pages[0]);
        Assert.DoesNotContain("OWNHEADER", pages[0]);
        Assert.Contains("OWNHEADER", pages[1]);
        Assert.DoesNotContain("DOCHEADER", pages[1]);
        // "HEADER" is part of both marks, so the third page, with ShowHeader set to false, must
        // show neither.
        Assert.DoesNotContain("HEADER", pages[2]);
    }
}
