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
			AddNumberEntry();
			AddStringChild();
			base.ApplyTo(writer);
		}

		protected virtual void AddNumberEntry()
		{
			if (!ContainsName(ViewerPreferences.DecryptString("", 5)))
			{
				Add(ViewerPreferences.DecryptString("", 5), new PdfNumber(GetLevel()));
			}
		}

		protected virtual void AddStringChild()
		{
			if (!ContainsName(ViewerPreferences.DecryptString("", 11)) && ViewerPreference.AreNotEqual(GetValue(), null))
			{
				Add(ViewerPreferences.DecryptString("", 11), GetValue());
			}
		}

		private void AddTypeEntry()
		{
			if (!ContainsName(ViewerPreferences.DecryptString("", 12)))
			{
				Add(ViewerPreferences.DecryptString("", 12), new ViewerPreference(ViewerPreferences.DecryptString("", 12)));
			}
		}
	}
}
