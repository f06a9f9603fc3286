/*
 * Collects LinkedPlacement objects in insertion order. Add and the one-argument ᜁ both append, and
 * the parameterless ᜁ returns an array snapshot.
 */
using System;
using System.Collections;

namespace talvira
{
	internal class LinkedPlacementList
	{
		public void Add(LinkedPlacement placement)
		{
			this.items.Add(placement);
		}

		public void ᜁ(LinkedPlacement placement)
		{
			this.Add(placement);
		}

		public LinkedPlacement[] ᜁ()
		{
			// The array is sized to the current count so CopyTo fills it exactly, and later
			// additions do not appear in it.
			LinkedPlacement[] array = new LinkedPlacement[this.items.Count];
			this.items.CopyTo(array);
			return array;
		}

		private ArrayList items = new ArrayList();
	}
}
