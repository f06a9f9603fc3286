/*
 * Pages are read lazily. The first Count call walks the /Kids tree once, and each leaf dictionary
 * becomes a frozen Annotation page linked to its source dictionary, so later references resolve to
 * the page. A dirty flag is stored for callers.
 */
using System;
using System.Collections;

namespace talvira
{
	//the pages of a loaded document: read from the page tree of the file when they are first asked for
	internal class PageCollection2 : PageCollection3
	{
		private ElementDictionary source;
		private PdfObjectWriter writer;
		private bool dirty;
		private bool loaded;

		public PageCollection2(Document2 document, PdfObjectWriter writer, ElementDictionary source) : base(document)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			this.writer = writer;
			this.source = source;
		}

		public override int Count
		{
			get
			{
				this.LoadPages();
				return base.Count;
			}
		}

		//the /Pages node of the file
		public new ElementDictionary Source()
		{
			return this.source;
		}

		public bool GetDirty()
		{
			return this.dirty;
		}

		public void SetDirty(bool value)
		{
			this.dirty = value;
		}

		internal void LoadPages()
		{
			if (this.loaded)
			{
				return;
			}
			// The flag is set before the walk, so the tree is walked at most once, even if the
			// walk reaches Count again.
			this.loaded = true;
			if (this.source != null)
			{
				this.LoadKids(this.source, new ArrayList());
			}
		}

		private void LoadKids(ElementDictionary node, ArrayList visited)
		{
			// Visited nodes stop cycles: a kid already seen is skipped rather than read again.
			visited.Add(node);
			ElementList kids = this.writer.Resolve(node.GetItem("Kids")) as ElementList;
			if (kids == null)
			{
				return;
			}
			for (int i = 0; i < kids.Count; i++)
			{
				// Kids that do not resolve to a dictionary are skipped.
				ElementDictionary kid = this.writer.Resolve(kids[i]) as ElementDictionary;
				if (kid == null || visited.Contains(kid))
				{
					continue;
				}
				// A kid holding /Kids is an intermediate node and is descended into, while any
				// other dictionary is added as a page.
				if (kid.ContainsName("Kids"))
				{
					this.LoadKids(kid, visited);
					continue;
				}
				Annotation page = new Annotation(base.Source(), this.writer, kid, -1);
				this.writer.LinkNodes(kid, page);
				page.IsFrozen(true);
				base.AddItem(page);
			}
		}
	}
}
