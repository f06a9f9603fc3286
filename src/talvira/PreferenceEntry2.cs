/*
 * Models one outline (bookmark) entry and writes it into its PDF dictionary. Properties hold the
 * title, a destination placement or an action target, sibling links, the parent item, a color and
 * a style. The destination and target setters each clear the other, so at most one of them is set
 * through these setters. WriteLinks, when the inherited Keys flag is false, calls the private
 * writers. Each writer puts its key, or removes the key when the value is null, unset or default.
 */
using System;
using EvoPdf;

namespace talvira
{
	internal class PreferenceEntry2 : OutlineItem, IAnnotationInfo
	{
		public virtual IPlacement Value
		{
			get
			{
				return this.placement;
			}
			set
			{
				// Replacing the destination drops any action target, so the entry keeps either a
				// destination or an action.
				if (this.placement != value)
				{
					this.target = null;
					this.placement = value;
				}
			}
		}

		public virtual string Name
		{
			get
			{
				return this.title;
			}
			set
			{
				// A null title is rejected here. WriteTitle also throws on null, which happens if
				// Name was never assigned, as with the dictionary constructor.
				if (value == null)
				{
					int num = 9;
					throw new Exception(ViewerPreferences.DecryptString("", num));
				}
				if (this.title == value)
				{
					return;
				}
				this.title = value;
			}
		}

		public virtual IAnnotationInfo Owner
		{
			get
			{
				// Returns null when the stored owner does not implement IAnnotationInfo.
				return this.owner as IAnnotationInfo;
			}
			set
			{
				// Values that are not an OutlineItem are ignored without error, leaving the
				// current owner in place.
				if (this.owner != value && value is OutlineItem)
				{
					this.owner = (value as OutlineItem);
				}
			}
		}

		/// <summary>
		/// Sets the owner directly, without the type or equality checks of the Owner setter.
		/// </summary>
		public void AttachOwner(OutlineItem A_0)
		{
			this.owner = A_0;
		}

		public ISourceProvider Target
		{
			get
			{
				return this.target;
			}
			set
			{
				if (this.target != value)
				{
					// Clears the destination. Because of the cast, a provider that is not a
					// SizeProviderBase stores null, leaving neither a destination nor an action.
					this.placement = null;
					this.target = (value as SizeProviderBase);
				}
			}
		}

		protected internal virtual PreferenceEntry2 Previous
		{
			get
			{
				return this.previous;
			}
			set
			{
				if (this.previous != value)
				{
					this.previous = value;
				}
			}
		}

		protected internal virtual PreferenceEntry2 Next
		{
			get
			{
				return this.next;
			}
			set
			{
				if (this.next != value)
				{
					this.next = value;
				}
			}
		}

		public ColorValue Reference
		{
			get
			{
				return this.color;
			}
			set
			{
				if (this.color != value)
				{
					this.color = value;
				}
			}
		}

		public NativeBookmarkStyle Number
		{
			get
			{
				return this.style;
			}
			set
			{
				if (this.style != value)
				{
					this.style = value;
				}
			}
		}

		public PreferenceEntry2(OutlineItem A_0, string A_1, IPlacement A_2)
		{
			if (A_1 == null)
			{
				int n = 9;
				throw new Exception(ViewerPreferences.DecryptString("", n));
			}
			if (A_0 == null)
			{
				int n = 9;
				throw new Exception(ViewerPreferences.DecryptString("", n));
			}
			// Both the null name and the null owner are rejected before anything is assigned. The
			// owner goes straight to the field, and the setters run afterwards.
			this.owner = A_0;
			this.Value = A_2;
			this.Name = A_1;
		}

		public PreferenceEntry2(OutlineItem A_0, string A_1, ISourceProvider A_2)
		{
			if (A_1 == null)
			{
				int n = 4;
				throw new Exception(ViewerPreferences.DecryptString("", n));
			}
			if (A_0 == null)
			{
				int n = 4;
				throw new Exception(ViewerPreferences.DecryptString("", n));
			}
			this.owner = A_0;
			this.Target = A_2;
			this.Name = A_1;
		}

		/// <summary>
		/// Wraps an existing dictionary. The title, destination and links stay unset until they are
		/// assigned.
		/// </summary>
		protected PreferenceEntry2(ElementDictionary A_0) : base(A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 15));
			}
		}

		internal override void WriteChildren(Document2 A_0)
		{
			A_0.lm(this);
			base.WriteChildren(A_0);
		}

		protected override void WriteLinks()
		{
			base.WriteLinks();
			if (!this.Keys)
			{
				this.WriteTitle(this.Name);
				this.WriteNext(this.Next);
				this.WritePrevious(this.Previous);
				this.WriteParent(this.owner);
				this.WriteDestination(this.Value);
				this.WriteAction();
				this.WriteColor(this.Reference);
				this.WriteStyle(this.Number);
			}
		}

		private void WriteTitle(string A_0)
		{
			if (A_0 == null)
			{
				int n = 5;
				throw new Exception(ViewerPreferences.DecryptString("", n));
			}
			TextString value = new TextString(A_0);
			this.Put("Title", value);
		}

		private void WriteColor(ColorValue A_0)
		{
			// An unset color removes any existing C entry instead of writing a value.
			if (A_0.IsUnset)
			{
				this.RemoveName("C");
				return;
			}
			this.Put("C", A_0.ToColorList());
		}

		private void WriteStyle(NativeBookmarkStyle A_0)
		{
			// The default style removes F. Otherwise the enum's numeric value is written, so a
			// style whose value is 2 becomes F 2.
			if (A_0 == default(NativeBookmarkStyle))
			{
				this.RemoveName("F");
				return;
			}
			this.Put("F", new PdfNumber((long)A_0));
		}

		private void WriteDestination(IPlacement A_0)
		{
			if (A_0 == null)
			{
				this.RemoveName("Dest");
				return;
			}
			this.Add("Dest", A_0 as PageDestination);
		}

		private void WriteNext(PreferenceEntry2 A_0)
		{
			if (A_0 != null)
			{
				Wrapper value = new Wrapper(A_0);
				this.Add("Prev", value);
				return;
			}
			this.RemoveName("Prev");
		}

		private void WritePrevious(PreferenceEntry2 A_0)
		{
			if (A_0 != null)
			{
				Wrapper value = new Wrapper(A_0);
				this.Add("Next", value);
				return;
			}
			this.RemoveName("Next");
		}

		private void WriteParent(OutlineItem A_0)
		{
			if (A_0 != null)
			{
				Wrapper value = new Wrapper(A_0);
				this.Add("Parent", value);
				return;
			}
			this.RemoveName("Parent");
		}

		/// <summary>
		/// Writes the stored target under the A key. The key is removed when no target is set, such
		/// as after a destination was assigned.
		/// </summary>
		private void WriteAction()
		{
			if (this.target != null)
			{
				ViewerPreference key = this.CreateName("A");
				this.Add(key, this.target);
				return;
			}
			this.RemoveName("A");
		}

		private IPlacement placement;

		private string title;

		private PreferenceEntry2 previous;

		private PreferenceEntry2 next;

		private OutlineItem owner;

		private SizeProviderBase target;

		private ColorValue color;

		private NativeBookmarkStyle style;
	}
}
