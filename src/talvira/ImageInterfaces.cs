/*
 * Declares two image contracts. The first holds zoom, page mode and count, with alpha read and
 * written through a method pair. The second describes an image item that reports its size, frames,
 * scale and backing data and renders into a Document2.
 */
namespace talvira
{
  using System.Drawing;
  using System.Runtime.CompilerServices;
  using System.Drawing.Imaging;
  using System.IO;

  internal interface IImageSettings
  {
    int ZoomPercent { get; set; }
    IStyle PageMode { get; set; }
    int Count();
    int sb();
    int Alpha();
    void SetAlpha(int value);
    void SetBlending(IStyle value);
  }

  internal interface IImageItem
  {
    int GetWidth();
    int GetHeight();
    int GetFrameIndex();
    int GetFrameCount();
    void SetFrameIndex(int index);
    System.Drawing.Image GetImage();
    bool IsValid();
    System.Drawing.Imaging.Metafile GetMetafile();
    System.IO.MemoryStream GetStream();
    bool HasData();
    void Render(Document2 document);
    float GetScaleX();
    float GetScaleY();
  }
}
