/*
 * Keeps Placement objects in insertion order, with duplicates and nulls accepted. Add and the
 * one-argument ᜁ both append, and the parameterless ᜁ copies the list into a fresh array.
 */
using System;
using System.Collections;

namespace talvira
{
	internal class PlacementList
	{
		public void Add(Placement placement)
		{
			this.items.Add(placement);
		}

		public void ᜁ(Placement placement)
		{
			this.Add(placement);
		}

		public Placement[] ᜁ()
		{
			Placement[] array = new Placement[this.items.Count];
			this.items.CopyTo(array);
			return array;
		}

		private ArrayList items = new ArrayList();
	}
}
