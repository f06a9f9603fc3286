/*
 * Keeps a list of named ViewerPreference items without duplicate names. The default constructor
 * seeds it with "PDF", "Text" and "ImageC" in that order, and the copy constructor starts from
 * another list instead.
 */
using EvoPdf;
using talvira;

namespace talvira
{
	internal class EntryList : ElementList
	{
		public void AddMissingEntry()
		{
			// Adds the entry only when no item already has this value, so repeated calls still
			// leave one.
			if (ContainsEntry("PDF"))
			{
				return;
			}
			AddEntry("PDF");
		}

		public void AddOrUpdateEntry()
		{
			if (ContainsEntry("Text"))
			{
				return;
			}
			AddEntry("Text");
		}

		public void Refresh()
		{
			if (ContainsEntry("ImageC"))
			{
				return;
			}
			AddEntry("ImageC");
		}

		public EntryList()
		{
			AddDefaultEntries();
		}

		/// <summary>
		/// Skips AddDefaultEntries, so the items come only from the base copy of source.
		/// </summary>
		internal EntryList(ElementList source) : base(source)
		{
		}

		private void AddEntry(string name)
		{
			if (name == null)
			{
				throw new System.Exception(ViewerPreferences.DecryptString(" ÅÎÉ֩ܿΣѽڸԳˎΘ܅ߎгԲņȚ͖Ӌܛ۩ܳ؊Ԝג۽܏ߍ", 19));
			}
			ViewerPreference preference = new ViewerPreference(name);
			AppendItem(preference);
		}

		private bool ContainsEntry(string name)
		{
			if (name == null)
			{
				throw new System.Exception(ViewerPreferences.DecryptString("*\u000e\u000b=\u001f\"1!12+\u0002\r\u000b$-\u00150+\u0002\u000e-0\u0012", 2));
			}
			int count = Count;
			// This is a linear scan that skips items which are not ViewerPreference. Matching is
			// exact, case-sensitive string equality on Value().
			for (int index = 0; index < count; index++)
			{
				ViewerPreference preference = GetItem(index) as ViewerPreference;
				if (ViewerPreference.AreNotEqual(preference, null) && preference.Value() == name)
				{
					return true;
				}
			}
			return false;
		}

		private void AddDefaultEntries()
		{
			AddMissingEntry();
			AddOrUpdateEntry();
			Refresh();
		}
	}
}
