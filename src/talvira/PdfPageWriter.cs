/*
 * Builds a PDF signature dictionary for a widget, reserves space for the signature inside it while
 * the document is written, and fills that space in once the saved bytes exist. When the class is
 * written, ApplyTo first fills in the dictionary entries. WriteEntries then emits fixed-size
 * placeholders for /Contents and /ByteRange and records their offsets in the three int fields.
 * OnDocumentSaved, registered by the constructor, reads those offsets back. It patches the byte
 * range, signs the bytes on both sides of the /Contents gap and writes the signature into that
 * gap.
 */
using EvoPdf;
using System;
using System.Text;

namespace talvira;

internal class PdfPageWriter : ElementDictionary
{
    private WidgetAnnotation widget;

    /// <summary>
    /// Buffer offset where the reserved /Contents bytes begin; it is also the length of the first
    /// signed span, which starts at offset 0.
    /// </summary>
    private int contentsStart;

    /// <summary>
    /// Buffer offset just past the reserved /Contents bytes, where the second signed span begins.
    /// </summary>
    private int contentsEnd;

    /// <summary>
    /// Offset of the 32 blank bytes reserved for the four /ByteRange numbers.
    /// </summary>
    private int byteRangePosition;

    public PdfPageWriter(Document2 A_0, WidgetAnnotation A_1)
    {
        int num = 17;
        if (A_0 != null)
        {
            if (A_1 == null)
            {
                throw new Exception(ViewerPreferences.DecryptString("ᆣᇨ뻘ꘕ편昿㣳磋큄Ḧ㨟ᙸ곺㜼㟾㰀㇂凄棆㻈쀊糌华滐ᵒქ㌔㞖㖘誚㖜ぞ枠䧢⧤꣦", num));
            }
            widget = A_1;
            // Only a visible widget gets a catalog /Perms entry with /DocMDP pointing back at this
            // dictionary.
            if (A_1.Visible)
            {
                ElementDictionary @value = new ElementDictionary();
                @value.Add("DocMDP", new Wrapper(this));
                A_0.Catalog().Put("Perms", @value);
            }
            // The signing step needs the final saved bytes, so it runs from the save event rather
            // than while the dictionary is being written.
            A_0.AddSavedHandler(new TextEventHandler(this.OnDocumentSaved));
            return;
        }
        throw new Exception(ViewerPreferences.DecryptString("ᆣᇨ뻘ꘕ편昿㣳磋큄Ḧ㨟ᙸ곺㜼㟾㰀㇂凄棆㻈쀊糌华滐ᵒქ㌔㞖㖘誚㖜ぞ枠䧢⧤꣦", num));
    }

    public override void ApplyTo(ObjectStreamWriter A_0)
    {
        int num = 18;
        if (A_0 == null)
        {
            throw new Exception(ViewerPreferences.DecryptString("ᆣᇨ뻘ꘕ편昿㣳磋큄Ḧ㨟ᙸ곺㜼㟾㰀㇂凄棆㻈쀊糌华滐ᵒქ㌔㞖㖘誚㖜ぞ枠䧢⧤꣦", num));
        }
        // Entries must be in place before base.ApplyTo writes the dictionary, and WriteEntries
        // then appends the placeholders.
        this.WriteFieldEntries();
        this.WriteTextEntries();
        base.ApplyTo(A_0);
    }

    internal override void WriteEntries(ObjectStreamWriter A_0)
    {
        int num = 3;
        if (A_0 == null)
        {
            throw new Exception(ViewerPreferences.DecryptString("ᆣᇨ뻘ꘕ편昿㣳磋큄Ḧ㨟ᙸ곺㜼㟾㰀㇂凄棆㻈쀊糌华滐ᵒქ㌔㞖㖘誚㖜ぞ枠䧢⧤꣦", num));
        }
        base.WriteEntries(A_0);
        // The placeholders come after the base entries, so the recorded offsets land past
        // everything already in the buffer.
        this.WriteContentsPlaceholder(A_0);
        this.WriteByteRangePlaceholder(A_0);
    }

