/*
 * Declares a visual element with an open state and an icon. Also declares a source-provider
 * contract whose field list and no-value flag are read and written through paired method
 * overloads.
 */
namespace talvira
{
  using System.Drawing;
  using System.Runtime.CompilerServices;
  using System.Drawing.Imaging;

  internal interface IBorderProperties : IVisualElement
  {
    bool IsOpen { get; set; }
    AnnotationIcon Icon { get; set; }
  }

  internal interface IOutlineContainer : ISourceProvider
  {
    bool IncludeNoValueFields();
    void IncludeNoValueFields(bool value);
    IFormControl[] Fields();
    void Fields(IFormControl[] value);
  }
}
