/*
 * Groups tiles in the order they are added under one rectangle, with a dirty flag changed only
 * through SetDirty.
 */
using System;
using System.Collections;
using System.Drawing;

namespace talvira
{
	internal class TileGroup
	{
		private RectangleF bounds = RectangleF.Empty;

		private ArrayList tiles = new ArrayList();

		private bool dirty;

		public TileGroup(RectangleF bounds)
		{
			this.bounds = bounds;
		}

		public void AddTile(Tile tile)
		{
			this.tiles.Add(tile);
		}

		public Tile[] Tiles()
		{
			// The returned array is a new copy, so edits to it leave the group's own list
			// unchanged.
			Tile[] array = new Tile[this.tiles.Count];
			this.tiles.CopyTo(array);
			return array;
		}

		public bool Dirty()
		{
			return this.dirty;
		}

		public void SetDirty(bool dirty)
		{
			this.dirty = dirty;
		}
	}
}