    private void WriteFieldEntries()
    {
        if (widget.Visible)
        {
            this.AddWidgetReference();
        }
        this.SetTypeEntry();
        this.SetFilterEntry();
        this.SetNameEntry();
        this.SetDateEntry();
        this.SetSubFilterEntry();
        this.SetKindEntry();
    }

    private void WriteTextEntries()
    {
        this.WriteDescription();
        this.WriteCaption();
        this.WriteTooltip();
    }

    /// <summary>
    /// The widget caption is stored under /Location, and nothing is written when the caption is
    /// null.
    /// </summary>
    private void WriteCaption()
    {
        int num = 12;
        if (widget.Caption != null)
        {
            TextString value = new TextString(widget.Caption);
            this.Put("Location", value);
        }
    }

    /// <summary>
    /// The widget tooltip is stored under /ContactInfo, and nothing is written when the tooltip is
    /// null.
    /// </summary>
    private void WriteTooltip()
    {
        int num = 15;
        if (widget.Tooltip != null)
        {
            TextString value = new TextString(widget.Tooltip);
            this.Put("ContactInfo", value);
        }
    }

    private void SetTypeEntry()
    {
        int num = 9;
        ViewerPreference key = this.CreateName("Type");
        ViewerPreference val = this.CreateName("Sig");
        base.SetEntry(key, val);
    }

    private void SetNameEntry()
    {
        int num = 5;
        TextString value = new TextString(widget.Page.Title());
        this.Put("Name", value);
    }

    private void SetDateEntry()
    {
        int num = 15;
        // The signing time is the local clock when the entries are built, not when OnDocumentSaved
        // signs.
        DateSetting value = new DateSetting(DateTime.Now);
        this.Put("M", value);
    }

    private void WriteDescription()
    {
        int num = 13;
        if (widget.Description() != null)
        {
            TextString value = new TextString(widget.Description());
            this.Put("Reason", value);
        }
    }

    private void SetFilterEntry()
    {
        int num = 18;
        ViewerPreference key = this.CreateName("Filter");
        ViewerPreference val = this.CreateName("Adobe.PPKLite");
        base.SetEntry(key, val);
    }

    private void SetSubFilterEntry()
    {
        int num = 9;
        ViewerPreference key = this.CreateName("SubFilter");
        ViewerPreference val = this.CreateName("adbe.pkcs7.detached");
        base.SetEntry(key, val);
    }

    private void SetKindEntry()
    {
        int num = 18;
        ViewerPreference key = this.CreateName("Filter");
        ViewerPreference val = this.CreateName("Adobe.PPKLite");
        base.SetEntry(key, val);
    }

    private void WriteContentsPlaceholder(ObjectStreamWriter A_0)
    {
        int num = 10;
        A_0.WriteString("/Contents ");
        contentsStart = (int)A_0.Buffer().Length;
        // Reserves two bytes per signature byte plus two, which is room for a hex string and its
        // delimiters; a signature size of 4096 reserves 8194 zero bytes.
        byte[] array = new byte[(int)(widget.Page as CertificateInfo).GetSignatureSize() * 2 + 2];
        A_0.WriteBytes(array);
        contentsEnd = (int)A_0.Buffer().Length;
        A_0.WriteString(" ");
    }

    private void WriteByteRangePlaceholder(ObjectStreamWriter A_0)
    {
        int num = 18;
        A_0.WriteString("/ByteRange [");
        byteRangePosition = (int)A_0.Length();
        // Thirty-two bytes must fit all four numbers and their separating spaces, since the values
        // are patched in place later without shifting any following bytes.
        for (int num2 = 0; num2 < 32; num2++)
        {
            A_0.WriteString(" ");
        }
        A_0.WriteString("]");
    }

