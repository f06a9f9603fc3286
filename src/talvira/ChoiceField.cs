/*
 * Forms the shared base of PDF choice fields, whose field type key is "Ch". It keeps a copied list
 * of option strings and a font, and maps its boolean properties onto field flag bits. The Get/Set
 * interface methods forward to those properties, so GetAllowMultiSelect, for example, reads the
 * MultiSelect bit through Sorted. ApplyTo makes sure the item array exists before the base writer
 * runs, and CollectItems adds the /Opt array. ListBoxField calls UseFormFont before
 * WriteDefaultAppearance so that the /DA entry records the font actually chosen.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using EvoPdf;

namespace talvira
{
  internal abstract class ChoiceField : PdfElement, IChoiceOptions, IFormControl
  {
    #region Private members

    private string[] _items;
    private FontInfo _action;

    #endregion

    #region Public members

    public FontInfo Action
    {
      get
      {
        return _action;
      }
      set
      {
        // A null font is rejected. Assigning the same instance again skips resolution, while any
        // other font is stored as the result of ConversionHelper.Resolve.
        if (value == null)
          throw new Exception(ViewerPreferences.DecryptString("", 12));

        if (!ReferenceEquals(_action, value))
          _action = ConversionHelper.Resolve(value);
      }
    }

    public string[] Items
    {
      get
      {
        return _items;
      }
      set
      {
        if(value == null) 
          throw new Exception(ViewerPreferences.DecryptString("", 15));

        // Stores a shallow copy, so later changes to the caller's array do not reach the field;
        // the getter, by contrast, hands out the stored array itself.
        _items = value.Clone() as string[];
      }
    }

    public bool Sorted
    {
      get
      {
        return (GetFlags() & FieldFlags.MultiSelect) != 0;
      }
      set
      {
        if(value)
          SetFlags(GetFlags() | FieldFlags.MultiSelect);
        else
          SetFlags(GetFlags() & ~FieldFlags.MultiSelect);
      }
    }

    public bool ReadOnly
    {
      get
      {
        return (GetFlags() & FieldFlags.Sort) != 0;
      }
      set
      {
        if(value)
          SetFlags(GetFlags() | FieldFlags.Sort);
        else
          SetFlags(GetFlags() & ~FieldFlags.Sort);
      }
    }

    public bool Enabled
    {
      get
      {
        // Inverted flag: the field counts as enabled while the DoNotSpellCheck bit is clear, and
        // setting false raises that bit.
        return (GetFlags() & FieldFlags.DoNotSpellCheck) == 0;
      }
      set
      {
        if (!value)
          SetFlags(GetFlags() | FieldFlags.DoNotSpellCheck);
        else
          SetFlags(GetFlags() & ~FieldFlags.DoNotSpellCheck);
      }
    }

    public bool Required
    {
      get
      {
        return (GetFlags() & FieldFlags.CommitOnSelChange) != 0;
      }
      set
      {
        if(value)
          SetFlags(GetFlags() | FieldFlags.CommitOnSelChange);
        else
          SetFlags(GetFlags() & ~FieldFlags.CommitOnSelChange);
      }
    }

    public string[] GetListItems() { return Items; }

    public void SetListItems(string[] value) { Items = value; }

    public FontInfo GetFont() { return Action; }

    public void SetFont(FontInfo value) { Action = value; }

    public bool GetAllowMultiSelect() { return Sorted; }

    public void SetAllowMultiSelect(bool value) { Sorted = value; }

    public bool GetSortItems() { return ReadOnly; }

    public void SetSortItems(bool value) { ReadOnly = value; }

    public bool GetSpellChecking() { return Enabled; }

    public void SetSpellChecking(bool value) { Enabled = value; }

    public bool GetCommitOnSelectionChanged() { return Required; }

    public void SetCommitOnSelectionChanged(bool value) { Required = value; }

    #endregion

    #region Render

    //the font of the field: an embedded font is replaced by the form's default font with its size and style
    protected void UseFormFont()
    {
      if (Painter != null)
      {
        // A glyph font that is not an EmbeddedFont is handed to the painter as it is.
        if (!((Action as SynchronizedFont).GetGlyphFont() is EmbeddedFont))
        {
          Painter.ApplyFont(Action);
        }
        else
        {
          FontBase defaultFont = Painter.GetDefaultFont();
          // With no default font available, Action keeps the embedded font.
          if (defaultFont != null)
          {
            SynchronizedFont fieldFont = new SynchronizedFont(defaultFont);
            fieldFont.Size = Action.Size;
            fieldFont.IsItalic = Action.IsItalic;
            fieldFont.IsBold = Action.IsBold;
            fieldFont.IsEmbedded = Action.IsEmbedded;
            fieldFont.IsVertical = Action.IsVertical;
            // Assigning through the property runs the new font through ConversionHelper.Resolve.
            Action = fieldFont;
          }
        }
      }
    }

    //draws the field's border and background and writes its default appearance (/DA); the options draw its text
    protected IPdfWriterOptions WriteDefaultAppearance(out ContentStreamWriter pdfText)
    {
      // A page whose Style differs from the default ResizeMode gets a marker drawn instead of the
      // plain element.
      if (GetPage().Style != default(ResizeMode))
        DrawMarker(GetDocument().Metadata());
      else
        DrawElement(GetDocument().Metadata());

      StringBuilder asStr = new StringBuilder();
      pdfText = GetDocument().Metadata() as ContentStreamWriter;
      IPdfWriterOptions options = pdfText.CreateLayoutContext();
      // The /DA string holds the page's HoverState color followed by the current font, so the font
      // must be settled before this call.
      pdfText.WriteElement(options, GetPage().HoverState, asStr);
      pdfText.WriteObjectContent(Action, asStr);
      Add("DA", new TextString(asStr.ToString()));

      // When the Sort flag is set, the stored array is sorted in place, so code that reads Items
      // afterwards, such as WriteMult, sees the sorted order.
      if (ReadOnly)
        Array.Sort(Items, Comparer.Default);

      return options;
    }

    #endregion

    #region Construction

    public ChoiceField(IRenderOptions options, RectangleF bounds, string[] items, FontInfo action) : base(options, bounds)
      {
        // Both arguments are checked before either is stored. They are then assigned through the
        // setters, which clone the items and resolve the font.
        if (items == null)
          throw new Exception(ViewerPreferences.DecryptString("", 2));

        if (action == null)
          throw new Exception(ViewerPreferences.DecryptString("", 2));

        Items = items;
        Action = action;
      }

    #endregion

    #region Render

    public override void ApplyTo(ObjectStreamWriter writer)
    {
      if (writer == null)
        throw new Exception(ViewerPreferences.DecryptString("", 18));

      // Replacing a missing array with an empty one lets WriteMult write an empty /Opt array.
      if (_items == null)
        _items = new string[0];

      base.ApplyTo(writer);
    }

    protected internal override string GetRootKey()
    {
      return "Ch";
    }

    protected override void CollectItems()
    {
      base.CollectItems();

      WriteMult();
    }

    #endregion
    
    #region Private methods

    private void WriteMult()
    {
      ViewerPreference key = CreateName("Opt");
      ElementList array = new ElementList();
      // Writes one text string per item, in the array's current order, as the /Opt entry.
      int count = Items.Length;
      for (int i = 0; i < count; i++)
        array.AppendItem(new TextString(Items[i]));

      Add(key, (IStreamState)array);
    }
    #endregion
  }
}
