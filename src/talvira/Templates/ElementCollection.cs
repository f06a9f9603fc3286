/*
 * List of element layouts that holds no duplicates: Add skips a layout already present, and only
 * code in the same assembly can call it. Removal and lookups are public, and enumeration follows
 * insertion order.
 */
using System.Collections;

namespace talvira
{
	internal class ElementCollection : IEnumerable
	{
		private ArrayList items = new ArrayList();

		public int Count
		{
			get { return this.items.Count; }
		}

		public ElementLayout GetAt(int index)
		{
			return (ElementLayout)this.items[index];
		}

		public bool Contains(ElementLayout layout)
		{
			return this.items.Contains(layout);
		}

		public void Remove(ElementLayout layout)
		{
			this.items.Remove(layout);
		}

		internal void Add(ElementLayout layout)
		{
			if (!this.items.Contains(layout))
			{
				this.items.Add(layout);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return this.items.GetEnumerator();
		}
	}
}
