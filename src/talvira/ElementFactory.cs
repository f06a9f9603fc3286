/*
 * Builds the form-level dictionary of a PDF document and creates its interactive fields. The
 * constructor creates a Resources dictionary and puts it, wrapped, under "AcroForm" in the
 * supplied preferences dictionary. It then stores the field collection in Resources under "Fields"
 * and hands Resources to the document. Each Add method creates a field bound to the document,
 * appends it to that collection, and sets "NeedAppearances" to true. Fonts used by fields are
 * registered in the lazily created Root, which is stored under "DR". The isFinalized flag decides
 * whether a new field is marked resolved at once or waits for FinalizeElements.
 */
using System;
using System.Drawing;
using EvoPdf;

namespace talvira
{
    internal class ElementFactory : NativeForm
    {
        /// <summary>
        /// Created on first GetRoot call, which also stores it in Resources under "DR"; fonts are
        /// keyed into it by family name.
        /// </summary>
        protected OutlineNode Root;
        /// <summary>
        /// Receives the "AcroForm" entry that wraps Resources.
        /// </summary>
        private PreferencesDictionary2 fieldDictionary;
        protected ElementDictionary Resources;
        private bool isFinalized;                       // set once all elements were finalized
        private NamedElementCollection elements;
        private Document2 document;                // holds reference to document
        /// <summary>
        /// Cached result of GetDefaultFont; it stays null while no glyph font could be obtained, so
        /// the lookup is repeated on each call.
        /// </summary>
        private FontBase defaultFont;

        public virtual OutlineNode GetRoot()
        {
            if (Root == null)
            {
                Root = new OutlineNode();

                // Runs only on the call that creates Root, so "DR" is written once.
                StoreRoot();
            }

            return Root;
        }

        public virtual IElementCollection GetPageTree()
        {
            // The constructor already assigns elements, so this branch only matters if a derived
            // class clears it.
            if (elements == null)
                elements = new NamedElementCollection(document);

            return elements;
        }

        public Document2 GetDocument()
        {
            return document;
        }

        public ElementFactory(Document2 parDocument, PreferencesDictionary2 parFieldDictionary)
        {
            if (parFieldDictionary == null)
                throw new Exception(ViewerPreferences.DecryptString("", 16));
            if (parDocument == null)
                throw new Exception(ViewerPreferences.DecryptString("", 16));

            document = parDocument;
            fieldDictionary = parFieldDictionary;

            // Must be created before InitializeResources, because RegisterResources counts and
            // stores this collection.
            elements = new NamedElementCollection(parDocument);

            InitializeResources();
        }

        protected virtual void InitializeResources()
        {
            // Resources must exist before BindRegistry wraps it and before RegisterResources
            // writes into it.
            Resources = new ElementDictionary();

            BindRegistry(fieldDictionary);

            RegisterResources();
        }

        public AppearanceBase CreateContext()
        {
            return new AppearanceSet();
        }

        public NativeCheckBox AddPicture(IRenderOptions parPage, RectangleF parBounds)
        {
            if (parPage == null)
                throw new Exception(ViewerPreferences.DecryptString("", 18));

            // Check boxes draw their marks with ZapfDingbats, so that font is registered right
            // after the field is appended.
            CheckBoxField widgetAnnotation = new CheckBoxField(parPage, parBounds);
            widgetAnnotation.Bind(this.GetDocument());

            GetPageTree().AppendNode(widgetAnnotation);
            EnsureZapfDingbatsFont();

            FinalizeElement(widgetAnnotation);

            // Asks the viewer to build field appearances itself; each Add method except AddShape
            // sets this, overriding a removal done by ClearFlags.
            Resources.Put("NeedAppearances", new ViewerState(true));

            return widgetAnnotation;
        }

        public ITextCollection AddTextElement(IRenderOptions parPage)
        {
            if (parPage == null)
                throw new Exception(ViewerPreferences.DecryptString("", 10));

            // Uses a fresh AppearanceSet, so every text element gets its own options object.
            return AddElement(parPage, CreateContext());
        }

