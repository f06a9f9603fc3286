/*
 * Holds a mutable record of two rectangles, origin and size, plus a BoundsBox2 holder and a pinned
 * flag, each with its own getter and setter. Nothing links the fields, and until they are set they
 * stay empty rectangles, null and false.
 */
using System.Drawing;

namespace talvira
{
	internal class Placement
	{
		public RectangleF GetOrigin()
		{
			return this.origin;
		}

		public void SetOrigin(RectangleF origin)
		{
			this.origin = origin;
		}

		public BoundsBox2 GetHolder()
		{
			return this.holder;
		}

		public void SetHolder(BoundsBox2 holder)
		{
			this.holder = holder;
		}

		public RectangleF GetSize()
		{
			return this.size;
		}

		public void SetSize(RectangleF size)
		{
			this.size = size;
		}

		public bool GetPinned()
		{
			return this.pinned;
		}

		public void SetPinned(bool pinned)
		{
			this.pinned = pinned;
		}

		private RectangleF origin;

		private BoundsBox2 holder;

		private RectangleF size;

		private bool pinned;
	}
}