    private void OnDocumentSaved(object A_0, DocumentArgs A_1)
    {
        int num = 7;
        if (A_0 == null)
        {
            throw new Exception(ViewerPreferences.DecryptString("ᆣᇨ뻘ꘕ편昿㣳磋큄Ḧ㨟ᙸ곺㜼㟾㰀㇂凄棆㻈쀊糌华滐ᵒქ㌔㞖㖘誚㖜ぞ枠䧢⧤꣦", num));
        }
        if (A_1 == null)
        {
            throw new Exception(ViewerPreferences.DecryptString("ᆣᇨ뻘ꘕ편昿㣳磋큄Ḧ㨟ᙸ곺㜼㟾㰀㇂凄棆㻈쀊糌华滐ᵒქ㌔㞖㖘誚㖜ぞ枠䧢⧤꣦", num));
        }
        byte[] array2 = new byte[contentsStart];
        // The second span runs from contentsEnd to the end of the document; with a length of 10000
        // and contentsEnd 9194, it is 806 bytes.
        int num2 = (int)A_1.Document().Length() - contentsEnd;
        byte[] array3 = new byte[num2];
        string text = "0 ";
        string text2 = contentsStart.ToString() + " ";
        string text3 = contentsEnd.ToString() + " ";
        string text4 = num2.ToString();
        // Writes "0 start end length" into the reserved spaces, giving "0 1000 9194 806" in the
        // example above. The /ByteRange placeholder lies after contentsEnd, inside the second
        // span, so it is patched before the spans are read and the signed bytes include the final
        // numbers.
        int num3 = this.WriteAsciiAt(A_1.Document(), text, byteRangePosition);
        num3 = this.WriteAsciiAt(A_1.Document(), text2, num3);
        num3 = this.WriteAsciiAt(A_1.Document(), text3, num3);
        this.WriteAsciiAt(A_1.Document(), text4, num3);
        A_1.Document().Seek(0L);
        A_1.Document().Buffer().Read(array2, 0, array2.Length);
        A_1.Document().Seek(contentsEnd);
        A_1.Document().Buffer().Read(array3, 0, array3.Length);
        byte[][] array4 = new byte[2][] { array2, array3 };
        // Signs the two spans as one message, leaving out the /Contents gap.
        byte[] array = (widget.Page as CertificateInfo).SignMessage(array4);
        if (array == null || array.Length == 0)
        {
            throw new Exception(ViewerPreferences.DecryptString("ᆣᇨ뻘ꘕ편昿㣳磋큄Ḧ㨟ᙸ곺㜼㟾㰀㇂凄棆㻈쀊糌华滐ᵒქ㌔㞖㖘誚㖜ぞ枠䧢⧤꣦", num));
        }
        TextString signature = new TextString(array);
        signature.IsLoaded = false;
        // Overwrites the zero placeholder starting at contentsStart with the serialized signature
        // string.
        A_1.Document().Seek(contentsStart);
        A_1.Document().WriteBytes(signature.Serialize(A_1.Document().Root()));
    }

    private int WriteAsciiAt(ObjectStreamWriter A_0, string A_1, int A_2)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(A_1);
        A_0.Seek(A_2);
        A_0.Buffer().Write(bytes, 0, bytes.Length);
        // Returns the offset right after the text; for the ASCII digits and spaces written here,
        // the character count equals the byte count.
        return A_2 + A_1.Length;
    }

    /// <summary>
    /// Adds a /Reference array holding one /SigRef dictionary whose /TransformMethod is /DocMDP.
    /// Its /TransformParams carry /P from widget.Host and /V 1.2.
    /// </summary>
    private void AddWidgetReference()
    {
        int num = 0;
        ElementDictionary fieldDictionary = new ElementDictionary();
        ElementDictionary widgetDictionary = new ElementDictionary();
        ElementList list = new ElementList();
        fieldDictionary.Add(this.CreateName("Type"), this.CreateName("TransformParams"));
        fieldDictionary.Add(this.CreateName("P"), new PdfNumber((int)widget.Host));
        fieldDictionary.Add("V", this.CreateName("1.2"));
        widgetDictionary.Add(this.CreateName("Type"), this.CreateName("SigRef"));
        widgetDictionary.Add("TransformMethod", this.CreateName("DocMDP"));
        widgetDictionary.Add(this.CreateName("TransformParams"), fieldDictionary);
        list.AppendItem(widgetDictionary);
        base.SetEntry(this.CreateName("Reference"), list);
    }
}
