/*
 * Steps through an element collection by index, caching the item at that index in a field
 * refreshed on each move or reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace talvira
{
	internal class ListEnumerator : System.Collections.IEnumerator
	{
		private ElementCollection2 collection;

		private object current;

		private int index;

		[System.Runtime.CompilerServices.SpecialName]
		protected ElementCollection2 Collection()
		{
			return this.collection;
		}

		public object Current
		{
			get
			{
				return this.current;
			}
		}

		public bool MoveNext()
		{
			// Count is read on every call, so a collection that shrinks ends the walk sooner.
			bool flag = this.index + 1 < this.Collection().Count;
			if (flag)
			{
				this.index++;
				this.UpdateCurrent();
			}
			return flag;
		}

		public void Reset()
		{
			// Minus one sits before the first item, so the next MoveNext lands on index 0 and
			// Current stays null until then.
			this.index = -1;
			this.UpdateCurrent();
		}

		public ListEnumerator(ElementCollection2 A_0)
		{
			if (A_0 == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 9));
			}
			this.collection = A_0;
			this.Reset();
		}

		private void UpdateCurrent()
		{
			this.current = ((this.index >= 0 && this.index < this.Collection().Count) ? this.Collection().GetItem(this.index) : null);
		}
	}
}
