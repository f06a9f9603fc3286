/*
 * Keeps an unordered list of shapes and answers rectangle queries by asking each shape's
 * four-argument ᜁ. Contains, Intersects, IsExcluded and the ᜁ and ᜂ query overloads all forward to
 * HitTest, so they give identical answers. ContainsBounds alone adds a second check against each
 * shape's ᜁ() values.
 */
using System.Collections;

namespace talvira
{
	internal class ShapeCollection
	{
		public void AddShape(Shape shape)
		{
			shapes.Add(shape);
		}

		/// <summary>
		/// Starts empty, so every query returns false until a shape is added.
		/// </summary>
		private ArrayList shapes = new ArrayList();

		public int Count()
		{
			return shapes.Count;
		}

		/// <summary>
		/// Stops at the first shape whose ᜁ accepts the rectangle; insertion order changes only how
		/// many shapes are checked.
		/// </summary>
		public bool HitTest(double x, double y, double width, double height)
		{
			foreach (Shape shape in shapes)
			{
				if (shape.ᜁ(x, y, width, height))
				{
					return true;
				}
			}

			return false;
		}

		public void ᜁ(Shape shape)
		{
			this.AddShape(shape);
		}

		public int ᜁ()
		{
			return this.Count();
		}

		public bool ᜁ(double x, double y, double width, double height)
		{
			return this.HitTest(x, y, width, height);
		}

		public bool ᜂ(double x, double y, double width, double height)
		{
			return this.HitTest(x, y, width, height);
		}

		public bool Contains(double x, double y, double width, double height)
		{
			return this.HitTest(x, y, width, height);
		}

		public bool Intersects(double x, double y, double width, double height)
		{
			return this.HitTest(x, y, width, height);
		}

		public bool IsExcluded(double x, double y, double width, double height)
		{
			return this.HitTest(x, y, width, height);
		}

		/// <summary>
		/// A shape counts only if ᜁ accepts it and its ᜁ() X, Y, Width or Height differs exactly
		/// from the query: (0,0,10,10) against (0,0,10,12) gives true, while an exact match is
		/// skipped.
		/// </summary>
		public bool ContainsBounds(double x, double y, double width, double height)
		{
			foreach (Shape shape in shapes)
			{
				if (!shape.ᜁ(x, y, width, height))
				{
					continue;
				}

				if (shape.ᜁ().X != x
					|| shape.ᜁ().Y != y
					|| shape.ᜁ().Width != width
					|| shape.ᜁ().Height != height)
				{
					return true;
				}
			}

			return false;
		}
	}
}
