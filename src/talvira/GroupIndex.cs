/*
 * Keeps an ordered list of groups and answers item queries by flattening them. ᜃ concatenates
 * every group's items in insertion order. The five-argument ᜂ keeps only the items that the
 * subclass's Matches accepts for a page index and rectangle. Find, FindInRect and Query are
 * identical forwards to that search. Nothing is cached or deduplicated, so each query calls
 * ItemsOf again for every group.
 */
using System;
using System.Collections.Generic;

namespace talvira
{
	//the groups of cells or tiles laid down while a page is split, and the items found in them by page index and rectangle
	internal abstract class GroupIndex<TGroup, TItem>
	{
		private List<TGroup> groups = new List<TGroup>();

		protected abstract TItem[] ItemsOf(TGroup group);

		protected abstract bool Matches(TItem item, int index, double x, double y, double width, double height);

		public void ᜂ(TGroup group)
		{
			this.groups.Add(group);
		}

		/// <summary>
		/// Both this overload and Count return the number of groups added, not the number of items.
		/// </summary>
		public int ᜂ()
		{
			return this.groups.Count;
		}

		public int Count()
		{
			return this.groups.Count;
		}

		public TItem[] ᜃ()
		{
			List<TItem> all = new List<TItem>();
			foreach (TGroup group in this.groups)
			{
				all.AddRange(this.ItemsOf(group));
			}
			return all.ToArray();
		}

		/// <summary>
		/// Cost grows with the total item count across all groups, because every item is tested.
		/// </summary>
		public TItem[] ᜂ(int index, double x, double y, double width, double height)
		{
			List<TItem> found = new List<TItem>();
			foreach (TGroup group in this.groups)
			{
				foreach (TItem item in this.ItemsOf(group))
				{
					if (this.Matches(item, index, x, y, width, height))
					{
						found.Add(item);
					}
				}
			}
			return found.ToArray();
		}

		public TItem[] Find(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}

		public TItem[] FindInRect(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}

		public TItem[] Query(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}
	}
}
