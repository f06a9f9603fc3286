/*
 * Tests that the EvoPdf Document opens PDFs of several kinds, edits and merges them, and saves
 * results that command-line PDF tools accept. Objects builds the object bodies of a small PDF, and
 * WritePdf numbers them and writes a classic xref table and trailer. Each test starts from those
 * bodies and may patch entries, rewrite the file with qpdf or mutool, or corrupt bytes. It then
 * loads the file and checks the result either on the Document itself or on saved output read back
 * through Run's pdftotext, pdfinfo and qpdf --check. One test builds its own compressed xref
 * stream with Zlib so that the reader's PNG predictor decoding is exercised.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using EvoPdf;
using Xunit;
using static Tools;

public class LoadMergeTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own GUID-named temporary
    /// folder.
    /// </summary>
    private readonly string directory = Path.Combine(Path.GetTempPath(), "evopdf-load-" + Guid.NewGuid().ToString("N"));

    public LoadMergeTests()
    {
        Directory.CreateDirectory(this.directory);
    }

    public void Dispose()
    {
        // Deletes recursively, so files the tests wrote there are removed with the folder.
        Directory.Delete(this.directory, true);
    }

    private static byte[] Ascii(string text)
    {
        return Encoding.ASCII.GetBytes(text);
    }

    // a plain PDF with a classic xref table: catalog 1, pages 2, font 3, page/contents pairs, info last
    private static List<string> Objects(string title, int pageCount)
    {
        // Object n of the file is entry n-1 of this list. For pageCount 2 the list is catalog 1,
        // pages 2, font 3, page 4, contents 5, page 6, contents 7, info 8, so tests that patch
        // objects[3] change the first page.
        List<string> objects = new List<string>();
        string kids = "";
        for (int i = 0; i < pageCount; i++)
        {
            // Page i is always object 4+2i, because each page is followed by its contents stream.
            kids += (4 + 2 * i) + " 0 R ";
        }
        objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
        objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pageCount + " >>");
        objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
        for (int i = 0; i < pageCount; i++)
        {
            string content = "BT /F1 20 Tf 72 700 Td (" + title + " page " + (i + 1) + ") Tj ET";
            // Even-indexed pages get a width of 612 and odd-indexed pages 595, so loaded page
            // sizes reveal which page is which.
            objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + (i % 2 == 0 ? 612 : 595) + " 792] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
            // Length is counted in characters, which equals the byte count because the content is
            // ASCII.
            objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
        }
        // Info stays last so that WritePdf can reference it as object objects.Count, and inserts
        // go at Count-1 to keep it there.
        objects.Add("<< /Title (" + title + " title) >>");
        return objects;
    }

    private string WritePdf(string name, string title, int pageCount)
    {
        return this.WritePdf(name, Objects(title, pageCount));
    }

    private string WritePdf(string name, List<string> objects)
    {
        MemoryStream pdf = new MemoryStream();
        // The header "%PDF-1.4\n" is exactly 9 bytes.
        pdf.Write(Ascii("%PDF-1.4\n"), 0, 9);
        List<long> offsets = new List<long>();
        for (int i = 0; i < objects.Count; i++)
        {
            // The offset is recorded before the object is written, so it points at its "n 0 obj"
            // line.
            offsets.Add(pdf.Position);
            byte[] data = Ascii((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            pdf.Write(data, 0, data.Length);
        }
        // Xref entries are always 20 bytes: a 10-digit offset, a space, a 5-digit generation, a
        // space, the type letter, a space and a newline. Entry 0 is the free head of the list with
        // generation 65535.
        StringBuilder xref = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
        foreach (long offset in offsets)
        {
            xref.Append(offset.ToString("D10") + " 00000 n \n");
        }
        // startxref takes pdf.Position, which at this point is still the offset of the "xref"
        // keyword because the table has not been written yet.
        xref.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R /Info " + objects.Count + " 0 R >>\nstartxref\n" + pdf.Position + "\n%%EOF\n");
        byte[] tail = Ascii(xref.ToString());
        pdf.Write(tail, 0, tail.Length);
        string path = Path.Combine(this.directory, name);
        File.WriteAllBytes(path, pdf.ToArray());
        return path;
    }

    private string Qpdf(string source, string name, string options)
    {
        string path = Path.Combine(this.directory, name);
        int exitCode;
        // Options go before the input path and the output path. A non-zero exit code fails the
        // test and shows the tool's output.
        string output = Run("qpdf", options + " \"" + source + "\" \"" + path + "\"", out exitCode);
        Assert.True(exitCode == 0, output);
        return path;
    }

    private static string PageText(string path, int page)
    {
        int exitCode;
        // Extracts only the given 1-based page, and "-" as the output sends the text to Run's
        // return value.
        return Run("pdftotext", "-f " + page + " -l " + page + " \"" + path + "\" -", out exitCode);
    }

    [Fact]
    public void LoadsAFileWrittenByQpdf()
    {
        List<string> objects = Objects("Alpha", 2);
        // The expected DateTime matches the written fields, and the +01'00' offset is not applied
        // to it.
        objects[objects.Count - 1] = "<< /Title (Alpha title) /CreationDate (D:20240102030405+01'00') >>";
        // --qdf makes qpdf rewrite the file in its own layout, so loading is tested on a file this
        // class did not write.
        string path = this.Qpdf(this.WritePdf("plain.pdf", objects), "qdf.pdf", "--qdf");
        Document document = new Document(path);
        Assert.Equal(2, document.Pages.Count);
        Assert.Equal(612, document.Pages[0].PageSize.Width);
        Assert.Equal(595, document.Pages[1].PageSize.Width);
        Assert.Equal(792, document.Pages[1].PageSize.Height);
        Assert.Equal("Alpha title", document.DocumentInformation.Title);
        Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), document.DocumentInformation.CreationDate);
    }

    [Fact]
    public void LoadsXrefStreamsAndObjectStreams()
    {
        string path = this.Qpdf(this.WritePdf("plain.pdf", "Bravo", 3), "objstm.pdf", "--object-streams=generate");
        // Code page 28591 maps each byte to one character. The check proves qpdf really produced
        // object streams, so the load below has to read them.
        Assert.Contains("/ObjStm", File.ReadAllText(path, Encoding.GetEncoding(28591)));
        // Loads from a stream here instead of a path, to cover that constructor.
        Document document = new Document(new MemoryStream(File.ReadAllBytes(path)));
        Assert.Equal(3, document.Pages.Count);
        Assert.Equal("Bravo title", document.DocumentInformation.Title);
    }

    [Fact]
    public void PageCountAgreesWithPdfinfo()
    {
        string plain = this.WritePdf("plain.pdf", "Charlie", 3);
        foreach (string path in new[] { plain, this.Qpdf(plain, "objstm.pdf", "--object-streams=generate") })
        {
            int exitCode;
            string info = Run("pdfinfo", "\"" + path + "\"", out exitCode);
            // The count from HtmlToPdfConverter.GetPageCount must appear in pdfinfo's padded
            // "Pages:" line, so both readers agree on the plain file and on the object-stream
            // file.
            Assert.Contains("Pages:           " + HtmlToPdfConverter.GetPageCount(path), info);
            using (FileStream stream = File.OpenRead(path))
            {
                Assert.Equal(3, Document.GetPageCount(stream));
            }
        }
    }

    [Fact]
    public void TextAddedToALoadedPageIsSaved()
    {
        Document document = new Document(this.Qpdf(this.WritePdf("plain.pdf", "Delta", 2), "qdf.pdf", "--qdf"));
        document.Pages[0].AddElement(new TextElement(72, 200, "Added later", document.AddFont(StdFontBaseFamily.Helvetica)));
        string path = Path.Combine(this.directory, "edited.pdf");
        document.Save(path);
        int exitCode;
        string check = Run("qpdf", "--check \"" + path + "\"", out exitCode);
        Assert.True(exitCode == 0, check);
        Assert.Contains("Added later", PageText(path, 1));
        Assert.Contains("Delta page 1", PageText(path, 1));
        Assert.Contains("Delta page 2", PageText(path, 2));
    }

    // a page with a media box and no Contents: the text added to it is its content
    [Fact]
    public void TextAddedToALoadedPageWithoutContentsIsSaved()
    {
        List<string> objects = Objects("Kilo", 1);
        // With no Contents entry, the page starts without any content stream.
        objects[3] = objects[3].Replace("/Contents 5 0 R", "");
        Document document = new Document(this.WritePdf("empty.pdf", objects));
        document.Pages[0].AddElement(new TextElement(72, 200, "Added later", document.AddFont(StdFontBaseFamily.Helvetica)));
        Assert.Contains("Added later", PageText(this.Save(document, "filled.pdf"), 1));
    }

    // a gradient drawn on a loaded page whose patterns dictionary is an object of its own
    [Fact]
    public void GradientOnALoadedPageJoinsItsPatterns()
    {
        List<string> objects = Objects("November", 1);
        // The page's Pattern entry points at object 6. The "<< >>" inserted below becomes that
        // object and pushes info to object 7.
        objects[3] = objects[3].Replace("/F1 3 0 R >>", "/F1 3 0 R >> /Pattern 6 0 R");
        objects.Insert(objects.Count - 1, "<< >>");
        Document document = new Document(this.WritePdf("patterns.pdf", objects));
        RectangleElement rectangle = new RectangleElement(50, 50, 200, 100);
        rectangle.Gradient = new GradientColor(GradientDirection.Vertical, new PdfColor(Color.Red), new PdfColor(Color.Blue));
        document.Pages[0].AddElement(rectangle);
        Assert.Contains("/PatternType 2", string.Join("\n", Tools.Objects(document)));
    }

    // a UTF-16 note whose last byte is an escaped backslash, then an image whose one pixel is the byte ')'
    [Fact]
    public void UnicodeStringEndingInABackslashEndsAtItsParenthesis()
    {
        List<string> objects = Objects("Lima", 1);
        // The C# escapes become the PDF literal \000C\000:\000\\. The "~~" is a two-byte
        // placeholder that is overwritten below with 0xFE 0xFF, the UTF-16 byte order mark.
        objects[3] = objects[3].Replace("/Contents 5 0 R", "/Contents 5 0 R /Annots [<< /Type /Annot /Subtype /Text /Rect [0 0 20 20] /Contents (~~\\000C\\000:\\000\\\\) >>]");
        // If the reader treated the string's final \\ as escaping the closing parenthesis, it
        // would run on to this stream's single ')' byte.
        objects.Insert(objects.Count - 1, "<< /Type /XObject /Subtype /Image /Width 1 /Height 1 /ColorSpace /DeviceGray /BitsPerComponent 8 /Length 1 >>\nstream\n)\nendstream");
        string path = this.WritePdf("note.pdf", objects);
        byte[] data = File.ReadAllBytes(path);
        // ASCII decoding gives one character per byte, so the string index is also the byte index.
        int bom = Encoding.ASCII.GetString(data).IndexOf("~~", StringComparison.Ordinal);
        data[bom] = 0xFE;
        data[bom + 1] = 0xFF;
        File.WriteAllBytes(path, data);
        Document document = new Document(path);
        Assert.Contains("Lima page 1", PageText(this.Save(document, "saved.pdf"), 1));
    }

    // a line break written as it is inside a literal string is read as a newline
    [Fact]
    public void LineBreakInsideALiteralStringIsReadAsANewline()
    {
        List<string> objects = Objects("November", 1);
        // \r\n written raw inside the string is expected to come back as a single \n escape when
        // the document is saved.
        objects[3] = objects[3].Replace("/Contents 5 0 R", "/Contents 5 0 R /Annots [<< /Type /Annot /Subtype /Text /Rect [0 0 20 20] /Contents (One\r\nTwo) >>]");
        Document document = new Document(this.WritePdf("break.pdf", objects));
        Assert.Contains("(One\\nTwo)", string.Join("\n", Tools.Objects(document)));
    }

    // a right-to-left direction read from the file, in the catalog or in an object of its own, set back to left-to-right
    [Fact]
    public void DirectionOfALoadedDocumentCanBeSetBack()
    {
        // The first value holds the preferences inline in the catalog, and the second refers to
        // object 6, which is inserted below. Both cases must read as R2L and then lose every /R2L
        // once set to L2R.
        foreach (string preferences in new[] { "<< /Direction /R2L >>", "6 0 R" })
        {
            List<string> objects = Objects("Mike", 1);
            objects[0] = "<< /Type /Catalog /Pages 2 0 R /ViewerPreferences " + preferences + " >>";
            objects.Insert(objects.Count - 1, "<< /Direction /R2L >>");
            // Different preference lengths (21 and 5) give distinct file names for the two cases.
            Document document = new Document(this.WritePdf("r2l" + preferences.Length + ".pdf", objects));
            Assert.Equal(ViewerTextOrder.R2L, document.ViewerPreferences.Direction);
            document.ViewerPreferences.Direction = ViewerTextOrder.L2R;
            Assert.DoesNotContain("/R2L", string.Join("\n", Tools.Objects(document)));
        }
    }

    private string Save(Document document, string name)
    {
        string path = Path.Combine(this.directory, name);
        document.Save(path);
        int exitCode;
        // qpdf --check must succeed, so every saved file is at least structurally valid.
        string check = Run("qpdf", "--check \"" + path + "\"", out exitCode);
        Assert.True(exitCode == 0, check);
        return path;
    }

    [Fact]
    public void AppendedAndInsertedPagesKeepTheirOrder()
    {
        Document document = new Document(this.WritePdf("a.pdf", "Alpha", 2));
        document.AppendDocument(new Document(this.WritePdf("b.pdf", "Bravo", 1)));
        // Charlie comes from an object-stream file, so merging also draws objects out of object
        // streams.
        document.AppendDocument(new Document(this.Qpdf(this.WritePdf("c.pdf", "Charlie", 1), "c2.pdf", "--object-streams=generate")));
        document.AppendDocument(new Document(this.WritePdf("d.pdf", "Delta", 1)));
        // Index 1 puts Echo right after Alpha page 1, ahead of the rest of Alpha, so the expected
        // order is Alpha 1, Echo, Alpha 2, Bravo, Charlie, Delta.
        document.InsertDocument(1, new Document(this.WritePdf("e.pdf", "Echo", 1)));
        string path = Path.Combine(this.directory, "merged.pdf");
        document.Save(path);
        int exitCode;
        string check = Run("qpdf", "--check \"" + path + "\"", out exitCode);
        Assert.True(exitCode == 0, check);
        string[] expected = { "Alpha page 1", "Echo page 1", "Alpha page 2", "Bravo page 1", "Charlie page 1", "Delta page 1" };
        for (int i = 0; i < expected.Length; i++)
        {
            Assert.Contains(expected[i], PageText(path, i + 1));
        }
        // Six pages in total: two from Alpha and one each from Echo, Bravo, Charlie and Delta.
        Assert.Equal(6, Document.GetPageCount(path));
    }

    // a link on the first page points to the second: appending the first page alone must not write the second
    [Fact]
    public void AppendingPartOfADocumentWritesOnlyThosePages()
    {
        List<string> objects = Objects("India", 2);
        // The link destination 6 0 R is the second page, so following references from page one
        // would reach page two.
        objects[3] = objects[3].Replace("/Contents 5 0 R", "/Contents 5 0 R /Annots [<< /Type /Annot /Subtype /Link /Rect [0 0 50 50] /Dest [6 0 R /Fit] >>]");
        Document document = new Document();
        // The arguments 0 and 1 take only the first page of the source document.
        document.AppendDocument(new Document(this.WritePdf("linked.pdf", objects)), 0, 1);
        string[] saved = Tools.Objects(document);
        // The trailing newline in the pattern keeps /Type /Pages from matching, so only page
        // dictionaries are counted.
        Assert.Equal(1, Regex.Matches(string.Join("\n", saved), @"/Type /Page\n").Count);
    }

    // a field of a loaded form, asked for before the pages: its page, and its box measured from the top of that page
    [Fact]
    public void FieldsOfALoadedFormKnowTheirPage()
    {
        List<string> objects = Objects("Juliet", 1);
        // Inserted before info, this widget becomes object 6, which both the AcroForm Fields array
        // and the page's Annots refer to. /P names page object 4.
        objects.Insert(objects.Count - 1, "<< /Type /Annot /Subtype /Widget /FT /Tx /T (name) /V (Jane) /Rect [100 600 300 630] /P 4 0 R >>");
        objects[0] = "<< /Type /Catalog /Pages 2 0 R /AcroForm << /Fields [6 0 R] >> >>";
        objects[3] = objects[3].Replace("/Contents 5 0 R", "/Contents 5 0 R /Annots [6 0 R]");
        Document document = new Document(this.WritePdf("form.pdf", objects));
        // The field is looked up before Pages is touched, so the link to its page must come from
        // the form.
        PdfFormField field = document.Form.Fields["name"];
        PdfPage page = field.Page;
        RectangleF box = field.BoundingRectangle;
        Assert.Equal(0, document.Pages.IndexOf(page));
        // Rect [100 600 300 630] on a 792-high page gives a top of 792-630 = 162, a width of 200
        // and a height of 30.
        Assert.Equal(new RectangleF(100, 162, 200, 30), box);
    }

    [Fact]
    public void PagesAppendedWithHeaderAndFooterRaiseTheEvent()
    {
        Document document = new Document();
        document.AddPage();
        int added = 0;
        // The counter goes up once for each raised event.
        document.ExternalPdfPageAddedEvent += pageParams => added++;
        document.AppendDocument(new Document(this.WritePdf("a.pdf", "Alpha", 2)), true, false, false);
        string path = Path.Combine(this.directory, "framed.pdf");
        document.Save(path);
        // The event fires once for each of the two appended pages. The total of 3 pages is the
        // blank page added first plus those two.
        Assert.Equal(2, added);
        Assert.Equal(3, document.Pages.Count);
        Assert.Contains("Alpha page 2", PageText(path, 3));
    }

    [Fact]
    public void ConversionHoldsTheStartAndEndDocuments()
    {
        HtmlToPdfConverter converter = new HtmlToPdfConverter();
        // The start document is given as a path and the end document as a stream, to cover both
        // overloads.
        converter.PdfDocumentOptions.AddStartDocument(this.WritePdf("start.pdf", "Start", 1));
        converter.PdfDocumentOptions.AddEndDocument(new MemoryStream(File.ReadAllBytes(this.WritePdf("end.pdf", "End", 1))));
        string path = Path.Combine(this.directory, "converted.pdf");
        File.WriteAllBytes(path, converter.ConvertHtml("<html><body><p>Converted body</p></body></html>", ""));
        int count = Document.GetPageCount(path);
        // At least 3 pages: the start page, at least one converted page, and the end page, which
        // must be last.
        Assert.True(count >= 3);
        Assert.Contains("Start page 1", PageText(path, 1));
        Assert.Contains("End page 1", PageText(path, count));
    }

    [Fact]
    public void EncryptedFileOpensWithItsPassword()
    {
        // The user password, the owner password and a 128-bit key, with AES. The final "--" ends
        // qpdf's encryption options before the file names.
        string path = this.Qpdf(this.WritePdf("plain.pdf", "Foxtrot", 1), "aes.pdf", "--object-streams=generate --encrypt user-pw owner-pw 128 --use-aes=y --");
        Document document = new Document(path, "user-pw");
        Assert.Equal("Foxtrot title", document.DocumentInformation.Title);
        string saved = Path.Combine(this.directory, "decrypted.pdf");
        document.Save(saved);
        Assert.Contains("Foxtrot page 1", PageText(saved, 1));
        // A wrong password must raise PdfDocumentException with this message rather than a general
        // error.
        Assert.Contains("The password is not valid", Assert.Throws<PdfDocumentException>(() => new Document(path, "wrong")).Message);
    }

    // page contents of generation 1, encrypted by mutool with the key of that generation
    [Fact]
    public void EncryptedObjectOfALaterGenerationIsDecrypted()
    {
        List<string> objects = Objects("Papa", 1);
        // The page now points at contents of generation 1, and the lines below give that object
        // generation 1 in the file.
        objects[3] = objects[3].Replace("/Contents 5 0 R", "/Contents 5 1 R");
        string path = this.WritePdf("generation.pdf", objects);
        string text = File.ReadAllText(path, Encoding.GetEncoding(28591)).Replace("5 0 obj", "5 1 obj");
        // Offset of the generation field of object 5's xref entry. "xref\n" and "0 7\n" take 9
        // characters, 5 entries of 20 bytes skip entries 0 to 4, and 11 skips the 10-digit offset
        // and its space.
        int entry = text.IndexOf("xref\n", StringComparison.Ordinal) + 9 + 5 * 20 + 11;
        File.WriteAllText(path, text.Substring(0, entry) + "00001" + text.Substring(entry + 5), Encoding.GetEncoding(28591));
        foreach (string method in new[] { "rc4-128", "aes-128" })
        {
            string encrypted = Path.Combine(this.directory, method + ".pdf");
            int exitCode;
            // mutool encrypts object 5 with the key derived for generation 1, so decryption works
            // only if the reader uses the generation from the file.
            string output = Run("mutool", "clean -E " + method + " -U user -O owner \"" + path + "\" \"" + encrypted + "\"", out exitCode);
            Assert.True(exitCode == 0, output);
            Assert.Contains("Papa page 1", PageText(this.Save(new Document(encrypted, "user"), method + "-saved.pdf"), 1));
        }
    }

    // an xref stream whose rows use each PNG predictor (None, Sub, Up, Average, Paeth), and one with no predictor
    [Theory]
    [InlineData("/Predictor 15 /Columns 4")]
    [InlineData("/Columns 4")]
    public void XrefStreamPredictorsAreDecoded(string decodeParameters)
    {
        List<string> objects = Objects("Golf", 1);
        MemoryStream pdf = new MemoryStream();
        pdf.Write(Ascii("%PDF-1.5\n"), 0, 9);
        // Entry 0 is the free head of the list. Then come the 6 objects and, last, the xref stream
        // itself, which becomes object 7 with /Size 8.
        List<int> offsets = new List<int> { 0 };
        for (int i = 0; i < objects.Count; i++)
        {
            offsets.Add((int)pdf.Position);
            byte[] data = Ascii((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            pdf.Write(data, 0, data.Length);
        }
        int xrefOffset = (int)pdf.Position;
        offsets.Add(xrefOffset);
        byte[] previous = new byte[4];
        bool hasPredictor = decodeParameters.Contains("Predictor");
        MemoryStream rows = new MemoryStream();
        for (int i = 0; i < offsets.Count; i++)
        {
            // Each row has four bytes to match /W [1 2 1]: a type (0 free, 1 in use), a big-endian
            // 2-byte offset, and a generation, which is 255 for the free head.
            byte[] row = { (byte)(i == 0 ? 0 : 1), (byte)(offsets[i] >> 8), (byte)offsets[i], (byte)(i == 0 ? 255 : 0) };
            // With Predictor 15 each row carries its own PNG filter byte. Cycling i % 5 over 8
            // rows uses None, Sub, Up, Average and Paeth at least once each.
            int filter = hasPredictor ? i % 5 : 0;
            if (hasPredictor)
            {
                rows.WriteByte((byte)filter);
            }
            for (int k = 0; k < 4; k++)
            {
                // Left and upper-left are 0 in the first column, and previous is all zeros before
                // the first row, as in PNG.
                int left = k > 0 ? row[k - 1] : 0;
                int upLeft = k > 0 ? previous[k - 1] : 0;
                int p = left + previous[k] - upLeft;
                // PNG's Paeth choice takes whichever of left, up and upper-left is closest to
                // left+up-upLeft, preferring them in that order on ties.
                int paeth = Math.Abs(p - left) <= Math.Abs(p - previous[k]) && Math.Abs(p - left) <= Math.Abs(p - upLeft) ? left : Math.Abs(p - previous[k]) <= Math.Abs(p - upLeft) ? previous[k] : upLeft;
                int[] predicted = { 0, left, previous[k], (left + previous[k]) / 2, paeth };
                // The byte cast wraps modulo 256. For example, an Up row byte of 0 under a
                // previous byte of 5 is stored as 251.
                rows.WriteByte((byte)(row[k] - predicted[filter]));
            }
            // Previous keeps the raw row, not the filtered bytes, because decoding predicts from
            // already decoded values.
            previous = row;
        }
        byte[] compressed = Zlib(rows.ToArray());
        // The xref stream's object number is the next number after the objects, and /Info points
        // at the last object in the list.
        string header = offsets.Count - 1 + " 0 obj\n<< /Type /XRef /Size " + offsets.Count + " /W [1 2 1] /Root 1 0 R /Info " + objects.Count + " 0 R /Filter /FlateDecode /DecodeParms << " + decodeParameters + " >> /Length " + compressed.Length + " >>\nstream\n";
        pdf.Write(Ascii(header), 0, header.Length);
        pdf.Write(compressed, 0, compressed.Length);
        byte[] tail = Ascii("\nendstream\nendobj\nstartxref\n" + xrefOffset + "\n%%EOF\n");
        pdf.Write(tail, 0, tail.Length);
        string path = Path.Combine(this.directory, "predictors.pdf");
        File.WriteAllBytes(path, pdf.ToArray());

        Document document = new Document(path);
        Assert.Equal(1, document.Pages.Count);
        Assert.Equal("Golf title", document.DocumentInformation.Title);
    }

    private static byte[] Zlib(byte[] data)
    {
        MemoryStream output = new MemoryStream();
        // 0x78 0x9C is a zlib header for deflate with the default window, which FlateDecode
        // expects in front of the raw deflate data.
        output.WriteByte(0x78);
        output.WriteByte(0x9C);
        // leaveOpen is true so that disposing the deflate stream flushes its output while leaving
        // output writable for the checksum.
        using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true))
        {
            deflate.Write(data, 0, data.Length);
        }
        // Adler-32 of the uncompressed data. For the bytes {1, 2}, a goes 2 then 4 and b goes 2
        // then 6, giving 0x00060004.
        uint a = 1, b = 0;
        foreach (byte value in data)
        {
            a = (a + value) % 65521;
            b = (b + a) % 65521;
        }
        uint adler = (b << 16) | a;
        // The checksum is stored big-endian, after the compressed data.
        output.Write(new[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
        return output.ToArray();
    }

    [Fact]
    public void DamagedFileGivesTheDocumentError()
    {
        string path = this.WritePdf("plain.pdf", "Hotel", 1);
        byte[] data = File.ReadAllBytes(path);
        string text = Encoding.ASCII.GetString(data);
        int trailer = text.IndexOf("trailer", StringComparison.Ordinal);
        // "trailxr" has the same length as "trailer", so every offset stays valid and only the
        // keyword breaks. Both the constructor and GetPageCount must then throw
        // PdfDocumentException.
        Array.Copy(Ascii("trailxr"), 0, data, trailer, 7);
        File.WriteAllBytes(path, data);
        Assert.Throws<PdfDocumentException>(() => new Document(path));
        Assert.Throws<PdfDocumentException>(() => Document.GetPageCount(path));
    }
}
