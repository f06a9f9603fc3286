/*
 * Keeps the ordered pages of a document on top of the SourceCollection storage and keeps related
 * document state in step as pages come and go. Add and InsertPage do not store a page from another
 * document directly. They build a frozen copy owned by this document, link it to the original
 * through ParentContainer, and hand the pair to Source().mb().ᜎ. RemovePage follows that parent
 * chain to drop outline entries anchored at the page or at any page it was copied from, and it
 * promotes their children. Add, InsertPage and RemovePage first run CommitPendingChanges, and a
 * handler passed to document.lm calls Arrange(true) on every page.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace talvira
{
    [Serializable]
    [DefaultMember("Item")]
    internal class PageCollection3 : SourceCollection, IPageCollection, ICollection, IEnumerable
    {
        protected NodeCollection OwnerLayer;

        /// <summary>
        /// InitializeOwnerLayer is virtual, so a subclass override runs here, before that
        /// subclass's own constructor body.
        /// </summary>
        public PageCollection3(Document2 document) : base(document)
        {
            InitializeOwnerLayer();
            document.lm(new ContentEventHandler(this.OnDocumentChanged));
        }

        [SpecialName]
        public virtual IRenderOptions GetPageAt(int index)
        {
            // Only an empty collection triggers Source().ᜨ(), and it is called again on every
            // access while Count stays 0.
            if (Count == 0)
            {
                this.Source().ᜨ();
            }
            return (IRenderOptions)(object)this.ᜎ(index);
        }

        [SpecialName]
        public virtual void SetPageAt(int index, IRenderOptions page)
        {
            // Stores the page through base.ᜎ as given. Unlike Add and InsertPage there is no
            // CommitPendingChanges and no copy of a foreign page, and a page that isn't an
            // IStreamState arrives as null.
            base.ᜎ(index, page as IStreamState);
        }

        [SpecialName]
        internal virtual NodeCollection GetOwnerLayer()
        {
            return OwnerLayer;
        }

        public int Add(IRenderOptions page)
        {
            if (page == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
            }
            // A page already in the collection is not added again; the caller gets AppendPage's
            // result for it.
            if (Contains(page))
            {
                return AppendPage(page);
            }
            CommitPendingChanges();
            GetOwnerLayer();
            LayoutContainer container = page as LayoutContainer;
            // This is a reference comparison: a page built against a different document is
            // replaced by a copy owned by this one.
            if ((object)this.Source() != (object)page.Document())
            {
                // The copy is created in this document under OwnerLayer, frozen, sized with
                // ComputeContentSize and given the original as ParentContainer. The original/copy
                // pair then goes to Source().mb().ᜎ. RemoveOutlineEntries later follows the
                // ParentContainer link to find entries anchored at the original.
                container = (page as LayoutContainer).CreateCopy(this.Source(), GetOwnerLayer());
                container.IsFrozen(true);
                container.ComputeContentSize();
                container.ParentContainer(page as LayoutContainer);
                this.Source().mb().ᜎ(page as IStreamState, (IStreamState)container);
            }
            base.AddItem((IStreamState)container);
            // Returns AppendPage's result for the stored object, which is the copy when one was
            // made, not the page the caller passed.
            return AppendPage(container);
        }

        public void InsertPage(int index, IRenderOptions page)
        {
            if (page == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
            }
            CommitPendingChanges();
            GetOwnerLayer();
            LayoutContainer container = page as LayoutContainer;
            // Follows the same copy path as Add, but nothing checks Contains first, so a page
            // already present can be inserted a second time.
            if ((object)this.Source() != (object)page.Document())
            {
                container = (page as LayoutContainer).CreateCopy(this.Source(), GetOwnerLayer());
                container.IsFrozen(true);
                container.ComputeContentSize();
                container.ParentContainer(page as LayoutContainer);
                this.Source().mb().ᜎ(page as IStreamState, (IStreamState)container);
            }
            base.InsertItem(index, (IStreamState)container);
        }

        public void RemovePage(IRenderOptions page)
        {
            if (page == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
            }
            CommitPendingChanges();
            GetOwnerLayer();
            // Failures in outline cleanup are swallowed, so the page is removed from the
            // collection either way.
            try
            {
                RemoveOutlineEntries(page as LayoutContainer);
            }
            catch
            {
            }
            base.RemoveItem(page as IStreamState);
        }

        private void RemoveOutlineEntries(LayoutContainer page)
        {
            if (page == null)
            {
                return;
            }
            // Keys are page references: the page itself plus every ancestor reached through
            // ParentContainer. Example: removing copy C whose parent is the original P gives the
            // set {C, P}, so outline entries anchored at either one go.
            Hashtable removed = new Hashtable();
            removed[(object)page] = (object)page;
            LayoutContainer current = page;
            while (current.ParentContainer() != null)
            {
                current = current.ParentContainer();
                removed[(object)current] = (object)current;
            }
            // If Source().lr() is not a NodeList, the cast yields null and the overload below
            // returns at once.
            NodeList outlines = this.Source().lr() as NodeList;
            RemoveOutlineEntries(outlines, removed);
        }

        private void RemoveOutlineEntries(NodeList items, Hashtable removed)
        {
            if (items == null)
            {
                return;
            }
            if (items.Count == 0)
            {
                return;
            }
            int index = 0;
            while (index < items.Count)
            {
                // Entries that aren't PreferenceEntry2, or have no anchor, stay in place and their
                // children are not searched.
                PreferenceEntry2 entry = items.GetNode(index) as PreferenceEntry2;
                if (entry == null || entry.Value == null || entry.Value.Anchor() == null)
                {
                    index++;
                    continue;
                }
                // An entry whose anchor survives stays in the list, and its children are searched
                // recursively for entries to remove.
                if (!removed.Contains((object)entry.Value.Anchor()))
                {
                    index++;
                    RemoveOutlineEntries(entry.Children as NodeList, removed);
                    continue;
                }
                NodeList children = entry.Children as NodeList;
                // The removed entry's children are spliced into its slot and index does not
                // advance, so the loop checks the first promoted child next. Example: [A(anchor P;
                // children B, C), D] with P removed becomes [B, C, D], and B is checked at index
                // 0, so nested entries on removed pages go too.
                items.RemoveItemAt(index);
                if (children == null || children.Count <= 0)
                {
                    continue;
                }
                int insertIndex = index;
                ICursor cursor = children.GetEnumerator();
                try
                {
                    while (cursor.MoveNext())
                    {
                        PreferenceEntry2 child = (PreferenceEntry2)(object)cursor.CurrentItem();
                        items.InsertNode(insertIndex++, child);
                        // Owner is reset for each promoted child because it came from the removed
                        // entry's child list.
                        child.Owner = items.Root();
                    }
                }
                finally
                {
                    // The enumerator is disposed only when it implements IDisposable, as foreach
                    // would do.
                    IDisposable disposable = cursor as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// A null array throws before anything changes. A null element throws from Add after the
        /// earlier elements are already added. Pages already present are not duplicated.
        /// </summary>
        public void AddRange(IRenderOptions[] pages)
        {
            if (pages == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
            }
            int count = pages.Length;
            for (int i = 0; i < count; i++)
            {
                Add(pages[i]);
            }
        }

        /// <summary>
        /// A null page throws instead of returning false.
        /// </summary>
        public bool Contains(IRenderOptions page)
        {
            if (page == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 2));
            }
            return this.ᜏ(page as IStreamState);
        }

        /// <summary>
        /// Returns base.ᜎ's result for the page; Add, IndexOf and GetIndex all route through here.
        /// </summary>
        public int AppendPage(IRenderOptions page)
        {
            if (page == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
            }
            return base.ᜎ(page as IStreamState);
        }

        /// <summary>
        /// Removes through the base directly, without CommitPendingChanges or the outline cleanup
        /// that RemovePage performs.
        /// </summary>
        public virtual void RemoveItem(IRenderOptions page)
        {
            if (page == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
            }
            base.RemoveItem(page as IStreamState);
        }

        public virtual void ReplacePage(int index, IRenderOptions page)
        {
            SetPageAt(index, page);
        }

        /// <summary>
        /// A new page copies the last page's Size and Mode. With no pages it falls through to
        /// CreatePageWithSize with SizeF.Empty, which then uses ToggleState.Off.
        /// </summary>
        public IRenderOptions AppendNewPage(Vector4 options)
        {
            if (Count <= 0)
            {
                return CreatePageWithSize(SizeF.Empty, options);
            }
            IRenderOptions last = GetPageAt(Count - 1);
            return AddPage(last.Size(), last.Mode(), options);
        }

        /// <summary>
        /// The size comes from the caller; the mode is the last page's, or ToggleState.Off when the
        /// collection is empty.
        /// </summary>
        public IRenderOptions CreatePageWithSize(SizeF size, Vector4 options)
        {
            if (Count <= 0)
            {
                return AddPage(size, ToggleState.Off, options);
            }
            IRenderOptions last = GetPageAt(Count - 1);
            return AddPage(size, last.Mode(), options);
        }

        public IRenderOptions AddPage(SizeF size, ToggleState mode, Vector4 options)
        {
            // The page is built against this.Source() and OwnerLayer, then goes through Add; the
            // constructed page is returned.
            IRenderOptions page = new LayoutContainer(this.Source(), GetOwnerLayer(), size, mode, options);
            Add(page);
            return page;
        }

        public IRenderOptions InsertNewPage(int index, SizeF size, ToggleState mode, Vector4 options)
        {
            // Built the same way as AddPage's page, but placed at index through InsertPage.
            IRenderOptions page = new LayoutContainer(this.Source(), GetOwnerLayer(), size, mode, options);
            InsertPage(index, page);
            return page;
        }

        private void CommitPendingChanges()
        {
            // Only a PageCollection2 instance has pending state; for any other instance this
            // returns at once.
            PageCollection2 collection = this as PageCollection2;
            if (collection == null)
            {
                return;
            }
            // LoadPages runs before the dirty check, so pages are loaded even when nothing else
            // happens.
            collection.LoadPages();
            if (!collection.GetDirty())
            {
                return;
            }
            if (collection.Source() == null)
            {
                return;
            }
            if (this.Source() == null)
            {
                return;
            }
            // Source().lo(true) runs only when the collection is dirty and both sources are
            // non-null. The dirty flag is then cleared, so an immediate second call does nothing
            // beyond LoadPages.
            this.Source().lo(true);
            collection.SetDirty(false);
        }

        protected virtual void InitializeOwnerLayer()
        {
            // The layer is built from Source().lz() and passed to Source().lm. Add and InsertPage
            // use it as the owner of copied pages.
            OwnerLayer = new NodeCollection(this, this.Source().lz());
            this.Source().lm((IStreamState)OwnerLayer);
        }

        public IPageEnumerator CreateEnumerator()
        {
            return new ItemCollectionEnumerator(this);
        }

        /// <summary>
        /// Each of these short members passes its arguments unchanged to the named method above.
        /// </summary>
        public IRenderOptions sr(int index) { return GetPageAt(index); }
        public void ss(int index, IRenderOptions page) { SetPageAt(index, page); }
        public IRenderOptions st(Vector4 options) { return AppendNewPage(options); }
        public IRenderOptions su(SizeF size, Vector4 options) { return CreatePageWithSize(size, options); }
        public IRenderOptions sv(SizeF size, ToggleState mode, Vector4 options) { return AddPage(size, mode, options); }
        public IRenderOptions sw(int index, SizeF size, ToggleState mode, Vector4 options) { return InsertNewPage(index, size, mode, options); }
        public void sz(int index, IRenderOptions page) { InsertPage(index, page); }
        public void ta(IRenderOptions page) { RemovePage(page); }
        public void tb(IRenderOptions[] pages) { AddRange(pages); }
        public bool td(IRenderOptions page) { return Contains(page); }
        public int te(IRenderOptions page) { return AppendPage(page); }
        /// <summary>
        /// IndexOf and GetIndex both return AppendPage's result.
        /// </summary>
        public int IndexOf(IRenderOptions page) { return AppendPage(page); }
        public int GetIndex(IRenderOptions page) { return AppendPage(page); }
        public void tf(IRenderOptions page) { RemoveItem(page); }
        public IPageEnumerator tg() { return CreateEnumerator(); }

        private void OnDocumentChanged(object sender, DocumentChangedArgs args)
        {
            // Count is read once before the loop, and every page is cast to LayoutContainer and
            // sent Arrange(true).
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                (GetPageAt(i) as LayoutContainer).Arrange(true);
            }
        }
    }
}
