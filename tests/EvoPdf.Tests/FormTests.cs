/*
 * Checks interactive forms by building fields on an A4 page with no margins and a 10 point Times
 * font, then searching the serialized objects for field dictionaries, flags, values and appearance
 * states. Field finds the one object carrying a given /T name, and Flags reads its /Ff number, so
 * most tests compare flags as bit masks. Other tests fill fields of a document reloaded from its
 * saved bytes, remove and re-add fields, and flatten fields onto the page; the flattening test
 * checks the saved file with qpdf and pdftotext.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EvoPdf;
using Xunit;
using static Tools;

public class FormTests
{

    /// <summary>
    /// Fails unless exactly one object carries the name, so a field written twice or dropped is
    /// caught. Otherwise returns that object's text.
    /// </summary>
    private static string Field(string[] objects, string name)
    {
        string[] found = objects.Where(o => o.Contains("/T (" + name + ")")).ToArray();
        Assert.True(found.Length == 1, name + " found " + found.Length + " times");
        return found[0];
    }

    /// <summary>
    /// Reads the /Ff number. When the entry is absent the group is empty and int.Parse throws, so a
    /// test expecting 0 needs an explicit /Ff 0.
    /// </summary>
    private static int Flags(string field)
    {
        return int.Parse(Regex.Match(field, @"/Ff (\d+)").Groups[1].Value);
    }

    private static Document NewDocument(out PdfPage page, out PdfFont font)
    {
        Document document = new Document();
        // With zero margins on A4, field rectangles map straight to page coordinates, which lets
        // the style test predict where the border is drawn.
        page = document.AddPage(PdfPageSize.A4, new Margins(0), PdfPageOrientation.Portrait);
        font = document.AddFont(StdFontBaseFamily.TimesRoman);
        font.Size = 10;
        return document;
    }

    [Fact]
    public void TextBoxIsATextFieldWithItsValueAndFlags()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        PdfFormTextBox text = document.Form.AddTextBox(page, new RectangleF(20, 30, 200, 20), "Jane", font);
        text.Name = "first";
        text.MaxLength = 12;
        text.ToolTip = "First name";
        PdfFormTextBox notes = document.Form.AddTextBox(page, new RectangleF(20, 60, 200, 60), "a\nb", font);
        notes.Name = "notes";
        notes.IsMultiLine = true;
        PdfFormTextBox secret = document.Form.AddTextBox(page, new RectangleF(20, 130, 200, 20), "x", font);
        secret.Name = "secret";
        secret.IsPassword = true;

        string[] objects = Objects(document);
        string first = Field(objects, "first");
        Assert.Contains("/FT /Tx", first);
        Assert.Contains("/V (Jane)", first);
        Assert.Contains("/MaxLen 12", first);
        Assert.Contains("/TU (First name)", first);
        Assert.Matches(@"/DA \(/\w+ 10 Tf\)", first);
        Assert.Contains("/Subtype /Widget", first);
        // Multiline is flag 0x1000 and password 0x2000, and neither box sets any other bit.
        Assert.Equal(0x1000, Flags(Field(objects, "notes")));
        Assert.Equal(0x2000, Flags(Field(objects, "secret")));
        string form = objects.Single(o => o.Contains("/NeedAppearances true"));
        // The three text boxes are the form's only fields, so /Fields holds exactly three
        // references.
        Assert.Matches(@"/Fields \[(\s+\d+ 0 R){3}\s+\]", form);
    }

    [Fact]
    public void FieldFlagsFollowReadOnlyRequiredAndExport()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        PdfFormTextBox text = document.Form.AddTextBox(page, new RectangleF(20, 30, 200, 20), "", font);
        text.Name = "flags";
        text.ReadOnly = true;
        text.Required = true;
        text.Export = false;
        Assert.True(text.ReadOnly && text.Required && !text.Export);
        text.Required = false;

        // Read-only is bit 1 (value 1) and no-export is bit 3 (value 4). Required was set and then
        // cleared, so 1 | 4 = 5 remains.
        Assert.Equal(1 | 4, Flags(Field(Objects(document), "flags")));
    }

    [Fact]
    public void FieldStyleDrawsTheBorderAndBackgroundOnThePage()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        PdfFormFieldStyle style = document.Form.CreateFieldStyle();
        style.BorderStyle = PdfBorderStyle.FixedSingle;
        style.BorderColor = new PdfColor(Color.Red);
        style.BackColor = new PdfColor(Color.Yellow);
        PdfFormTextBox text = document.Form.AddTextBox(page, new RectangleF(20, 30, 100, 20), "styled", font);
        text.Style = style;
        Assert.Equal(PdfBorderStyle.FixedSingle, text.Style.BorderStyle);

        string content = string.Join("", Objects(document));
        // Top-left coordinates are flipped and the 1 point border is inset by half its width: y =
        // 842 - 30 - 20 = 792 becomes 792.5, and 100 x 20 shrinks to 99 x 19. RG sets the red
        // stroke, rg the yellow fill, and B fills and strokes.
        Assert.Matches(@"1 0 0 RG\s+1 1 0 rg\s+20.5 792.5 99 19 re\s+B", content);
    }

    [Fact]
    public void CheckBoxHasAnOnAppearanceAndItsState()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        PdfFormCheckBox on = document.Form.AddCheckBox(page, new RectangleF(20, 30, 15, 15));
        on.Name = "on";
        on.Checked = true;
        PdfFormCheckBox off = document.Form.AddCheckBox(page, new RectangleF(40, 30, 15, 15));
        off.Name = "off";

        string[] objects = Objects(document);
        string checkedBox = Field(objects, "on");
        Assert.Contains("/FT /Btn", checkedBox);
        Assert.Contains("/V /Yes", checkedBox);
        Assert.Contains("/AS /Yes", checkedBox);
        // The normal appearance dictionary must hold a /Yes stream so the checked state can be
        // drawn.
        Assert.Matches(@"/AP <<\s+/N <<\s+/Yes \d+ 0 R", checkedBox);
        // A check box sets no flags but still writes /Ff 0, which Flags needs.
        Assert.Equal(0, Flags(checkedBox));
        string uncheckedBox = Field(objects, "off");
        Assert.Contains("/V /Off", uncheckedBox);
        Assert.Contains("/AS /Off", uncheckedBox);
    }

    [Fact]
    public void CheckBoxFontIsInTheFormResourcesWhenTheDocumentAlreadyHasIt()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        document.AddFont(StdFontBaseFamily.ZapfDingbats);
        document.Form.AddCheckBox(page, new RectangleF(20, 30, 15, 15)).Name = "box";

        string[] objects = Objects(document);
        // The name after the black fill in /DA is the font the check box draws its mark with. In
        // the pattern, \\n matches the backslash-n escape inside the PDF string.
        string name = Regex.Match(Field(objects, "box"), @"/DA \(0 0 0 rg\\n/(\w+) ").Groups[1].Value;
        // The /DR font dictionary must map that name and also /ZaDb, even though the document
        // already had its own dingbats font.
        string resources = Regex.Match(objects.Single(o => o.Contains("/NeedAppearances true")), @"/DR <<\s+/Font <<[^>]*>>").Value;
        Assert.Matches(@"/" + name + @" \d+ 0 R", resources);
        Assert.Matches(@"/ZaDb \d+ 0 R", resources);
    }

    [Fact]
    public void RadioGroupSelectsOneButton()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        PdfFormRadioButtonsGroup group = document.Form.AddRadioButtonsGroup(page);
        group.Name = "size";
        group.AddRadioButton(new RectangleF(20, 30, 12, 12), "small");
        PdfFormRadioButton medium = group.AddRadioButton(new RectangleF(40, 30, 12, 12), "medium");
        group.AddRadioButton(new RectangleF(60, 30, 12, 12), "large");
        // The first button added is checked until another is chosen. Choosing by name or by button
        // unchecks the rest.
        Assert.True(group[0].Checked);
        group.SetCheckedRadioButton("large");
        Assert.True(group["large"].Checked);
        group.SetCheckedRadioButton(medium);
        Assert.True(medium.Checked);
        Assert.False(group[0].Checked || group[2].Checked);

        string[] objects = Objects(document);
        string field = Field(objects, "size");
        Assert.Contains("/FT /Btn", field);
        // 0x8000 marks a radio group, and 0x4000 stops a chosen button from being turned off by
        // clicking it again.
        Assert.Equal(0x8000 | 0x4000, Flags(field));
        Assert.Contains("/V /medium", field);
        string[] kids = Regex.Matches(Regex.Match(field, @"/Kids \[[^\]]*\]").Value, @"(\d+) 0 R").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(3, kids.Length);
        // Each kid is looked up by its 'N 0 obj' header. Only the chosen button's state uses its
        // export name; the others are Off.
        string[] states = kids.Select(k => Regex.Match(objects.Single(o => o.Contains("\n" + k + " 0 obj\n")), @"/AS /(\w+)").Groups[1].Value).ToArray();
        Assert.Equal(new[] { "Off", "medium", "Off" }, states);
    }

    [Fact]
    public void ComboBoxIsAnEditableChoiceWithItsItems()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        PdfFormComboBox combo = document.Form.AddComboBox(page, new RectangleF(20, 30, 100, 20), new[] { "Red", "Green" }, font);
        combo.Name = "colour";
        combo.Editable = true;
        combo.Value = "Green";

        string field = Field(Objects(document), "colour");
        Assert.Contains("/FT /Ch", field);
        // 0x20000 makes the choice a combo and 0x40000 lets the user type a value. /DV stays at
        // the first item while /V follows the set value.
        Assert.Equal(0x20000 | 0x40000, Flags(field));
        Assert.Matches(@"/Opt \[\s+\(Red\)\s+\(Green\)\s+\]", field);
        Assert.Contains("/V (Green)", field);
        Assert.Contains("/DV (Red)", field);
    }

    [Fact]
    public void ListBoxIsAChoiceThatAllowsMultipleSelection()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        PdfFormListBox list = document.Form.AddListBox(page, new RectangleF(20, 30, 100, 60), new[] { "b", "a" }, font);
        list.Name = "letters";
        list.AllowMultiSelect = true;
        list.SortItems = true;

        string field = Field(Objects(document), "letters");
        Assert.Contains("/FT /Ch", field);
        // 0x200000 allows multiple selection and 0x80000 sorts the items, so /Opt lists a before b
        // although they were given as b, a.
        Assert.Equal(0x200000 | 0x80000, Flags(field));
        Assert.Matches(@"/Opt \[\s+\(a\)\s+\(b\)\s+\]", field);
    }

    [Fact]
    public void ButtonsSubmitOrResetTheForm()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        PdfFormTextBox text = document.Form.AddTextBox(page, new RectangleF(20, 30, 100, 20), "", font);
        text.Name = "who";
        PdfFormButton submit = document.Form.AddButton(page, new RectangleF(20, 60, 60, 20), "Send", font);
        submit.Name = "send";
        PdfSubmitFormAction action = new PdfSubmitFormAction("http://localhost/form");
        // GetMethod is submit flag bit 4, value 8, as /Flags 8 below shows.
        action.Flags = PdfFormSubmitFlags.GetMethod;
        action.Fields = new PdfFormField[] { text };
        submit.Action = action;
        PdfFormButton reset = document.Form.AddButton(page, new RectangleF(90, 60, 60, 20), "Clear", font);
        reset.Name = "clear";
        reset.Action = new PdfResetFormAction();

        string[] objects = Objects(document);
        string send = Field(objects, "send");
        Assert.Equal(0x10000, Flags(send));
        // The URL is wrapped in a file specification with /FS /URL. /Fields lists only the text
        // box, given by reference, and the next lines check that this reference is the who field's
        // own object.
        Assert.Matches(@"/A <<\s+/F <<\s+/F \(http://localhost/form\)\s+/FS /URL\s+>>\s+/Fields \[\s+(\d+) 0 R\s+\]\s+/Flags 8\s+/S /SubmitForm", send);
        string who = Regex.Match(send, @"/Fields \[\s+(\d+) 0 R").Groups[1].Value;
        Assert.Contains("\n" + who + " 0 obj\n", Field(objects, "who"));
        // A reset action with no settings writes /Flags 0.
        Assert.Matches(@"/A <<\s+/Flags 0\s+/S /ResetForm", Field(objects, "clear"));
    }

    [Fact]
    public void FieldsCollectionFindsAndRemovesFields()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        document.Form.AddTextBox(page, new RectangleF(20, 30, 100, 20), "", font).Name = "a";
        document.Form.AddCheckBox(page, new RectangleF(20, 60, 10, 10)).Name = "b";
        document.Form.AddTextBox(page, new RectangleF(20, 90, 100, 20), "", font).Name = "c";

        PdfFormFieldsCollection fields = document.Form.Fields;
        // Fields are indexed in the order added. An unknown name gives null rather than throwing.
        Assert.Equal("b", fields[1].Name);
        Assert.Equal("c", fields["c"].Name);
        Assert.Null(fields["none"]);
        fields.Remove(fields["b"]);
        Assert.Equal(new[] { "a", "c" }, fields.Cast<PdfFormField>().Select(f => f.Name).ToArray());

        string[] objects = Objects(document);
        // After Remove, the check box is gone from the output and /Fields keeps two references.
        Assert.DoesNotContain(objects, o => o.Contains("/T (b)"));
        string form = objects.Single(o => o.Contains("/NeedAppearances true"));
        Assert.Matches(@"/Fields \[(\s+\d+ 0 R){2}\s+\]", form);
    }

    [Fact]
    public void ARemovedFieldCanBeAddedAgain()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        PdfFormCheckBox box = document.Form.AddCheckBox(page, new RectangleF(20, 60, 10, 10));
        box.Name = "back";
        box.Checked = true;
        // After this round trip the field must again be a widget listed in the page's /Annots with
        // its /Yes state kept, not a bare field.
        document.Form.Fields.Remove(box);
        document.Form.Fields.Add(box);

        string[] objects = Objects(document);
        string field = Field(objects, "back");
        Assert.Contains("/Subtype /Widget", field);
        Assert.Contains("/AS /Yes", field);
        string number = Regex.Match(field, @"\n(\d+) 0 obj\n").Groups[1].Value;
        // The page object is found by '/Type /Page' followed by a newline, which excludes the
        // /Pages node.
        Assert.Matches(@"/Annots \[\s+" + number + " 0 R", objects.Single(o => o.Contains("/Type /Page\n")));
    }

    [Fact]
    public void FieldsOfALoadedDocumentCanBeFilled()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        document.Form.AddTextBox(page, new RectangleF(20, 30, 100, 20), "old", font).Name = "text";
        document.Form.AddCheckBox(page, new RectangleF(20, 60, 12, 12)).Name = "box";
        // Reloading from the saved bytes reads the fields back in creation order, with their
        // values.
        Document loaded = new Document(new MemoryStream(document.Save()));

        Assert.Equal(new[] { "text", "box" }, loaded.Form.Fields.Cast<PdfFormField>().Select(f => f.Name).ToArray());
        Assert.Equal("old", loaded.Form.Fields["text"].Value);
        loaded.Form.Fields["text"].Value = "new";
        // Setting a check box value to Yes also sets its /AS appearance state.
        loaded.Form.Fields["box"].Value = "Yes";
        loaded.Form.Fields["box"].ReadOnly = true;

        string[] objects = Objects(loaded);
        Assert.Contains("/V (new)", Field(objects, "text"));
        string box = Field(objects, "box");
        Assert.Contains("/AS /Yes", box);
        // Only read-only is set, so /Ff is 1.
        Assert.Equal(1, Flags(box));
    }

    [Fact]
    public void FlatteningDrawsTheFieldsOnThePageAndRemovesThem()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        document.Form.AddTextBox(page, new RectangleF(20, 30, 200, 20), "Flat text", font).Name = "t";
        document.Form.AddCheckBox(page, new RectangleF(20, 60, 12, 12)).Checked = true;
        PdfFormComboBox combo = document.Form.AddComboBox(page, new RectangleF(20, 90, 100, 20), new[] { "One", "Two" }, font);
        combo.Value = "Two";
        PdfFormTextBox kept = document.Form.AddTextBox(page, new RectangleF(20, 120, 200, 20), "Kept", font);
        kept.Name = "kept";
        // Fields already added are flattened. The Flatten check below shows that a field added
        // after the call is marked for flattening too.
        document.Form.FlattenFields();
        PdfFormTextBox later = document.Form.AddTextBox(page, new RectangleF(20, 150, 200, 20), "Later", font);
        later.Name = "later";
        Assert.True(later.Flatten);

        string path = Path.Combine(Path.GetTempPath(), "evopdf-flat-" + Guid.NewGuid().ToString("N") + ".pdf");
        document.Save(path);
        try
        {
            int exitCode;
            // qpdf's JSON for the acroform key must list no fields, and the uncompressed QDF
            // output must show no page annotations. pdftotext must still find every field's text,
            // including the combo's chosen item.
            string json = Run("qpdf", "--json=2 --json-key=acroform \"" + path + "\"", out exitCode);
            Assert.Matches("\"fields\": \\[\\]", json);
            string objects = Run("qpdf", "--qdf --object-streams=disable \"" + path + "\" -", out exitCode);
            // An /Annots array that begins with a reference fails the check; an empty one passes.
            Assert.DoesNotMatch(@"/Annots \[\s*\d", objects);
            string text = Run("pdftotext", "-layout \"" + path + "\" -", out exitCode);
            Assert.Contains("Flat text", text);
            Assert.Contains("Two", text);
            Assert.Contains("Kept", text);
            Assert.Contains("Later", text);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void FlattenedTextIsDrawnInTheForeColour()
    {
        PdfPage page;
        PdfFont font;
        Document document = NewDocument(out page, out font);
        PdfFormFieldStyle style = document.Form.CreateFieldStyle();
        style.ForeColor = new PdfColor(Color.Red);
        document.Form.AddTextBox(page, new RectangleF(20, 30, 200, 20), "Red text", font).Style = style;
        document.Form.AddComboBox(page, new RectangleF(20, 60, 200, 20), new[] { "Red item" }, font).Style = style;
        document.Form.AddListBox(page, new RectangleF(20, 90, 200, 40), new[] { "Red line" }, font).Style = style;
        document.Form.FlattenFields();

        string content = string.Join("", Objects(document));
        // The fore colour is set as the red fill, 1 0 0 rg, right before the text of each
        // flattened field: the text box, the combo item and the list line alike.
        Assert.Matches(@"1 0 0 rg\s+\(Red text\)", content);
        Assert.Matches(@"1 0 0 rg\s+\(Red item\)", content);
        Assert.Matches(@"1 0 0 rg\s+\(Red line\)", content);
    }
}
