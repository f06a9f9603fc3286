/*
 * Builds a page dictionary whose boxes are created on demand at the media box's size. ApplyTo
 * first adds an "N" entry, which is either the keyed indexer or the default bounds box wrapped.
 * Unless the document's zoom mode is None, it then adds "R" and "D" entries, taken from the
 * indexers or from the margin and padding boxes. The base class then writes the dictionary.
 */
using EvoPdf;
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace talvira
{
	internal class PageDictionary : ElementDictionary, IBoxLayout
	{
		[DefaultMember("Item")]
		public class PageItemIndexer : ElementDictionary
		{
			private PageDictionary owner;

			[SpecialName]
			public IBoundedElement HasKey(ViewerPreference key)
			{
				Wrapper wrapper = this.GetItem(key) as Wrapper;
				if (Wrapper.Equality(wrapper, null))
				{
					wrapper = new Wrapper(this.owner.CreateBox() as BoxElement);
					Add(key, wrapper);
				}
				return wrapper.Value() as IBoundedElement;
			}

			public PageItemIndexer(PageDictionary owner)
			{
				this.owner = owner;
			}
		}

		private IBoundedElement bounds;

		private IBoundedElement margin;

		private IBoundedElement padding;

		private RectangleF mediaBox;

		private PageItemIndexer keys;

		private PageItemIndexer primaryBoxes;

		private PageItemIndexer secondaryBoxes;

		private Document2 document;

		[SpecialName]
		public IBoundedElement Bounds()
		{
			if (this.bounds == null)
			{
				this.bounds = this.CreateBox();
			}
			return this.bounds;
		}

		[SpecialName]
		public void SetResources(IBoundedElement value)
		{
			// Assigning the same box again does nothing. Padding falls back to the new bounds box
			// only when no padding was set, so "D" can share the bounds box.
			if (this.bounds == value)
			{
				return;
			}
			this.bounds = value;
			if (this.padding == null)
			{
				this.padding = this.bounds;
			}
		}

		[SpecialName]
		public IBoundedElement Margin()
		{
			if (this.margin == null)
			{
				this.margin = this.CreateBox();
			}
			return this.margin;
		}

		[SpecialName]
		public void SetAnnotations(IBoundedElement value)
		{
			this.margin = value;
		}

		[SpecialName]
		public IBoundedElement Padding()
		{
			if (this.padding == null)
			{
				this.padding = this.CreateBox();
			}
			return this.padding;
		}

		[SpecialName]
		public void SetContents(IBoundedElement value)
		{
			this.padding = value;
		}

		[SpecialName]
		public RectangleF GetMediaBox()
		{
			return this.mediaBox;
		}

		[SpecialName]
		public void SetMediaBox(RectangleF value)
		{
			this.mediaBox = value;
		}

		[SpecialName]
		public PageItemIndexer Keys()
		{
			if (this.keys == null)
			{
				this.keys = new PageItemIndexer(this);
			}
			return this.keys;
		}

		public PageDictionary(Document2 document, RectangleF mediaBox)
		{
			if (document == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			}
			this.document = document;
			this.SetMediaBox(mediaBox);
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 12));
			}
			// The entries are added just before the base write, so they reflect the box settings
			// at write time.
			this.AddContentsEntry();
			this.AddBoxEntries();
			base.ApplyTo(writer);
		}

		private void AddContentsEntry()
		{
			// When there is neither an indexer nor a bounds box, a default box is made so that "N"
			// always has a value.
			if (this.bounds == null && this.keys == null)
			{
				this.bounds = this.CreateBox();
			}
			IStreamState current = (this.keys != null) ? (IStreamState)this.keys : (IStreamState)this.bounds;
			// The indexer is stored directly, while a single box is wrapped first.
			Add("N", (this.keys != null) ? current : new Wrapper(current));
		}

		private void AddBoxEntries()
		{
			if (this.document.GetZoomMode() == ZoomMode2.None)
			{
				return;
			}
			// An indexer takes precedence over the margin box, and "R" is left out when both are
			// absent; "D" follows the same rule with padding.
			IStreamState first = (this.primaryBoxes != null) ? (IStreamState)this.primaryBoxes : (IStreamState)this.margin;
			if (first != null)
			{
				Wrapper value = new Wrapper(first);
				Add("R", value);
			}
			IStreamState second = (this.secondaryBoxes != null) ? (IStreamState)this.secondaryBoxes : (IStreamState)this.padding;
			if (second != null)
			{
				Wrapper value = new Wrapper(second);
				Add("D", value);
			}
		}

		private IBoundedElement CreateBox()
		{
			// The size is copied when the box is created, so a later SetMediaBox does not resize
			// boxes that already exist.
			return new BoxElement(this.document, this.GetMediaBox().Size);
		}
	}
}
