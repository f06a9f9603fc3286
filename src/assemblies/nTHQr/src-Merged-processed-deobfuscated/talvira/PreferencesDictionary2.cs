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

        public PreferencesDictionary2(Document2 A_0)
        {
            if (A_0 == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("죟", 9));
            this.document = A_0;
            this.EnsureTypeEntry();
            this.pageLayout = PageLayout.OneColumn;
        }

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
            this.WritePageSettings();
            this.WriteOutlines();
            base.ApplyTo(A_0);
        }

        private void EnsureTypeEntry()
        {
            if (this.ContainsName(EvoPdf.ViewerPreferences.DecryptString("죨", 7)))
                return;
            ViewerPreference esVar = this.CreateName(EvoPdf.ViewerPreferences.DecryptString("죨", 7));
            this.Put(EvoPdf.ViewerPreferences.DecryptString("죨", 7), (IStreamState) esVar);
        }

        private void LoadEntries()
        {
            bool resolveFlag = this.document == null || !this.document.IsLoading();

            IStreamState x = this.GetItem(EvoPdf.ViewerPreferences.DecryptString("젧", 14));
            if (x != null)
            {
                x = this.document.ResolveObject(x, resolveFlag);
                if (!(x is ViewerPreference))
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("죧", 14));
                this.InitialMode = this.ParsePageMode(x as ViewerPreference);
            }

            x = this.GetItem(EvoPdf.ViewerPreferences.DecryptString("젭", 14));
            if (x != null)
            {
                x = this.document.ResolveObject(x, resolveFlag);
                if (!(x is ViewerPreference))
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("죧", 14));
                this.InitialLayout = this.ParsePageLayout(x as ViewerPreference);
            }

            x = this.GetItem(EvoPdf.ViewerPreferences.DecryptString("젨", 14));
            if (x != null)
            {
                x = this.document.ResolveObject(x, resolveFlag);
                if (!(x is ElementDictionary))
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("죧", 14));
                this.outlines = x as ElementDictionary;
            }

            x = this.GetItem(EvoPdf.ViewerPreferences.DecryptString("사", 14));
            if (x != null)
            {
                x = this.document.ResolveObject(x, resolveFlag);
                if (!(x is ElementDictionary))
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("죧", 14));
                this.attachments = x as ElementDictionary;
            }

            x = this.GetItem(EvoPdf.ViewerPreferences.DecryptString("죨", 14));
            if (x == null)
                return;
            x = this.document.ResolveObject(x, resolveFlag);
            if (!(x is ContentBuffer))
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("죧", 14));
            this.xmlPreferences = new XmlPreferences(x as ContentBuffer);
            this.document.GetObjectCache().Replace(x, (IStreamState) this.xmlPreferences);
        }

        private PageLayout ParsePageLayout(ViewerPreference A_0)
        {
            string name = A_0.GetName();
            if (name == EvoPdf.ViewerPreferences.DecryptString("젚", 7))
                return PageLayout.OneColumn;
            if (name == EvoPdf.ViewerPreferences.DecryptString("정", 7))
                return PageLayout.SinglePage;
            if (name == EvoPdf.ViewerPreferences.DecryptString("젣", 7))
                return PageLayout.TwoColumnLeft;
            if (name == EvoPdf.ViewerPreferences.DecryptString("젔", 7))
                return PageLayout.TwoColumnRight;
            return PageLayout.OneColumn;
        }

        private ViewerPageMode2 ParsePageMode(ViewerPreference A_0)
        {
            string name = A_0.GetName();
            if (name == EvoPdf.ViewerPreferences.DecryptString("젫", 12))
                return ViewerPageMode2.FullScreen;
            if (name == EvoPdf.ViewerPreferences.DecryptString("젯", 12))
                return ViewerPageMode2.UseNone;
            if (name == EvoPdf.ViewerPreferences.DecryptString("제", 12))
                return ViewerPageMode2.UseOC;
            if (name == EvoPdf.ViewerPreferences.DecryptString("첖", 12))
                return ViewerPageMode2.UseOutlines;
            if (name == EvoPdf.ViewerPreferences.DecryptString("젩", 12))
                return ViewerPageMode2.UseThumbs;
            if (name == EvoPdf.ViewerPreferences.DecryptString("저", 12))
                return ViewerPageMode2.UseAttachments;
            return ViewerPageMode2.UseNone;
        }

        private void WritePageSettings()
        {
            ViewerPreference mode = this.CreateName(ConversionHelper.EnumToString((Enum) this.InitialMode));
            this.Put(EvoPdf.ViewerPreferences.DecryptString("젧", 10), (IStreamState) mode);
            ViewerPreference layout = this.CreateName(ConversionHelper.EnumToString((Enum) this.InitialLayout));
            this.Put(EvoPdf.ViewerPreferences.DecryptString("젭", 10), (IStreamState) layout);
        }

        private void WriteOutlines()
        {
            if (this.outlines != null && !this.ContainsName(EvoPdf.ViewerPreferences.DecryptString("젨", 11)))
            {
                this.Put(EvoPdf.ViewerPreferences.DecryptString("젨", 11), (IStreamState) new Wrapper(this.outlines));
            }

            if (this.document.GetCatalog().GetSizeProvider() == null)
                return;
            this.AddSizeProvider();
        }

        private void AddSizeProvider()
        {
            if (this.document.GetCatalog().GetSizeProvider() == null)
                return;
            ViewerPreference pref = this.CreateName(EvoPdf.ViewerPreferences.DecryptString("젒", 17));
            this.Add(pref, (IStreamState) (this.document.GetCatalog().GetSizeProvider() as SizeProviderBase));
        }
    }
}
