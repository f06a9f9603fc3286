/*
 * Keeps a dictionary with five named sub-entries, "Font", "XObject", "ProcSet", "Pattern" and
 * "ExtGState", and mirrors each one in a field so callers can reach it without a lookup. Accessors
 * create the sub-dictionaries lazily and insert them under their name only when that name is
 * absent. The Add methods wrap an item and register it under a name, and they return false if that
 * name is already taken. Constructors fill the fields from an existing dictionary, either by
 * unwrapping entries or by resolving them through a writer, or they build the fields from another
 * node. LoadFrom passes each of the five entries to a writer in a fixed order.
 */
using System;

namespace talvira
{
	internal class OutlineNode : ElementDictionary
	{
		/// <summary>
		/// Created under "XObject" by Pages() and read from that entry by the constructors; keys,
		/// destinations, actions and entries do the same for "Font", "Pattern", "ExtGState" and
		/// "ProcSet".
		/// </summary>
		private ElementDictionary pages;
		private ElementDictionary keys;
		private ElementDictionary destinations;
		private ElementDictionary actions;
		private EntryCollection firstChild;
		private EntryList entries;

		[System.Runtime.CompilerServices.SpecialName]
		public void SetFirstChild(EntryCollection value)
		{
			// Setting the same collection again skips the merge, so its entries are not copied a
			// second time.
			if (firstChild != value)
			{
				// CopyChildren merges value's pairs into an existing "Pattern" entry, or stores
				// value itself when there is none.
				this.CopyChildren("Pattern", (ElementDictionary)value);
				firstChild = value;
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		protected internal ElementDictionary Pages()
		{
			if (pages == null)
			{
				pages = new ElementDictionary();
				// If the node already has an entry under this name, that entry is left in place.
				if (!ContainsName("XObject"))
				{
					ViewerPreference name = CreateName("XObject");
					Add(name, (IStreamState)pages);
				}
			}
			
			return pages;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		protected internal ElementDictionary Keys()
		{
			if (keys == null)
			{
				keys = new ElementDictionary();
				if (!ContainsName("Font"))
				{
					ViewerPreference name = CreateName("Font");
					Add(name, (IStreamState)keys);
				}
			}

			return keys;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		protected internal ElementDictionary Destinations()
		{
			if (destinations == null)
			{
				destinations = new ElementDictionary();
				if (!ContainsName("Pattern"))
				{
					ViewerPreference name = CreateName("Pattern");
					Add(name, (IStreamState)destinations);
				}
			}

			return destinations;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		protected internal ElementDictionary Actions()
		{
			if (actions == null)
			{
				this.EnsureActions();
			}

			return actions;
		}

		public OutlineNode()
		{
			// A new node starts with an empty "ProcSet" list.
			entries = new EntryList();
			Add("ProcSet", (IStreamState)entries);
		}
		
		internal OutlineNode(ElementDictionary source)
			: base(source)
		{
			// Unwrap replaces a Wrapper with its target, and the "as" cast leaves a field null
			// when the entry is missing or has another type.
			IStreamState entry = GetEntry("Font");
			keys = this.Unwrap(entry) as ElementDictionary;
			entry = GetEntry("XObject");
			pages = this.Unwrap(entry) as ElementDictionary;
			entry = GetEntry("ProcSet");
			if (entry != null)
			{
				entries = new EntryList(this.Unwrap(entry) as ElementList);
			}
			entry = GetEntry("Pattern");
			if (entry != null)
			{
				destinations = this.Unwrap(entry) as ElementDictionary;
				// firstChild is built from the same dictionary that destinations refers to.
				firstChild = new EntryCollection(destinations);
			}
			entry = GetEntry("ExtGState");
			actions = this.Unwrap(entry) as ElementDictionary;
		}
		
		internal OutlineNode(ElementDictionary source, PdfObjectWriter writer)
			: base(source)
		{
			Render(writer);
			IStreamState entry = GetEntry("Font");
			// Here entries are resolved through the writer instead of being unwrapped locally.
			keys = writer.Resolve(entry) as ElementDictionary;
			entry = GetEntry("XObject");
			pages = writer.Resolve(entry) as ElementDictionary;
			entry = GetEntry("ProcSet");
			if (entry != null)
			{
				ElementList list = writer.Resolve(entry) as ElementList;
				// A "ProcSet" entry that does not resolve to a list leaves entries null.
				if (list != null)
				{
					entries = new EntryList(list);
				}
			}
			entry = GetEntry("Pattern");
			if (entry != null)
			{
				destinations = writer.Resolve(entry) as ElementDictionary;
				firstChild = new EntryCollection(destinations);
			}
			entry = GetEntry("ExtGState");
			actions = writer.Resolve(entry) as ElementDictionary;
		}

		public OutlineNode(OutlineNode source)
			: base(source)
		{
			if (source == null)
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 9));
			if (source.pages != null)
			{
				// Each sub-collection that source has is passed to a new instance and then set
				// under its name, so the field and the stored entry refer to the same object.
				pages = new ElementDictionary(source.pages);
				SetItem("XObject", (IStreamState)pages);
			}
			if (source.keys != null)
			{
				keys = new ElementDictionary(source.keys);
				SetItem("Font", (IStreamState)keys);
			}
			if (source.actions != null)
			{
				actions = new ElementDictionary(source.actions);
				SetItem("ExtGState", (IStreamState)actions);
			}
			if (source.firstChild != null)
			{
				firstChild = new EntryCollection((ElementDictionary)source.firstChild);
				SetItem("Pattern", (IStreamState)firstChild);
			}
			if (source.entries != null)
			{
				entries = new EntryList((ElementList)source.entries);
				SetItem("ProcSet", (IStreamState)entries);
			}
		}
		
		public bool AddPageNode(ImageProxy page)
		{
			if (page == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 2));
			}
			// The name comes from MarkModified(), which is called again for the insert. An
			// existing name returns false and keeps the earlier entry.
			if (Pages().ContainsName(page.MarkModified()))
			{
				return false;
			}
			Wrapper wrapper = new Wrapper(page.GetSource());
			Pages().Add(page.MarkModified(), (IStreamState)wrapper);
			
			return true;
		}

		public bool AddNamedNode(SynchronizedFont font)
		{
			if (font == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
			}
			// The key is the font family, but the value wraps the glyph font.
			string name = font.GetFontFamily();
			if (Keys().ContainsName(name))
			{
				return false;
			}
			Wrapper wrapper = new Wrapper(font.GetGlyphFont());
			Keys().Add(name, (IStreamState)wrapper);

			return true;
		}

		public bool AddTargetNode(PageItem item)
		{
			if (item == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 2));
			}
			if (Destinations().ContainsName(item.ItemName))
			{
				return false;
			}
			Wrapper wrapper = new Wrapper(item);
			Destinations().Add(item.ItemName, (IStreamState)wrapper);

