/*
 * Keeps a document's list of font wrappers alongside a second list of shared glyph fonts, so that
 * wrappers describing the same font reuse one glyph font. Each Add method builds a wrapper through
 * FontFactory and then attaches it. Attaching looks for an existing glyph font with IsSameFont; if
 * there is none, it sets up the new glyph font against the document and records it. It then
 * registers the wrapper with the document.
 */
using System;
using System.Collections;
using System.Drawing;
using EvoPdf;

namespace talvira
{
	[Serializable]
	internal class FontCollection2 : SourceCollection, IFontCollection, ICollection, IEnumerable
	{
		public FontInfo FontAt(int index)
		{
			return (FontInfo)this.GetItem(index);
		}

		/// <summary>
		/// Returns the first wrapper whose glyph font has descriptor 0 and whose inner font family
		/// equals key, or null when nothing matches or the collection is empty.
		/// </summary>
		public FontInfo FontByKey(StandardFont key)
		{
			SynchronizedFont font = null;
			for (int i = 0; i < base.Count; i++)
			{
				font = this.GetItem(i) as SynchronizedFont;
				if (null != font.GetGlyphFont() && 0 == font.GetGlyphFont().Descriptor() && font.GetInnerFontLocked().FontFamily() == key)
				{
					return font;
				}
			}
			return null;
		}

		public FontCollection2(Document2 document) : base(document)
		{
		}

		public FontInfo AddFamily(string familyName)
		{
			// Defaults to 10-point regular style.
			return this.AddFamilyStyled(familyName, 10f, FontStyle.Regular);
		}

