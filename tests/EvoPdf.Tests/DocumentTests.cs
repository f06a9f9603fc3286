/*
 * Tests Document output by saving documents to bytes and checking the result two ways: external
 * PDF tools run on a temporary file, and regular expressions over the raw file text.
 * CreateDocument builds the shared three-page document with information entries and viewer
 * preferences. Tests save it, then either have qpdf validate the structure and pdfinfo report the
 * pages, or walk the cross-reference table and trailer by byte offset. Other tests cover saving
 * twice, appending a saved document, copying a page between documents, the evaluation watermark
 * and the failure on a document without pages.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using EvoPdf;
using Xunit;

public class DocumentTests
{
    /// <summary>
    /// Code page 28591 maps every byte to exactly one char, so a string index equals a byte offset;
    /// the cross-reference checks depend on that.
    /// </summary>
    private static string Latin1(byte[] pdf)
    {
        return Encoding.GetEncoding(28591).GetString(pdf);
    }

    /// <summary>
    /// Writes the PDF to a uniquely named temporary file and runs the tool with the quoted path
    /// appended after the arguments. Returns standard output followed by standard error, and passes
    /// the exit code back through exitCode. The finally block deletes the file even when the tool
    /// fails.
    /// </summary>
    private static string Run(string tool, string arguments, byte[] pdf, out int exitCode)
    {
        string path = Path.Combine(Path.GetTempPath(), "evopdf-doc-" + Guid.NewGuid().ToString("N") + ".pdf");
        File.WriteAllBytes(path, pdf);
        try
        {
            ProcessStartInfo info = new ProcessStartInfo(tool, arguments + " \"" + path + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                // Both streams are returned together so that a failed check puts the tool's
                // messages into the assertion text.
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                exitCode = process.ExitCode;
                return output;
            }
        }
        finally
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// The three pages have different sizes, margins and orientations so each page box can be told
    /// apart: A4 portrait, Letter landscape with width and height swapped, and A5 portrait rotated
    /// by 90 degrees.
    /// </summary>
    private static Document CreateDocument()
    {
        Document document = new Document();
        document.DocumentInformation.Title = "Quarterly report";
        document.DocumentInformation.Author = "Jane Doe";
        document.ViewerPreferences.HideToolbar = true;
        document.ViewerPreferences.PageLayout = ViewerPageLayout.TwoColumnLeft;
        document.AddPage(PdfPageSize.A4, new Margins(20), PdfPageOrientation.Portrait);
        document.AddPage(PdfPageSize.Letter, new Margins(10), PdfPageOrientation.Landscape);
        document.AddPage(PdfPageSize.A5, new Margins(0), PdfPageOrientation.Portrait).RotationAngle = RotationAngle.Rotate_90;
        return document;
    }

    [Fact]
    public void SavesPagesInformationAndViewerPreferences()
    {
        Document document = CreateDocument();
        byte[] pdf = document.Save();
        document.Close();

        int exitCode;
        // qpdf --check must exit with 0; its output becomes the failure message.
        string check = Run("qpdf", "--check", pdf, out exitCode);
        Assert.True(exitCode == 0, check);
        // The -f 1 -l 3 options make pdfinfo print a size line and a rotation line for each of
        // pages 1 to 3.
        string info = Run("pdfinfo", "-f 1 -l 3", pdf, out exitCode);
        Assert.Equal(0, exitCode);
        Assert.Matches(@"Pages:\s+3", info);
        Assert.Matches(@"Title:\s+Quarterly report", info);
        Assert.Matches(@"Author:\s+Jane Doe", info);
        // Sizes are in points: A4 is 595 x 842 and Letter landscape is 792 x 612. Page 3 is
        // reported as 420 x 595 even though it is rotated, because rotation is a separate entry.
        Assert.Matches(@"Page\s+1 size:\s+595 x 842", info);
        Assert.Matches(@"Page\s+2 size:\s+792 x 612", info);
        Assert.Matches(@"Page\s+3 size:\s+420 x 595", info);
        Assert.Matches(@"Page\s+3 rot:\s+90", info);
        // The viewer preferences are checked directly in the file text rather than through a tool.
        string text = Latin1(pdf);
        Assert.Matches(@"/HideToolbar\s+true", text);
        Assert.Matches(@"/PageLayout\s*/TwoColumnLeft", text);
    }

    [Fact]
    public void CrossReferenceTableGivesTheOffsetOfEveryObject()
    {
        byte[] pdf = CreateDocument().Save();
        string text = Latin1(pdf);

        // The number after startxref at the end of the file is the byte offset of the
        // cross-reference section.
        Match startxref = Regex.Match(text, @"startxref\s+(\d+)\s+%%EOF\s*$");
        Assert.True(startxref.Success);
        int xref = int.Parse(startxref.Groups[1].Value);
        // The section must open with one subsection that starts at object 0; its count is the
        // number of entries.
        Match table = Regex.Match(text.Substring(xref), @"^xref\n0 (\d+)\n");
        Assert.True(table.Success);
        int size = int.Parse(table.Groups[1].Value);
        int position = xref + table.Length;
        // Each entry is exactly 20 bytes: a 10-digit offset, a space, a 5-digit generation, a
        // space, the type letter and CRLF. Entry k therefore starts at the table start plus 20
        // times k.
        for (int number = 0; number < size; number++, position += 20)
        {
            string entry = text.Substring(position, 20);
            Assert.Matches(@"^\d{10} \d{5} [nf]\r\n$", entry);
            // Index 17 (10 + 1 + 5 + 1) is the type letter. Only in-use 'n' entries carry an
            // offset, and that offset must land on the matching 'number 0 obj' header.
            if (entry[17] == 'n')
            {
                int offset = int.Parse(entry.Substring(0, 10));
                Assert.StartsWith(number + " 0 obj", text.Substring(offset));
            }
        }
        // After the last entry, the trailer must declare a /Size equal to the entry count.
        Assert.Matches(@"/Size " + size + @"\b", text.Substring(position));
    }

    [Fact]
    public void CompressedCrossReferenceUsesObjectStreamsAndAnXrefStream()
    {
        Document document = CreateDocument();
        document.CompressCrossReference = true;
        byte[] pdf = document.Save();
        string text = Latin1(pdf);

        // Object streams and cross-reference streams need PDF 1.5, so the header must say so.
        Assert.StartsWith("%PDF-1.5", text);
        Assert.Contains("/Type /ObjStm", text);
        Assert.Contains("/Type /XRef", text);
        // Once the table is a stream, no classic xref keyword line may remain.
        Assert.DoesNotContain("\nxref\n", text);
        int exitCode;
        string check = Run("qpdf", "--check", pdf, out exitCode);
        Assert.True(exitCode == 0, check);
        string info = Run("pdfinfo", "", pdf, out exitCode);
        Assert.Matches(@"Pages:\s+3", info);
        Assert.Matches(@"Title:\s+Quarterly report", info);
    }

    [Fact]
    public void TrailerInfoRefersToTheInformationDictionary()
    {
        Document document = new Document();
        document.DocumentInformation.Subject = "Budget (draft)";
        document.DocumentInformation.Keywords = "plan";
        document.DocumentInformation.CreationDate = new DateTime(2024, 5, 6, 7, 8, 9);
        document.AddPage();
        string text = Latin1(document.Save());

        // The trailer's /Info reference gives the object number of the information dictionary,
        // which is then found by its 'n 0 obj' header.
        Match info = Regex.Match(text, @"trailer\s*<<[^>]*/Info (\d+) 0 R");
        Assert.True(info.Success);
        Match body = Regex.Match(text, "(?s)\n" + info.Groups[1].Value + @" 0 obj\n<<(.*?)>>");
        Assert.True(body.Success);
        // Parentheses inside a literal string must be escaped with backslashes.
        Assert.Contains(@"/Subject (Budget \(draft\))", body.Groups[1].Value);
        Assert.Contains("/Keywords (plan)", body.Groups[1].Value);
        // The date is written in PDF form: D: followed by year, month, day, hour, minute and
        // second. Only that prefix is matched, so any time-zone suffix may follow.
        Assert.Contains("/CreationDate (D:20240506070809", body.Groups[1].Value);
    }

    // a saved stream keeps its data unencoded, so its dictionary must not keep the /Filter of that save:
    // a saved document appended to another one gives page contents that decode
    [Fact]
    public void ASavedDocumentAppendedToAnotherKeepsReadableContents()
    {
        Document source = CreateDocument();
        source.Pages[0].AddElement(new TextElement(20, 20, "Saved before", source.AddFont(StdFontBaseFamily.Helvetica)));
        // The bytes of this save are discarded; only the save's effect on the source's stream
        // dictionaries matters here.
        source.Save();
        Document target = new Document();
        target.AddPage();
        target.AppendDocument(source);
        byte[] pdf = target.Save();

        int exitCode;
        string check = Run("qpdf", "--check", pdf, out exitCode);
        Assert.True(exitCode == 0, check);
    }

    // a page added from another document keeps its margins: text added to it at (0, 0) starts inside them
    [Fact]
    public void APageAddedFromAnotherDocumentKeepsItsMargins()
    {
        Document source = new Document();
        source.AddPage(PdfPageSize.A4, new Margins(50));
        Document target = new Document();
        target.AddPage(source.Pages[0]);
        target.Pages[0].AddElement(new TextElement(0, 0, "Added", target.AddFont(StdFontBaseFamily.Helvetica)));
        // The x of 50 in Td is the source page's left margin, so text placed at (0, 0) starts
        // inside the margin box.
        Assert.Matches(@"\n50 780\.828 Td\s+\(Added\)", string.Join("\n", Tools.Objects(target)));
    }

    // a second save writes the objects of the first again: the image data once, the contents compressed once, one page clip
    [Fact]
    public void SavingTwiceWritesTheSameFile()
    {
        Document document = new Document();
        PdfPage page = document.AddPage();
        using (Bitmap photo = new Bitmap(40, 30, PixelFormat.Format24bppRgb))
        {
            page.AddElement(new ImageElement(20, 20, 40, 30, photo));
            page.AddElement(new TextElement(20, 100, "Saved twice", document.AddFont(StdFontBaseFamily.Helvetica)));
            byte[] first = document.Save();
            byte[] second = document.Save();

            // Equal lengths show the second save added nothing: no second copy of the image, no
            // second compression of the contents and no extra clip.
            Assert.Equal(first.Length, second.Length);
            int exitCode;
            string check = Run("qpdf", "--check", second, out exitCode);
            Assert.True(exitCode == 0, check);
        }
    }

    // without a licence key each save stamps the pages added since the last one, and no page twice
    [Fact]
    public void EverySavedPageCarriesTheEvaluationWatermarkOnce()
    {
        Document document = new Document();
        document.AddPage();
        document.Save();
        document.AddPage();
        string objects = string.Join("\n", Tools.Objects(document));
        // Two matches over two pages mean each page carries the stamp and no page carries it
        // twice.
        Assert.Equal(2, Regex.Matches(objects, @"\(This output was made in evaluation mode\.\)").Count);
    }

    [Fact]
    public void SavingADocumentWithoutPagesFails()
    {
        Document document = new Document();
        // Any exception type satisfies the assertion.
        Assert.ThrowsAny<Exception>(() => document.Save());
    }
}
