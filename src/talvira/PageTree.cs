/*
 * PageTree wraps a dictionary that the writer resolves from a node, and reads and replaces one
 * preference entry in it. The current entry and a container dictionary are each resolved lazily on
 * first use and then cached. Callers can set the current entry to a key found by scanning the
 * container's nested dictionary, or to a newly created preference. Either change sets a modified
 * flag, and ApplyTo then writes the current entry back before serializing the dictionary.
 */
using System;

namespace talvira
{
	class PageTree : IStreamState
	{
		private ElementDictionary pages;
		private PdfObjectWriter writer;
		/// <summary>
		/// Stays null until GetCurrent resolves it or a selection replaces it.
		/// </summary>
		private ViewerPreference current;
		/// <summary>
		/// Set by both selection paths so that ApplyTo re-puts the current entry.
		/// </summary>
		private bool modified;
		private ElementDictionary container;
		/// <summary>
		/// Cached after the first scan and never cleared, so later container changes go unseen.
		/// </summary>
		private ViewerPreference foundItem;
		private ZoomMode2 source;
		private LineCapStyle2 options;

		public ZoomMode2 Source()
		{
			return source;
		}

		public void Source(ZoomMode2 value)
		{
			source = value;
		}

		public LineCapStyle2 Options()
		{
			return options;
		}

		public void Options(LineCapStyle2 value)
		{
			options = value;
		}

		/// <summary>
		/// These interface properties forward to the method pairs, so the state lives only in the
		/// fields.
		/// </summary>
		ZoomMode2 IStreamState.Source { get { return this.Source(); } set { this.Source(value); } }

		LineCapStyle2 IStreamState.Options { get { return this.Options(); } set { this.Options(value); } }

		bool IStreamState.IsActive { get { return this.IsActive(); } set { this.IsActive(value); } }

		public bool IsActive()
		{
			return isActive;
		}

		public void IsActive(bool value)
		{
			isActive = value;
		}

		public bool HasCurrentItem()
		{
			return this.GetCurrent().GetName() != EvoPdf.ViewerPreferences.DecryptString("", 10);
		}

		/// <summary>
		/// When true, this goes through SetCurrent, which throws if the scan found nothing. When
		/// false, the new preference stays only in the field until ApplyTo.
		/// </summary>
		public void ApplySelection(bool useFoundItem)
		{
			if (useFoundItem)
			{
				this.SetCurrent(this.FindItem());
			}
			else
			{
				this.current = new ViewerPreference(EvoPdf.ViewerPreferences.DecryptString("", 12));
				this.modified = true;
			}
		}

		public ViewerPreference FindItem()
		{
			if (ViewerPreference.AreEqual(foundItem, null))
			{
				foreach (DictionaryEntryWrapper entry in this.writer.Resolve(this.GetContainer().GetEntry(EvoPdf.ViewerPreferences.DecryptString("", 9))) as ElementDictionary)
				{
					// The loop keeps overwriting, so the last qualifying key wins: for keys A
					// (excluded), B and C, the result is C.
					if (entry.GetKey().GetName() != EvoPdf.ViewerPreferences.DecryptString("", 9))
					{
						foundItem = entry.GetKey();
					}
				}
			}
			return foundItem;
		}

		internal ElementDictionary GetPages()
		{
			return this.pages;
		}

		private ViewerPreference GetCurrent()
		{
			if (ViewerPreference.AreEqual(this.current, null))
			{
				this.current = this.writer.Resolve(this.pages.GetEntry(EvoPdf.ViewerPreferences.DecryptString("", 4))) as ViewerPreference;
			}
			return this.current;
		}

		private void SetCurrent(ViewerPreference value)
		{
			// The value is validated before any state changes, so a rejected value leaves pages
			// and the flag untouched.
			if (ViewerPreference.AreEqual(value, null) || value.GetName() == string.Empty)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 2));
			}
			this.current = value;
			this.pages.Put(EvoPdf.ViewerPreferences.DecryptString("", 2), this.current);
			this.modified = true;
		}

		private ElementDictionary GetContainer()
		{
			if (this.container == null)
			{
				IStreamState entry = this.pages.GetEntry(EvoPdf.ViewerPreferences.DecryptString("", 1));
				// If the entry is missing, the container stays null and the lookup repeats on the
				// next call.
				if (entry != null)
				{
					this.container = this.writer.Resolve(entry) as ElementDictionary;
				}
			}
			return this.container;
		}

		private bool isActive = true;

		public PageTree(PdfObjectWriter writer, IStreamState node)
		{
			if (writer == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 18));
			}
			if (node == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 18));
			}
			this.writer = writer;
			this.pages = this.writer.Resolve(node) as ElementDictionary;
		}

		public void ApplyTo(ObjectStreamWriter output)
		{
			// An unmodified tree serializes exactly as it was resolved.
			if (this.modified)
			{
				this.pages.Put(EvoPdf.ViewerPreferences.DecryptString("", 2), this.current);
			}
			this.pages.ApplyTo(output);
		}

		internal bool ContainsPage(string name)
		{
			return this.pages.ContainsName(name);
		}
	}

}
