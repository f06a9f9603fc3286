/*
 * Creates font objects for PDF output from several sources: a standard-font enum value, a
 * System.Drawing Font or FontSpec, a family name with size and style, a FontResource, a CJK font
 * name, or an existing font dictionary. Each concrete font is tagged with a FontKind through
 * SetDescriptor before it is returned. The public methods return the font wrapped in
 * SynchronizedFont. CreateStandardFont is shared by GetStandardFont and CreateFontResource and
 * returns the bare font, and CreateFontResource relies on ResolveEntry to read dictionary entries.
 */
using EvoPdf;
using System;
using System.Drawing;

namespace talvira
{
	internal sealed class FontFactory
	{
		public static FontInfo GetStandardFont(StandardFont font)
		{
			return new SynchronizedFont(CreateStandardFont(font));
		}

		/// <summary>
		/// When useSpec is true only spec is read, and the result is always embedded. Otherwise
		/// embed chooses between an embedded font and a plain TrueType font built from font. The
		/// argument that is not selected is ignored, so it may be null.
		/// </summary>
		public static FontInfo CreateFontFromObject(Font font, FontSpec spec, bool useSpec, bool embed)
		{
			FontBase fontBase;
			if (useSpec)
			{
				if (spec == null)
				{
					throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
				}
				fontBase = new EmbeddedFont(spec);
				fontBase.SetDescriptor(FontKind.TrueTypeEmbedded);
			}
			else
			{
				if (font == null)
				{
					throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
				}
				if (embed)
				{
					fontBase = new EmbeddedFont(font);
					fontBase.SetDescriptor(FontKind.TrueTypeEmbedded);
				}
				else
				{
					fontBase = new TrueTypeFont(font);
					fontBase.SetDescriptor(FontKind.TrueType);
				}
			}
			return new SynchronizedFont(fontBase);
		}

		public static FontInfo CreateFontFromName(string fontName, float size, FontStyle style)
		{
			// Both a null name and an empty name are rejected with the same message.
			if (fontName == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
			}
			if (fontName == string.Empty)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
			}
			EmbeddedFont embeddedFont = new EmbeddedFont(fontName, size, style);
			embeddedFont.SetDescriptor(FontKind.TrueTypeEmbedded);
			return new SynchronizedFont(embeddedFont);
		}

		public static FontInfo CreateFontFromSpec(FontResource resource)
		{
			if (resource == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
			}
			EmbeddedFont embeddedFont = new EmbeddedFont(resource);
			embeddedFont.SetDescriptor(FontKind.TrueTypeEmbedded);
			return new SynchronizedFont(embeddedFont);
		}

		public static FontInfo CreateCjkFont(StandardCJKFontName fontName)
		{
			CjkFont cjkFont = new CjkFont(fontName);
			cjkFont.SetDescriptor(FontKind.Cjk);
			return new SynchronizedFont(cjkFont);
		}

