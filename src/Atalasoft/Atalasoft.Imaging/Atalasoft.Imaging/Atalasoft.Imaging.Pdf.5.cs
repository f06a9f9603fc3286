namespace talvira
{
  using System.Collections;
  using System.Drawing;
  using System.Runtime.CompilerServices;
  using System.Drawing.Imaging;
  using System.IO;

  internal interface IPdfWriterOptions
  {
    bool Visible { get; set; }
    bool ShowBorder { get; set; }
    bool ShowToolbar { get; set; }
    bool ShowScrollbar { get; set; }
    bool ShowStatusBar { get; set; }
    bool FitWindow { get; set; }
    bool CenterWindow { get; set; }
    bool DisplayTitle { get; set; }
    bool HideMenubar { get; set; }
    DocumentAssembler Outlines { get; set; }
    PathData Actions { get; set; }
    PageEvents Pages { get; set; }
    CatalogDictionary Catalog { get; set; }
    TrailerDictionary Trailer { get; set; }
    InfoDictionary Info { get; set; }
    ShapeCollection Resources { get; set; }
    Hashtable NamedDestinations { get; set; }
    Hashtable Metadata { get; set; }
    int Rotation { get; set; }
    int MaxWidth { get; set; }
    RectangleF Bounds { get; set; }
    bool Compressed { get; set; }
    bool Linearized { get; set; }
    bool Encrypted { get; set; }
    bool Signed { get; set; }
    bool Locked { get; set; }
    float Scale { get; set; }
    float Width { get; set; }
    bool Selectable { get; set; }
    bool Editable { get; set; }
    bool Printable { get; set; }
    int Margin { get; set; }
    int Padding { get; set; }
    bool Animated { get; set; }
    bool Highlighted { get; set; }
    float Opacity { get; set; }
    float Contrast { get; set; }
    bool Readable { get; set; }
    bool Writable { get; set; }
    ColorMode Theme { get; set; }
    bool Dirty { get; set; }
    bool Ready { get; set; }
    bool Closed { get; set; }
    bool Secured { get; set; }
    bool Focused { get; set; }
    IGradientBrush Renderer { get; set; }
    DashStyle2 Settings { get; set; }
    ImageScaling Handler { get; set; }
    LineCapStyle2 Font { get; set; }
    bool Underlined { get; set; }
    Vector4 StartPoint { get; set; }
    Vector4 EndPoint { get; set; }
    LineCap2 Layout { get; set; }
    TextRenderMode Style { get; set; }
    BlendMode2 Alignment { get; set; }
    ShadingType Direction { get; set; }
    DashPattern Source { get; set; }
    TargetRef Target { get; set; }
    float Ratio { get; set; }
    float Offset { get; set; }
    float Angle { get; set; }
    float Height { get; set; }
    float Depth { get; set; }
    int Count { get; set; }
    float Spacing { get; set; }
    Vector4 Selection { get; }
    ColorValue Background { get; set; }
    ColorValue Foreground { get; set; }
    float ComputedLeft { get; }
    float ComputedTop { get; }
    float ComputedRight { get; }
    float ComputedBottom { get; }
    float ComputedWidth { get; }
    float ComputedHeight { get; }
    float ComputedScale { get; }
    IImageSettings Container { get; set; }
    ISizedElement Brush { get; set; }
    float Gap { get; set; }
    ColorBox Stream { get; set; }
    void SetEngineOffset(float x, float y);
    void SetEngineSize(SizeF size);
    void SetEnginePoint(float x, float y);
    void SetEngineBounds(SizeF size);
    void SetEngineScale(float scale);
    void SetEngineRect(float x, float y);
    void SetEngineDimensions(SizeF size);
  }
}
