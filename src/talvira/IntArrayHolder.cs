/*
 * Holds one int array by reference. GetValues and GlyphOffsets return the same stored array, and
 * SetValues replaces the reference without copying.
 */
namespace talvira
{
	internal class IntArrayHolder
	{
		private int[] values;

        [System.Runtime.CompilerServices.SpecialName]
		public int[] GetValues()
		{
			return this.values;
		}

		public int[] GlyphOffsets()
		{
			return this.values;
		}

        [System.Runtime.CompilerServices.SpecialName]
		public void SetValues(int[] newValues)
		{
			if (this.values != newValues)
			{
				this.values = newValues;
			}
		}
    }
}
