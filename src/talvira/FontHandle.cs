/*
 * Holds either a System.Drawing Font or a FontSpec together with viewer settings; only a held Font
 * makes the handle non-empty and is released by Dispose.
 */
namespace talvira
{
	using System;
	using System.Drawing;
	using EvoPdf;

	internal class FontHandle : IDisposable
	{
		private Font font;

		private ViewerSettings settings;

		private FontSpec fontSpec;

		public Font CurrentFont
		{
			get
			{
				return this.font;
			}
		}

		public float Offset
		{
			get
			{
				// The settings offset is scaled by a tenth and negated, so 25 gives -2.5; settings
				// must be non-null here.
				return -(float)(this.settings.Offset / 10f);
			}
		}

		public FontSpec Descriptor
		{
			get
			{
				return this.fontSpec;
			}
		}

		public FontHandle(Font font, ViewerSettings settings)
		{
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 10));
			}
			else
			{
				this.font = font;
				this.settings = settings;
				return;
			}
		}

		/// <summary>
		/// The font stays null here, so IsEmpty returns true and Dispose does nothing.
		/// </summary>
		public FontHandle(FontSpec fontSpec, ViewerSettings settings)
		{
			this.fontSpec = fontSpec;
			this.font = null;
			this.settings = settings;
		}

		public bool IsEmpty()
		{
			return this.font == null;
		}

		public void Dispose()
		{
			if (this.font != null)
			{
				this.font.Dispose();
				// Clearing the field makes a repeated Dispose call a no-op.
				this.font = null;
			}
		}
	}
}
