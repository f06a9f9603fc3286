/*
 * Wraps an IStreamState, first unwrapping an IPageSource through AsFontBase, and carries source,
 * options, active and enabled values alongside it. Equality between wrappers is identity of the
 * wrapped object, so two wrappers around the same instance compare equal and hash alike. ApplyTo
 * passes this wrapper to a lookup reached from the writer's root and applies the result to the
 * same writer.
 */
using System;
using System.Runtime.CompilerServices;

namespace talvira
{
	internal class Wrapper : IStreamState
	{
		#region Properties
		private IStreamState inner;
		private bool enabled;
		private ZoomMode2 source;
		private LineCapStyle2 options;

		public ZoomMode2 Source
		{
			get { return source; }
			set { source = value; }
		}

		public LineCapStyle2 Options
		{
			get { return options; }
			set { options = value; }
		}

		public bool IsActive
		{
			get { return isActive; }
			set { isActive = value; }
		}

		internal IStreamState Inner
		{
			get { return inner; }
		}

		internal bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		internal IStreamState Target() => inner;
		internal IStreamState GetTarget() => inner;
		internal IStreamState ᜄ() => inner;
		internal IStreamState Value() => inner;
		internal IStreamState Unwrap() => inner;
		public static bool Equality(Wrapper left, Wrapper right) => left == right;
		public static bool Inequality(Wrapper left, Wrapper right) => left != right;
		#endregion
		#region Constructors

		/// <summary>
		/// isActive starts true, while enabled starts false by default.
		/// </summary>
		private bool isActive = true;

		#region Wrapper

		public Wrapper(IStreamState value)
		{
			// A null value is rejected here, which GetHashCode needs because it calls
			// inner.GetHashCode without a null check.
			if (value == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString(@"69倅釨䋪岬廮䧰", 3));
			}
			IPageSource pageSource = value as IPageSource;
			if (pageSource != null)
			{
				inner = pageSource.AsFontBase();
				return;
			}
			inner = value;
		}
		#endregion

		#endregion
		#region Methods
		public void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString(@"ߣ", 0));
			}
			writer.Root().mb().ᜏ(this).ApplyTo(writer);
		}

		public override bool Equals(object obj)
		{
			var other = obj as Wrapper;
			if (other != null)
			{
				// This checks identity, not value equality, of the two wrapped objects.
				return ReferenceEquals(other.inner, inner);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return inner.GetHashCode();
		}
		#endregion
		#region Operators
		public static bool operator ==(Wrapper left, Wrapper right)
		{
			// The casts to object avoid recursing into this operator: two nulls are equal, and
			// exactly one null is unequal.
			if ((object)left == null || (object)right == null)
			{
				return (object)left == (object)right;
			}
			return left.Equals(right);
		}

		public static bool operator !=(Wrapper left, Wrapper right)
		{
			return !(left == right);
		}
		#endregion
	}
}
