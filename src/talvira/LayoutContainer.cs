/*
 * Represents one PDF page as a dictionary. It tracks the page's full size, its margins and four
 * optional edge blocks, and works out the usable content area from them. Size changes pass through
 * set_BoundsSize, ApplyDimensions and Mode, and each margin, block or flag change ends in
 * ComputeContentSize, which refreshes Frame. Before output, ApplyTo and CreateCopy run Arrange,
 * which lays out the document template's elements around the page's own content buffer.
 * WriteEntries and WriteItems then add any missing MediaBox, Resources, Parent and Annots keys,
 * and RenderContent later writes each Contents item through the stream writer.
 */
using System;
namespace talvira {
    internal class LayoutContainer : ElementDictionary, IRenderOptions, IPlaceableElement, IScopedResource, System.IDisposable {
        /// <summary>
        /// When true, the four visibility getters report true no matter what their fields hold.
        /// This drops every edge block from the content size, from DrawBlocks and from
        /// ShouldLayout. Setting it does not call ComputeContentSize, so Frame keeps its old value
        /// until another setter recomputes it.
        /// </summary>
        public bool Frozen;
        public bool Splittable;
        /// <summary>
        /// Usable content area: the full page size minus the margins and the visible edge-block
        /// extents, as computed by ComputeContentSize.
        /// </summary>
        protected System.Drawing.SizeF Frame;
        protected ToggleState LayoutMode;
        /// <summary>
        /// Full page bounds. ComputeContentSize and ComputeSizeLimits read it, so it must be set,
        /// which InitializeOptions does through set_BoundsSize, before either one runs.
        /// </summary>
        protected BoundedElement Dimensions;
        protected IStreamState Parent;
        private bool collapsed;
        private bool locked;
        private bool readOnly;
        private bool cached;
        private ElementLayout leftBlock;
        private ElementLayout rightBlock;
        private ElementLayout topBlock;
        private ElementLayout bottomBlock;
        private ElementList items;
        private OutlineNode offset;
        private IPdfGraphics graphics;
        private ContentBuffer section;
        /// <summary>
        /// Set once Arrange has built Contents, so later ApplyTo or CreateCopy calls do not insert
        /// template content a second time; Dispose clears it.
        /// </summary>
        private bool arranged;
        /// <summary>
        /// Makes EnsureSectionLayout insert its rectangle command into the section only once.
        /// </summary>
        private bool clipped;
        private bool disposed;
        private Document2 document;
        private LayoutContainer parentContainer;

