using System;
using System.Collections;

namespace talvira
{
	internal class LinkedPlacementList
	{
		public void AddLinkedPlacement(LinkedPlacement placement)
		{
			this.items.Add(placement);
		}

		public LinkedPlacement[] GetLinkedPlacements()
		{
			LinkedPlacement[] array = new LinkedPlacement[this.items.Count];
			this.items.CopyTo(array);
			return array;
		}

		private ArrayList items = new ArrayList();
	}
}
