using System;
using System.Collections;

namespace talvira
{
	internal class PlacementList
	{
		public void AddPlacement(Placement placement)
		{
			this.items.Add(placement);
		}

		public Placement[] GetPlacements()
		{
			Placement[] array = new Placement[this.items.Count];
			this.items.CopyTo(array);
			return array;
		}

		private ArrayList items = new ArrayList();
	}
}
