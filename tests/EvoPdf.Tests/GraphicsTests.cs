/*
 * Checks that shapes, paths, colours, transparency, gradients, transforms and images added to a
 * page come out as the expected PDF operators and resource objects. Each test builds a Document,
 * adds elements to one page and passes it to SaveUncompressed, which saves and closes the document
 * and returns qpdf's uncompressed rewrite as text. The assertions then match operator sequences
 * with plain strings or regular expressions. Element coordinates are measured from the page top,
 * so an expected PDF y is 842 minus the element's top and height. TwoColourBitmap supplies the
 * bitmaps for the image tests.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using EvoPdf;
using Xunit;

public class GraphicsTests
{
    // the saved document with its streams uncompressed, as qpdf --qdf writes it
    private static string SaveUncompressed(Document document)
    {
        // GetTempFileName creates both files empty; qpdf overwrites the output one, and the
        // finally block removes both even when saving or qpdf fails.
        string input = Path.GetTempFileName();
        string output = Path.GetTempFileName();
        try
        {
            document.Save(input);
            // The document is closed here, so a caller cannot add to it or save it again after
            // this call.
            document.Close();
            // --qdf with object streams disabled leaves content streams uncompressed and objects
            // at top level, which lets the tests match operators as plain text; qpdf must be on
            // the PATH.
            Process qpdf = Process.Start(new ProcessStartInfo("qpdf", "--qdf --object-streams=disable \"" + input + "\" \"" + output + "\"") { UseShellExecute = false });
            qpdf.WaitForExit();
            Assert.Equal(0, qpdf.ExitCode);
            // Code page 28591 is Latin-1, which maps each byte to one character, so binary stream
            // data decodes without loss and matches line up with the file's bytes.
            return File.ReadAllText(output, System.Text.Encoding.GetEncoding(28591));
        }
        finally
        {
            File.Delete(input);
            File.Delete(output);
        }
    }

    /// <summary>
    /// Returns a bitmap the caller must dispose: the ellipse touches all four edges, so only the
    /// corners keep the background, and with a transparent background in an ARGB format the image
    /// gets a real alpha channel.
    /// </summary>
    private static Bitmap TwoColourBitmap(int width, int height, PixelFormat format, Color background, Color foreground)
    {
        Bitmap bitmap = new Bitmap(width, height, format);
        using (Graphics g = Graphics.FromImage(bitmap))
        {
            g.Clear(background);
            using (Brush brush = new SolidBrush(foreground))
            {
                g.FillEllipse(brush, 0, 0, width, height);
            }
        }
        return bitmap;
    }

    [Fact]
    public void ShapesAreDrawnWithTheirColoursAndLineStyle()
    {
        Document document = new Document();
        PdfPage page = document.AddPage();
        RectangleElement rectangle = new RectangleElement(50, 100, 200, 80);
        rectangle.ForeColor = Color.Red;
        rectangle.BackColor = Color.Blue;
        page.AddElement(rectangle);
        LineElement line = new LineElement(10, 20, 110, 20);
        line.ForeColor = Color.Lime;
        line.LineStyle.LineWidth = 4;
        line.LineStyle.LineDashStyle = LineDashStyle.Dash;
        page.AddElement(line);
        CircleElement circle = new CircleElement(300, 300, 50);
        circle.BackColor = Color.Yellow;
        page.AddElement(circle);

        string pdf = SaveUncompressed(document);

        // y grows downwards in the element coordinates and upwards in the PDF: 842 - 100 - 80 = 662
        Assert.Contains("1 0 0 RG \n0 0 1 rg\n50 662 200 80 re\nB", pdf);
        // Width 4 and the dash array come before the colour; Lime is pure green, so the stroke is
        // 0 1 0, and y 20 becomes 842 - 20 = 822.
        Assert.Matches(@"4 w\n\[[\d. ]+\] 0 d\n0 1 0 RG \n10 822 m 110 822 l\nS", pdf);
        // a circle is four Bezier curves around its centre, filled
        Assert.Equal(4, Regex.Matches(pdf, @"[\d.]+ [\d.]+ [\d.]+ [\d.]+ [\d.]+ [\d.]+ c\n").Count);
        // The first curve starts at the rightmost point: centre 300 plus radius 50 gives x 350,
        // and 842 - 300 gives y 542.
        Assert.Contains("350 542 m ", pdf);
        // Only the fill colour is set, so the path contains no S, is closed with h and filled with
        // f.
        Assert.Matches(@"1 1 0 rg\n350 542 m [^S]*\nh\nf\n", pdf);
    }

    [Fact]
    public void PathsHaveLinesCurvesAndClose()
    {
        Document document = new Document();
        PdfPage page = document.AddPage();
        PathElement path = new PathElement(new PointF(100, 100));
        path.AddLineSegment(new PointF(200, 100));
        path.AddBezierCurveSegment(new PointF(250, 100), new PointF(250, 200), new PointF(200, 200));
        path.ClosePath = true;
        path.ForeColor = Color.Black;
        page.AddElement(path);

        string pdf = SaveUncompressed(document);

        // Each y is flipped, 100 to 742 and 200 to 642, and the two control points and the end
        // point are written in order before c.
        Assert.Matches(@"100 742 m 200 742 l\n250 742 250 642 200 642 c\nh\nS", pdf);
    }

    [Fact]
    public void TransparencyAndGradientGoThroughGraphicsStatesAndPatterns()
    {
        Document document = new Document();
        PdfPage page = document.AddPage();
        RectangleElement faded = new RectangleElement(10, 10, 50, 50);
        faded.BackColor = Color.Green;
        // Opacity is a percentage: 40 is written as 0.4 for both the stroke (CA) and fill (ca)
        // alpha of the graphics state, beside the blend mode.
        faded.Opacity = 40;
        faded.Blending = Blending.Multiply;
        page.AddElement(faded);
        RectangleElement gradient = new RectangleElement(100, 10, 50, 50);
        gradient.Gradient = new GradientColor(GradientDirection.Horizontal, Color.Red, Color.Blue);
        page.AddElement(gradient);

        string pdf = SaveUncompressed(document);

        Assert.Matches(@"/BM /Multiply\s+/CA 0.4\s+/Type /ExtGState\s+/ca 0.4", pdf);
        Assert.Matches(@"/Pattern cs\n/\w+ scn\n", pdf);
        // A horizontal gradient runs from the left edge x 100 to the right edge x 150 along the
        // vertical middle, 842 - (10 + 50 / 2) = 807; ShadingType 2 is an axial shading.
        Assert.Matches(@"/Coords \[\s+100\s+807\s+150\s+807\s+\]", pdf);
        Assert.Contains("/ShadingType 2", pdf);
    }

    [Fact]
    public void GradientOfACircleStaysInsideItsGraphicsState()
    {
        Document document = new Document();
        PdfPage page = document.AddPage();
        CircleElement circle = new CircleElement(100, 100, 50);
        circle.Gradient = new GradientColor(GradientDirection.Horizontal, Color.Red, Color.Blue);
        page.AddElement(circle);
        // The text is added after the circle so that the expected q ... BT sequence shows the
        // pattern is confined to the circle's own q and Q.
        page.AddElement(new TextElement(50, 200, "black", document.AddFont(StdFontBaseFamily.Helvetica)));

        string pdf = SaveUncompressed(document);

        // the pattern is set after the circle's q and given up at its Q, before the text
        Assert.Matches(@"\nq\n/\w+ gs\n1 w\n/Pattern cs\n/\w+ scn\n[^Q]+\nf\n+Q\nq\n[^Q]*\nBT\n", pdf);
    }

    [Fact]
    public void TransformsAreWrittenAsTheElementMatrix()
    {
        Document document = new Document();
        PdfPage page = document.AddPage();
        RectangleElement rotated = new RectangleElement(0, 0, 80, 40);
        rotated.BackColor = Color.Magenta;
        rotated.Translate(100, 360);
        rotated.Rotate(30);
        page.AddElement(rotated);

        // Tracing the expected matrix: cosine and sine of 30 degrees give 0.866 and 0.5, and the
        // corner 0, 842 maps to x = 0.5 * 842 - 321 = 100 and y = 0.866 * 842 - 247.1934 ≈ 482 =
        // 842 - 360.
        string pdf = SaveUncompressed(document);

        // the rectangle is drawn at the page's top left (y 842 - 40) and the matrix takes that corner to 100, 360 from the top
        Assert.Matches(@"0.866 -0.5 0.5 0.866 -321 -247.1934 +cm\n[^Q]*\n0 802 80 40 re\nf", pdf);
    }

    [Fact]
    public void ImagesBecomeXObjectsWithTheirMasks()
    {
        Document document = new Document();
        PdfPage page = document.AddPage();
        using (Bitmap photo = TwoColourBitmap(60, 40, PixelFormat.Format24bppRgb, Color.White, Color.Red))
        using (Bitmap icon = TwoColourBitmap(30, 30, PixelFormat.Format32bppArgb, Color.Transparent, Color.Blue))
        {
            page.AddElement(new ImageElement(20, 20, 60, 40, photo));
            page.AddElement(new ImageElement(100, 20, 30, 30, icon));

            string pdf = SaveUncompressed(document);

            // The photo's cm scales the unit image to 60 by 40 and moves it to x 20, y 842 - 20 -
            // 40 = 782.
            Assert.Matches(@"60 0 0 40 20 782 +cm\n+/\w+ Do", pdf);
            Assert.Matches(@"/Filter /DCTDecode\s+/Height 40", pdf);
            // the alpha channel of the PNG-like image becomes an 8 bit gray soft mask
            Assert.Matches(@"/SMask \d+ 0 R", pdf);
            // The mask matches the 30 pixel tall icon with one 8 bit gray sample per pixel.
            Assert.Matches(@"/BitsPerComponent 8\s+/ColorSpace /DeviceGray\s+/Height 30", pdf);
        }
    }

    [Fact]
    public void ImageWidthAloneKeepsTheAspectRatio()
    {
        Document document = new Document();
        PdfPage page = document.AddPage();
        using (Bitmap photo = TwoColourBitmap(200, 100, PixelFormat.Format24bppRgb, Color.White, Color.Black))
        {
            photo.SetResolution(96, 96);
            // Only the width is given: 300 for a 200 by 100 bitmap keeps the 2:1 ratio, so the
            // height is 300 * 100 / 200 = 150 and the bottom lands at 842 - 0 - 150 = 692.
            page.AddElement(new ImageElement(0, 0, 300, photo));

            string pdf = SaveUncompressed(document);

            Assert.Matches(@"300 0 0 150 0 692 +cm", pdf);
        }
    }

    [Fact]
    public void CmykDocumentsWriteCmykColoursAndImages()
    {
        // A CMYK document writes colours with K and k instead of RG and rg.
        Document document = new Document(ColorSpace.CMYK);
        document.JpegCompressionEnabled = false;
        PdfPage page = document.AddPage();
        RectangleElement rectangle = new RectangleElement(0, 0, 10, 10);
        rectangle.ForeColor = new PdfColor(0f, 1f, 1f, 0f);
        // A single-component PdfColor of 0.75 comes out as black ink of 1 - 0.75 = 0.25, while the
        // four-component fore colour is written as given.
        rectangle.BackColor = new PdfColor(0.75f);
        page.AddElement(rectangle);
        using (Bitmap photo = TwoColourBitmap(20, 20, PixelFormat.Format24bppRgb, Color.White, Color.Red))
        {
            page.AddElement(new ImageElement(50, 50, 20, 20, photo));

            string pdf = SaveUncompressed(document);

            Assert.Contains("0 1 1 0 K \n0 0 0 0.25 k\n", pdf);
            // The image is written in DeviceCMYK with a Decode array holding one 0 1 pair for each
            // of the four components.
            Assert.Matches(@"/ColorSpace /DeviceCMYK\s+/Decode \[\s+0\s+1\s+0\s+1\s+0\s+1\s+0\s+1\s+\]", pdf);
        }
    }
}
