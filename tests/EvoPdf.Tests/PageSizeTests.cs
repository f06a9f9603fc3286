using EvoPdf;
using Xunit;

public class PageSizeTests
{
    [Fact]
    public void StandardSizesAreInPoints()
    {
        Assert.Equal(595, PdfPageSize.A4.Width);
        Assert.Equal(842, PdfPageSize.A4.Height);
        Assert.Equal(612, PdfPageSize.Letter.Width);
        Assert.Equal(PdfPageSize.A4.Width, new PdfPageSize().Width);
    }
}
