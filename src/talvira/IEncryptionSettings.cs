/*
 * Declares a visual element contract that adds read-write resolution, line width, stroke, border
 * mode and page reference settings.
 */
namespace talvira
{
  using System.Runtime.CompilerServices;
  using System.Drawing.Imaging;

  internal interface IEncryptionSettings : IVisualElement
  {
    int Resolution { get; set; }
    int LineWidth { get; set; }
    Stroke Stroke { get; set; }
    ToolMode Border { get; set; }
    AudioDevice PageRef { get; set; }
  }
}
