/*
 * Holds an offset/length pair that prints itself as a PDF indirect reference and compares by
 * value. Source, Options and IsActive are carried along but do not affect equality, hashing or
 * output.
 */
using EvoPdf;
using talvira;

namespace talvira
{
	internal class TextSpan : IStreamState
	{
		private long offset;

		private int length;

		private bool isActive = true;

		private ZoomMode2 source;

		private LineCapStyle2 options;

		public ZoomMode2 Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
			}
		}

		public LineCapStyle2 Options
		{
			get
			{
				return options;
			}
			set
			{
				options = value;
			}
		}

		public bool IsActive
		{
			get
			{
				return isActive;
			}
			set
			{
				isActive = value;
			}
		}

		public long Offset
		{
			get
			{
				return offset;
			}
		}

		public int Length
		{
			get
			{
				return length;
			}
		}

		//the object number
		internal long ᜆ() => offset;

		/// <summary>
		/// Returns the same offset field as Offset and ᜆ().
		/// </summary>
		internal long ObjectNumber => offset;

		public TextSpan(long offset, int length)
		{
			this.offset = offset;
			this.length = length;
		}

		public override string ToString()
		{
			// For example, offset 12 and length 0 give "12 0 R".
			return string.Format("{0} {1} R", Offset, Length);
		}

		public override bool Equals(object obj)
		{
			TextSpan other = obj as TextSpan;
			// EqualTo against null is true only when other is null, so a null or non-TextSpan
			// argument returns false.
			if (EqualTo(other, null))
			{
				return false;
			}
			if (other.Offset != Offset)
			{
				return false;
			}
			return other.Length == Length;
		}

		public override int GetHashCode()
		{
			// Addition binds before the shift, so offset 1 and length 2 give 3 << 24 = 50331648.
			// The long result is then truncated to int.
			return (int)(offset + length << 24);
		}

		public static bool EqualTo(TextSpan left, TextSpan right)
		{
			object leftObject = left;
			object rightObject = right;
			// Comparing as object keeps == a reference check, so two nulls are equal and a single
			// null is not.
			if (leftObject == null || rightObject == null)
			{
				return leftObject == rightObject;
			}
			if (left.Offset != right.Offset)
			{
				return false;
			}
			return left.Length == right.Length;
		}

		public static bool NotEqualTo(TextSpan left, TextSpan right)
		{
			return !EqualTo(left, right);
		}

		public void ApplyTo(ObjectStreamWriter writer)
		{
			writer.WriteString(ToString());
		}
	}
}
