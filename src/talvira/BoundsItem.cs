/*
 * Wraps a rectangle whose Y and height can be read and changed. ᩈ, ᩊ and ᩌ report its Y, its
 * height and a visibility that is always true.
 */
using System.Drawing;

namespace talvira
{
	internal class BoundsItem : FlowItem
	{
		public BoundsItem(RectangleF bounds)
		{
			this.bounds = bounds;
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

		public bool GetIsVisible()
		{
			return true;
		}

		/// <summary>
		/// The argument is ignored, so GetIsVisible and ᩌ stay true whatever is passed.
		/// </summary>
		public void SetIsVisible(bool visible)
		{
		}

		public float ᩈ() { return this.GetY(); }

		public float ᩊ() { return this.GetHeight(); }

		public bool ᩌ() { return this.GetIsVisible(); }

		private RectangleF bounds;
	}
}
