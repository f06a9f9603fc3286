/*
 * Pairs an integer index with a float score and orders items by index first, then by score, both
 * ascending. CompareTo throws an exception for a null argument or one that is not a ScoredItem,
 * instead of ranking it.
 */
using EvoPdf;
using System;
using System.Text;

namespace talvira
{
	internal class ScoredItem : IComparable
	{
		private int index;

		private float score;

		public int Index()
		{
			return this.index;
		}

		public float Score()
		{
			return this.score;
		}

		public ScoredItem(int index, float score)
		{
			this.index = index;
			this.score = score;
		}

		/// <summary>
		/// The text is the index, then the score, each with the same fixed string fragment placed
		/// before and after it.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(ViewerPreferences.DecryptString("", 14));
			builder.Append(this.index);
			builder.Append(ViewerPreferences.DecryptString("", 14));
			builder.Append(ViewerPreferences.DecryptString("", 14));
			builder.Append(this.score);
			builder.Append(ViewerPreferences.DecryptString("", 14));
			return builder.ToString();
		}

		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 11));
			}
			ScoredItem other = obj as ScoredItem;
			if (other == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 11));
			}
			// Index decides first, so (2, 0.5) sorts after (1, 9.0); the score only breaks ties,
			// so (1, 0.2) comes before (1, 0.7).
			if (this.Index() > other.Index())
			{
				return 1;
			}
			if (this.Index() != other.Index())
			{
				return -1;
			}
			if (this.Score() > other.Score())
			{
				return 1;
			}
			if (this.Score() != other.Score())
			{
				return -1;
			}
			return 0;
		}
	}
}