        public ITextCollection AddElement(IRenderOptions parPage, AppearanceBase parOptions)
        {
            if (parPage == null)
                throw new Exception(ViewerPreferences.DecryptString("", 15));
            if (parOptions == null)
                throw new Exception(ViewerPreferences.DecryptString("", 15));

            OptionList widgetAnnotation = new OptionList(parPage);
            widgetAnnotation.Bind(this.GetDocument());
            // The options are applied before the field joins the collection, so the field is
            // already configured when FinalizeElement may mark it resolved.
            widgetAnnotation.SetPage(parOptions);

            GetPageTree().AppendNode(widgetAnnotation);

            FinalizeElement(widgetAnnotation);

            Resources.Put("NeedAppearances", new ViewerState(true));

            return widgetAnnotation;
        }

        public IPageContent AddTextBlock(IRenderOptions parPage, RectangleF parBounds, String[] parInitialChoice)
        {
            if (parPage == null)
                throw new Exception(ViewerPreferences.DecryptString("", 8));

            // Uses the document's lt() value as the font; the four-argument overload rejects it if
            // it is null.
            return AddTextBlock(parPage, parBounds, parInitialChoice, this.GetDocument().lt());

        }

        public IPageContent AddTextBlock(IRenderOptions parPage, RectangleF parBounds, String[] parInitialChoice, ActionSet parBaseFont)
        {
            if (parPage == null)
                throw new Exception(ViewerPreferences.DecryptString("", 5));
            if (parBaseFont == null)
                throw new Exception(ViewerPreferences.DecryptString("", 5));

            // The factory is passed to the field, so the field can call back into it, for example
            // through ApplyFont or GetDefaultFont.
            PdfContentWriter widgetAnnotation = new PdfContentWriter(parPage, parBounds, parInitialChoice, parBaseFont, this);

            widgetAnnotation.Bind(this.GetDocument());
            GetPageTree().AppendNode(widgetAnnotation);

            FinalizeElement(widgetAnnotation);

            Resources.Put("NeedAppearances", new ViewerState(true));

            return widgetAnnotation;
        }

        public IMultiSelectable AddListBlock(IRenderOptions parPage, RectangleF parBounds, String[] parInitialChoice)
        {
            if (parPage == null)
                throw new Exception(ViewerPreferences.DecryptString("", 11));

            // Same defaulting as AddTextBlock: the document's lt() value becomes the font.
            return AddListBlock(parPage, parBounds, parInitialChoice, this.GetDocument().lt());
        }

        public IMultiSelectable AddListBlock(IRenderOptions parPage, RectangleF parBounds, String[] parInitialChoice, ActionSet parBaseFont)
        {
            if (parPage == null)
                throw new Exception(ViewerPreferences.DecryptString("", 4));
            if (parBaseFont == null)
                throw new Exception(ViewerPreferences.DecryptString("", 4));

            ListBoxField widgetAnnotation = new ListBoxField(parPage, parBounds, parInitialChoice, parBaseFont, this);
            widgetAnnotation.Bind(this.GetDocument());

            GetPageTree().AppendNode(widgetAnnotation);

            FinalizeElement(widgetAnnotation);

            Resources.Put("NeedAppearances", new ViewerState(true));

            return widgetAnnotation;
        }

        public IDisplayItem AddLinkAnnotation(IRenderOptions parPage, RectangleF parBounds, String parOnStateValue)
        {
            if (parPage == null)
                throw new Exception(ViewerPreferences.DecryptString("", 8));

            // The font defaults to the document's lt() value, as in the other three-argument
            // overloads.
            return AddLinkAnnotation(parPage, parBounds, parOnStateValue, this.GetDocument().lt());
        }

        public IDisplayItem AddLinkAnnotation(IRenderOptions parPage, RectangleF parBounds, String parOnStateValue, ActionSet parBaseFont)
        {
            if (parPage == null)
                throw new Exception(ViewerPreferences.DecryptString("", 2));
            if (parBaseFont == null)
                throw new Exception(ViewerPreferences.DecryptString("", 2));

            PageActionAnnotation widgetAnnotation = new PageActionAnnotation(parPage, parBounds, parOnStateValue, parBaseFont, this);
            widgetAnnotation.Bind(this.GetDocument());

            GetPageTree().AppendNode(widgetAnnotation);

            FinalizeElement(widgetAnnotation);

            Resources.Put("NeedAppearances", new ViewerState(true));

            return widgetAnnotation;
        }

