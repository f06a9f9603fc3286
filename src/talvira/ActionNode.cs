/*
 * Abstract base for dictionaries typed as Pattern that fill in their PatternType and Name entries
 * just before being written. The constructor adds Type, ApplyTo adds the rest, and each step skips
 * a key already present, so entries added earlier win.
 */
using EvoPdf;
using System;
namespace talvira
{
	internal abstract class ActionNode: ElementDictionary
	{
		private ViewerPreference entryValue;

		protected abstract int GetLevel();

		protected internal ViewerPreference GetValue()
		{
			if (ViewerPreference.AreEqual(entryValue, null))
			{
				entryValue = new ViewerPreference();
			}
			return entryValue;
		}

		public ActionNode()
		{
			AddTypeEntry();
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 4));
			}
			// Subclasses supply the PatternType number through GetLevel.
			AddNumberEntry();
			AddStringChild();
			base.ApplyTo(writer);
		}

		protected virtual void AddNumberEntry()
		{
			if (!ContainsName("PatternType"))
			{
				Add("PatternType", new PdfNumber(GetLevel()));
			}
		}

		protected virtual void AddStringChild()
		{
			if (!ContainsName("Name") && ViewerPreference.AreNotEqual(GetValue(), null))
			{
				Add("Name", GetValue());
			}
		}

		private void AddTypeEntry()
		{
			if (!ContainsName("Type"))
			{
				Add("Type", new ViewerPreference("Pattern"));
			}
		}
	}
}
