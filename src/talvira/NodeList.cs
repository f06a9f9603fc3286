/*
 * Keeps an ordered list of PreferenceEntry2 items that belong to one OutlineItem, and also keeps
 * links between neighbours. Each item's Next refers to the item before it and its Previous to the
 * item after it, with null at the ends. Every insert sets those links against the positions as
 * they are before the insert, and only then inserts the item. A removal repairs the neighbours'
 * links before the item is taken out. Lookups go by index or by the first matching name, and
 * recursive walks either count items across nested Children lists or ask each item to write into a
 * Document2.
 */
using System;
using System.Reflection;

namespace talvira
{
	[Serializable()]
	[DefaultMemberAttribute("Item")]
	internal class NodeList:ElementCollection2, IDocumentCollection
	{

		/// <summary>
		/// Owner handed to every new or attached item; set once by the constructor, which rejects
		/// null.
		/// </summary>
		private OutlineItem root;

		public IAnnotationInfo Root()
		{
			// Cast with as, so the result is null if the owner does not implement IAnnotationInfo.
			return this.root as IAnnotationInfo;
		}

		public IAnnotationInfo GetNode(int index)
		{
			if (index < 0 || index >= this.Count)
			{
				throw new Exception("The bookmark index is out of range.");
			}
			return (IAnnotationInfo)base.GetItem(index);
		}

