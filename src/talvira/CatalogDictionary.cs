/*
 * Keeps Slot objects in insertion order and answers queries for the slots whose Index equals a
 * given value and whose own Overlaps test passes for a y and height pair. Each result is a fresh
 * array, which is empty when nothing matches, and the named query methods all forward to the same
 * filter.
 */
using System;
using System.Collections;

namespace talvira
{
	internal class CatalogDictionary
	{
		private ArrayList slots = new ArrayList();

		public void ᜁ(Slot slot)
		{
			this.slots.Add(slot);
		}

		public int Count()
		{
			return this.slots.Count;
		}

		public Slot[] ᜁ()
		{
			Slot[] array = new Slot[this.slots.Count];
			this.slots.CopyTo(array);
			return array;
		}

		public Slot[] GetSlots()
		{
			return this.ᜁ();
		}

		/// <summary>
		/// Scans every stored slot, so each query takes time linear in the slot count.
		/// </summary>
		public Slot[] ᜁ(double y, int index, double height)
		{
			ArrayList found = new ArrayList();
			foreach (Slot slot in this.slots)
			{
				if (slot.Index() == index && slot.Overlaps(y, height))
				{
					found.Add(slot);
				}
			}
			Slot[] array = new Slot[found.Count];
			found.CopyTo(array);
			return array;
		}

		public Slot[] Find(double y, int index, double height)
		{
			return this.ᜁ(y, index, height);
		}

		public Slot[] FindInRange(double y, int index, double height)
		{
			return this.ᜁ(y, index, height);
		}

		public Slot[] FindSlots(double y, int index, double height)
		{
			return this.ᜁ(y, index, height);
		}

		public Slot[] GetSlots(double y, int index, double height)
		{
			return this.ᜁ(y, index, height);
		}

		public Slot[] Query(double y, int index, double height)
		{
			return this.ᜁ(y, index, height);
		}
	}
}
