/*
 * Registers itself as /Pages in the catalog when a catalog is given. Each time it is written, it
 * rebuilds /Kids and /Count from the page collection.
 */
using System;

namespace talvira
{
	//the /Pages node of the page tree: the parent of every page of the document
	internal class NodeCollection : ElementDictionary
	{
		private PageCollection3 pages;

		public NodeCollection(PageCollection3 pages, PreferencesDictionary2 catalog)
		{
			if (pages == null)
			{
				throw new ArgumentNullException("pages");
			}
			this.pages = pages;
			this.Put("Type", new ViewerPreference("Pages"));
			if (catalog != null)
			{
				catalog.Put("Pages", new Wrapper(this));
			}
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			// Because Kids is rebuilt on every write, pages added or removed after construction
			// are included. Each page goes in as a Wrapper, in collection order.
			ElementList kids = new ElementList();
			int count = this.pages.Count;
			for (int i = 0; i < count; i++)
			{
				kids.AppendItem(new Wrapper(this.pages.GetItem(i)));
			}
			this.Put("Kids", kids);
			this.Put("Count", new PdfNumber((long)count));
			base.ApplyTo(writer);
		}
	}
}
