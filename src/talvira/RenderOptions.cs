/*
 * Holds an enabled flag and a scale factor behind getter and setter methods. Each setter assigns
 * only when the new value differs. The fields start as false and 0 until they are set.
 */
namespace talvira
{
	internal class RenderOptions
	{
		private bool enabled;

		private float scale;

        [System.Runtime.CompilerServices.SpecialName]
		public bool GetEnabled()
		{
			return this.enabled;
		}

        [System.Runtime.CompilerServices.SpecialName]
		public void SetEnabled(bool value)
		{
			if (this.enabled != value)
			{
				this.enabled = value;
			}
		}

        [System.Runtime.CompilerServices.SpecialName]
		public float GetScale()
		{
			return this.scale;
		}

        [System.Runtime.CompilerServices.SpecialName]
		public void SetScale(float value)
		{
			if (this.scale != value)
			{
				this.scale = value;
			}
		}
    }
}
