using System;
using System.Drawing;

namespace talvira {
    /// <summary>
    /// Represents an annotation
    /// </summary>
    internal class PageElement2 : ElementDictionary, IVisualElement {
        
        #region Fields

        IRenderOptions host;
        float zoom;
        PageDictionary layout;
        Color tint = Color.Empty;
        StyleFlags style;
        SizeProviderBase provider;
        Wrapper wrapper;
        Document2 document;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the PageElement2 class
        /// </summary>
        public PageElement2(Document2 newPage, RectangleF newRect) {
            if(newPage == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
            }
            document = newPage;
            this.Frame = newRect;
            this.Initialize();
        }

        /// <summary>
        /// Creates a new instance of the PageElement2 class
        /// </summary>
        public PageElement2(IRenderOptions parentElement, RectangleF newRect)
            : this((parentElement as LayoutContainer).Document(), newRect) {
            this.host = parentElement;
            this.Attach(parentElement);
        }

        /// <summary>
        /// Creates a new instance of the PageElement2 class
        /// </summary>
        public PageElement2(IRenderOptions parentElement, RectangleF newRect, string annotationType)
            : this(parentElement, newRect) {
            this.Caption = annotationType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the bounds of the annotation
        /// </summary>
        public RectangleF Frame {
            get {
                BoundedElement og = this.GetItem("Rect") as BoundedElement;
                if(og != null) {
                    return og.Bounds;
                }
                return RectangleF.Empty;
            }
            set {
                this.AddRectNode(value);
            }
        }

        /// <summary>
        /// Gets or sets the annotation type
        /// </summary>
        public string Caption {
            get {
                TextString at = this.GetItem("Contents") as TextString;
                if(at != null) {
                    return at.Text;
                }
                else {
                    return null;
                }
            }
            set {
                TextString at = this.GetItem("Contents") as TextString;
                string current = null;
                if(at != null) {
                    current = at.Text;
                }
                if(current != value) {
                    this.HasName(value);
                }
            }
        }

        /// <summary>
        /// Gets the parent page element
        /// </summary>
        public IRenderOptions Host {
            get {
                return this.host;
            }
        }

        /// <summary>
        /// Gets or sets the color of the annotation element.
        /// </summary>
        public Color Tint {
            get {
                return this.tint;
            }
            set {
                if(this.tint != value) {
                    this.tint = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the annotation element.
        /// </summary>
        public float Zoom {
            get {
                return this.zoom;
            }
            set {
                if(this.zoom != value) {
                    this.zoom = value;
                }
            }
        }

        /// <summary>
        /// Gets the border style
        /// </summary>
        public IBoxLayout Layout {
            get {
                if(this.layout == null) {
                    this.layout = new PageDictionary(document, this.Frame);
                }
                return this.layout;
            }
        }

        /// <summary>
        /// Gets or sets the annotation flags
        /// </summary>
        public StyleFlags Style {
            get {
                return this.style;
            }
            set {
                if(this.style != value) {
                    this.style = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the foreground appearance of the annotation
        /// </summary>
        public ISourceProvider Provider {
            get {
                return provider;
            }
            set {
                if(!Object.ReferenceEquals(provider, value)) {
                    provider = value as SizeProviderBase;
                }
            }
        }
        public virtual AnnotationType Parent() {
            return AnnotationType.Default;
        }

        RectangleF IVisualElement.Frame() { return this.Frame; }

        void IVisualElement.SetFrame(RectangleF value) { this.Frame = value; }

        string IVisualElement.Caption() { return this.Caption; }

        void IVisualElement.SetCaption(string value) { this.Caption = value; }

        Color IVisualElement.Tint() { return this.Tint; }

        void IVisualElement.SetTint(Color value) { this.Tint = value; }

        float IVisualElement.Thickness() { return this.Zoom; }

        void IVisualElement.SetThickness(float value) { this.Zoom = value; }

        IBoxLayout IVisualElement.Layout() { return this.Layout; }

        StyleFlags IVisualElement.Style() { return this.Style; }

        void IVisualElement.SetStyle(StyleFlags value) { this.Style = value; }

        ISourceProvider IVisualElement.Provider() { return this.Provider; }

        void IVisualElement.SetProvider(ISourceProvider value) { this.Provider = value; }

        public void ᜅ(Color value) { this.Tint = value; }

        public void ᜃ(string value) { this.Caption = value; }

        #endregion

        #region ApplyTo Method

        /// <summary>
        /// Draws the annotation into a pdf element
        /// </summary>
        /// <param name="gs">the parent graphical item where to add the element</param>
        public override void ApplyTo(ObjectStreamWriter gs) {
            if(gs == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
            }
            this.Prepare();
            BoundedElement newRectTemplate = this.GetItem("Rect") as BoundedElement;
            if(newRectTemplate != null) {
                RectangleF newRect = newRectTemplate.Bounds;
                newRectTemplate.SetBounds(this.TransformBounds(newRect));
                base.ApplyTo(gs);
                newRectTemplate.SetBounds(newRect);
                return;
            }
            base.ApplyTo(gs);
        }

        #endregion

        #region ApplyDefaults() Method

        /// <summary>
        /// Updates element's content
        /// </summary>
        protected virtual void ApplyDefaults() {
            if(this.Host != null) {
                this.Attach(this.Host);
            }
        }

        #endregion

        #region Attach Method

        /// <summary>
        /// Attaches an element
        /// </summary>
        /// <param name="parent">the parent element where to attach the element</param>
        internal void Attach(IRenderOptions parent) {
            if(parent == null) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
            }
            LayoutContainer os = parent as LayoutContainer;
            if(wrapper == null) {
                wrapper = new Wrapper(this);
            }
            if(os != null && !os.Items().ContainsItem(wrapper)) {
                os.Items().AppendItem(wrapper);
                this.host = parent;
            }
        }

        /// <summary>
        /// Removes an element
        /// </summary>
        internal virtual void Detach() {
            (this.Host as LayoutContainer).Items().RemoveItem(wrapper);
        }

        #endregion

        #region SetMode Method

        /// <summary>
        /// Visible for derived classes
        /// </summary>
        /// <param name="flags"></param>
        protected void SetMode(AnnotationType flags) {
            if(flags == 0) {
                flags = (AnnotationType)1;
            }
            ViewerPreference t = new ViewerPreference(ConversionHelper.EnumToString(flags));
            this.Put("Subtype", t);
        }
        #endregion

        #region Rect Method

        /// <summary>
        /// Visible for derived classes
        /// </summary>
        /// <param name="rect"></param>
        protected void AddRectNode(RectangleF rect) {
            BoundedElement rtemp = new BoundedElement(rect);
            this.Put("Rect", rtemp);
        }

        #endregion

        protected void HasName(string s) {
            TextString o = new TextString(s);
            this.Put("Contents", o);
        }

        #region Element Method

        /// <summary>
        /// Adds a PdfObject to the dictionary
        /// </summary>
        /// <param name="el">the element to add</param>
        protected void AddContent(IPlacement el) {
            if(!(el is IStreamState)) {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 9));
            }
            this.Add("Dest", el as IStreamState);
        }

        #endregion

        #region AddStyleNode() Method

        /// <summary>
        /// Adds the ExtGState element 
        /// </summary>
        protected void AddStyleNode() {
            ViewerPreference value = new ViewerPreference("Annot");
            this.Add("Type", (IStreamState)value);
        }

        #endregion

        #region Initialize() Method

        /// <summary>
        /// Sets the initial values; called from the constructor
        /// </summary>
        private void Initialize() {
            this.AddStyleNode();
            this.tint = Color.Empty;
            this.zoom = 0;
            this.ApplyDefaults();
        }

        #endregion

        #region WriteEntries Method

        /// <summary>
        /// This method sets the element primitives
        /// </summary>
        private void WriteEntries() {
            this.ApplyDefaults();
            Color color = this.Tint;
            if(!color.IsEmpty && !this.ContainsName("C")) {
                ElementList fromAlgorithm = new ElementList(ConversionHelper.FromColor(this.Tint));
                this.Put("C", fromAlgorithm);
            }
            if(!this.ContainsName("Border")) {
                PdfNumber bs = new PdfNumber(0L);
                ElementList arrType = new ElementList();
                arrType.AppendItem(bs);
                arrType.AppendItem(bs);
                arrType.AppendItem(new NumericElement(this.Zoom));
                this.Add("Border", (IStreamState)arrType);
            }
            if(!this.ContainsName("Subtype")) {
                this.SetMode(this.Parent());
            }
        }

        #endregion

        #region WriteAppearance() Method

        /// <summary>
        /// Writes the border, the flags and the appearance entries
        /// </summary>
        private void WriteAppearance() {
            if(this.layout != null) {
                this.Add("AP", (IStreamState)this.layout);
            }
            if(document.ZoomMode() == ZoomMode2.Option1) {
                this.style |= StyleFlags.Option3;
            }
            if(this.style != 0) {
                this.WriteFlags();
            }
            WriteProvider();
        }

        #endregion

        #region WriteProvider() Method

        /// <summary>
        /// Writes the appearance entry
        /// </summary>
        private void WriteProvider() {
            if(provider != null) {
                ViewerPreference byte8 = this.CreateName("A");
                this.Add(byte8, (IStreamState)provider);
            }
        }

        #endregion

        #region Virtual Prepare() Method

        /// <summary>
        /// Writes the element entries before drawing
        /// </summary>
        protected virtual void Prepare() {
            this.WriteEntries();
            this.WriteAppearance();
        }

        #endregion

        /// <summary>
        /// Translates a rectangle from cartesian coordinates
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        internal RectangleF TransformBounds(RectangleF rect) {
            ContentStreamWriter writer = this.host.Metadata() as ContentStreamWriter;
            writer.MoveToNextLine(ref rect);
            PointF newLocation = writer.ResolvePoint(rect.X, rect.Y);
            rect.Location = newLocation;
            return rect;
        }

        #region Flags

        private void WriteFlags() {
            PdfNumber er = new PdfNumber((long)this.style);
            this.Put("F", er);
        }
        #endregion
    }
}
