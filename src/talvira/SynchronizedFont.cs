/*
 * Wraps another font object and keeps its own size and style flags, so several wrappers can share
 * one inner font with different settings. Each size-dependent query locks the inner font, copies
 * the wrapper's size onto it through SyncSize, then delegates to it. Holding the lock across both
 * steps stops another wrapper from changing the shared size between the copy and the measurement.
 * Name, family, encoding and writing calls delegate directly, without the lock.
 */
using EvoPdf;
using System;
using System.Drawing;

namespace talvira
{
	internal class SynchronizedFont : IStreamState, ActionSet, IPageSource
	{
		private ActionSet innerFont;

		private float size;

		private bool isItalic;

		private bool isBold;

		private bool isEmbedded;

		private bool isVertical;

		private ZoomMode2 source;

		private LineCapStyle2 options;

		private bool isActive = true;

		/// <summary>
		/// Takes a snapshot of the font's size and style flags; later changes to either side are
		/// not copied across, except that size is pushed inward on each locked query.
		/// </summary>
		public SynchronizedFont(ActionSet font)
		{
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 3));
			}
			this.innerFont = font;
			this.size = this.innerFont.Size;
			this.isItalic = font.IsItalic;
			this.isBold = font.IsBold;
			this.isEmbedded = font.IsEmbedded;
			this.isVertical = font.IsVertical;
		}

		public ZoomMode2 Source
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

		public LineCapStyle2 Options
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
				return this.isActive;
			}
			set
			{
				this.isActive = value;
			}
		}

		/// <summary>
		/// The returned font already carries this wrapper's size, but the lock is released on
		/// return, so another wrapper may resize it afterwards.
		/// </summary>
		internal FontBase GetInnerFontLocked()
		{
			lock (this.innerFont)
			{
				this.SyncSize();
				return this.innerFont as FontBase;
			}
		}

		public FontBase GetGlyphFont()
		{
			return this.innerFont as FontBase;
		}

		/// <summary>
		/// The reference check makes assigning the same font a no-op; the new font also becomes the
		/// object later calls lock on.
		/// </summary>
		public void SetInnerFont(FontBase font)
		{
			if (this.innerFont != font)
			{
				this.innerFont = font;
			}
		}

		public IStreamState AsFontBase()
		{
			return this.innerFont as IStreamState;
		}

		protected internal float GetAscent()
		{
			lock (this.innerFont)
			{
				this.SyncSize();
				return (this.innerFont as FontBase).Ascent();
			}
		}

		protected internal float GetDescent()
		{
			lock (this.innerFont)
			{
				this.SyncSize();
				return (this.innerFont as FontBase).Descent();
			}
		}

		/// <summary>
		/// Delegates to the inner font's CapHeight.
		/// </summary>
		protected internal float GetLineGap()
		{
			lock (this.innerFont)
			{
				this.SyncSize();
				return (this.innerFont as FontBase).CapHeight();
			}
		}

		public string GetFontName()
		{
			return this.innerFont.GetFontName();
		}

		/// <summary>
		/// Goes through the FontBase view of the inner font rather than the interface call
		/// GetFontName makes.
		/// </summary>
		public string GetFontFamily()
		{
			return this.GetGlyphFont().GetFontName();
		}

		public string GetFamilyName()
		{
			return this.innerFont.GetFamilyName();
		}

		public float FontSize()
		{
			return this.Size;
		}

		public void SetFontSize(float size)
		{
			this.Size = size;
		}

		public float GetFontSize()
		{
			lock (this.innerFont)
			{
				this.SyncSize();
				return this.innerFont.GetFontSize();
			}
		}

		/// <summary>
		/// The setter only records the value under the lock; the inner font gets it on the next
		/// SyncSize.
		/// </summary>
		public float Size
		{
			get
			{
				return this.size;
			}
			set
			{
				lock (this.innerFont)
				{
					if (this.size != value)
					{
						this.size = value;
					}
				}
			}
		}

		/// <summary>
		/// These style flags are kept only on the wrapper and are never written to the inner font.
		/// </summary>
		public bool IsItalic
		{
			get
			{
				return this.isItalic;
			}
			set
			{
				if (this.isItalic != value)
				{
					this.isItalic = value;
				}
			}
		}

		public bool IsBold
		{
			get
			{
				return this.isBold;
			}
			set
			{
				if (this.isBold != value)
				{
					this.isBold = value;
				}
			}
		}

		public bool IsEmbedded
		{
			get
			{
				return this.isEmbedded;
			}
			set
			{
				if (this.isEmbedded != value)
				{
					this.isEmbedded = value;
				}
			}
		}

		public bool IsVertical
		{
			get
			{
				return this.isVertical;
			}
			set
			{
				if (this.isVertical != value)
				{
					this.isVertical = value;
				}
			}
		}

		public FontKey Encoding
		{
			get
			{
				return this.innerFont.Encoding;
			}
		}

		public float GetCharWidth(char character)
		{
			lock (this.innerFont)
			{
				this.SyncSize();
				return this.innerFont.GetCharWidth(character);
			}
		}

		/// <summary>
		/// Rejects null text before taking the lock, so the inner font never sees it.
		/// </summary>
		public float GetStringWidth(string text)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 4));
			}
			lock (this.innerFont)
			{
				this.SyncSize();
				return this.innerFont.GetStringWidth(text);
			}
		}

		public float GetGlyphsWidth(ushort[] glyphs)
		{
			if (glyphs == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 12));
			}
			lock (this.innerFont)
			{
				this.SyncSize();
				return this.innerFont.GetGlyphsWidth(glyphs);
			}
		}

		public SizeF MeasureStringSize(string text)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 7));
			}
			lock (this.innerFont)
			{
				this.SyncSize();
				return this.innerFont.MeasureStringSize(text);
			}
		}

		public Font GetDrawingFont()
		{
			lock (this.innerFont)
			{
				this.SyncSize();
				return this.innerFont.GetDrawingFont();
			}
		}

		/// <summary>
		/// Reuses a font the document already lists when this wrapper is found there, and otherwise
		/// builds and attaches a new subset.
		/// </summary>
		public ActionSet CreateFontSubset(Document2 document)
		{
			if (document == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 9));
			}
			ActionSet result = null;
			bool found = false;
			if (document.GetFontList() != null && document.GetFontList().Count > 0)
			{
				// Lookup uses IndexOf on this wrapper, so a match depends on how the list compares
				// entries.
				int index = document.GetFontList().IndexOf(this);
				if (index != -1)
				{
					// Wraps the listed entry's inner font in a fresh wrapper, which is not
					// attached to the document again.
					result = new SynchronizedFont((document.GetFontList().FontAt(index) as SynchronizedFont).GetGlyphFont());
					found = true;
				}
			}
			if (!found)
			{
				result = document.lv().Attach(new SynchronizedFont(this.innerFont.CreateFontSubset(document)));
			}
			// Both paths end here, so the result keeps the caller's size; a wrapper at size 12
			// yields a subset font at size 12.
			result.Size = this.Size;
			return result;
		}

		public void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 15));
			}
			// Writing uses the inner font directly, with no lock or size sync.
			this.GetGlyphFont().ApplyTo(writer);
		}

		/// <summary>
		/// Callers must hold the lock on innerFont, or another wrapper may overwrite the size
		/// before it is used.
		/// </summary>
		private void SyncSize()
		{
			this.innerFont.Size = this.Size;
		}
	}
}