        /// <summary>
        /// Starts as a zero margin set, so ComputeContentSize has values to read before the
        /// constructor applies the caller's margins.
        /// </summary>
        private Vector4 options = Vector4.Zero();
        public System.Single ContentHeight() {
            return Frame.Height;
        }
        public System.Single ContentWidth() {
            return Frame.Width;
        }
        public System.Single GetClientWidth() { return ContentWidth(); }
        public System.Single GetPageWidth() { return ContentWidth(); }
        public IPdfGraphics GetGraphics() { return Metadata(); }
        public System.Drawing.SizeF Size2() {
            return Frame;
        }
        public System.Drawing.SizeF Size() {
            return Dimensions.Size;
        }
        /// <summary>
        /// Returns early when the size is unchanged. Otherwise it replaces Dimensions, recomputes
        /// Frame, then lets ApplyDimensions pick the orientation. If the orientation changes, Mode
        /// reshapes Dimensions and recomputes Frame again.
        /// </summary>
        public void set_BoundsSize(System.Drawing.SizeF A_0) {
            if (Dimensions != null && Dimensions.Size == A_0) {
                return ;
            }
            Dimensions =  new BoundedElement(A_0);
            ComputeContentSize();
            ApplyDimensions(Dimensions);
        }
        public System.Boolean IsFrozen() {
            return Frozen;
        }
        public void IsFrozen(System.Boolean A_0) {
            Frozen = A_0;
        }
        public LayoutContainer ParentContainer() {
            return parentContainer;
        }
        public void ParentContainer(LayoutContainer A_0) {
            parentContainer = A_0;
        }
        /// <summary>
        /// Each of these four flags hides one edge block: collapsed hides the left block, locked
        /// the right, readOnly the top and cached the bottom. A hidden block adds nothing to the
        /// content size and is not drawn.
        /// </summary>
        public virtual System.Boolean IsCollapsed() {
            return Frozen ? true : collapsed;
        }
        public virtual void IsCollapsed(System.Boolean A_0) {
            if (collapsed == A_0) {
                return ;
            }
            collapsed = A_0;
            ComputeContentSize();
        }
        public virtual System.Boolean IsLocked() {
            return Frozen ? true : locked;
        }
        public virtual void IsLocked(System.Boolean A_0) {
            if (locked == A_0) {
                return ;
            }
            locked = A_0;
            ComputeContentSize();
        }
        public virtual System.Boolean IsReadOnly() {
            return Frozen ? true : readOnly;
        }
        public virtual void IsReadOnly(System.Boolean A_0) {
            if (readOnly == A_0) {
                return ;
            }
            readOnly = A_0;
            ComputeContentSize();
        }
        public virtual System.Boolean IsCached() {
            return Frozen ? true : cached;
        }
        public virtual void IsCached(System.Boolean A_0) {
            if (cached == A_0) {
                return ;
            }
            cached = A_0;
            ComputeContentSize();
        }
        /// <summary>
        /// Falls back to the template's default when no block is set on this page, so LeftHeight
        /// still reserves room for a template-wide left block.
        /// </summary>
        public virtual ElementLayout LeftBlock() {
            if (leftBlock != null) {
                return leftBlock;
            }
            return Document().Template().DefaultLeft();
        }
        /// <summary>
        /// Moves this page from the old block's Children to the new block's, tags the new block as
        /// Level1 (left), and takes it out of the template's element list. That keeps
        /// TryLayoutSection from drawing it a second time as a template element; DrawBlocks draws
        /// it instead.
        /// </summary>
        public virtual void LeftBlock(ElementLayout A_0) {
            if (leftBlock == A_0) {
                return ;
            }
            if (leftBlock != null) {
                leftBlock.Children.Remove(this);
            }
            leftBlock = A_0;
            if (leftBlock != null) {
                leftBlock.Children.Add(this);
                leftBlock.SetMode(ElementLevel.Level1);
                if (Document().Template().Elements().Contains(leftBlock)) {
                    Document().Template().Elements().Remove(leftBlock);
                }
            }
            ComputeContentSize();
        }
        public virtual ElementLayout RightBlock() {
            if (rightBlock != null) {
                return rightBlock;
            }
            return Document().Template().DefaultRight();
        }
        /// <summary>
        /// Same detach, attach and untemplate steps as LeftBlock, tagging the block Level2, the
        /// level that ShouldLayout pairs with the right side.
        /// </summary>
        public virtual void RightBlock(ElementLayout A_0) {
            if (rightBlock == A_0) {
                return ;
            }
            if (rightBlock != null) {
                rightBlock.Children.Remove(this);
            }
            rightBlock = A_0;
            if (rightBlock != null) {
                rightBlock.Children.Add(this);
                rightBlock.SetMode(ElementLevel.Level2);
                if (Document().Template().Elements().Contains(rightBlock)) {
                    Document().Template().Elements().Remove(rightBlock);
                }
            }
            ComputeContentSize();
        }
        public virtual ElementLayout TopBlock() {
            if (topBlock != null) {
                return topBlock;
            }
            return Document().Template().DefaultTop();
        }
        /// <summary>
        /// Same steps as LeftBlock, tagging the block Level3, the level tied to the top side and
        /// the readOnly flag.
        /// </summary>
        public virtual void TopBlock(ElementLayout A_0) {
            if (topBlock == A_0) {
                return ;
            }
            if (topBlock != null) {
                topBlock.Children.Remove(this);
            }
            topBlock = A_0;
            if (topBlock != null) {
                topBlock.Children.Add(this);
                topBlock.SetMode(ElementLevel.Level3);
                if (Document().Template().Elements().Contains(topBlock)) {
                    Document().Template().Elements().Remove(topBlock);
                }
            }
            ComputeContentSize();
        }
        public virtual ElementLayout BottomBlock() {
            if (bottomBlock != null) {
                return bottomBlock;
            }
            return Document().Template().DefaultBottom();
        }
        /// <summary>
        /// Same steps as LeftBlock, tagging the block Level4, the level tied to the bottom side and
        /// the cached flag.
        /// </summary>
        public virtual void BottomBlock(ElementLayout A_0) {
            if (bottomBlock == A_0) {
                return ;
            }
            if (bottomBlock != null) {
                bottomBlock.Children.Remove(this);
            }
            bottomBlock = A_0;
            if (bottomBlock != null) {
                bottomBlock.Children.Add(this);
                bottomBlock.SetMode(ElementLevel.Level4);
                if (Document().Template().Elements().Contains(bottomBlock)) {
                    Document().Template().Elements().Remove(bottomBlock);
                }
            }
            ComputeContentSize();
        }
        public ToggleState Mode() {
            return LayoutMode;
        }
        /// <summary>
        /// Only a real change reshapes the page. ComputeSizeLimits then swaps width and height to
        /// match the new orientation and recomputes Frame.
        /// </summary>
        public void Mode(ToggleState A_0) {
            if (LayoutMode == A_0) {
                return ;
            }
            LayoutMode = A_0;
            ComputeSizeLimits(A_0);
        }
        /// <summary>
        /// Created lazily. Once a list exists, WriteItems publishes it as the Annots entry.
        /// </summary>
        public ElementList Items() {
            if (items == null) {
                items = new ElementList();
            }
            return items;
        }
        public void Items(ElementList A_0) {
            if (items == A_0) {
                return ;
            }
            items = A_0;
        }
        public Vector4 Options2() {
            return options;
        }
        /// <summary>
        /// The early return skips the rest when the two values compare equal under
        /// Vector4.AreNotEqual. The handler is detached from the outgoing margins before they are
        /// replaced, and Frame is then recomputed with the new margin values.
        /// </summary>
        public void Options(Vector4 A_0) {
            if (!Vector4.AreNotEqual(options, A_0)) {
                return ;
            }
            options.Changed -= new System.EventHandler(OnOptionsChanged);
            options = A_0;
            ComputeContentSize();
        }
        public Vector4 Outline() {
            return Options2();
        }
        public virtual OutlineNode Offset() {
            return offset;
        }
        /// <summary>
        /// Null is rejected. The node is stored and also written straight into the Resources entry,
        /// so WriteEntries later finds Resources already present and leaves it alone.
        /// </summary>
        public virtual void Style(OutlineNode A_0) {
            if (A_0 == null) {
                throw  new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 12));
            }
            if ((object)offset == A_0) {
                return ;
            }
            offset = A_0;
            SetObject("Resources", offset);
        }
        /// <summary>
        /// The graphics writer is built once, on first use, and is bound to this page and its
        /// document.
        /// </summary>
        public virtual IPdfGraphics Metadata() {
            if (graphics == null) {
                graphics = new ContentStreamWriter(Document(), this);
            }
            return graphics;
        }
        public ContentBuffer Section() {
            if (section == null) {
                section = CreateBuffer();
            }
            return section;
        }
        /// <summary>
        /// Each edge offset is a margin plus one block extent. Left pairs X with TopWidth, Top
        /// pairs W with LeftHeight, Right pairs Y with BottomWidth and Bottom pairs Z with
        /// RightHeight, matching what ComputeContentSize subtracts on the same axis.
        /// </summary>
        public System.Single Left() {
            return Options2().X + TopWidth();
        }
        public System.Single Top() {
            return Options2().W + LeftHeight();
        }
        public System.Single Right() {
            return Options2().Y + BottomWidth();
        }
        public System.Single Bottom() {
            return Options2().Z + RightHeight();
        }
        public ElementCollection2 Anchor() {
            return Section().GetChildren();
        }
        /// <summary>
        /// Returns zero when the block is hidden by its flag or no block exists, including no
        /// template default. These four helpers feed both the content size and the edge offsets.
        /// </summary>
        internal System.Single LeftHeight() {
            if (IsCollapsed() == false && LeftBlock() != null) {
                return LeftBlock().GetSize().Height;
            }
            return 0f;
        }
        internal System.Single RightHeight() {
            if (IsLocked() == false && RightBlock() != null) {
                return RightBlock().GetSize().Height;
            }
            return 0f;
        }
        internal System.Single TopWidth() {
            if (IsReadOnly() == false && TopBlock() != null) {
                return TopBlock().GetSize().Width;
            }
            return 0f;
        }
        internal System.Single BottomWidth() {
            if (IsCached() == false && BottomBlock() != null) {
                return BottomBlock().GetSize().Width;
            }
            return 0f;
        }
        public Document2 Document() {
            return document;
        }
        public void Document(Document2 A_0) {
            if (A_0 == null) {
                throw  new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
            }
            document = A_0;
        }
        public bool get_IsDisposed() {
            return disposed;
        }
        bool IScopedResource.IsDisposed {
            get { return get_IsDisposed(); }
        }
        System.Drawing.SizeF IRenderOptions.BoundsSize {
            set { set_BoundsSize(value); }
        }
        /// <summary>
        /// Reads the Rotate entry and falls back to Rotate0 when the entry is missing or is not a
        /// PdfNumber.
        /// </summary>
        public PageRotation IntegerValue() {
            PageRotation rotation = PageRotation.Rotate0;
            PdfNumber number = GetEntry("Rotate") as PdfNumber;
            if (number != null)
            {
                rotation = (PageRotation)(int)number.Value();
            }
            return rotation;
        }
        public void IntegerValue(PageRotation A_0) {
            SetObject("Rotate", new PdfNumber((long)A_0));
        }
        /// <summary>
        /// The caller's margins are applied only after InitializeOptions has set the default A4
        /// size, because applying them recomputes Frame from Dimensions.
        /// </summary>
        public LayoutContainer(Document2 A_0, NodeCollection A_1, Vector4 A_2) {
            if (A_0 == null) {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 12));
            }
            if (A_1 == null) {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 12));
            }
            document = A_0;
            Parent = A_1;
            InitializeOptions(A_2);
        }
        public LayoutContainer(Document2 A_0, NodeCollection A_1, System.Drawing.SizeF A_2, Vector4 A_3) : this(A_0, A_1, A_3) {
            // An empty size keeps the A4 default from InitializeOptions.
            if (A_2.IsEmpty == false) {
                set_BoundsSize(A_2);
            }
        }
        public LayoutContainer(Document2 A_0, NodeCollection A_1, System.Drawing.SizeF A_2, ToggleState A_3, Vector4 A_4) : this(A_0, A_1, A_2, A_4) {
            Mode(A_3);
        }
        /// <summary>
        /// Used by CreateCopy to build a page from an existing dictionary. It skips
        /// InitializeOptions, so the caller must set size, margins and handlers itself.
        /// </summary>
        protected LayoutContainer(Document2 A_0, ElementDictionary A_1) : base(A_1) {
            if (A_1 == null) {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
            }
            document = A_0;
        }
        /// <summary>
        /// A second call returns at once. Only the outline node and the section buffer are disposed
        /// here. The blocks, items and graphics writer are only dropped, and the margin handler is
        /// detached before the margins are released.
        /// </summary>
        public override void Dispose() {
            if (disposed) {
                return ;
            }
            base.Dispose();
            if (leftBlock != null) {
                leftBlock = null;
            }
            if (rightBlock != null) {
                rightBlock = null;
            }
            if (topBlock != null) {
                topBlock = null;
            }
            if (bottomBlock != null) {
                bottomBlock = null;
            }
            if (items != null) {
                items = null;
            }
            if (offset != null) {
                offset.Dispose();
                offset = null;
            }
            if (graphics != null) {
                graphics = null;
            }
            if (section != null) {
                section.Dispose();
                section = null;
            }
            if (Vector4.AreNotEqual(options, null)) {
                options.Changed -= new System.EventHandler(OnOptionsChanged);
                options = null;
            }
            arranged = false;
            disposed = true;
        }
        /// <summary>
        /// AppendPage gives this page's index. With true, a new page is inserted right after it
        /// with the same size, orientation and margins. Otherwise the next existing page is
        /// returned, or a new page is appended when this one is last.
        /// </summary>
        public IPlaceableElement WithVisibility(System.Boolean A_0) {
            IPageCollection pages = Document().Pages();
            int index = pages.AppendPage(this);
            if (A_0) {
                return Document().AddPage(index + 1, Size(), Mode(), Options2()) as IPlaceableElement;
            }
            if (index != pages.Count - 1) {
                return pages.GetPageAt(index + 1) as IPlaceableElement;
            }
            return Document().AddPage(Size(), Mode(), Options2()) as IPlaceableElement;
        }
        public virtual IBoundedElement CreateDrawable() {
            throw  new System.NotSupportedException(EvoPdf.ViewerPreferences.DecryptString("", 1));
        }
        /// <summary>
        /// Finishes this page first: the template is materialized, Contents is arranged and the
        /// missing entries are written. The copy then reuses this dictionary and takes its own
        /// outline node, a buffer built from the section's data, and cloned margins.
        /// RegisterHandlers is called explicitly because the protected constructor skips it.
        /// </summary>
        internal LayoutContainer CreateCopy(Document2 A_0, NodeCollection A_1) {
            Document().lo().Materialize(this);
            Arrange(true);
            WriteEntries();
            WriteItems();
            LayoutContainer copy = new LayoutContainer(A_0, this) {Dimensions = Dimensions, Frame = Frame, LayoutMode = LayoutMode};
            copy.SetParent(A_1);
            copy.Style(new OutlineNode(Offset()));
            copy.section = new ContentBuffer(Section(), Section().GetData());
            copy.Options(Options2().Clone() as Vector4);
            copy.RegisterHandlers();
            return copy;
        }
        /// <summary>
        /// Contents, the box entries and Annots must be complete before the base class serializes
        /// the dictionary, hence this order.
        /// </summary>
        public override void ApplyTo(ObjectStreamWriter A_0) {
            if (A_0 == null) {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
            }
            Arrange(true);
            WriteEntries();
            WriteItems();
            base.ApplyTo(A_0);
        }
        internal void Paint(ObjectStreamWriter A_0) {
            RenderContent(A_0);
        }
        private void OnTemplateChanged(System.Object A_0, System.EventArgs A_1) {
            ComputeContentSize();
        }
        private void OnOptionsChanged(System.Object A_0, System.EventArgs A_1) {
            ComputeContentSize();
        }
        private void SetParent(IStreamState A_0) {
            Parent = A_0;
            base.Put("Parent", new Wrapper(A_0));
        }
        /// <summary>
        /// Template elements with the requested hidden flag are drawn into a fresh buffer. That
        /// buffer goes at the front of the list for the true pass and at the end for the false
        /// pass. Nothing is added when the template has no elements or nothing was drawn.
        /// </summary>
        protected void LayoutList(ElementList A_0, System.Boolean A_1, System.Boolean A_2) {
            if (A_0 == null) {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
            }
            ElementCollection elements = Document().Template().Elements();
            if (elements == null || elements.Count <= 0) {
                return ;
            }
            ContentBuffer buffer = CreateBuffer();
            if (this.TryLayoutSection(A_1, buffer, A_2) == false) {
                return ;
            }
            Wrapper wrapper = this.WrapBuffer(buffer);
            A_0.InsertItemAt(A_1 ? 0 : A_0.Count, wrapper);
        }
        /// <summary>
        /// Points this.section at the given buffer so that everything an element draws through
        /// Section() lands there. The finally block restores the previous section even if drawing
        /// throws. Calling Section() first also creates the page's own buffer if it did not exist
        /// yet.
        /// </summary>
        protected bool TryLayoutSection(System.Boolean A_0, ContentBuffer A_1, System.Boolean A_2) {
            if (A_1 == null) {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
            }
            ElementCollection elements = Document().Template().Elements();
            System.Boolean drawn = false;
            ContentBuffer previous = null;
            try {
                previous = this.Section();
                this.section = A_1;
                int index = 0;
                int count = elements.Count;
                while (index < count) {
                    ElementLayout element = elements.GetAt(index);
                    index++;
                    if (this.ShouldLayout(element, A_0) == false) {
                        continue;
                    }
                    // Each candidate raises a Changed event carrying a Slot2. If a handler leaves
                    // the slot enabled, that element is skipped for this page.
                    int pageIndex = Document().Pages().AppendPage(this);
                    if (pageIndex >= 0) {
                        Slot2 slot = new Slot2(pageIndex, element);
                        element.RaiseChanged(slot);
                        if (slot.Enabled()) {
                            continue;
                        }
                    }
                    element.DrawElement(this, A_2);
                    this.AddLinks(element);
                    drawn = true;
                }
            }
            finally {
                section = previous;
            }
            return drawn;
        }
        /// <summary>
        /// Turns each named rectangle on the element's canvas into a document named area, shifted
        /// by where the element sits on this page. For example, an element placed at (50,700) with
        /// an area at (10,5) and size 100×20 registers a rectangle at (60,705) with size 100×20.
        /// </summary>
        private void AddLinks(ElementLayout A_0) {
            BoxElement box =  A_0.GetCanvas() as BoxElement;
            if (box == null) {
                return ;
            }
            foreach (NamedRect area in box.GetChildren2()) {
                System.Drawing.RectangleF bounds =  new System.Drawing.RectangleF( new System.Drawing.PointF(A_0.GetLayoutBounds(this).Location.X + area.Bounds.X, A_0.GetLayoutBounds(this).Location.Y + area.Bounds.Y), new System.Drawing.SizeF(area.Bounds.Width, area.Bounds.Height));
                this.document.AddNamedArea(this, bounds, area.Name);
            }
        }
        /// <summary>
        /// Example: a 600×800 page with margins X=10, Y=20, W=30, Z=40 and no visible blocks gives
        /// 600−10−20 = 570 wide and 800−30−40 = 730 high. Visible top and bottom blocks also take
        /// their widths off the width, and visible left and right blocks take their heights off the
        /// height.
        /// </summary>
        public void ComputeContentSize() {
            float width = Size().Width - Options2().X - Options2().Y - TopWidth() - BottomWidth();
            float height = Size().Height - Options2().W - Options2().Z - LeftHeight() - RightHeight();
            Frame =  new System.Drawing.SizeF(width, height);
        }
        /// <summary>
        /// Off lays the page out short side × long side and any other state long × short. For
        /// example, a 500×300 size set to Off becomes 300×500.
        /// </summary>
        protected void ComputeSizeLimits(ToggleState A_0) {
            System.Drawing.SizeF size = Size();
            float shortSide = System.Math.Min(size.Width, size.Height);
            float longSide = System.Math.Max(size.Width, size.Height);
            if (A_0 == ToggleState.Off) {
                SetPageSize(new System.Drawing.SizeF(shortSide, longSide));
            }
            else {
                SetPageSize(new System.Drawing.SizeF(longSide, shortSide));
            }
            ComputeContentSize();
        }
        /// <summary>
        /// A page narrower than it is tall selects Off and any other page selects On, so a square
        /// 400×400 page counts as On.
        /// </summary>
        protected void ApplyDimensions(BoundedElement A_0) {
            if (A_0 == null) {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));
            }
            bool portrait = A_0.Width < A_0.Height;
            Mode(portrait ? ToggleState.Off : ToggleState.On);
        }
        private ContentBuffer CreateBuffer() {
            return new ContentBuffer();
        }
        /// <summary>
        /// Resulting Contents order: template elements whose hidden flag is true, then any existing
        /// content (wrapped in a PDF q/Q graphics-state save and restore when Splittable), then the
        /// page's own section, then template elements whose hidden flag is false. The explicit edge
        /// blocks are drawn into the section only after Contents is stored.
        /// </summary>
        internal void Arrange(System.Boolean A_0) {
            if (arranged) {
                return ;
            }
            ElementList list = this.MarkModified();
            if (Splittable && list != null && list.Count > 0) {
                ContentBuffer first = new ContentBuffer();
                first.WriteText("q\n");
                Wrapper firstWrapper = this.WrapBuffer(first);
                list.InsertItemAt(0, firstWrapper);
                ContentBuffer last = new ContentBuffer();
                last.WriteText("\nQ\n");
                Wrapper lastWrapper = this.WrapBuffer(last);
                list.AppendItem(lastWrapper);
            }
            if (list == null) {
                list = new ElementList();
            }
            this.LayoutList(list, true, A_0);
            Wrapper body = this.WrapBuffer(Section());
            list.AppendItem(body);
            this.LayoutList(list, false, A_0);
            base.Put("Contents", list);
            this.DrawBlocks();
            this.arranged = true;
        }
        private void RegisterHandlers() {
            Document().Template().AddChanged(new System.EventHandler(OnTemplateChanged));
            Options2().Changed += new System.EventHandler(OnOptionsChanged);
        }
        /// <summary>
        /// Runs only when the section holds bytes or child commands, and only once. It adds a
        /// rectangle command at the front of the section that spans the page inside the margins.
        /// For example, a 600×800 page with X=10, Y=20, Z=30, W=40 gives the rectangle (10, 30,
        /// 570, 730).
        /// </summary>
        protected virtual void EnsureSectionLayout() {
            if (Section().GetLength() <= 0L && Section().GetChildren().Count <= 0) {
                return ;
            }
            if (clipped) {
                return ;
            }
            clipped = true;
            float left = Options2().X;
            float top = Options2().Z;
            float width = Size().Width - Options2().X - Options2().Y;
            float height = Size().Height - Options2().Z - Options2().W;
            ElementWrapper clip = (Metadata() as ContentStreamWriter).CreateRectangleCommand(left, top, width, height);
            Section().GetChildren().InsertItem(0, clip);
        }
        /// <summary>
        /// Draws only the blocks set on this page, not the template defaults, and skips any side
        /// whose flag hides it. Named areas are registered for each block that is drawn.
        /// </summary>
        private void DrawBlocks() {
            if (IsCollapsed() == false && leftBlock != null) {
                leftBlock.DrawElement(this, true);
                this.AddLinks(leftBlock);
            }
            if (IsLocked() == false && rightBlock != null) {
                rightBlock.DrawElement(this, true);
                this.AddLinks(rightBlock);
            }
            if (IsReadOnly() == false && topBlock != null) {
                topBlock.DrawElement(this, true);
                this.AddLinks(topBlock);
            }
            if (IsCached() == false && bottomBlock != null) {
                bottomBlock.DrawElement(this, true);
                this.AddLinks(bottomBlock);
            }
        }
        private void SetPageSize(System.Drawing.SizeF A_0) {
            Dimensions.SetWidth(A_0.Width);
            Dimensions.SetHeight(A_0.Height);
        }
        private void InitializeOptions(Vector4 A_0) {
            LayoutMode = ToggleState.Off;
            offset = new OutlineNode();
            set_BoundsSize(PageSizes.A4);
            if (!ContainsName("Type")) {
                ViewerPreference name = CreateName("Page");
                Add("Type", name);
            }
            if (Vector4.AreNotEqual(A_0, null)) {
                Options(A_0.Clone() as Vector4);
            }
            this.RegisterHandlers();
        }
        /// <summary>
        /// Annots is set to the items list when the key is missing or still holds a Wrapper.
        /// UserUnit is written only when the document's settings value is positive.
        /// </summary>
        private void WriteItems() {
            if (items != null) {
                if (!ContainsName("Annots") || GetEntry("Annots") is Wrapper) {
                    ViewerPreference name = CreateName("Annots");
                    base.SetEntry(name, items);
                }
            }
            if (Document().Settings().Value() > 0) {
                Add("UserUnit", new PdfNumber((long)Document().Settings().Value()));
            }
        }
        /// <summary>
        /// Each key is added only when missing, so repeated calls leave existing values alone.
        /// TrimBox uses the same bounds as MediaBox and is added only for the FitPage zoom mode.
        /// </summary>
        private void WriteEntries() {
            if (!ContainsName("MediaBox")) {
                if (Dimensions == null) {
                    Dimensions =  new BoundedElement(PageSizes.A4);
                }
                Add(CreateName("MediaBox"), Dimensions);
            }
            if (document.ZoomMode() == ZoomMode2.FitPage && !ContainsName("TrimBox")) {
                Add(CreateName("TrimBox"), Dimensions);
            }
            if (!ContainsName("Resources")) {
                Add(CreateName("Resources"), Offset());
            }
            if (!ContainsName("Parent") && Parent != null) {
                Add(CreateName("Parent"), new Wrapper(Parent));
            }
            EnsureSectionLayout();
        }
        /// <summary>
        /// Contents may be a single object rather than a list. In that case it is rendered
        /// directly, and a null entry is ignored by RenderElement.
        /// </summary>
        private void RenderContent(ObjectStreamWriter A_0) {
            if (A_0 == null) {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 15));
            }
            IStreamState content = GetEntry("Contents");
            ElementList list = content as ElementList;
            if (list == null) {
                this.RenderElement(content, A_0);
                return ;
            }
            for (int index = 0; index < list.Count; index++) {
                IStreamState item = list.GetItemAt(index);
                this.RenderElement(item, A_0);
            }
        }
        /// <summary>
        /// Wrappers are unwrapped before writing. When the root writer asks for disposal after
        /// writing, the written object is disposed if it is an IScopedResource, so it cannot be
        /// rendered again afterwards.
        /// </summary>
        protected virtual void RenderElement(IStreamState A_0, ObjectStreamWriter A_1) {
            if (A_1 == null) {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
            }
            if (A_0 == null) {
                return ;
            }
            if (A_0 is Wrapper) {
                A_0 = (A_0 as Wrapper).GetTarget();
            }
            A_1.Root().Writer().WriteObject(A_0, A_1);
            if (A_1.Root().DisposeAfterWrite() == false) {
                return ;
            }
            IScopedResource resource =  A_0 as IScopedResource;
            if (resource != null) {
                resource.Dispose();
            }
        }
        protected ElementList MarkModified() {
            return GetEntry("Contents") as ElementList;
        }
        /// <summary>
        /// Elements pass only if they render on this page and their hidden flag matches the current
        /// pass. An edge-level element is laid out only when its side is visible and no explicit
        /// block is set there, so an explicit block takes the place of the template one. Elements
        /// with any other level always pass.
        /// </summary>
        private bool ShouldLayout(ElementLayout A_0, System.Boolean A_1) {
            if (A_0 == null) {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
            }
            if (A_0.ShouldRender(this) == false) {
                return false;
            }
            if (A_0.GetHidden() != A_1) {
                return false;
            }
            switch (A_0.GetMode()) {
                case ElementLevel.Level1: {
                    return IsCollapsed() == false && this.leftBlock == null;
                }
                case ElementLevel.Level2: {
                    return IsLocked() == false && this.rightBlock == null;
                }
                case ElementLevel.Level3: {
                    return IsReadOnly() == false && this.topBlock == null;
                }
                case ElementLevel.Level4: {
                    return IsCached() == false && this.bottomBlock == null;
                }
                default: {
                    return true;
                }
            }
        }
        private Wrapper WrapBuffer(ContentBuffer A_0) {
            if (A_0 == null) {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
            }
            Wrapper wrapper = new Wrapper(A_0);
            wrapper.Enabled = true;
            return wrapper;
        }
    }
}
