/*
 * Holds a string with its count of space-separated words, a scale factor and an enabled flag, and
 * recounts the words whenever Text changes.
 */
using System;
using EvoPdf;

namespace talvira
{
	#region Struct CountedText

	internal struct CountedText
	{
		private string text;
		private int wordCount;
		private float scale;
		private bool enabled;

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				if (text != value)
				{
					text = value;
					string trimmed = Text.Trim();
					// Only single spaces split after the trim, so empty text counts as 1 and "a
					// b" counts as 3 because of the empty piece between the two spaces.
					wordCount = trimmed.Split(new char[] { ' ' }).Length;
				}
			}
		}

		public int WordCount
		{
			get
			{
				return wordCount;
			}
		}

		public float Scale
		{
			get
			{
				return scale;
			}
			set
			{
				if (scale != value)
				{
					scale = value;
				}
			}
		}

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				if (enabled != value)
				{
					enabled = value;
				}
			}
		}

		public CountedText(string text, float scale)
		{
			int key = 0;
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString(string.Empty, key));
			}
			// Starting from null makes the Text setter always see a change, so wordCount is
			// computed for the given text.
			this.text = null;
			wordCount = 0;
			this.scale = scale;
			enabled = false;
			Text = text;
		}
	}

	#endregion
}