			return true;
		}

		public bool AddItemNode(BoxElement element)
		{
			if (element == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
			}
			// This shares Pages() with AddPageNode. A page and an element with the same name
			// collide, so whichever is added second returns false.
			if (Pages().ContainsName(element.GetText()))
			{
				return false;
			}
			Wrapper wrapper = new Wrapper(element);
			Pages().Add(element.GetText(), (IStreamState)wrapper);

			return true;
		}

		public bool AddContextNode(Document2 document, DisplaySettings settings)
		{
			if (settings == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
			}
			// Settings that have no PageLabel are given a name from the document through HasName
			// before the lookup.
			if (settings.PageLabel == null)
			{
				settings.HasName(document.GetUniqueName());
			}
			if (Actions().ContainsName(settings.PageLabel))
			{
				return false;
			}
			Wrapper wrapper = new Wrapper(settings);
			Actions().Add(settings.PageLabel, (IStreamState)wrapper);

			return true;
		}

		/// <summary>
		/// Forwards to AddPageNode, with the same duplicate rule and result.
		/// </summary>
		public bool ᜮ(ImageProxy page)
		{
			return this.AddPageNode(page);
		}

		public bool ᜮ(Document2 document, DisplaySettings settings)
		{
			return this.AddContextNode(document, settings);
		}

		public bool AddFont(SynchronizedFont font)
		{
			return this.AddNamedNode(font);
		}

		public bool AddImage(BoxElement element)
		{
			return this.AddItemNode(element);
		}

		public bool Add(PageItem item)
		{
			return this.AddTargetNode(item);
		}

		/// <summary>
		/// Uses SetFirstChild, which merges the collection's pairs into "Pattern" rather than
		/// replacing it.
		/// </summary>
		public void Add(EntryCollection patterns)
		{
			this.SetFirstChild(patterns);
		}

		protected internal ElementDictionary ᢁ()
		{
			return this.Pages();
		}

		internal void LoadFrom(PdfObjectWriter writer)
		{
			// The entries are written in the order Font, XObject, ProcSet, Pattern, ExtGState.
			this.WriteEntry(GetEntry("Font"), writer);
			this.WriteEntry(GetEntry("XObject"), writer);
			this.WriteEntry(GetEntry("ProcSet"), writer);
			this.WriteEntry(GetEntry("Pattern"), writer);
			this.WriteEntry(GetEntry("ExtGState"), writer);
		}
		
		protected void CopyChildren(string name, ElementDictionary children)
		{
			// A null name, an empty name and null children all throw.
			if (name == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
			}
			if (name.Length == 0)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
			}
			if (children == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
			}
			if (ContainsName(name))
			{
				// If the stored entry is not a dictionary, the pairs go into the destinations
				// field instead.
				ElementDictionary existing = GetEntry(name) as ElementDictionary ?? destinations;
				foreach (DictionaryEntryWrapper entry in children)
				{
					// Every pair from children is put into the existing dictionary.
					existing.Put(entry.GetKey(), entry.GetValue());
				}
			}
			else
			{
				ViewerPreference key = CreateName(name);
				Add(key, (IStreamState)children);
			}
		}

		private void EnsureActions()
		{
			actions = new ElementDictionary();
			// The field is always replaced, but it is stored only if "ExtGState" is absent.
			if (!ContainsName("ExtGState"))
			{
				Add("ExtGState", (IStreamState)actions);
			}
		}
		
		private IStreamState Unwrap(IStreamState entry)
		{
			Wrapper wrapper = entry as Wrapper;
			// Entries that are not wrappers, null included, are returned unchanged.
			if (Wrapper.Inequality(wrapper, (Wrapper)null))
			{
				entry = wrapper.GetTarget();
			}
			
			return entry;
		}

		private void WriteEntry(IStreamState entry, PdfObjectWriter writer)
		{
			Wrapper wrapper = entry as Wrapper;
			// The two checks are independent: a wrapper's target is appended directly, and a
			// TextSpan is first resolved through the writer.
			if (Wrapper.Inequality(wrapper, (Wrapper)null))
			{
				writer.AppendNode(wrapper.GetTarget());
			}
			TextSpan span = entry as TextSpan;
			if (TextSpan.NotEqualTo(span, (TextSpan)null))
			{
				writer.AppendNode(writer.Resolve((IStreamState)span));
			}
		}
	}
}
