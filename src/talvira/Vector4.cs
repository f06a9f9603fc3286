/*
 * Stores four float components and raises Changed whenever a component is written through a
 * property. UniformValue writes all four at once and fires a single Changed. Its getter and
 * IsUniform count the vector as uniform only when all components are equal. Equality compares
 * component values.
 */
using System;

namespace talvira
{
	internal sealed class Vector4 : ICloneable
	{
		private float x = 0f;

		private float y = 0f;

		private float z = 0f;

		private float w = 0f;

		internal event EventHandler Changed;

		public float X
		{
			get
			{
				return this.x;
			}
			set
			{
				this.x = value;
				this.RaiseChanged(EventArgs.Empty);
			}
		}

		public float Y
		{
			get
			{
				return this.y;
			}
			set
			{
				this.y = value;
				this.RaiseChanged(EventArgs.Empty);
			}
		}

		public float Z
		{
			get
			{
				return this.z;
			}
			set
			{
				this.z = value;
				this.RaiseChanged(EventArgs.Empty);
			}
		}

		public float W
		{
			get
			{
				return this.w;
			}
			set
			{
				this.w = value;
				this.RaiseChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Reads as 0 when the components differ, e.g. X=Y=Z=1, W=2 gives 0, so a 0 result does not
		/// prove the vector is uniform.
		/// </summary>
		public float UniformValue
		{
			get
			{
				if (this.IsUniform)
				{
					return this.w;
				}
				return 0f;
			}
			set
			{
				this.x = value;
				this.w = value;
				this.y = value;
				this.z = value;
				this.RaiseChanged(EventArgs.Empty);
			}
		}

		public bool IsUniform
		{
			get
			{
				if (this.x != this.w)
				{
					return false;
				}
				if (this.x != this.y)
				{
					return false;
				}
				return this.x == this.z;
			}
		}

		public bool IsZero
		{
			get
			{
				if (this.X != 0f)
				{
					return false;
				}
				if (this.W != 0f)
				{
					return false;
				}
				if (this.Y != 0f)
				{
					return false;
				}
				return this.Z == 0f;
			}
		}

		public static Vector4 Zero()
		{
			return new Vector4(0f);
		}

		public static Vector4 One()
		{
			return new Vector4(1f);
		}

		private void RaiseChanged(EventArgs e)
		{
			this.OnChanged(e);
		}

		/// <summary>
		/// With no subscribers, the null check skips the call.
		/// </summary>
		private void OnChanged(EventArgs e)
		{
			if (this.Changed == null)
			{
				return;
			}
			this.Changed(this, e);
		}

		public Vector4()
		{
		}

		public Vector4(float value)
		{
			this.x = value;
			this.w = value;
			this.y = value;
			this.z = value;
		}

		/// <summary>
		/// Parameters run x, w, y, z, so Vector4(1, 2, 3, 4) sets W to 2, Y to 3 and Z to 4.
		/// </summary>
		public Vector4(float x, float w, float y, float z)
		{
			this.x = x;
			this.w = w;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// The same reference, including two nulls, gives true. A null or non-Vector4 right gives
		/// false. Otherwise all four components must match exactly.
		/// </summary>
		public static bool AreEqual(Vector4 left, object right)
		{
			if ((object)left == right)
			{
				return true;
			}
			Vector4 other = right as Vector4;
			bool result = false;
			if (other == null)
			{
				return result;
			}
			result = (left.z == other.z && left.w == other.w && left.x == other.x && left.y == other.y);
			return result;
		}

		public static bool AreNotEqual(Vector4 left, object right)
		{
			return !AreEqual(left, right);
		}

		public override bool Equals(object obj)
		{
			return AreEqual(this, obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Copies component values only. The copy starts with no Changed handlers, so its setters
		/// notify nobody.
		/// </summary>
		public object Clone()
		{
			return new Vector4
			{
				X = this.X,
				W = this.W,
				Y = this.Y,
				Z = this.Z
			};
		}
	}
}
