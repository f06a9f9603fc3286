using System;
using System.Collections;

namespace talvira
{
	internal class InfoDictionary
	{
		private ArrayList groups = new ArrayList();

		public void ᜂ(TileGroup group)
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

		public Tile[] ᜃ()
		{
			ArrayList all = new ArrayList();
			foreach (TileGroup group in this.groups)
			{
				all.AddRange(group.Tiles());
			}
			Tile[] array = new Tile[all.Count];
			all.CopyTo(array);
			return array;
		}

		public Tile[] GetTiles()
		{
			return this.ᜃ();
		}

		public Tile[] ᜂ(int index, double x, double y, double width, double height)
		{
			ArrayList found = new ArrayList();
			foreach (TileGroup group in this.groups)
			{
				foreach (Tile item in group.Tiles())
				{
					if (item.Index() == index && item.Intersects(x, y, width, height))
					{
						found.Add(item);
					}
				}
			}
			Tile[] array = new Tile[found.Count];
			found.CopyTo(array);
			return array;
		}

		public Tile[] Find(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}

		public Tile[] FindInRect(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}

		public Tile[] FindTiles(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}

		public Tile[] GetTiles(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}

		public Tile[] Query(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}
	}
}
