/*
 * Holds a zoom percentage clamped to 0 to 100 and a page mode, keeps one saved snapshot of both
 * for restoring, and on ApplyTo fills in missing dictionary entries before the base class writes
 * them out. FlushEntries adds each of Type, AIS, CA, ca and BM only when absent, so entries
 * already present are kept. CA and ca store the percentage as a fraction and BM stores the page
 * mode name. Each of those three is forced to a neutral value when IsActive is false or Source is
 * Default or Inherit.
 */
using System;

namespace talvira
{
	internal class DisplaySettings : ElementDictionary, IImageSettings
	{
		private int zoomPercent;

		private IStyle pageMode;

		private string pageLabel;

		private bool hasSavedState;

		private int savedZoomPercent;

		private IStyle savedPageMode;

		public int ZoomPercent
		{
			get
			{
				return this.zoomPercent;
			}
			set
			{
				// The comparison uses the unclamped value, so setting 150 while the field is 100
				// still runs the clamp and stores 100.
				if (this.zoomPercent != value)
				{
					this.zoomPercent = this.ClampPercent(value);
				}
			}
		}

		public IStyle PageMode
		{
			get
			{
				return this.pageMode;
			}
			set
			{
				if (this.pageMode != value)
				{
					this.pageMode = value;
				}
			}
		}

		public int Count()
		{
			return this.ZoomPercent;
		}

		public int sb()
		{
			return this.ZoomPercent;
		}

		public int Alpha()
		{
			return this.ZoomPercent;
		}

		public void SetAlpha(int value)
		{
			this.ZoomPercent = value;
		}

		public void SetBlending(IStyle value)
		{
			this.PageMode = value;
		}

		protected internal string PageLabel
		{
			get
			{
				return this.pageLabel;
			}
		}

		protected internal void HasName(string label)
		{
			if (label == null)
			{
				// Null and empty labels are rejected alike; the field changes only when a
				// different non-empty label is given.
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			if (label.Length == 0)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			if (this.pageLabel != label)
			{
				this.pageLabel = label;
			}
		}

		protected internal bool HasSavedState
		{
			get
			{
				return this.hasSavedState;
			}
		}

		protected internal bool Keys()
		{
			// Reports whether a restore would change anything: false when both values equal the
			// snapshot, otherwise true only after SaveState has been called.
			if (this.zoomPercent == this.savedZoomPercent && this.pageMode == this.savedPageMode)
			{
				return false;
			}
			return this.HasSavedState;
		}

		public DisplaySettings()
		{
			this.zoomPercent = 100;
			this.pageMode = IStyle.Normal;
		}

		public DisplaySettings(int percent)
			: this()
		{
			// Values outside the range are clamped, so a percent of 250 becomes 100 and -5 becomes
			// 0.
			this.zoomPercent = this.ClampPercent(percent);
			this.pageMode = IStyle.Normal;
		}

		public DisplaySettings(int percent, IStyle mode)
			: this(percent)
		{
			this.pageMode = mode;
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
			}
			// Missing entries are added before the base writes, and existing ones are left alone,
			// so a second ApplyTo reuses the values added by the first.
			this.FlushEntries();
			base.ApplyTo(writer);
		}

		protected internal void SaveState()
		{
			this.hasSavedState = true;
			this.savedZoomPercent = this.zoomPercent;
			this.savedPageMode = this.pageMode;
		}

		protected internal void RestoreState()
		{
			// Nothing is restored before the first SaveState, or when both values already match
			// the snapshot.
			if (!this.Keys())
			{
				return;
			}
			this.zoomPercent = this.savedZoomPercent;
			this.pageMode = this.savedPageMode;
		}

		protected internal void CopyTo(DisplaySettings target)
		{
			if (target == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			target.ZoomPercent = this.ZoomPercent;
			target.PageMode = this.PageMode;
		}

		private int ClampPercent(int percent)
		{
			if (percent < 0)
			{
				return 0;
			}
			if (percent > 100)
			{
				return 100;
			}
			return percent;
		}

		private void FlushEntries()
		{
			if (!this.ContainsName("Type"))
			{
				ViewerPreference preference = new ViewerPreference("ExtGState");
				this.Add("Type", preference);
			}
			if (!this.ContainsName("AIS"))
			{
				ViewerState state = new ViewerState(false);
				this.Add("AIS", state);
			}
			if (!this.ContainsName("CA"))
			{
				// For example, ZoomPercent 50 gives 0.5, and the neutral fallback below is 1.
				float magnification = this.ZoomPercent / 100f;
				if (!this.IsActive || this.Source == ZoomMode2.Default || this.Source == ZoomMode2.Inherit)
				{
					magnification = 1f;
				}
				NumericElement magnificationElement = new NumericElement(magnification);
				this.Add("CA", magnificationElement);
			}
			if (!this.ContainsName("ca"))
			{
				float zoom = this.ZoomPercent / 100f;
				if (!this.IsActive || this.Source == ZoomMode2.Default || this.Source == ZoomMode2.Inherit)
				{
					zoom = 1f;
				}
				NumericElement zoomElement = new NumericElement(zoom);
				this.Add("ca", zoomElement);
			}
			if (!this.ContainsName("BM"))
			{
				string pageModeName = this.PageMode.ToString();
				if (!this.IsActive || this.Source == ZoomMode2.Default || this.Source == ZoomMode2.Inherit)
				{
					pageModeName = IStyle.Normal.ToString();
				}
				ViewerPreference pageModeElement = new ViewerPreference(pageModeName);
				this.Add("BM", pageModeElement);
			}
		}
	}
}
