/*
 * Collects named file references in a list sorted by ordinal string order, so duplicate names get
 * " (2)", " (3)" and so on appended. On write, it emits them as a Names array of alternating name
 * strings and references.
 */
using System;
using System.Collections;

namespace talvira
{
	internal class EmbeddedFilesTree : ElementDictionary
	{
		private SortedList files = new SortedList(StringComparer.Ordinal);

		public void Add(string name, FileReference file)
		{
			string key = name;
			// The counter starts at 2, so the second "a.txt" becomes "a.txt (2)" and the third
			// becomes "a.txt (3)".
			for (int i = 2; this.files.ContainsKey(key); i++)
			{
				key = name + " (" + i + ")";
			}
			this.files.Add(key, file);
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			ElementList names = new ElementList();
			foreach (DictionaryEntry entry in this.files)
			{
				names.AppendItem(new TextString((string)entry.Key));
				names.AppendItem(new Wrapper((FileReference)entry.Value));
			}
			this.Put("Names", names);
			base.ApplyTo(writer);
		}
	}
}
