/*
 * Holds a visibility flag, level, size, index and label. Visible and Label are set only through
 * the constructor, while Level, Size and Index can be changed later.
 */
using System;

namespace talvira
{
	#region Struct TextStyle

	/// <summary>
	/// Because this is a struct, it is copied on assignment, so setting Level, Size or Index on a
	/// copy leaves the original value unchanged.
	/// </summary>
	internal struct TextStyle
	{
		private bool visible;
		private int level;
		private float size;
		private int index;
		private string label;

		public bool Visible
		{
			get
			{
				return visible;
			}
		}

		public int Level
		{
			get
			{
				return level;
			}
			set
			{
				if (level != value)
				{
					level = value;
				}
			}
		}

		public float Size
		{
			get
			{
				return size;
			}
			set
			{
				if (value != size)
				{
					size = value;
				}
			}
		}

		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				if (index != value)
				{
					index = value;
				}
			}
		}

		internal string Label
		{
			get
			{
				return label;
			}
		}

		public TextStyle(bool visible, int level, float size, int index, string label)
		{
			this.visible = visible;
			this.level = level;
			this.size = size;
			this.index = index;
			this.label = label;
		}
	}

	#endregion
}
