/*
 * Abstract base for dictionaries that write ShadingType from GetKind at construction and a
 * ColorSpace entry at ApplyTo, each only when the key is absent.
 */
using System;
using EvoPdf;

namespace talvira
{
	internal abstract class ObjectNode: ElementDictionary
	{
		private ColorSpace2 reference;

		protected abstract int GetKind();

		public ColorSpace2 GetReference()
		{
			return reference;
		}

		public void SetReference(ColorSpace2 value)
		{
			if (reference != value)
			{
				reference = value;
			}
		}

		public ObjectNode()
		{
			AddTypeEntry();
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 7));
			}
			AddObjectChild();
			base.ApplyTo(writer);
		}

		private void AddTypeEntry()
		{
			if (!ContainsName("ShadingType"))
			{
				Add("ShadingType", new PdfNumber(GetKind()));
			}
		}

		protected virtual void AddObjectChild()
		{
			if (!ContainsName("ColorSpace"))
			{
				// The reference must be set before ApplyTo; a null reference throws here unless
				// ColorSpace was added directly.
				Add("ColorSpace", new ViewerPreference(GetReference().ToString()));
			}
		}
	}
}