        public IActionable AddTextAnnotation(IRenderOptions parPage, RectangleF parBounds, String parOnStateValue)
        {
            if (parPage == null)
                throw new Exception(ViewerPreferences.DecryptString("", 0));

            // The font defaults to the document's lt() value before the null check in the
            // overload.
            return AddTextAnnotation(parPage, parBounds, parOnStateValue, this.GetDocument().lt());
        }

        public IActionable AddTextAnnotation(IRenderOptions parPage, RectangleF parBounds, String parOnStateValue, ActionSet parBaseFont)
        {
            if (parPage == null)
                throw new Exception(ViewerPreferences.DecryptString("", 11));
            if (parBaseFont == null)
                throw new Exception(ViewerPreferences.DecryptString("", 11));

            TextAnnotation widgetAnnotation = new TextAnnotation(parPage, parBounds, parOnStateValue, parBaseFont, this);
            widgetAnnotation.Bind(this.GetDocument());

            GetPageTree().AppendNode(widgetAnnotation);

            FinalizeElement(widgetAnnotation);

            Resources.Put("NeedAppearances", new ViewerState(true));

            return widgetAnnotation;
        }

        /// <summary>
        /// Only parFont is checked; parPage goes to FieldWidget unchecked.
        /// </summary>
        internal FieldWidget AddShape(IRenderOptions parPage, RectangleF parBounds, PdfPageWriter parFont)
        {
            if (parFont == null)
                throw new Exception(ViewerPreferences.DecryptString("", 3));

            FieldWidget widgetAnnotation = new FieldWidget(parPage, parBounds, parFont);
            widgetAnnotation.Bind(this.GetDocument());

            GetPageTree().AppendNode(widgetAnnotation);

            // Unlike the other Add methods this skips FinalizeElement, so the widget is marked
            // only by a later FinalizeElements call. It also sets SigFlags and drops
            // NeedAppearances, and a later Add call puts NeedAppearances back.
            ClearFlags();

            return widgetAnnotation;
        }

        // Finalizes every element added so far; elements added later are finalized immediately.
        public virtual void FinalizeElements()
        {
            // Walks the same collection that every Add method appends to.
            IFetchCursor flsEnumerator = GetPageTree().CreateEnumerator();

            try
            {
                while (flsEnumerator.MoveNext())
                {
                    ((PdfElement)flsEnumerator.Fetch()).MarkResolved();
                }
            }
            finally
            {
                // The cursor is disposed only if it implements IDisposable.
                IDisposable disposable = flsEnumerator as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }

            // Set only after every element is marked; if MarkResolved throws, the flag stays false
            // and later additions still wait.
            isFinalized = true;
        }

        private void RegisterResources()
        {
            StoreElements();
            // Initial value reflects whether the collection already holds fields; the Add methods
            // later overwrite it with true.
            Resources.Add("NeedAppearances", new ViewerState(elements.Count > 0));
            // Resources is handed to the document's lm only after "Fields" and "NeedAppearances"
            // are in it.
            this.GetDocument().lm(Resources);
        }

        protected void StoreElements()
        {
            // Stores the collection's typed enumerator, cast to IStreamState, rather than a copy
            // of the fields.
            Resources.Put("Fields", (IStreamState)elements.GetTypedEnumerator());
        }

        private void StoreRoot()
        {
            // Guards the case of a derived class calling this before Root exists.
            if (Root != null)
                Resources.Put("DR", Root);
        }

        internal void BindRegistry(PreferencesDictionary2 parDictionary)
        {
            if (parDictionary != null)
                parDictionary.Put("AcroForm", new Wrapper(Resources));
        }

        private void ClearFlags()
        {
            // Sets SigFlags to 3 and removes NeedAppearances so the viewer does not regenerate
            // appearances.
            Resources.Put("SigFlags", new PdfNumber(3L));
            Resources.RemoveName("NeedAppearances");
        }

