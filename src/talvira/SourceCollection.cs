/*
 * Keeps a second collection, obtained through the owning document, in step with this one: adds,
 * inserts, removals and clears are applied to the base list and then repeated on that collection.
 * The document is fixed at construction and cannot be null.
 */
using System;
using System.Runtime.CompilerServices;
namespace talvira
{
	[Serializable]
	internal class SourceCollection : ElementCollection2
	{
		private Document2 source;

		[SpecialName]
		internal Document2 Source()
		{
			return this.source;
		}

		[SpecialName]
		protected ElementCollection2 GetTypedEnumerator()
		{
			// Fetched from the document on every call rather than stored, so each mirrored step
			// targets whatever the document returns at that moment.
			return this.Source().mb();
		}

		public SourceCollection(Document2 document)
		{
			int num = 7;
			if (document == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("溆映吨攨\0ૢᝠ䜨⟢ᜆ⛀␢⸪", num));
			}
			this.source = document;
		}

		public override void AddItem(IStreamState item)
		{
			base.AddItem(item);
			this.GetTypedEnumerator().AddItem(item);
		}

		public override void InsertItem(int index, IStreamState item)
		{
			int num = 16;
			if (item == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", num));
			}
			base.InsertItem(index, item);
			// Mirrored with AddItem, so the index positions the item only in this collection.
			this.GetTypedEnumerator().AddItem(item);
		}

		public override bool RemoveItem(IStreamState item)
		{
			int num = 15;
			if (item == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", num));
			}
			// The return value reflects removal from this collection alone; the mirrored removal's
			// result is ignored.
			bool removed = base.RemoveItem(item);
			this.GetTypedEnumerator().RemoveItem(item);
			return removed;
		}

		public override void Clear()
		{
			int index = 0;
			int count = this.Count;
			// Each non-null entry is removed from the mirrored collection before the base list is
			// emptied.
			while (index < count)
			{
				IStreamState item = this.GetItem(index);
				if (item != null)
				{
					this.GetTypedEnumerator().RemoveItem(item);
				}
				index++;
			}
			base.Clear();
		}
	}
}
