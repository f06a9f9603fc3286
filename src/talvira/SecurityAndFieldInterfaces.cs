/*
 * Declares document settings with a title, label, view mode and boolean flags. Its methods render
 * a field onto a page area and produce archives by cloning, from a link target, or from a string
 * pair. Also declares a font resource contract that reports initialisation and writes into a
 * Document2.
 */
namespace talvira
{
  using System.Drawing;
  using System.Runtime.CompilerServices;
  using System.Drawing.Imaging;

  internal interface IDocumentSettings
  {
    string Title { get; set; }
    string Label { get; set; }
    bool ReadOnly { get; set; }
    bool Selectable { get; set; }
    bool Printable { get; set; }
    bool Scrollable { get; set; }
    bool Annotated { get; set; }
    bool Tagged { get; set; }
    ViewMode Mode { get; set; }
    IFieldInfo Render(IRenderOptions pCurrent, RectangleF rSurface, IStreamBlob iSubtype);
    IArchive Clone();
    IArchive CreateFrom(LinkTarget wGiven);
    IArchive CreateFromPair(string sQuad, string sTransform);
  }

  internal interface IFontResource
  {
    bool IsInitialized { get; }
    void WriteContent(Document2 mGiven);
  }
}
