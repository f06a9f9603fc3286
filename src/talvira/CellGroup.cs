/*
 * Collects cells in insertion order under one rectangle and carries a dirty flag that only
 * SetDirty changes.
 */
using System;
using System.Collections;
using System.Drawing;

namespace talvira
{
	internal class CellGroup
	{
		private RectangleF bounds = RectangleF.Empty;

		private ArrayList cells = new ArrayList();

		private bool dirty;

		public CellGroup(RectangleF bounds)
		{
			this.bounds = bounds;
		}

		public void AddCell(Cell cell)
		{
			this.cells.Add(cell);
		}

		public Cell[] Cells()
		{
			// Copying into a fresh array means callers can reorder or overwrite the result without
			// touching the group's list.
			Cell[] array = new Cell[this.cells.Count];
			this.cells.CopyTo(array);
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
