/*
 * Pairs a rectangle with a label string. Y and height are read and written on the rectangle, and
 * ᩈ, ᩊ and ᩌ forward to GetY, GetHeight and GetIsHidden.
 */
using System.Drawing;

namespace talvira
{
	internal class LabeledBounds : FlowItem
	{
		public LabeledBounds(RectangleF bounds, string label)
		{
			this.bounds = bounds;
			this.label = label;
		}

		public float GetY()
		{
			return this.bounds.Y;
		}

		public void SetY(float y)
		{
			this.bounds.Y = y;
		}

		public float GetHeight()
		{
			return this.bounds.Height;
		}

		public void SetHeight(float height)
		{
			this.bounds.Height = height;
		}

		/// <summary>
		/// This is a constant false, and SetIsHidden discards its argument, so ᩌ on this type
		/// always returns false.
		/// </summary>
		public bool GetIsHidden()
		{
			return false;
		}

		public void SetIsHidden(bool hidden)
		{
		}

		public float ᩈ() { return this.GetY(); }

		public float ᩊ() { return this.GetHeight(); }

		public bool ᩌ() { return this.GetIsHidden(); }

		private RectangleF bounds;

		private string label;
	}
}
