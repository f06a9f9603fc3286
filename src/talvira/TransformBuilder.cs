/*
 * Builds a 2D affine matrix step by step and keeps running totals of each kind of step beside it.
 * Translate, Scale, Rotate and Skew each multiply a new matrix into the current one, so call order
 * changes the matrix, while the totals just add offsets and angles and multiply scales.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace talvira
{
	internal class TransformBuilder
	{
		public float OffsetX
		{
			get
			{
				return this.offsetX;
			}
		}

		public float OffsetY
		{
			get
			{
				return this.offsetY;
			}
		}

		public float ScaleX
		{
			get
			{
				return this.scaleX;
			}
		}

		public float ScaleY
		{
			get
			{
				return this.scaleY;
			}
		}

		public float Rotation
		{
			get
			{
				return this.rotation;
			}
		}

		public float SkewX
		{
			get
			{
				return this.skewX;
			}
		}

		public float SkewY
		{
			get
			{
				return this.skewY;
			}
		}

		protected internal Matrix Transform()
		{
			return this.matrix;
		}

		protected internal void Transform(Matrix value)
		{
			// A matrix given here is used from then on, but the running totals are not changed to
			// match it.
			if (this.matrix != value)
			{
				this.matrix = value;
			}
		}

		public TransformBuilder()
		{
			this.matrix = new Matrix(1f, 0f, 0f, 1f, 0f, 0f);
		}

		public void Translate(float dx, float dy)
		{
			this.matrix.Multiply(new Matrix(1f, 0f, 0f, 1f, dx, dy));
			// Totals ignore earlier scaling: after Scale(2, 2) then Translate(10, 0), OffsetX is
			// 10 while the matrix's own x offset is 20.
			this.offsetX += dx;
			this.offsetY += dy;
		}

		public void Translate(SizeF offset)
		{
			this.Translate(offset.Width, offset.Height);
		}

		public void Scale(float sx, float sy)
		{
			this.matrix.Multiply(new Matrix(sx, 0f, 0f, sy, 0f, 0f));
			this.scaleX *= sx;
			this.scaleY *= sy;
		}

		public void Scale(SizeF scale)
		{
			this.Scale(scale.Width, scale.Height);
		}

		public void Rotate(float angle)
		{
			// For 90 degrees the elements become cos 0 and sin 1, giving the matrix (0, 1, -1, 0).
			double num = ToRadians(angle);
			float num2 = (float)Math.Cos(num);
			float num3 = (float)Math.Sin(num);
			this.matrix.Multiply(new Matrix(num2, num3, -num3, num2, 0f, 0f));
			this.rotation += angle;
		}

		public void Skew(float angleX, float angleY)
		{
			// Angles become shear factors through their tangents, so 45 degrees gives a factor of
			// 1.
			float num = (float)Math.Tan(ToRadians(angleX));
			float num2 = (float)Math.Tan(ToRadians(angleY));
			this.matrix.Multiply(new Matrix(1f, num, num2, 1f, 0f, 0f));
			this.skewX += angleX;
			this.skewY += angleY;
		}

		public void Skew(SizeF angles)
		{
			this.Skew(angles.Width, angles.Height);
		}

		public override string ToString()
		{
			int num = 6;
			string text = "";
			for (int i = 0; i < this.matrix.Elements.Length; i++)
			{
				// Invariant culture keeps a dot as the decimal mark, and at most four decimals are
				// kept, so 0.70710677 prints as 0.7071; every element, the last included, is
				// followed by a space.
				text += this.matrix.Elements[i].ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
				text += " ";
			}
			return text;
		}

		public static double ToRadians(float degrees)
		{
			// Multiplies by pi over 180, so 180 degrees gives pi.
			return 0.017453292519943295 * (double)degrees;
		}

		private Matrix matrix;

		private float offsetX;

		private float offsetY;

		private float scaleX = 1f;

		private float scaleY = 1f;

		private float rotation;

		private float skewX;

		private float skewY;
	}
}