		public IAnnotationInfo GetNode(string name)
		{
			if (name == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 12));
			}
			IAnnotationInfo result = null;
			int count = this.Count;
			// Linear scan using ordinal, case-sensitive string equality. The first match wins, so
			// later entries with a duplicate name cannot be reached by name, and no match yields
			// null.
			for (int i = 0; i < count; i++)
			{
				if (this.GetNode(i).Name == name)
				{
					result = this.GetNode(i);
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// ItemAt and GetItem both resolve to the bounds-checked index lookup.
		/// </summary>
		IAnnotationInfo IDocumentCollection.ItemAt(int index) { return this.GetNode(index); }

		IAnnotationInfo IDocumentCollection.ItemByName(string name) { return this.GetNode(name); }

		IAnnotationInfo IDocumentCollection.GetItem(int index) { return this.GetNode(index); }

		/// <summary>
		/// Appends by inserting at Count, which the insert bounds check accepts.
		/// </summary>
		public IAnnotationInfo Add(string name, IPlacement placement) { return this.AddChild(name, placement); }

		protected internal PreferenceEntry2 FirstNode()
		{
			if (this.Count == 0)
			{
				// An empty list gives null rather than an exception.
				return null;
			}
			return (PreferenceEntry2)this.GetNode(0);
		}

		protected internal PreferenceEntry2 LastNode()
		{
			if (this.Count == 0)
			{
				return null;
			}
			return (PreferenceEntry2)this.GetNode(this.Count - 1);
		}

		public NodeList(OutlineItem owner)
		{
			if (owner == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
			}
			this.root = owner;
		}

		public IAnnotationInfo AddChild(string name, IPlacement placement)
		{
			if (name == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
			}
			return this.InsertNamed(this.Count, name, placement);
		}

		public IAnnotationInfo AddStyled(string name, ISourceProvider source)
		{
			if (name == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			return this.InsertStyled(this.Count, name, source);
		}

		public IAnnotationInfo AddNode(IAnnotationInfo node)
		{
			if (node == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
			}
			return this.InsertNode(this.Count, node);
		}

		public int IndexOfNode(IAnnotationInfo node)
		{
			if (node == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 2));
			}
			// Anything that is not a PreferenceEntry2 cannot be in the list, so -1 is returned
			// without searching.
			PreferenceEntry2 item = node as PreferenceEntry2;
			if (item == null)
			{
				return -1;
			}
			return base.IndexOfItem((IStreamState)item);
		}

		public void RemoveNode(IAnnotationInfo node)
		{
			if (node == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));
			}
			// A node that is not found gives -1, which RemoveItemAt rejects by throwing.
			this.RemoveItemAt(this.IndexOfNode(node));
		}

		public void RemoveItemAt(int index)
		{
			if (index < 0 || index >= this.Count)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
			}
			PreferenceEntry2 item = this.GetNode(index) as PreferenceEntry2;
			// Both relinks run while the item is still at index, because they read positions
			// index-1 and index+1, which shift after RemoveAt. Example: removing B from A,B,C sets
			// C.Next to A and A.Previous to C.
			this.RelinkFollowing(index);
			this.RelinkPreceding(index);
			// Clears the removed item's Children before it leaves the list.
			item.Children = null;
			base.RemoveAt(index);
		}

		public IAnnotationInfo InsertNamed(int index, string name, IPlacement placement)
		{
			if (index < 0 || index > this.Count)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 2));
			}
			if (name == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 2));
			}
			PreferenceEntry2 item = new PreferenceEntry2(this.root, name, placement);
			// Links are set before InsertItem, so index still names the item that will follow the
			// new one. Example: inserting X at 1 into A,B,C sets B.Next to X, X.Next to A,
			// A.Previous to X and X.Previous to B, giving A,X,B,C.
			this.LinkFollowing(index, item);
			item.Next = (index == 0) ? null : ((PreferenceEntry2)this.GetNode(index - 1));
			this.LinkPreceding(index, item);
			// Appending at Count leaves Previous null because nothing follows.
			item.Previous = (index == this.Count) ? null : ((PreferenceEntry2)this.GetNode(index));
			base.InsertItem(index, item);
			return item;
		}

		public IAnnotationInfo InsertNode(int index, IAnnotationInfo node)
		{
			if (index < 0 || index > this.Count)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			if (node == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			PreferenceEntry2 item = node as PreferenceEntry2;
			// Items of other implementations are not inserted; null is returned and the list is
			// unchanged.
			if (item == null)
			{
				return null;
			}
			this.LinkFollowing(index, item);
			item.Next = (index == 0) ? null : ((PreferenceEntry2)this.GetNode(index - 1));
			this.LinkPreceding(index, item);
			item.Previous = (index == this.Count) ? null : ((PreferenceEntry2)this.GetNode(index));
			// Only this insert path attaches the owner explicitly; the other inserts pass root to
			// the constructor instead.
			item.AttachOwner(this.root);
			base.InsertItem(index, item);
			return item;
		}

		public IAnnotationInfo InsertStyled(int index, string name, ISourceProvider source)
		{
			if (index < 0 || index > this.Count)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));
			}
			if (name == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));
			}
			PreferenceEntry2 item = new PreferenceEntry2(this.root, name, source);
			this.LinkFollowing(index, item);
			item.Next = (index == 0) ? null : ((PreferenceEntry2)this.GetNode(index - 1));
			this.LinkPreceding(index, item);
			item.Previous = (index == this.Count) ? null : ((PreferenceEntry2)this.GetNode(index));
			base.InsertItem(index, item);
			return item;
		}

		public ICursor GetEnumerator()
		{
			return new ItemEnumerator(this);
		}

		internal void Accept(Document2 document)
		{
			ICursor cursor = this.GetEnumerator();
			// The cursor is disposed in finally, and only if it implements IDisposable.
			try
			{
				while (cursor.MoveNext())
				{
					((PreferenceEntry2)cursor.CurrentItem()).WriteChildren(document);
				}
			}
			finally
			{
				IDisposable disposable = cursor as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Counts this list's items plus, recursively, those of every non-empty Children list,
		/// which is cast to NodeList. Example: two items, the first with three childless children,
		/// gives 2 + 3 = 5.
		/// </summary>
		internal int GetTypedEnumerator()
		{
			int total = this.Count;
			ICursor cursor = this.GetEnumerator();
			try
			{
				while (cursor.MoveNext())
				{
					PreferenceEntry2 item = (PreferenceEntry2)cursor.CurrentItem();
					if (item.Children.Count > 0)
					{
						total += (item.Children as NodeList).GetTypedEnumerator();
					}
				}
			}
			finally
			{
				IDisposable disposable = cursor as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return total;
		}

		private void RelinkFollowing(int index)
		{
			if (index < 0 || index >= this.Count)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
			}
			// Removing the last item leaves no follower to relink.
			if (index >= this.Count - 1)
			{
				return;
			}
			PreferenceEntry2 item = (PreferenceEntry2)this.GetNode(index + 1);
			// The follower's Next skips the removed item, or becomes null when the first item is
			// removed.
			item.Next = (index == 0) ? null : ((PreferenceEntry2)this.GetNode(index - 1));
		}

		private void RelinkPreceding(int index)
		{
			if (index < 0 || index >= this.Count)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
			}
			// Removing the first item leaves no predecessor to relink.
			if (index <= 0)
			{
				return;
			}
			PreferenceEntry2 item = (PreferenceEntry2)this.GetNode(index - 1);
			item.Previous = (index == this.Count - 1) ? null : ((PreferenceEntry2)this.GetNode(index + 1));
		}

		private void LinkFollowing(int index, IAnnotationInfo node)
		{
			if (index < 0 || index > this.Count)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			if (node == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			// At index == Count nothing follows the insertion point, so no link is set.
			if (index >= this.Count)
			{
				return;
			}
			((PreferenceEntry2)this.GetNode(index)).Next = (PreferenceEntry2)node;
		}

		private void LinkPreceding(int index, IAnnotationInfo node)
		{
			if (index < 0 || index > this.Count)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
			}
			if (node == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
			}
			// At index 0 nothing precedes the insertion point.
			if (index <= 0)
			{
				return;
			}
			((PreferenceEntry2)this.GetNode(index - 1)).Previous = (PreferenceEntry2)node;
		}
	}
}
