/*
 * Builds a PDF font descriptor dictionary from stored integer metrics, a name, a bounding box and
 * optional font program buffers. Setters only store values. ApplyTo then calls BuildEntries to
 * copy each value under its PDF key before the base dictionary writes. Field names do not match
 * the keys they feed: for example magnification becomes ItalicAngle, columns becomes Ascent, and
 * pageMode, not flags, supplies the /Flags entry. Entries are rebuilt on each ApplyTo call, so
 * setters may run in any order before writing.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal class ViewerLayout : ElementDictionary
	{
		/// <summary>
		/// Buffer written, wrapped, under FontFile3; while it is null neither FontFile3 nor the
		/// OpenType subtype is written.
		/// </summary>
		private ContentBuffer root;

		/// <summary>
		/// Buffer written, wrapped, under FontFile2, but only when Source is ZoomMode2.None and
		/// this is set.
		/// </summary>
		private ContentBuffer parent;

		/// <summary>
		/// Put under the Style key when not null.
		/// </summary>
		private TextEntry destination;

		/// <summary>
		/// Becomes the FontName entry; the constructor that takes arguments refuses a null or empty
		/// name.
		/// </summary>
		private string title;

		/// <summary>
		/// Despite its name this feeds AvgWidth; the descriptor's Flags entry comes from pageMode.
		/// </summary>
		private int flags;

		private int scale;

		private int zoom;

		private int rotation;

		private int columns;

		private int pageIndex;

		private int layout;

		private int magnification;

		private int transition;

		private int duration;

		private int margin;

		/// <summary>
		/// Converted to RectangleF when written as the FontBBox entry.
		/// </summary>
		private Rectangle bounds;

		private int pageMode;

		/// <summary>
		/// When true, AddFieldEntries tags the root buffer with Subtype OpenType.
		/// </summary>
		private bool enabled;

		[System.Runtime.CompilerServices.SpecialName]
		public void Enabled(bool value)
		{
			this.enabled = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TextEntry Destination()
		{
			return this.destination;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Destination(TextEntry value)
		{
			if (this.destination == value)
			{
				return;
			}
			this.destination = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Title()
		{
			return this.title;
		}

		/// <summary>
		/// Setter for the title field despite its name; Title() reads the same field back.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void HasName(string value)
		{
			if (!(this.title != value))
			{
				return;
			}
			this.title = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Flags()
		{
			return this.flags;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Flags(int value)
		{
			if (this.flags == value)
			{
				return;
			}
			this.flags = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Scale()
		{
			return this.scale;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Scale(int value)
		{
			if (this.scale == value)
			{
				return;
			}
			this.scale = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Zoom()
		{
			return this.zoom;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Zoom(int value)
		{
			if (this.zoom != value)
			{
				this.zoom = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Rotation()
		{
			return this.rotation;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Rotation(int value)
		{
			if (this.rotation != value)
			{
				this.rotation = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Columns()
		{
			return this.columns;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Columns(int value)
		{
			if (this.columns != value)
			{
				this.columns = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int PageIndex()
		{
			return this.pageIndex;
		}

		/// <summary>
		/// Negative values throw and leave the field unchanged; the stored value is written as
		/// XHeight.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void PageIndex(int value)
		{
			int key = 18;
			if (value < 0)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", key));
			}
			if (this.pageIndex != value)
			{
				this.pageIndex = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Layout()
		{
			return this.layout;
		}

		/// <summary>
		/// Negative values throw and leave the field unchanged; the stored value is written as
		/// CapHeight.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void Layout(int value)
		{
			int key = 0;
			if (value < 0)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", key));
			}
			if (this.layout != value)
			{
				this.layout = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Magnification()
		{
			return this.magnification;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Magnification(int value)
		{
			if (this.magnification != value)
			{
				this.magnification = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Transition()
		{
			return this.transition;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Transition(int value)
		{
			if (this.transition != value)
			{
				this.transition = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Duration()
		{
			return this.duration;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Duration(int value)
		{
			if (this.duration != value)
			{
				this.duration = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Margin()
		{
			return this.margin;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Margin(int value)
		{
			if (this.margin != value)
			{
				this.margin = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int PageMode()
		{
			return this.pageMode;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void PageMode(int value)
		{
			if (this.pageMode != value)
			{
				this.pageMode = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected internal Rectangle Bounds()
		{
			return this.bounds;
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected internal void Bounds(Rectangle value)
		{
			if (!(this.bounds != value))
			{
				return;
			}
			this.bounds = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected internal ContentBuffer Root()
		{
			return root;
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected internal void Root(ContentBuffer value)
		{
			if (root != value)
			{
				root = value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected internal ContentBuffer Parent()
		{
			return parent;
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected internal void Parent(ContentBuffer value)
		{
			if (parent != value)
			{
				parent = value;
			}
		}

		/// <summary>
		/// A null writer throws before any entry is built; otherwise the dictionary is filled first
		/// so the base class writes the current values.
		/// </summary>
		public override void ApplyTo(ObjectStreamWriter writer)
		{
			int key = 14;
			if (writer == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", key));
			}
			BuildEntries();
			base.ApplyTo(writer);
		}

		public ViewerLayout()
		{
		}

		/// <summary>
		/// values needs at least 11 items and any extras are ignored; by index they feed
		/// ItalicAngle, Ascent, Descent, Leading, CapHeight, XHeight, StemV, StemH, AvgWidth,
		/// MaxWidth and MissingWidth.
		/// </summary>
		internal ViewerLayout(string name, int mode, Rectangle area, int[] values)
		{
			int key = 16;
			if (name == null || name == string.Empty)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", key));
			}
			if (values.Length < 11)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", key));
			}
			// Fields are assigned directly, so the negative-value checks in the PageIndex and
			// Layout setters do not run for values passed here.
			title = name;
			pageMode = mode;
			bounds = area;
			magnification = values[0];
			columns = values[1];
			rotation = values[2];
			zoom = values[3];
			layout = values[4];
			pageIndex = values[5];
			duration = values[6];
			transition = values[7];
			flags = values[8];
			scale = values[9];
			margin = values[10];
		}

		/// <summary>
		/// Writes the entries in a fixed order. Style, FontFile3 and FontFile2 are not written when
		/// their sources are null.
		/// </summary>
		protected void BuildEntries()
		{
			AddNameEntry();
			AddTitleEntry();
			AddPageCountEntry();
			AddBoundsEntry();
			AddArrayEntry();
			AddMarginEntry();
			AddTransitionEntry();
			AddMagnificationEntry();
			AddLayoutEntry();
			AddPageIndexEntry();
			AddColumnsEntry();
			AddRotationEntry();
			AddZoomEntry();
			AddScaleEntry();
			Keys();
			AddDestinationEntry();
			AddFieldEntries();
			// Only a Source of ZoomMode2.None goes on to add FontFile2 from Parent; any other
			// source returns here.
			if (this.Source != ZoomMode2.None)
			{
				return;
			}
			MarkModified();
		}

		/// <summary>
		/// Type is always the name FontDescriptor, whatever the stored values are.
		/// </summary>
		protected void AddNameEntry()
		{
			int key = 11;
			ViewerPreference value = new ViewerPreference("FontDescriptor");
			Put("Type", value);
		}

		protected void AddTitleEntry()
		{
			int key = 10;
			ViewerPreference value = new ViewerPreference(Title());
			Put("FontName", value);
		}

		/// <summary>
		/// PageMode, widened to long, is the value for /Flags; for example a PageMode of 32 writes
		/// Flags 32.
		/// </summary>
		protected void AddPageCountEntry()
		{
			int key = 6;
			PdfNumber value = new PdfNumber((long)PageMode());
			Put("Flags", value);
		}

		protected void AddBoundsEntry()
		{
			int key = 8;
			BoundedElement value = new BoundedElement((RectangleF)Bounds());
			Put("FontBBox", value);
		}

		/// <summary>
		/// MissingWidth is added only when absent, so once it is present this method does not write
		/// a later Margin change; the other numeric keys are written with Put on every build.
		/// </summary>
		protected void AddArrayEntry()
		{
			int key = 8;
			if (ContainsName("MissingWidth"))
			{
				return;
			}
			PdfNumber value = new PdfNumber((long)Margin());
			Add("MissingWidth", value);
		}

		protected void AddMarginEntry()
		{
			int key = 10;
			// Duration supplies StemV.
			PdfNumber value = new PdfNumber((long)Duration());
			Put("StemV", value);
		}

		protected void AddTransitionEntry()
		{
			int key = 12;
			// Transition supplies StemH.
			PdfNumber value = new PdfNumber((long)Transition());
			Put("StemH", value);
		}

		protected void AddMagnificationEntry()
		{
			int key = 17;
			// Magnification supplies ItalicAngle.
			PdfNumber value = new PdfNumber((long)Magnification());
			Put("ItalicAngle", value);
		}

		protected void AddLayoutEntry()
		{
			int key = 17;
			PdfNumber value = new PdfNumber((long)Layout());
			Put("CapHeight", value);
		}

		protected void AddPageIndexEntry()
		{
			int key = 15;
			PdfNumber value = new PdfNumber((long)PageIndex());
			Put("XHeight", value);
		}

		protected void AddColumnsEntry()
		{
			int key = 9;
			// Columns supplies Ascent.
			PdfNumber value = new PdfNumber((long)Columns());
			Put("Ascent", value);
		}

		protected void AddRotationEntry()
		{
			int key = 17;
			// Rotation supplies Descent.
			PdfNumber value = new PdfNumber((long)Rotation());
			Put("Descent", value);
		}

		protected void AddZoomEntry()
		{
			int key = 7;
			// Zoom supplies Leading.
			PdfNumber value = new PdfNumber((long)Zoom());
			Put("Leading", value);
		}

		protected void AddScaleEntry()
		{
			int key = 11;
			// Scale supplies MaxWidth.
			PdfNumber value = new PdfNumber((long)Scale());
			Put("MaxWidth", value);
		}

		/// <summary>
		/// Despite its name, this writes Flags() under AvgWidth.
		/// </summary>
		protected void Keys()
		{
			int key = 15;
			PdfNumber value = new PdfNumber((long)Flags());
			Put("AvgWidth", value);
		}

		protected void AddDestinationEntry()
		{
			int key = 1;
			if (Destination() == null)
			{
				return;
			}
			// Style holds the TextEntry object itself, not a converted value.
			Put("Style", Destination());
		}

		/// <summary>
		/// Without a root buffer nothing is written here, and the enabled flag has no effect.
		/// </summary>
		protected void AddFieldEntries()
		{
			int key = 17;
			if (Root() == null)
			{
				return;
			}
			if (this.enabled)
			{
				// The subtype goes into the buffer itself, not into this dictionary, and is added
				// before the buffer is wrapped.
				this.Root().Add("Subtype", CreateName("OpenType"));
			}
			// The root buffer is stored inside a Wrapper rather than put into the dictionary
			// directly.
			Wrapper value = new Wrapper(Root());
			Put("FontFile3", value);
		}

		/// <summary>
		/// Despite its name, this only puts Parent, wrapped, under FontFile2 when Parent is set.
		/// </summary>
		protected void MarkModified()
		{
			int key = 14;
			if (Parent() == null)
			{
				return;
			}
			Wrapper value = new Wrapper(Parent());
			Put("FontFile2", value);
		}
	}
}
