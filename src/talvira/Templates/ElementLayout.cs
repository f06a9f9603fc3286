/*
 * Keeps one element drawn onto pages: a canvas sized to its bounds for callers to draw on, plus
 * flags, offsets and a docking choice that decide on which pages and where it appears. DrawElement
 * places the canvas via GetLayoutBounds, redraws placeholder text registered through AddNumbered
 * onto a fresh canvas for each page, then lets variable elements render with the page number and
 * count. Bounds and side changes notify the group set by SetGroup.
 */
using System.Collections;
using System.Drawing;
using EvoPdf;

namespace talvira
{
	internal class ElementLayout
	{
		private Document2 document;

		private ElementGroup group;

		/// <summary>
		/// Created at the origin with the element's size only; the page position is worked out at
		/// draw time by GetLayoutBounds, so SetBounds passes on just the size.
		/// </summary>
		private BoxElement canvas;

		private RectangleF bounds;

		private ViewMode2 side;

		private Priority anchor;

		private bool floating = true;

		private bool resizable = true;

		private bool movable = true;

		/// <summary>
		/// Added to the page number that replaces "&amp;p;"; offsetY is added to the page count
		/// that replaces "&amp;P;".
		/// </summary>
		private int offsetX;

		private int offsetY;

		private bool visible;

		private bool hidden;

		private ElementLevel mode;

		private ChangeHandler changed;

		public ArrayList ExtraItems = new ArrayList();

		public ArrayList wf = new ArrayList();

		public ArrayList Children = new ArrayList();

		private ArrayList numbered = new ArrayList();

		private EvoPdf.Document owner;

		/// <summary>
		/// True only on the temporary layouts DrawElement builds, so AddNumbered on them always
		/// returns false.
		/// </summary>
		private bool perPage;

		public ElementLayout(Document2 document, RectangleF bounds)
		{
			this.document = document;
			this.bounds = bounds;
			this.canvas = new BoxElement(document, new RectangleF(PointF.Empty, bounds.Size));
		}

		internal void SetGroup(ElementGroup group)
		{
			this.group = group;
		}

		public IPdfGraphics GetSurface()
		{
			return this.canvas.Metadata();
		}

		public IBoundedElement GetCanvas()
		{
			return this.canvas;
		}

		public SizeF GetSize()
		{
			return this.bounds.Size;
		}

		public float GetWidth()
		{
			return this.bounds.Width;
		}

		public void SetWidth(float value)
		{
			this.SetBounds(new RectangleF(this.bounds.X, this.bounds.Y, value, this.bounds.Height));
		}

		public float GetHeight()
		{
			return this.bounds.Height;
		}

		public void SetHeight(float value)
		{
			this.SetBounds(new RectangleF(this.bounds.X, this.bounds.Y, this.bounds.Width, value));
		}

		public RectangleF GetBounds()
		{
			return this.bounds;
		}

		/// <summary>
		/// This and SetSide are the only setters that notify the group through OnChanged; SetWidth
		/// and SetHeight come through here.
		/// </summary>
		public void SetBounds(RectangleF value)
		{
			this.bounds = value;
			this.canvas.set_BoundsSize(value.Size);
			this.OnChanged();
		}

		public ViewMode2 GetSide()
		{
			return this.side;
		}

		public void SetSide(ViewMode2 value)
		{
			this.side = value;
			this.OnChanged();
		}

		public Priority GetAnchor()
		{
			return this.anchor;
		}

		public void SetAnchor(Priority value)
		{
			this.anchor = value;
		}

		public bool GetFloating()
		{
			return this.floating;
		}

		public void SetFloating(bool value)
		{
			this.floating = value;
		}

		public bool GetResizable()
		{
			return this.resizable;
		}

		public void SetResizable(bool value)
		{
			this.resizable = value;
		}

		public bool GetMovable()
		{
			return this.movable;
		}

		public void SetMovable(bool value)
		{
			this.movable = value;
		}

		public int GetOffsetX()
		{
			return this.offsetX;
		}

		public void SetOffsetX(int value)
		{
			this.offsetX = value;
		}

		public int GetOffsetY()
		{
			return this.offsetY;
		}

		public void SetOffsetY(int value)
		{
			this.offsetY = value;
		}

		public bool GetVisible()
		{
			return this.visible;
		}

		/// <summary>
		/// Setting visible or hidden to true clears the other; setting false leaves the other
		/// alone, so both can be false.
		/// </summary>
		public void SetVisible(bool value)
		{
			this.visible = value;
			if (value)
			{
				this.hidden = false;
			}
		}

		public bool GetHidden()
		{
			return this.hidden;
		}

		public void SetHidden(bool value)
		{
			this.hidden = value;
			if (value)
			{
				this.visible = false;
			}
		}

		public ElementLevel GetMode()
		{
			return this.mode;
		}

		public void SetMode(ElementLevel value)
		{
			this.mode = value;
		}

		public void AddChangedHandler(ChangeHandler handler)
		{
			this.changed = (ChangeHandler)System.Delegate.Combine(this.changed, handler);
		}

		public void RaiseChanged(Slot2 slot)
		{
			if (this.changed != null)
			{
				this.changed(slot);
			}
		}

