/*
 * Wraps a rectangle together with a separately stored top coordinate and an active flag. ᩈ, ᩊ and
 * ᩌ forward to GetTop, GetHeight and GetActive.
 */
using System.Drawing;

namespace talvira
{
	internal class BoundedItem : FlowItem
	{
		public BoundedItem(RectangleF bounds, bool active)
		{
			// top starts as bounds.Top but is kept apart afterwards, so SetTop never moves the
			// rectangle and SetHeight never changes top.
			this.top = bounds.Top;
			this.bounds = bounds;
			this.active = active;
		}

		public float GetTop()
		{
			return this.top;
		}

		public void SetTop(float top)
		{
			this.top = top;
		}

		public float GetHeight()
		{
			return this.bounds.Height;
		}

		public void SetHeight(float height)
		{
			this.bounds.Height = height;
		}

		public bool GetActive()
		{
			return this.active;
		}

		public void SetActive(bool active)
		{
			this.active = active;
		}

		public float ᩈ() { return this.GetTop(); }

		public float ᩊ() { return this.GetHeight(); }

		public bool ᩌ() { return this.GetActive(); }

		private float top;

		private RectangleF bounds;

		private bool active;
	}
}
