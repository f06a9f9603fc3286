/*
 * Declares three handler delegate shapes and a non-generic collection contract for image items.
 * Items can come from a file name, a stream, an Image or an existing item, and can then be
 * searched, indexed, inserted and removed.
 */
namespace talvira
{
  using System.Collections;
  using System.Drawing;
  using System.Runtime.CompilerServices;
  using System.Drawing.Imaging;
  using System.IO;

  internal delegate void PageEventHandler(object sender, PageTarget e);

  internal delegate void ContentEventHandler(object sender, DocumentChangedArgs e);

  internal delegate void TextEventHandler(object sender, DocumentArgs e);

  internal interface IImageItemCollection : ICollection, IEnumerable
  {
    IImageItem GetItem(int index);
    IImageItem Add(string strFileName);
    IImageItem AddFromStream(Stream sGiven);
    IImageItem AddImage(Image iGiven);
    IImageItem AddItem(IImageItem iGiven);
    /// <summary>
    /// AddRange is the array form of AddItem.
    /// </summary>
    void AddRange(IImageItem[] items);
    bool ContainsItem(IImageItem iSearch);
    int IndexOfItem(IImageItem iSearch);
    void RemoveItem(IImageItem iCopy);
    void InsertItem(int index, IImageItem iGiven);
    IEnumerator GetEnumerator();
  }
}
