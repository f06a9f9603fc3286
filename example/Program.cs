// EvoPdf example: converts HTML to a PDF with a header and a footer, then builds a second PDF in code.
// Usage: Example.exe [html file or URL]; the PDFs are written to the current folder
using System;
using System.Drawing;
using System.IO;
using EvoPdf;

static class Program
{
    const string Html = "<html><head><title>EvoPdf example</title></head><body style='font-family:sans-serif'>" +
        "<h1 style='color:#1a5fb4'>Hello from EvoPdf</h1><p>This page was converted from an HTML string.</p>" +
        "<table border='1' cellpadding='4'><tr><th>Item</th><th>Price</th></tr><tr><td>Pen</td><td>1.50</td></tr></table></body></html>";

    static void Main(string[] args)
    {
        string outDir = Directory.GetCurrentDirectory();

        // 1. HTML to PDF, with a header and a footer
        var converter = new HtmlToPdfConverter();
        converter.PdfDocumentOptions.ShowHeader = true;
        converter.PdfHeaderOptions.HeaderHeight = 30;
        converter.PdfHeaderOptions.AddElement(new TextElement(0, 8, "EvoPdf example", new Font("DejaVu Sans", 10)));
        converter.PdfDocumentOptions.ShowFooter = true;
        converter.PdfFooterOptions.FooterHeight = 30;
        converter.PdfFooterOptions.AddElement(new TextElement(0, 8, "Page &p; of &P;", new Font("DejaVu Sans", 10)));
        byte[] pdf;
        if (args.Length > 0 && (args[0].StartsWith("http://") || args[0].StartsWith("https://")))
            pdf = converter.ConvertUrl(args[0]);
        else if (args.Length > 0)
            pdf = converter.ConvertHtmlFile(Path.GetFullPath(args[0]));
        else
            pdf = converter.ConvertHtml(Html, null);
        // Both output files go to the current folder and are overwritten if they already exist.
        string htmlPdf = Path.Combine(outDir, "html-to-pdf.pdf");
        File.WriteAllBytes(htmlPdf, pdf);
        // The PDF just written is reopened only to report its page count, then closed.
        var converted = new Document(htmlPdf);
        Console.WriteLine("{0}: {1} page(s)", htmlPdf, converted.Pages.Count);
        converted.Close();

        // 2. A PDF built in code
        var doc = new Document();
        // A4 portrait with 40-point margins on every side.
        PdfPage page = doc.AddPage(PdfPageSize.A4, new Margins(40), PdfPageOrientation.Portrait);
        PdfFont title = doc.AddFont(StdFontBaseFamily.HelveticaBold);
        // The standard font's size is set on the font object before it is used in the title
        // element.
        title.Size = 20;
        page.AddElement(new TextElement(0, 0, "EvoPdf in code", title));
        PdfFont body = doc.AddFont(new Font("DejaVu Sans", 11), true);
        // The 500 passed here, which the other text elements omit, is read as a width for the
        // line.
        page.AddElement(new TextElement(0, 40, 500, "An embedded TrueType font: Ελληνικά, Русский, Français.", body));
        page.AddElement(new RectangleElement(0, 80, 200, 100) { ForeColor = Color.DarkBlue, BackColor = Color.LightSteelBlue });
        using (var bmp = new Bitmap(120, 80))
        {
            using (Graphics g = Graphics.FromImage(bmp))
                g.FillEllipse(Brushes.OrangeRed, 0, 0, 120, 80);
            page.AddElement(new ImageElement(240, 80, bmp));
        }
        page.AddElement(new TextElement(0, 200, "https://www.example.com", body));
        // The link rectangle sits over the URL text at y = 200, so clicking that text opens the
        // address.
        page.AddElement(new LinkUrlElement(new RectangleF(0, 200, 200, 16), "https://www.example.com"));
        // The bookmark points at the top-left corner of the only page.
        doc.AddBookmark("EvoPdf in code", new ExplicitDestination(page, new PointF(0, 0)));
        string codePdf = Path.Combine(outDir, "created-in-code.pdf");
        doc.Save(codePdf);
        // The page count is read before Close releases the document.
        Console.WriteLine("{0}: {1} page(s)", codePdf, doc.Pages.Count);
        doc.Close();
    }
}
