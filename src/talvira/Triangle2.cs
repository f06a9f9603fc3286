/*
 * Holds three points and a PageBoxType tag. The constructors choose the tag from how many points
 * they are given. Two or three points give Bezier, while a single point gives Line with A and B
 * left at the origin.
 */
using System.Drawing;

namespace talvira
{
	internal struct Triangle2
	{
		private PointF a;

		private PointF b;

		private PointF c;

		private PageBoxType kind;

		public PointF A
		{
			get
			{
				return this.a;
			}
			set
			{
				this.a = value;
			}
		}

		public PointF B
		{
			get
			{
				return this.b;
			}
			set
			{
				this.b = value;
			}
		}

		public PointF C
		{
			get
			{
				return this.c;
			}
			set
			{
				this.c = value;
			}
		}

		public PageBoxType Kind
		{
			get
			{
				return this.kind;
			}
			set
			{
				this.kind = value;
			}
		}

		public Triangle2(PointF a, PointF b, PointF c)
		{
			this.a = a;
			this.b = b;
			this.c = c;
			this.kind = PageBoxType.Bezier;
		}

		/// <summary>
		/// C is set to B, so the value carries B twice. For example, (1,2),(3,4) gives A=(1,2) and
		/// B=C=(3,4).
		/// </summary>
		public Triangle2(PointF a, PointF b)
		{
			this.a = a;
			this.b = b;
			this.c = b;
			this.kind = PageBoxType.Bezier;
		}

		/// <summary>
		/// Only C carries data here, and Kind is Line rather than Bezier.
		/// </summary>
		public Triangle2(PointF c)
		{
			this.a = new PointF(0f, 0f);
			this.b = new PointF(0f, 0f);
			this.c = c;
			this.kind = PageBoxType.Line;
		}

		public Triangle2(float ax, float ay, float bx, float by, float cx, float cy)
		{
			this.a = new PointF(ax, ay);
			this.b = new PointF(bx, by);
			this.c = new PointF(cx, cy);
			this.kind = PageBoxType.Bezier;
		}

		public Triangle2(float ax, float ay, float bx, float by)
		{
			this.a = new PointF(ax, ay);
			this.b = new PointF(bx, by);
			this.c = new PointF(bx, by);
			this.kind = PageBoxType.Bezier;
		}

		public Triangle2(float cx, float cy)
		{
			this.a = new PointF(0f, 0f);
			this.b = new PointF(0f, 0f);
			this.c = new PointF(cx, cy);
			this.kind = PageBoxType.Line;
		}
	}
}