		public FontInfo AddFamilyStyled(string familyName, float size, FontStyle style)
		{
			if (familyName == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 14));
			}
			return this.Attach(FontFactory.CreateFontFromName(familyName, size, style));
		}

		public FontInfo AddFromBytes(byte[] data)
		{
			// Defaults to 10-point regular style, like AddFamily.
			return this.AddFromBytesStyled(data, 10f, FontStyle.Regular);
		}

		public FontInfo AddFromBytesStyled(byte[] data, float size, FontStyle style)
		{
			if (data == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 11));
			}
			FontResource resource = new FontResource(data, size, style);
			return this.Attach(FontFactory.CreateFontFromSpec(resource));
		}

		public FontInfo Add(Font font)
		{
			return this.AddFont(font, false);
		}

		public FontInfo AddFont(Font font, bool embed)
		{
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 19));
			}
			// A nonzero document embed mode overrides the caller's flag, so embedding can be
			// forced on here but never switched off.
			if (this.Source().EmbedMode() != 0)
			{
				embed = true;
			}
			return this.Attach(FontFactory.CreateFontFromObject(font, null, false, embed));
		}

		public FontInfo AddStandardFont(StandardFont key)
		{
			return this.Attach(FontFactory.GetStandardFont(key));
		}

		public FontInfo AddCjkFont(StandardCJKFontName name)
		{
			return this.Attach(FontFactory.CreateCjkFont(name));
		}

		public FontInfo Attach(FontInfo item)
		{
			SynchronizedFont font;
			if (null == (font = (item as SynchronizedFont)))
			{
				throw new Exception(ViewerPreferences.DecryptString("", 15));
			}
			Document2 document = this.Source();
			// A wrapper already in the list is not added again, but it is still registered with
			// the document below.
			if (-1 == this.IndexOf(font))
			{
				FontBase sameFont = null;
				for (int i = 0; i < base.Count; i++)
				{
					SynchronizedFont existing = base.InnerList[i] as SynchronizedFont;
					// On a match the wrapper is pointed at the existing glyph font, so the
					// glyph-font list keeps one entry per distinct font.
					if (existing.GetGlyphFont().IsSameFont(font.GetGlyphFont()))
					{
						sameFont = existing.GetGlyphFont();
						font.SetInnerFont(sameFont);
						break;
					}
				}
				if (sameFont == null)
				{
					FontBase glyphFont = font.GetGlyphFont();
					// A new glyph font is set up against the document before it joins the
					// glyph-font list.
					glyphFont.Setup(document);
					this.GetTypedEnumerator().AddItem(glyphFont);
				}
				base.InnerList.Add(font);
			}
			document.RegisterFont(font);
			EmbeddedFont embedded;
			// Only an embedded font whose face needs embedding marks the document as modified.
			if (font.GetGlyphFont() != null && null != (embedded = font.GetGlyphFont() as EmbeddedFont) && null != this.Source() && embedded.FontFace().NeedsEmbedding())
			{
				this.Source().SetModified(true);
			}
			return font;
		}

		public FontInfo AddFontWithOptions(Font font, FontSpec spec, bool fromSpec, bool embed)
		{
			// fromSpec decides which input must be non-null: spec when true, font when false.
			if (!fromSpec)
			{
				if (font == null)
				{
					throw new Exception(ViewerPreferences.DecryptString("", 12));
				}
			}
			else if (spec == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 12));
			}
			// The document's embed mode overrides the embed flag here in the same way as in
			// AddFont.
			if (this.Source().EmbedMode() != 0)
			{
				embed = true;
			}
			SynchronizedFont synchronizedFont = FontFactory.CreateFontFromObject(font, spec, fromSpec, embed) as SynchronizedFont;
			if (synchronizedFont == null)
			{
				// Returns null instead of throwing when the factory result is not a
				// SynchronizedFont.
				return null;
			}
			Document2 document = this.Source();
			FontBase sameFont = null;
			for (int i = 0; i < base.Count; i++)
			{
				SynchronizedFont existing = base.InnerList[i] as SynchronizedFont;
				if (existing.GetGlyphFont().IsSameFont(synchronizedFont.GetGlyphFont()))
				{
					sameFont = existing.GetGlyphFont();
					break;
				}
			}
			// Unlike Attach, a wrapper that reuses an existing glyph font is not added to the
			// wrapper list; it is only registered with the document.
			if (sameFont != null)
			{
				synchronizedFont.SetInnerFont(sameFont);
			}
			else
			{
				FontBase glyphFont = synchronizedFont.GetGlyphFont();
				glyphFont.Setup(document);
				this.GetTypedEnumerator().AddItem(glyphFont);
				base.InnerList.Add(synchronizedFont);
			}
			document.RegisterFont(synchronizedFont);
			EmbeddedFont embedded;
			if (synchronizedFont.GetGlyphFont() != null && null != (embedded = synchronizedFont.GetGlyphFont() as EmbeddedFont) && null != this.Source() && embedded.FontFace().NeedsEmbedding())
			{
				this.Source().SetModified(true);
			}
			return synchronizedFont;
		}

		public void AddRange(FontInfo[] fonts)
		{
			if (fonts == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			}
			// Each element goes through Attach, so an element that is not a wrapper throws and
			// stops the loop, and earlier elements stay attached.
			for (int i = 0; i < fonts.Length; i++)
			{
				this.Attach(fonts[i]);
			}
		}

		public bool Contains(FontInfo font)
		{
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 19));
			}
			return -1 != this.IndexOf(font);
		}

		public int IndexOf(FontInfo font)
		{
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 1));
			}
			// Lookup uses the item's IStreamState view in the base collection.
			return this.IndexOfItem(font as IStreamState);
		}

		public void RemoveItem(FontInfo font)
		{
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 11));
			}
			base.RemoveItem(font as IStreamState);
		}

		public void InsertAt(int index, FontInfo font)
		{
			SynchronizedFont synchronizedFont = font as SynchronizedFont;
			if (synchronizedFont == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 4));
			}
			// Inserts at the given position and adds the glyph font only when it is not already
			// present; no setup or document registration happens here.
			InnerList.Insert(index, synchronizedFont);
			if (!this.ContainsItem(synchronizedFont.GetGlyphFont()))
			{
				this.GetTypedEnumerator().AddItem(synchronizedFont.GetGlyphFont());
			}
		}

		public IFontCursor GetCursor()
		{
			// Returns a new cursor over this collection.
			return new SequenceEnumerator(this);
		}
	}
}
