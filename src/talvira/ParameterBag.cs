/*
 * Wraps a required array of values together with an owning GlyphCode and a dirty flag. The array
 * reference is stored as passed, not copied, so Values returns the caller's own array, and element
 * changes show through both references. The dirty flag changes only when callers set it.
 */
using System;

namespace talvira
{
	internal class ParameterBag
	{
		private object[] values;

		private bool isDirty;

		private GlyphCode owner;

		[System.Runtime.CompilerServices.SpecialName]
		public object[] Values()
		{
			return this.values;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public GlyphCode Owner()
		{
			return this.owner;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool IsDirty()
		{
			return this.isDirty;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void IsDirty(bool value)
		{
			if (this.isDirty != value)
			{
				this.isDirty = value;
			}
		}

		public ParameterBag(object[] values, GlyphCode owner)
		{
			int num = 17;
			if (values == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\ue262\uf287\ue2c8\ue2c6\ue2fd\ue29a\ue2d8\ue2cf\ue2c7\ue286\ue287\ue2d6\ue2ff\ue2c8\ue2db\ue2d9\ue2de\ue29e\ue2cb\ue2c4\ue2cf\ue2cf\ue2d6\ue2ff\ue299\ue2c4\ue2f7\ue2ce\ue2c7\ue2ec\ue27f\ue2d8\ue2d5\ue2c4\ue287\ue2ec\ue286\ue2c8\ue2df\ue2d9\ue2c8\ue2c7", num));
			}
			this.values = values;
			// Only values is checked, so owner may be null.
			this.owner = owner;
		}
	}
}
