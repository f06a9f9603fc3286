/*
 * Narrows the generic group index to cells: each group supplies its cells through Cells(), and a
 * cell matches a query only when its Index() equals the requested index and it intersects the
 * given rectangle; both public lookups with arguments share one query.
 */
using System;

namespace talvira
{
	internal class TrailerDictionary : GroupIndex<CellGroup, Cell>
	{
		protected override Cell[] ItemsOf(CellGroup group)
		{
			return group.Cells();
		}

		protected override bool Matches(Cell item, int index, double x, double y, double width, double height)
		{
			return item.Index() == index && item.Intersects(x, y, width, height);
		}

		public Cell[] GetCells()
		{
			return this.ᜃ();
		}

		public Cell[] FindCells(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}

		public Cell[] GetCells(int index, double x, double y, double width, double height)
		{
			return this.ᜂ(index, x, y, width, height);
		}
	}
}
