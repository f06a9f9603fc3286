/*
 * Collects a page's positioned content into separate collections, each kept in its own sort order.
 * Callers fill it through the Add and Register methods and read it back through the properties or
 * the alias methods. Named cells must be registered before linked cells can refer to them by name.
 * ElementComparer orders the mixed element list by the result of ᩈ and then by item kind.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Specialized;

namespace talvira {
	internal class DocumentAssembler {
		SortedList elements;
		/// <summary>
		/// Stays null until the Sections setter is used, so Captions() and Sections can return
		/// null.
		/// </summary>
		Caption[] sections;
		SortedList numberedItems;
		SortedList numberedEntries;
		SortedList formattedBlocks;
		SortedList alternateBlocks;
		ArrayList simpleItems;
		SortedList linkedCells;
		SortedList namedCells;
		Hashtable namedCellsByName;
		string headerText;
		string footerText;
		string captionText;
		string keywordsText;
		string noteText;
		/// <summary>
		/// These two lists are created with the assembler and are only exposed, never replaced.
		/// </summary>
		PlacementList options = new PlacementList();
		LinkedPlacementList state = new LinkedPlacementList();

		public DocumentAssembler()
		{
			elements = new SortedList(new ElementComparer());
			numberedItems = new SortedList(new AnnotationComparer());
			numberedEntries = new SortedList(new LayoutBoxComparer());
			formattedBlocks = new SortedList(new PageRegionComparer());
			alternateBlocks = new SortedList(new PageRegionComparer());
			simpleItems = new ArrayList();
			linkedCells = new SortedList(new BlockComparer());
			namedCells = new SortedList(new SpanComparer());
			namedCellsByName = new Hashtable();
		}

		public SortedList Elements
		{
			get { return this.elements; }
		}

		public SortedList NumberedItems
		{
			get { return this.numberedItems; }
		}

		public SortedList NumberedEntries
		{
			get { return this.numberedEntries; }
		}

		public SortedList FormattedBlocks
		{
			get { return this.formattedBlocks; }
		}

		public SortedList AlternateBlocks
		{
			get { return this.alternateBlocks; }
		}

		public ArrayList SimpleItems
		{
			get { return this.simpleItems; }
		}

		public SortedList LinkedCells
		{
			get { return this.linkedCells; }
		}

		public SortedList NamedCells
		{
			get { return this.namedCells; }
		}

		public Caption[] Sections
		{
			get { return this.sections; }
			set { this.sections = value; }
		}

		public string HeaderText
		{
			get { return this.headerText; }
			set { this.headerText = value; }
		}

		public string FooterText
		{
			get { return this.footerText; }
			set { this.footerText = value; }
		}

		public string CaptionText
		{
			get { return this.captionText; }
			set { this.captionText = value; }
		}

		public string KeywordsText
		{
			get { return this.keywordsText; }
			set { this.keywordsText = value; }
		}

		public string NoteText
		{
			get { return this.noteText; }
			set { this.noteText = value; }
		}

		public PlacementList Options
		{
			get { return this.options; }
		}

		public LinkedPlacementList State
		{
			get { return this.state; }
		}

		/// <summary>
		/// Several of these methods return the same collection as another member. For example,
		/// Boxes() and Entries() both return numberedEntries, so a change made through either one
		/// shows through both.
		/// </summary>
		public Caption[] Captions() { return this.sections; }
		public SortedList Annotations() { return this.numberedItems; }
		public SortedList Boxes() { return this.numberedEntries; }
		public SortedList Entries() { return this.numberedEntries; }
		public SortedList Regions() { return this.formattedBlocks; }
		public SortedList MappedElements() { return this.formattedBlocks; }
		public SortedList bce() { return this.alternateBlocks; }
		public SortedList TextBlocks() { return this.linkedCells; }
		public SortedList bcg() { return this.linkedCells; }
		public SortedList Spans() { return this.namedCells; }
		public ArrayList bcf() { return this.simpleItems; }
		public PlacementList ᜑ() { return this.options; }
		public LinkedPlacementList ᜐ() { return this.state; }
		public void Add(RectangleF bounds, string label) { this.AddTextElement(bounds, label); }

		public void AddStyledElement(float value, Transform transform, RectangleF bounds, bool option)
		{
			SizedItem item = new SizedItem(value, transform, bounds, option);
			// SortedList.Add throws if the comparer reports an existing equal key, while the
			// indexer writes further down replace an entry that compares equal.
			this.elements.Add(item, item);
		}

		public void AddRectangleElement(RectangleF bounds, bool option)
		{
			BoundedItem item = new BoundedItem(bounds, option);
			this.elements.Add(item, item);
		}

		public void AddTextElement(RectangleF bounds, string label)
		{
			LabeledBounds item = new LabeledBounds(bounds, label);
			this.elements.Add(item, item);
		}

		public void AddBlankElement(RectangleF bounds)
		{
			BoundsItem item = new BoundsItem(bounds);
			this.elements.Add(item, item);
		}

		public void AddNumberedItem(uint number, RectangleF bounds, string text)
		{
			Annotation2 item = new Annotation2(number, bounds, text);
			this.numberedItems.Add(item, item);
		}

		public void AddNumberedEntry(uint number, RectangleF bounds, string text)
		{
			LayoutBox item = new LayoutBox(number, bounds, text);
			this.numberedEntries.Add(item, item);
		}

		/// <summary>
		/// A null or empty name is ignored. Re-registering a name points the lookup table at the
		/// newest span, but the older span stays in namedCells unless the comparer treats the two
		/// as equal.
		/// </summary>
		public void RegisterNamedCell(RectangleF bounds, string name)
		{
			if(name != null)
			{
				if(name.Length > 0)
				{
					TextSpan2 span = new TextSpan2(bounds, name);
					this.namedCells[span] = span;
					this.namedCellsByName[name] = span;
				}
			}
		}

		/// <summary>
		/// The cell is dropped without any error when targetName is null or has not been
		/// registered, so RegisterNamedCell for the target has to run first.
		/// </summary>
		public void AddLinkedCell(RectangleF bounds, string text, string targetName)
		{
			TextSpan2 target = null;
			if(targetName != null)
			{
				// Hashtable returns null for a missing key, which leads to the silent skip below.
				target = (TextSpan2)this.namedCellsByName[targetName];
			}
			if(target != null)
			{
				TextBlock block = new TextBlock(bounds, text, targetName, target);
				this.linkedCells[block] = block;
			}
		}

		public void AddFormattedBlock(string name, string type, RectangleF bounds, string text, string url, string font, string color, string style, NameValueCollection attributes)
		{
			PageRegion region = new PageRegion(name, type, bounds, text, url, font, color, style, attributes);
			this.formattedBlocks[region]=region;
		}

		public void AddAlternateFormattedBlock(string name, string type, RectangleF bounds, string text, string url, string font, string color, string style, NameValueCollection attributes)
		{
			PageRegion region = new PageRegion(name, type, bounds, text, url, font, color, style, attributes);
			this.alternateBlocks[region] = region;
		}

		/// <summary>
		/// These items go into an unsorted list and keep the order in which they were added.
		/// </summary>
		public void AddSimpleItem(RectangleF bounds)
		{
			BoundsBox item = new BoundsBox(bounds);
			this.simpleItems.Add(item);
		}
	}

	/// <summary>
	/// Orders FlowItem objects, and throws if either argument is not a FlowItem.
	/// </summary>
	internal class ElementComparer : IComparer {
		public int Compare(object x, object y)
		{
			FlowItem first = null;
			FlowItem second = null;
			if(!(x is FlowItem) || !(y is FlowItem))
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("???O??? &, ???l??????C", 10));
			}
			first = (FlowItem)x;
			second = (FlowItem)y;
			// The smaller ᩈ value sorts first. For example, 3 against 5 gives Math.Sign(-2) = -1.
			if(first.ᩈ() != second.ᩈ())
			{
				return Math.Sign(first.ᩈ() - second.ᩈ());
			}
			// When ᩈ values are equal, a SizedItem sorts before any other kind of item.
			if(first is SizedItem && !(second is SizedItem))
			{
				return -1;
			}
			if(second is SizedItem && !(first is SizedItem))
			{
				return 1;
			}
			// Two SizedItems with equal ᩈ always return -1 and never 0.
			if(first is SizedItem)
			{
				return -1;
			}
			// Equal ᩊ values also return -1, so once the type check passes this comparer never
			// returns zero.
			if(first.ᩊ() == second.ᩊ())
			{
				return -1;
			}
			// The order is descending on ᩊ. For example, 7 against 2 gives Math.Sign(-5) = -1, so
			// the item with the larger ᩊ comes first.
			return Math.Sign(-(first.ᩊ() - second.ᩊ()));
		}
	}
}
