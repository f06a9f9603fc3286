/*
 * Declares enums for page display, fonts, annotations, destinations, drawing and colour. Also
 * declares interfaces for form fields, viewer preferences, annotation holders, titled objects and
 * page sources. An unnumbered enum member takes the previous member's value plus one, so
 * reordering members changes their stored numbers.
 */
namespace talvira
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Drawing.Imaging;

  internal enum PageMode
  {
    UseNone,
    UseOutlines,
    UseThumbs,
    UseOC
  }

  internal enum ToggleState
  {
    Off,
    On
  }

  internal enum CIDFontType
  {
    CIDFontType2,
    CIDFontType0
  }

  internal enum ImageQuality
  {
    Low,
    Medium,
    High
  }

  internal enum PdfStandard
  {
    Standard
  }

  [Flags]
  internal enum FontFlags
  {
    /// <summary>
    /// Mask is -4. In two's complement this has every bit set except the lowest two, so value &amp;
    /// Mask clears bits 0 and 1 and keeps every other flag.
    /// </summary>
    Mask = -4,
    Symbolic = 4,
    Script = 8,
    Reserved = 0x10,
    Nonsymbolic = 0x20,
    Embedded = 0x100,
    Subset = 0x400,
    None = 0, Printable = Symbolic, ReadOnly = Script, Selectable = Reserved, Annotated = Nonsymbolic, Scrollable = Embedded, Tagged = Subset
  }

  /// <summary>
  /// Numbering starts at 1, so default(BorderStyle3), which is 0, matches no named member.
  /// </summary>
  internal enum BorderStyle3
  {
    Solid = 1,
    Dashed,
    Beveled
  }

  internal enum DestinationFitType
  {
    XYZ,
    Fit,
    FitHorizontal,
    FitVertical,
    FitBounds,
    FitBoundsHorizontal,
    FitBoundsVertical
  }

  internal enum AnnotationType
  {
    Default,
    Text,
    Link,
    Uri,
    Widget,
    FileAttachment,
    Sound
  }

  internal enum LineCap2
  {
    Left,
    Wrap,
    Center2,
    Right2,
    Justify,
    /// <summary>
    /// These aliases reuse 0 to 4; Right and Triangle are both 3, equal to Right2.
    /// </summary>
    Default = 0, Square = 1, Center = 2, Right = 3, Triangle = 3, Justify2 = 4
  }

  internal enum TextRenderMode
  {
    Fill,
    Stroke,
    FillStroke,
    /// <summary>
    /// Top, Middle and Bottom equal Fill, Stroke and FillStroke by value (0, 1 and 2), and Center
    /// and Far repeat 1 and 2.
    /// </summary>
    Top = 0, Middle = 1, Center = 1, Bottom = 2, Far = 2
  }

  internal enum BlendMode2
  {
    /// <summary>
    /// Default is -1, one below Normal. The later aliases repeat 0, 1 and 2.
    /// </summary>
    Default = -1,
    Normal,
    Multiply,
    Screen,
    ᜁ = 0, ᜂ = 1, ᜃ = 2, Butt = 0, Round = 1, ProjectingSquare = 2
  }

  internal enum ShadingType
  {
    /// <summary>
    /// None and Default are both -1, so either name stands for the value below Function.
    /// </summary>
    None = -1,
    Function,
    Axial,
    Radial,
    ᜁ = 0, ᜂ = 1, ᜃ = 2, Miter = 0, Round = 1, Bevel = 2, Default = -1
  }

  internal enum ColorSpace2
  {
    DeviceGray,
    DeviceRGB,
    DeviceCMYK
  }

  internal enum StreamFilter
  {
    DCTDecode,
    FlateDecode
  }

  internal enum FillRule2
  {
    NonZero,
    EvenOdd,
    ᜀ = 0, Default = 0
  }

  internal enum FontType
  {
    Unknown,
    Type0,
    Type1,
    MMType1,
    TrueType,
    Type3
  }

  internal enum FontEncoding
  {
    Unknown,
    StandardEncoding,
    MacRomanEncoding,
    MacExpertEncoding,
    WinAnsiEncoding,
    PDFDocEncoding,
    IdentityH,
    /// <summary>
    /// NoEncoding is 0, the same as Unknown, so the two cannot be told apart once stored.
    /// </summary>
    NoEncoding = Unknown
  }

  internal interface IFormField
  {
    /// <summary>
    /// DefaultValue, FieldType, Page and ResolvedFont are get-only. The value, current value, dirty
    /// and read-only state, and PrimaryFont can all be set.
    /// </summary>
    string DefaultValue { get; }
    Alignment2 FieldType { get; }
    object Value { get; set; }
    object CurrentValue { get; set; }
    bool IsDirty { get; set; }
    bool IsReadOnly { get; set; }
    IRenderOptions Page { get; }
    ActionSet PrimaryFont { get; set; }
    ActionSet ResolvedFont { get; }
  }

  internal enum ViewerPageMode2
  {
    UseNone,
    UseOutlines,
    UseThumbs,
    FullScreen,
    UseOC,
    UseAttachments
  }

  internal enum PageLayout
  {
    SinglePage,
    OneColumn,
    TwoColumnLeft,
    TwoColumnRight
  }

  internal interface IAnnotationHolder : ISizedElement
  {
    /// <summary>
    /// Mode is read and written through a pair of method overloads rather than a property.
    /// </summary>
    ZoomMode Mode();
    void Mode(ZoomMode value);
    IPdfGraphics Metadata();
  }

  internal interface ITitledObject : IVisualElement
  {
    string Caption2();
    void Caption(string value);
  }

  internal interface IViewerPreferences
  {
    LineCapStyle2 Container { get; set; }
    bool HideToolbar { get; set; }
    bool HideMenubar { get; set; }
    bool HideWindowUi { get; set; }
    bool FitWindow { get; set; }
    bool CenterWindow { get; set; }
    bool DisplayDocTitle { get; set; }
    PageMode PageMode { get; set; }
    FillRule PageLayout { get; set; }
    ViewerPageMode2 Root { get; set; }
    PageLayout Metadata { get; set; }
    int InitialPage { get; set; }
  }

  internal interface IPageSource
  {
    IStreamState AsFontBase();
  }

  internal enum ScaleMode
  {
    /// <summary>
    /// Fit starts at 1, so a zero-initialised ScaleMode names no member; Stretch is 2 and Center is
    /// 3.
    /// </summary>
    Fit = 1,
    Stretch,
    Center
  }

  internal enum RenderMode
  {
    Normal = 1,
    Draft,
    /// <summary>
    /// Rc4 and RC4 are both 1, and Aes, AES and Filtered are all 2, matching Normal and Draft.
    /// </summary>
    Rc4 = Normal, RC4 = Normal, Aes = Draft, AES = Draft, Filtered = Draft
  }

  [Flags]
  internal enum ObjectFlags
  {
    None = 0,
    Print = 4,
    NoZoom = 8,
    NoRotate = 0x10,
    NoView = 0x20,
    ToggleNoView = 0x100,
    LockedContents = 0x200,
    Custom1 = 0x400,
    Custom2 = 0x800,
    /// <summary>
    /// Each alias shares its bit with one base flag; for example, Locked and Modify are both
    /// NoZoom, 8.
    /// </summary>
    ReadOnly = Print, Locked = NoZoom, Modify = NoZoom, Collapsed = NoRotate, Copy = NoRotate, Hidden = NoView, Annotate = NoView,
    Disabled = ToggleNoView, FillForms = ToggleNoView, Pinned = LockedContents, Extract = LockedContents,
    Selected = Custom1, Assemble = Custom1, Expanded = Custom2, HighQualityPrint = Custom2,
    /// <summary>
    /// Default ORs all eight base bits. 4+8+0x10+0x20 gives 0x3C and 0x100+0x200+0x400+0x800 gives
    /// 0xF00, so the result is 0xF3C.
    /// </summary>
    Default = Print | NoZoom | NoRotate | NoView | ToggleNoView | LockedContents | Custom1 | Custom2
  }
}
