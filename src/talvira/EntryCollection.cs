/*
 * Holds entries in an ElementDictionary keyed by each entry's text, with the entry's action
 * wrapped as the value.
 */
using System;

namespace talvira
{
	internal class EntryCollection : ElementDictionary
	{
		public EntryCollection() : base()
		{
		}

		/// <exclude/>
		internal EntryCollection(ElementDictionary source) : base(source)
		{
		}

		public void AddEntry(ActionHolder entry)
		{
			int code = 2;
			// A null entry throws before anything is added.
			if (entry == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", code));
			}
			Wrapper wrapper = new Wrapper(entry.GetAction());
			base.Add(entry.GetText(), wrapper);
		}
	}
}
