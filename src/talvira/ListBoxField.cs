/*
 * Implements the list box choice field: the constructor sets the ListBox flag and installs the
 * factory as Painter, which UseFormFont needs. MultiSelect, with its IsEditable/SetEditable
 * wrappers, toggles the Edit bit.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using EvoPdf;

namespace talvira
{
  internal class ListBoxField : ChoiceField, IMultiSelectable, IChoiceOptions, IFormControl
  {
    #region Public Members

    public bool MultiSelect
    {
      get
      {
        return (GetFlags() & FieldFlags.Edit) != 0;
      }
      set
      {
        if(value)
          SetFlags(GetFlags() | FieldFlags.Edit);
        else
          SetFlags(GetFlags() & ~FieldFlags.Edit);
      }
    }

    public bool IsEditable() { return MultiSelect; }

    public void SetEditable(bool value) { MultiSelect = value; }

    #endregion

    #region Construction

    public ListBoxField(IRenderOptions options, RectangleF rect, string[] items, FontInfo action, ElementFactory factory)
        : base(options, rect, items, action)
    {
      SetFlags(GetFlags() | FieldFlags.ListBox);
      Painter = factory;
    }

    #endregion

    #region Render

    protected override void WriteTo(Document2 document)
    {
      UseFormFont();

      // The first item fills an empty caption (via GetInteger) and an empty heading (via HasName);
      // with no items the empty string is used.
      string text = Items.Length == 0 ? string.Empty : Items[0];

      if (GetCaption() == null || GetCaption().Length == 0)
        GetInteger(text);

      if (GetHeading() == null || GetHeading().Length == 0)
        HasName(text);

      ContentStreamWriter pdfText;
      IPdfWriterOptions options = WriteDefaultAppearance(out pdfText);

      if (CanResolve())
      {
        RectangleF backrect = GetOrCreateList().Rect();
        backrect.X += 2;
        // Text starts 2 units in and is centred vertically: for a rectangle 20 units high and a
        // 12-point font, Y grows by (20 - 12) / 2 = 4.
        backrect.Y += (backrect.Height - Action.GetFontSize()) / 2;
        // An unset HoverState leaves the options' foreground as it is.
        if (!GetPage().HoverState.IsUnset)
          options.Foreground(GetPage().HoverState);
        pdfText.DrawTextAtWithState(backrect.X, backrect.Y, GetCaption(), Action, options);
      }
    }

    #endregion
  }
}
