/*
 * Holds a line dash pattern: an array of dash and gap lengths plus a width value. It can be built
 * from a System.Drawing DashStyle scaled by a factor. FromDashStyle turns the style into lengths
 * through GetDashPattern, then FromDashArray and Create wrap them with width 0. ToString renders
 * the array and width as text through an ObjectStreamWriter. Clone gives the copy its own array.
 */
using EvoPdf;
using System;
using System.Drawing.Drawing2D;
using System.IO;

namespace talvira
{
	internal sealed class DashPattern : ICloneable
	{
		private float[] dashArray;

		private float width;

		public void Width(float value)
		{
			if (this.width != value)
			{
				this.width = value;
			}
		}

		public void DashArray(float[] value)
		{
			if (this.dashArray != value)
			{
				this.dashArray = value;
			}
		}

		public DashPattern(float[] dashArray, float width)
		{
			if (dashArray == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 11));
			}
			// The array reference is stored as given, so later changes the caller makes to that
			// array show through here; Clone is the way to get an independent copy.
			this.DashArray(dashArray);
			this.Width(width);
		}

		/// <summary>
		/// Lengths alternate dash and gap, each multiplied by scale; with scale 2, Dash gives [6,
		/// 2.6]. Solid, Custom and any other value give an empty array.
		/// </summary>
		public static float[] GetDashPattern(DashStyle style, float scale)
		{
			float[] array;
			switch (style)
			{
			case DashStyle.Dash:
				array = new float[]
				{
					3f * scale,
					1.3f * scale
				};
				break;
			case DashStyle.Dot:
				array = new float[]
				{
					1f * scale,
					1.3f * scale
				};
				break;
			case DashStyle.DashDot:
				array = new float[]
				{
					3f * scale,
					1.3f * scale,
					1f * scale,
					1.3f * scale
				};
				break;
			case DashStyle.DashDotDot:
				array = new float[]
				{
					3f * scale,
					1.3f * scale,
					1f * scale,
					1.3f * scale,
					1f * scale,
					1.3f * scale
				};
				break;
			default:
				array = new float[0];
				break;
			}
			return array;
		}

		public static DashPattern FromDashStyle(DashStyle style, float scale)
		{
			return FromDashArray(GetDashPattern(style, scale));
		}

		public static DashPattern FromDashArray(float[] dashArray)
		{
			return Create(dashArray, 0f);
		}

		public static DashPattern Create(float[] dashArray, float width)
		{
			if (dashArray == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 7));
			}
			return new DashPattern(dashArray, width);
		}

		/// <summary>
		/// Returns a new array and leaves values untouched; an empty input gives an empty result.
		/// </summary>
		public static float[] ScaleArray(float[] values, float factor)
		{
			if (values == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 10));
			}
			float[] array = new float[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				array[i] = values[i] * factor;
			}
			return array;
		}

		public override string ToString()
		{
			string result = string.Empty;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (ObjectStreamWriter writer = new ObjectStreamWriter(memoryStream))
				{
					// The text is the array, a single space, then the width, decoded with the
					// writer's own encoding.
					ElementList.FromFloats(this.dashArray).ApplyTo(writer);
					writer.WriteString(" ");
					new NumericElement(this.width).ApplyTo(writer);
					// Flush pushes any buffered output into the stream before its bytes are read.
					writer.Flush();
					result = new string(writer.Encoding.GetChars(memoryStream.ToArray()));
				}
			}
			return result;
		}

		public object Clone()
		{
			// MemberwiseClone copies width; the array is copied by hand so the clone and the
			// original do not share dash lengths.
			DashPattern result = (DashPattern)base.MemberwiseClone();
			float[] array = new float[this.dashArray.Length];
			this.dashArray.CopyTo(array, 0);
			result.dashArray = array;
			return result;
		}
	}
}