		/// <summary>
		/// The int AppendPage returns for the page is used as a zero-based index: index 0 is
		/// refused when movable is false, then even indexes follow floating and odd ones resizable,
		/// so with the default true values every page passes.
		/// </summary>
		public bool ShouldRender(LayoutContainer page)
		{
			int index = page.Document().Pages().AppendPage(page);
			if (index == 0 && !this.movable)
			{
				return false;
			}
			return (index % 2 == 0) ? this.floating : this.resizable;
		}

		public RectangleF GetLayoutBounds(LayoutContainer page)
		{
			SizeF pageSize = page.Size();
			Vector4 margins = page.Outline();
			// Margins act as X left, Y right, W top, Z bottom: a 600×800 page with X=50, Y=50,
			// W=40, Z=60 gives the area (50, 40, 500, 700).
			RectangleF area = new RectangleF(margins.X, margins.W, pageSize.Width - margins.X - margins.Y, pageSize.Height - margins.W - margins.Z);
			SizeF size = this.GetSize();
			PointF location;
			switch (this.GetDocking())
			{
			case ViewMode2.Mode1:
				location = new PointF(area.X, area.Bottom - size.Height);
				break;
			case ViewMode2.Mode2:
			case ViewMode2.Mode5:
				location = area.Location;
				break;
			case ViewMode2.Mode3:
				location = new PointF(area.X, page.Top());
				break;
			case ViewMode2.Mode4:
				location = new PointF(area.Right - size.Width, page.Top());
				break;
			default:
				// Taken when the docking side is none of Mode1 to Mode5; with the example area
				// above, a 100×30 element under Rank1 sits at (250, 375).
				switch (this.anchor)
				{
				case Priority.Rank1:
					location = new PointF(area.X + (area.Width - size.Width) / 2f, area.Y + (area.Height - size.Height) / 2f);
					break;
				case Priority.Rank2:
					location = area.Location;
					break;
				case Priority.Rank3:
					location = new PointF(area.Right - size.Width, area.Y);
					break;
				case Priority.Rank4:
					location = new PointF(area.X, area.Bottom - size.Height);
					break;
				case Priority.Rank5:
					location = new PointF(area.Right - size.Width, area.Bottom - size.Height);
					break;
				default:
					location = new PointF(page.Left() + this.bounds.X, page.Top() + this.bounds.Y);
					break;
				}
				break;
			}
			// The location is made relative to page.Left() and page.Top(), so the default case
			// returns exactly bounds.X and bounds.Y.
			return new RectangleF(location.X - page.Left(), location.Y - page.Top(), size.Width, size.Height);
		}

		public void DrawElement(LayoutContainer page, bool withVariables)
		{
			RectangleF area = this.GetLayoutBounds(page);
			page.Metadata().DrawAtSize(area.Location, area.Size, this.canvas);
			IPageCollection pages = page.Document().Pages();
			// Index 2 with offsetX 0 gives page 3; 10 pages with offsetY -1 give a count of 9.
			int pageNumber = pages.AppendPage(page) + 1 + this.offsetX;
			int pageCount = pages.Count + this.offsetY;
			if (this.numbered.Count > 0)
			{
				// Page-specific text goes onto this fresh canvas, drawn over the same area, so the
				// shared canvas never holds a page number.
				ElementLayout pageLayout = new ElementLayout(this.document, this.bounds);
				pageLayout.perPage = true;
				Template template = Template.Create(this.owner, pageLayout);
				foreach (TextElement element in this.numbered)
				{
					string text = element.Text;
					element.Text = text.Replace("&p;", pageNumber.ToString()).Replace("&P;", pageCount.ToString());
					// The finally restores the placeholders even if Render throws, so the next
					// page finds them again.
					try
					{
						element.Render(template);
					}
					finally
					{
						element.Text = text;
					}
				}
				page.Metadata().DrawAtSize(area.Location, area.Size, pageLayout.canvas);
			}
			if (!withVariables)
			{
				return;
			}
			// Every item in wf must be an HtmlToPdfVariableElement, or the foreach cast throws.
			foreach (HtmlToPdfVariableElement element in this.wf)
			{
				element.RenderWithPageInfo(page, area, pageNumber, pageCount);
			}
		}

		internal bool AddNumbered(TextElement element, EvoPdf.Document owner)
		{
			string text = element.Text;
			if (this.perPage || text == null || (text.IndexOf("&p;") < 0 && text.IndexOf("&P;") < 0))
			{
				return false;
			}
			this.owner = owner;
			this.numbered.Add(element);
			return true;
		}

		private ViewMode2 GetDocking()
		{
			// Levels 1 to 4 override the side set through SetSide; any other level falls back to
			// it.
			switch (this.mode)
			{
			case ElementLevel.Level1:
				return ViewMode2.Mode2;
			case ElementLevel.Level2:
				return ViewMode2.Mode1;
			case ElementLevel.Level3:
				return ViewMode2.Mode3;
			case ElementLevel.Level4:
				return ViewMode2.Mode4;
			default:
				return this.side;
			}
		}

		private void OnChanged()
		{
			if (this.group != null)
			{
				this.group.OnChanged();
			}
		}
	}
}
