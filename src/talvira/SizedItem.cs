/*
 * Stores a value, a Transform, a rectangle and an enabled flag, but only the value and the flag
 * can be read or set. ᩈ, ᩊ and ᩌ forward to GetValue, GetWeight and GetEnabled.
 */
using System.Drawing;

namespace talvira
{
	internal class SizedItem : FlowItem
	{
		public SizedItem(float value, Transform transform, RectangleF bounds, bool enabled)
		{
			this.value = value;
			this.transform = transform;
			this.bounds = bounds;
			this.enabled = enabled;
		}

		public float GetValue()
		{
			return this.value;
		}

		public void SetValue(float value)
		{
			this.value = value;
		}

		/// <summary>
		/// The weight is fixed at -1 and SetWeight discards its argument, so ᩊ here always yields
		/// -1.
		/// </summary>
		public float GetWeight()
		{
			return -1f;
		}

		public void SetWeight(float weight)
		{
		}

		public bool GetEnabled()
		{
			return this.enabled;
		}

		public void SetEnabled(bool enabled)
		{
			this.enabled = enabled;
		}

		public float ᩈ() { return this.GetValue(); }

		public float ᩊ() { return this.GetWeight(); }

		public bool ᩌ() { return this.GetEnabled(); }

		private float value;

		private Transform transform;

		private RectangleF bounds;

		private bool enabled;
	}
}