		/// <summary>
		/// Only recognises a Type1 font dictionary that has no FirstChar, LastChar, Widths or
		/// FontDescriptor entries. Every other dictionary returns null. For example, BaseFont
		/// "Times-Roman" loses its first dash and becomes "TimesRoman", which is parsed to
		/// StandardFont.TimesRoman.
		/// </summary>
		internal static FontInfo CreateFontResource(ElementDictionary dictionary, PdfObjectWriter writer)
		{
			if (dictionary == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
			}
			FontInfo font = null;
			ViewerPreference name = ResolveEntry(writer, dictionary.GetItem("Type")) as ViewerPreference;
			if (ViewerPreference.AreNotEqual(name, null) && name.Value() == "Font")
			{
				name = ResolveEntry(writer, dictionary.GetItem("Subtype")) as ViewerPreference;
				if (name.Value() == "Type1")
				{
					name = ResolveEntry(writer, dictionary.GetItem("BaseFont")) as ViewerPreference;
					bool isStandard = true;
					isStandard &= dictionary.GetItem("FirstChar") == null;
					isStandard &= dictionary.GetItem("LastChar") == null;
					isStandard &= dictionary.GetItem("Widths") == null;
					isStandard &= dictionary.GetItem("FontDescriptor") == null;
					if (name.Value() != null & isStandard)
					{
						// A BaseFont that does not parse to a StandardFont member is caught here
						// and yields null instead of throwing.
						try
						{
							string baseName = name.Value();
							int dash = baseName.IndexOf('-');
							if (dash >= 0)
							{
								baseName = baseName.Remove(dash, 1);
							}
							font = CreateStandardFont((StandardFont)Enum.Parse(typeof(StandardFont), baseName));
							if (writer != null)
							{
								// Pairs the source dictionary with the new font in the writer.
								// This step is skipped when there is no writer.
								writer.LinkNodes(dictionary, font as IStreamState);
							}
						}
						catch (Exception)
						{
							font = null;
						}
					}
				}
			}
			if (font == null)
			{
				return font;
			}
			// If the dictionary has a Name entry, it is passed to the bare font through HasKey
			// before wrapping. The cast to FontBase only works before the font is wrapped.
			ViewerPreference encoding = ResolveEntry(writer, dictionary.GetItem("Name")) as ViewerPreference;
			if (ViewerPreference.AreNotEqual(encoding, null))
			{
				(font as FontBase).HasKey(encoding);
			}
			font = new SynchronizedFont(font);
			return font;
		}

		/// <summary>
		/// A Wrapper is replaced by its Inner value. A TextSpan is resolved through the writer, or
		/// becomes null when there is no writer. Any other entry is returned unchanged.
		/// </summary>
		private static IStreamState ResolveEntry(PdfObjectWriter writer, IStreamState entry)
		{
			Wrapper wrapper = entry as Wrapper;
			TextSpan reference = entry as TextSpan;
			if (Wrapper.Inequality(wrapper, null))
			{
				entry = wrapper.Inner;
			}
			else if (TextSpan.NotEqualTo(reference, null))
			{
				if (writer == null)
				{
					entry = null;
				}
				else
				{
					entry = writer.Resolve(entry);
				}
			}
			return entry;
		}

		/// <summary>
		/// Maps each StandardFont value to its concrete font class and tags it FontKind.Standard.
		/// It does not wrap the result. An unlisted value throws, with the value's name appended to
		/// the message.
		/// </summary>
		internal static FontInfo CreateStandardFont(StandardFont font)
		{
			FontBase standardFont = null;
			switch (font)
			{
			case StandardFont.Helvetica:
				standardFont = new RegularHelvetica();
				break;
			case StandardFont.HelveticaBold:
				standardFont = new BoldHelvetica();
				break;
			case StandardFont.HelveticaOblique:
				standardFont = new ObliqueHelvetica();
				break;
			case StandardFont.HelvetivaBoldOblique:
				standardFont = new BoldObliqueHelvetica();
				break;
			case StandardFont.Courier:
				standardFont = new CourierFace();
				break;
			case StandardFont.CourierBold:
				standardFont = new CourierBoldFace();
				break;
			case StandardFont.CourierOblique:
				standardFont = new CourierObliqueFace();
				break;
			case StandardFont.CourierBoldOblique:
				standardFont = new CourierBoldObliqueFace();
				break;
			case StandardFont.TimesRoman:
				standardFont = new RomanFont();
				break;
			case StandardFont.TimesBold:
				standardFont = new BoldFont();
				break;
			case StandardFont.TimesBoldItalic:
				standardFont = new BoldItalicFont();
				break;
			case StandardFont.TimesItalic:
				standardFont = new ItalicFont();
				break;
			case StandardFont.Symbol:
				standardFont = new SymbolFont();
				break;
			case StandardFont.ZapfDingbats:
				standardFont = new DingbatsFont();
				break;
			default:
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17) + font.ToString());
			}
			standardFont.SetDescriptor(FontKind.Standard);
			return standardFont;
		}
	}
}
