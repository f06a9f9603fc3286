/*
 * Holds three integer measurements: width, height and depth. Each is read and written through a
 * pair of getter and setter methods with the same name, and each setter returns early when the
 * value is unchanged.
 */
namespace talvira
{
	internal class Metrics
	{
		public int Width()
		{
			return this.width;
		}

		public void Width(int value)
		{
			if (this.width == value)
			{
				return;
			}
			this.width = value;
		}

		public int Height()
		{
			return this.HeightValue;
		}

		public void Height(int value)
		{
			if (this.HeightValue == value)
			{
				return;
			}
			this.HeightValue = value;
		}

		public int Depth()
		{
			return this.depth;
		}

		public void Depth(int value)
		{
			if (this.depth == value)
			{
				return;
			}
			this.depth = value;
		}

		private int width;

		/// <summary>
		/// Public, so callers can also set the height directly without going through Height(int).
		/// </summary>
		public int HeightValue;

		private int depth;
	}
}
