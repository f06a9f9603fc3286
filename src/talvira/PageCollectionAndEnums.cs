/*
 * Declares field kinds, field flag bits, action kinds, page rotations, visibility and zoom
 * options, plus a page collection contract with a typed enumerator. Several enums give more than
 * one name to the same number, so comparisons treat those names as one value. A switch cannot list
 * two aliases of one value as separate cases.
 */
namespace talvira
{
  using System;
  using System.Collections;
  using System.Drawing;
  using System.Reflection;
  using System.Runtime.CompilerServices;
  using System.Drawing.Imaging;

  internal enum Alignment2
  {
    Text2,
    Button,
    Choice,
    Unknown,
    Signature,
    Check,
    Radio,
    Combo
  }

  /// <summary>
  /// ReadOnly and Required take the implicit values 1 and 2, so the low flags are 1, 2 and 4. Flags
  /// are combined with OR; for example, Multiline | Password is 0x3000.
  /// </summary>
  [Flags]
  internal enum FieldFlags
  {
    None,
    ReadOnly,
    Required,
    NoExport = 4,
    Multiline = 0x1000,
    Password = 0x2000,
    FileSelect = 0x100000,
    DoNotSpellCheck = 0x400000,
    DoNotScroll = 0x800000,
    Comb = 0x1000000,
    RichText = 0x2000000,
    NoToggleToOff = 0x4000,
    Radio = 0x8000,
    Pushbutton = 0x10000,
    /// <summary>
    /// RadiosInUnison has the same bit as RichText, 0x2000000, so a HasFlag test for either one is
    /// true whenever that bit is set.
    /// </summary>
    RadiosInUnison = 0x2000000,
    Combo = 0x20000,
    Edit = 0x40000,
    Sort = 0x80000,
    MultiSelect = 0x200000,
    CommitOnSelChange = 0x4000000,
    ᜀ = None, ᜁ = ReadOnly, ᜂ = Required, ᜃ = NoExport, Hidden = Multiline, Locked = Password, PushButton = Pushbutton, ListBox = Combo
  }

  internal enum ActionType
  {
    None,
    GoTo,
    Launch,
    URI,
    Sound,
    Named,
    SubmitForm,
    ResetForm,
    JavaScript
  }

  /// <summary>
  /// Each value equals its angle in degrees, so casting to int gives 0, 90, 180 or 270.
  /// </summary>
  internal enum PageRotation
  {
    Rotate0,
    Rotate90 = 90,
    Rotate180 = 180,
    Rotate270 = 270
  }

  internal enum Visibility
  {
    Visible,
    Hidden,
    ᜁ = Hidden
  }

  internal enum ZoomMode2
  {
    None,
    FitPage,
    FitWidth,
    FitHeight,
    ActualSize,
    /// <summary>
    /// These aliases reuse the lower values. PdfA, Default and Standard are all 1, like FitPage,
    /// and ReadOnly is 4, like ActualSize.
    /// </summary>
    ᜁ = 1, ᜂ = 2, ᜃ = 3, PdfA = 1, PdfX = 2, RgbToCmyk = 2,
    Full = None, PdfA1b = PdfA, PdfX1a = PdfX, Default = PdfA, Inherit = PdfX, Standard = PdfA, Extended = PdfX, Option1 = PdfA, ReadOnly = ActualSize
  }

  [DefaultMember("Item")]
  internal interface IPageCollection : ICollection, IEnumerable
  {
    IRenderOptions GetPageAt(int index);
    void SetPageAt(int index, IRenderOptions pGiven);
    IRenderOptions AppendNewPage(Vector4 tBW);
    IRenderOptions CreatePageWithSize(SizeF szfPageSize, Vector4 tBW);
    IRenderOptions AddPage(SizeF szfPageSize, ToggleState tPageUnits, Vector4 tBW);
    IRenderOptions InsertNewPage(int nImage, SizeF szfPageSize, ToggleState tPageUnits, Vector4 tBW);
    void InsertPage(int index, IRenderOptions pGiven);
    void RemovePage(IRenderOptions pGiven);
    int Add(IRenderOptions page);
    void AddRange(IRenderOptions[] pages);
    void ReplacePage(int index, IRenderOptions pGiven);
    bool Contains(IRenderOptions pSearch);
    int AppendPage(IRenderOptions pSearch);
    void RemoveItem(IRenderOptions pCopy);
    IPageEnumerator CreateEnumerator();
  }

  internal interface IPageEnumerator : IEnumerator
  {
    /// <summary>
    /// Current2 returns the current element typed as IRenderOptions, beside the object-typed
    /// Current inherited from IEnumerator.
    /// </summary>
    IRenderOptions Current2();
  }
}