        // Registers the font's glyph font under its family name, once.
        internal void ApplyFont(ActionSet parFont)
        {
            // A font that is not a SynchronizedFont passes the null check but is ignored below
            // without error.
            if (parFont == null)
                throw new Exception(ViewerPreferences.DecryptString("", 19));

            SynchronizedFont parCharField = parFont as SynchronizedFont;
            if (parCharField == null)
                return;

            String fontName = parCharField.GetFontFamily();

            // When two fonts share a family name, the first glyph font registered stays and later
            // ones are skipped.
            if (!GetRoot().Keys().ContainsName(fontName))
                GetRoot().Keys().Add(fontName, new Wrapper(parCharField.GetGlyphFont()));
        }

        private void EnsureZapfDingbatsFont()
        {
            // Looks the font up first, so AddStandardFont is called only when the collection does
            // not yet have ZapfDingbats.
            ActionSet font = (this.GetDocument().lv() as FontCollection2).FontByKey(FontKey.ZapfDingbats);
            if (font == null)
            {
                font = this.GetDocument().lv().AddStandardFont(FontKey.ZapfDingbats);
            }
            this.ApplyFont(font);
            // The same glyph font is also keyed as "ZaDb", the usual PDF resource name for
            // ZapfDingbats, so it may appear under two names.
            if (!GetRoot().Keys().ContainsName("ZaDb"))
                GetRoot().Keys().Add("ZaDb", new Wrapper((font as SynchronizedFont).GetGlyphFont()));
        }

        public FontBase GetDefaultFont()
        {
            if (this.defaultFont != null)
                return this.defaultFont;

            // Helvetica is looked up first and added as a standard font only if missing.
            ActionSet font = (this.GetDocument().lv() as FontCollection2).FontByKey(FontKey.Helvetica);
            if (font == null)
                font = this.GetDocument().lv().AddStandardFont(FontKey.Helvetica);

            SynchronizedFont parCharField = font as SynchronizedFont;
            if (parCharField == null)
                return null;

            FontBase glyphFont = parCharField.GetGlyphFont();

            // Registers the font in Root before caching it, so a font returned from here is always
            // present under its family name.
            this.ApplyFont(font);

            this.defaultFont = glyphFont;

            return this.defaultFont;
        }

        /// <summary>
        /// These explicit NativeForm members forward to the public methods, so any checks or side
        /// effects there apply to interface callers too.
        /// </summary>
        AppearanceBase NativeForm.ᦢ() { return CreateContext(); }

        NativeCheckBox NativeForm.ᦣ(IRenderOptions parPage, RectangleF parBounds) { return AddPicture(parPage, parBounds); }

        IPageContent NativeForm.ᦧ(IRenderOptions parPage, RectangleF parBounds, String[] parItems, ActionSet parFont) { return AddTextBlock(parPage, parBounds, parItems, parFont); }

        IActionable NativeForm.asu(IRenderOptions parPage, RectangleF parBounds, String parText, ActionSet parFont) { return AddTextAnnotation(parPage, parBounds, parText, parFont); }

        IDisplayItem NativeForm.ᦫ(IRenderOptions parPage, RectangleF parBounds, String parText, ActionSet parFont) { return AddLinkAnnotation(parPage, parBounds, parText, parFont); }

        IMultiSelectable NativeForm.ᦩ(IRenderOptions parPage, RectangleF parBounds, String[] parItems, ActionSet parFont) { return AddListBlock(parPage, parBounds, parItems, parFont); }

        ITextCollection NativeForm.ᦤ(IRenderOptions parPage) { return AddTextElement(parPage); }

        void NativeForm.asv() { FinalizeElements(); }

        IElementCollection NativeForm.GetFields() { return GetPageTree(); }

        private void FinalizeElement(PdfElement parElement)
        {
            // Before FinalizeElements has run, new fields are left unmarked; FinalizeElements
            // marks them in one pass later.
            if (isFinalized)
                parElement.MarkResolved();
        }
    }
}
