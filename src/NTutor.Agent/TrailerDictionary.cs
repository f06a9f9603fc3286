using System;
using System.Collections;

namespace talvira
{
	internal class TrailerDictionary
	{
		private ArrayList groups = new ArrayList();

		public void ᜂ(CellGroup group)
		{
			this.groups.Add(group);
		}

		public int ᜂ()
		{
			return this.groups.Count;
		}

		public int Count()
		{
			return this.groups.Count;
		}

		public Cell[] ᜃ()
		{
			ArrayList all = new ArrayList();
			foreach (CellGroup group in this.groups)
			{
				all.AddRange(group.Cells());
			}
			Cell[] array = new Cell[all.Count];
			all.CopyTo(array);
			return array;
		}

		public Cell[] GetCells()
		{
			return this.ᜃ();
		}

		public Cell[] ᜂ(int index, double x, double y, double width, double height)
		{
			ArrayList found = new ArrayList();
			foreach (CellGroup group in this.groups)
			{
				foreach (Cell item in group.Cells())
				{
					if (item.Index() == index && item.Intersects(x, y, width, height))
					{
						found.Add(item);
					}
				}
			}
			Cell[] array = new Cell[found.Count];
			found.CopyTo(array);
			return array;
		}

		public Cell[] Find(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}

		public Cell[] FindInRect(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}

		public Cell[] FindCells(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}

		public Cell[] GetCells(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}

		public Cell[] Query(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}
	}
}
