/*
 * Holds a catalog-style dictionary for a Document2, tracking the initial page mode, the page
 * layout, outline and attachment dictionaries and XML metadata. One constructor builds a fresh
 * dictionary tagged with a "Catalog" type. The other wraps an existing dictionary and reads its
 * entries back into typed fields. ApplyTo turns the current field values into dictionary entries
 * before the base class writes them, so changes made through the properties reach the output only
 * at that point.
 */
using System;

namespace talvira
{
    internal class PreferencesDictionary2 : ElementDictionary
    {
        private ViewerPageMode2 pageMode;
        private PageLayout pageLayout;
        private ElementDictionary outlines;
        private ElementDictionary attachments;
        private Document2 document;
        private XmlPreferences xmlPreferences;

        /// <summary>
        /// Exposes the owning document passed to the constructor; it is never null because both
        /// constructors throw on a null document.
        /// </summary>
        public Document2 Writer => this.document;

        public ViewerPageMode2 InitialMode
        {
            get => this.pageMode;
            set
            {
                if (this.pageMode != value)
                {
                    this.pageMode = value;
                }
            }
        }

        public PageLayout InitialLayout
        {
            get => this.pageLayout;
            set
            {
                if (this.pageLayout != value)
                {
                    this.pageLayout = value;
                }
            }
        }

        /// <summary>
        /// Created on first read and registered with the document through AddObject, so the new
        /// dictionary belongs to the document's object set before WriteOutlines links it under
        /// "Outlines".
        /// </summary>
        public ElementDictionary OutlinesDictionary
        {
            get
            {
                if (this.outlines == null)
                {
                    this.outlines = new ElementDictionary();
                    this.document.AddObject((IStreamState) this.outlines);
                }

                return this.outlines;
            }
        }

        /// <summary>
        /// Filled from the "Names" entry when loading; otherwise created lazily and registered with
        /// the document like OutlinesDictionary.
        /// </summary>
        public ElementDictionary AttachmentsDictionary
        {
            get
            {
                if (this.attachments == null)
                {
                    this.attachments = new ElementDictionary();
                    this.document.AddObject((IStreamState) this.attachments);
                }

                return this.attachments;
            }
        }

        internal XmlPreferences OptionalContent => this.xmlPreferences;

        /// <summary>
        /// InitialMode is left at its enum default here, while the layout is set to OneColumn.
        /// </summary>
        public PreferencesDictionary2(Document2 A_0)
        {
            if (A_0 == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("죟", 9));
            this.document = A_0;
            this.EnsureTypeEntry();
            this.pageLayout = PageLayout.OneColumn;
        }

        /// <summary>
        /// Unlike the other constructor, this one adds no "Type" entry; it relies on whatever
        /// entries A_1 already holds.
        /// </summary>
        public PreferencesDictionary2(Document2 A_0, ElementDictionary A_1)
          : base(A_1)
        {
            if (A_0 == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("톾", 0));
            this.document = A_0;
            this.LoadEntries();
        }

        public override void ApplyTo(ObjectStreamWriter A_0)
        {
            if (A_0 == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("죟", 4));
            // These writes must come before base.ApplyTo, since the base class only sees the
            // entries stored at the moment it runs.
            this.WritePageSettings();
            this.WriteOutlines();
            base.ApplyTo(A_0);
        }

        private void EnsureTypeEntry()
        {
            if (this.ContainsName("Type"))
                return;
            ViewerPreference esVar = this.CreateName("Catalog");
            this.Put("Type", (IStreamState) esVar);
        }

        private void LoadEntries()
        {
            // The flag passed to ResolveObject is true unless the document reports that it is
            // still loading.
            bool resolveFlag = this.document == null || !this.document.IsLoading();

            // Each entry that is present is resolved, its type is checked, and the call throws on
            // a mismatch; absent entries leave the field unchanged.
            IStreamState x = this.GetItem("PageMode");
            if (x != null)
            {
                x = this.document.ResolveObject(x, resolveFlag);
                if (!(x is ViewerPreference))
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("죧", 14));
                this.InitialMode = this.ParsePageMode(x as ViewerPreference);
            }

