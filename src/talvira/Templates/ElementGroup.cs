/*
 * Holds a document's element layouts and four docked slots. Each slot is found lazily as the first
 * Level0 layout on the slot's side. Assigning a slot adds the layout, gives it the slot's level
 * and side, and resets the replaced layout to Level0. Adding a layout or changing a slot raises
 * the changed event.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal class ElementGroup
	{
		private Document2 document;

		private ElementCollection elements = new ElementCollection();

		private ElementLayout header;

		private ElementLayout footer;

		private ElementLayout left;

		private ElementLayout right;

		private EventHandler changed;

		public ElementGroup(Document2 document)
		{
			this.document = document;
		}

		public ElementCollection Elements()
		{
			return this.elements;
		}

		public int Count()
		{
			return this.elements.Count;
		}

		public ElementLayout GetElement(int index)
		{
			return this.elements.GetAt(index);
		}

		/// <summary>
		/// The new layout starts at the origin with the given size and is not added. AddElement
		/// creates and adds it in one step.
		/// </summary>
		public ElementLayout CreateElement(SizeF size)
		{
			return new ElementLayout(this.document, new RectangleF(PointF.Empty, size));
		}

		public ElementLayout CreateLayout(SizeF size)
		{
			return this.CreateElement(size);
		}

		public void Add(ElementLayout layout)
		{
			this.elements.Add(layout);
			layout.SetGroup(this);
			this.OnChanged();
		}

		public void AddLayout(ElementLayout layout)
		{
			this.Add(layout);
		}

		public ElementLayout AddElement(SizeF size)
		{
			ElementLayout layout = this.CreateElement(size);
			this.Add(layout);
			return layout;
		}

		public ElementLayout AddElement(RectangleF bounds)
		{
			ElementLayout layout = new ElementLayout(this.document, bounds);
			this.Add(layout);
			return layout;
		}

		/// <summary>
		/// The first Level0 layout on the Mode2 side becomes the header at Level1. While none
		/// exists, the search repeats on every call.
		/// </summary>
		public ElementLayout Header()
		{
			if (this.header == null)
			{
				this.SetHeader(this.FindDocked(ViewMode2.Mode2));
			}
			return this.header;
		}

		public void SetHeader(ElementLayout layout)
		{
			this.header = this.Assign(this.header, layout, ElementLevel.Level1, ViewMode2.Mode2);
		}

		public ElementLayout Footer()
		{
			if (this.footer == null)
			{
				this.SetFooter(this.FindDocked(ViewMode2.Mode1));
			}
			return this.footer;
		}

		public void SetFooter(ElementLayout layout)
		{
			this.footer = this.Assign(this.footer, layout, ElementLevel.Level2, ViewMode2.Mode1);
		}

		/// <summary>
		/// DefaultLeft and DefaultRight return the header and footer, while DefaultTop and
		/// DefaultBottom use the fields named left and right.
		/// </summary>
		public ElementLayout DefaultLeft()
		{
			return this.Header();
		}

		public ElementLayout DefaultRight()
		{
			return this.Footer();
		}

		public ElementLayout DefaultTop()
		{
			if (this.left == null)
			{
				this.left = this.Assign(null, this.FindDocked(ViewMode2.Mode3), ElementLevel.Level3, ViewMode2.Mode3);
			}
			return this.left;
		}

		public ElementLayout DefaultBottom()
		{
			if (this.right == null)
			{
				this.right = this.Assign(null, this.FindDocked(ViewMode2.Mode4), ElementLevel.Level4, ViewMode2.Mode4);
			}
			return this.right;
		}

		/// <summary>
		/// Handlers are combined, so every added handler runs in order on each change.
		/// </summary>
		public void AddChanged(EventHandler handler)
		{
			this.changed = (EventHandler)Delegate.Combine(this.changed, handler);
		}

		internal void OnChanged()
		{
			if (this.changed != null)
			{
				this.changed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns the new slot value. Assigning the same layout does nothing. Otherwise the new
		/// layout is added if it is not already present, then regrouped and given the level and
		/// side. Clearing an empty slot raises no event.
		/// </summary>
		private ElementLayout Assign(ElementLayout current, ElementLayout layout, ElementLevel level, ViewMode2 side)
		{
			if (current == layout)
			{
				return current;
			}
			if (current != null)
			{
				// The released layout stays in the collection. Only its level returns to Level0,
				// which makes it findable again.
				current.SetMode(ElementLevel.Level0);
			}
			if (layout != null)
			{
				this.elements.Add(layout);
				layout.SetGroup(this);
				layout.SetMode(level);
				layout.SetSide(side);
			}
			if (current != null || layout != null)
			{
				this.OnChanged();
			}
			return layout;
		}

		/// <summary>
		/// Only Level0 layouts qualify, so a layout already in a slot is not found again. It
		/// returns the first match in insertion order, or null.
		/// </summary>
		private ElementLayout FindDocked(ViewMode2 side)
		{
			foreach (ElementLayout layout in this.elements)
			{
				if (layout.GetSide() == side && layout.GetMode() == ElementLevel.Level0)
				{
					return layout;
				}
			}
			return null;
		}
	}
}
