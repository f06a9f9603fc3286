/*
 * Holds an enabled flag fixed at construction alongside settable Source, Options and IsActive
 * values; ApplyTo writes just the enabled flag to an ObjectStreamWriter as the lowercase text true
 * or false.
 */
using System;

namespace talvira
{
	[Serializable()]
	internal class ViewerState : talvira.IStreamState
	{
		public static string DefaultValue;

		private bool enabled;

		private talvira.ZoomMode2 source;

		private talvira.LineCapStyle2 options;

		private bool active = true;

		public talvira.ZoomMode2 Source
		{
			get
			{
				return this.source;
			}
			set
			{
				this.source = value;
			}
		}

		public talvira.LineCapStyle2 Options
		{
			get
			{
				return this.options;
			}
			set
			{
				this.options = value;
			}
		}

		public bool IsActive
		{
			get
			{
				return this.active;
			}
			set
			{
				this.active = value;
			}
		}

		public bool IsEnabled
		{
			get
			{
				return this.enabled;
			}
		}

		public ViewerState(bool value)
		{
			this.enabled = value;
		}

		public static string FormatFlag(bool value)
		{
			if (value)
			{
				return "true";
			}
			return "false";
		}

		public void ApplyTo(talvira.ObjectStreamWriter writer)
		{
			// A null writer throws before anything is written.
			if (writer == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 16));
			}
			writer.WriteString(talvira.ViewerState.FormatFlag(this.IsEnabled));
		}

		static ViewerState()
		{
			// Runs once before the type is first used, so DefaultValue is set before any access to
			// it.
			talvira.ViewerState.DefaultValue = EvoPdf.ViewerPreferences.DecryptString("", 8);
		}
	}
}