            x = this.GetItem("PageLayout");
            if (x != null)
            {
                x = this.document.ResolveObject(x, resolveFlag);
                if (!(x is ViewerPreference))
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("죧", 14));
                this.InitialLayout = this.ParsePageLayout(x as ViewerPreference);
            }

            x = this.GetItem("Outlines");
            if (x != null)
            {
                x = this.document.ResolveObject(x, resolveFlag);
                if (!(x is ElementDictionary))
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("죧", 14));
                this.outlines = x as ElementDictionary;
            }

            x = this.GetItem("Names");
            if (x != null)
            {
                x = this.document.ResolveObject(x, resolveFlag);
                if (!(x is ElementDictionary))
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("죧", 14));
                this.attachments = x as ElementDictionary;
            }

            // Metadata is the last entry read, so the early return on a missing entry skips
            // nothing else.
            x = this.GetItem("Metadata");
            if (x == null)
                return;
            x = this.document.ResolveObject(x, resolveFlag);
            if (!(x is ContentBuffer))
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("죧", 14));
            this.xmlPreferences = new XmlPreferences(x as ContentBuffer);
            // Swaps the raw buffer for its XmlPreferences wrapper in the object cache, so later
            // lookups of that object get the wrapper.
            this.document.GetObjectCache().Replace(x, (IStreamState) this.xmlPreferences);
        }

        /// <summary>
        /// Any name not listed falls back to OneColumn; for example, a name of "TwoPageLeft" gives
        /// OneColumn.
        /// </summary>
        private PageLayout ParsePageLayout(ViewerPreference A_0)
        {
            string name = A_0.GetName();
            if (name == "OneColumn")
                return PageLayout.OneColumn;
            if (name == "SinglePage")
                return PageLayout.SinglePage;
            if (name == "TwoColumnLeft")
                return PageLayout.TwoColumnLeft;
            if (name == "TwoColumnRight")
                return PageLayout.TwoColumnRight;
            return PageLayout.OneColumn;
        }

        /// <summary>
        /// Any name not listed falls back to UseNone, which also matches the explicit "UseNone"
        /// case.
        /// </summary>
        private ViewerPageMode2 ParsePageMode(ViewerPreference A_0)
        {
            string name = A_0.GetName();
            if (name == "FullScreen")
                return ViewerPageMode2.FullScreen;
            if (name == "UseNone")
                return ViewerPageMode2.UseNone;
            if (name == "UseOC")
                return ViewerPageMode2.UseOC;
            if (name == "UseOutlines")
                return ViewerPageMode2.UseOutlines;
            if (name == "UseThumbs")
                return ViewerPageMode2.UseThumbs;
            if (name == "UseAttachments")
                return ViewerPageMode2.UseAttachments;
            return ViewerPageMode2.UseNone;
        }

        /// <summary>
        /// Both entries are rebuilt from the current property values on every call, with names
        /// produced by ConversionHelper.EnumToString.
        /// </summary>
        private void WritePageSettings()
        {
            ViewerPreference mode = this.CreateName(ConversionHelper.EnumToString((Enum) this.InitialMode));
            this.Put("PageMode", (IStreamState) mode);
            ViewerPreference layout = this.CreateName(ConversionHelper.EnumToString((Enum) this.InitialLayout));
            this.Put("PageLayout", (IStreamState) layout);
        }

        private void WriteOutlines()
        {
            // Adds the link only when the outlines dictionary exists and no "Outlines" entry is
            // present, so an entry loaded from an existing dictionary is kept as it is.
            if (this.outlines != null && !this.ContainsName("Outlines"))
            {
                this.Put("Outlines", (IStreamState) new Wrapper(this.outlines));
            }

            // When the catalog has a size provider, it is added under "OpenAction".
            if (this.document.GetCatalog().GetSizeProvider() == null)
                return;
            this.AddSizeProvider();
        }

        private void AddSizeProvider()
        {
            if (this.document.GetCatalog().GetSizeProvider() == null)
                return;
            // Unlike the other entries, this one is stored through Add with a name object as the
            // key, and the provider is cast to SizeProviderBase.
            ViewerPreference pref = this.CreateName("OpenAction");
            this.Add(pref, (IStreamState) (this.document.GetCatalog().GetSizeProvider() as SizeProviderBase));
        }
    }
}
