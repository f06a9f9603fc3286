/*
 * Specialises GroupIndex for tile groups. A tile matches when its Index equals the page index and
 * it intersects the rectangle. The parameterless GetTiles returns every tile, while FindTiles and
 * the five-argument GetTiles run the same filtered search.
 */
using System;

namespace talvira
{
	internal class InfoDictionary : GroupIndex<TileGroup, Tile>
	{
		protected override Tile[] ItemsOf(TileGroup group)
		{
			return group.Tiles();
		}

		protected override bool Matches(Tile item, int index, double x, double y, double width, double height)
		{
			return item.Index() == index && item.Intersects(x, y, width, height);
		}

		public Tile[] GetTiles()
		{
			return this.ᜃ();
		}

		public Tile[] FindTiles(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}

		public Tile[] GetTiles(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}
	}
}
