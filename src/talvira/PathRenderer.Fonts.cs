/*
 * Reads a font record from a native pointer, converts its size to device units and builds a
 * FontStyle from its flag fields. The face name is looked up first in named destinations, then in
 * metadata entries. Otherwise a system Font is created, and if that throws or quietly falls back
 * to Microsoft Sans Serif, the font data is extracted through a native handle and cached in
 * metadata. The resulting handle is registered with the canvas resources.
 */
using System;
using System.Drawing;
using System.IO;

namespace talvira
{
	internal partial class PathRenderer : GraphicsHandleBase
	{
		private void ResolveFontFromHandle(IntPtr A_0)
		{
			Type typeFromHandle = typeof(FontRecord);
			FontRecord record = (FontRecord)this.ReadStructure(A_0, typeFromHandle);
			string text = record.ᜁ.ᜍ;
			float num3 = record.ᜁ.ᜀ;
			num3 = this.ToDeviceLength(num3);
			// A size of zero or less returns without registering any font.
			if (num3 <= 0f)
			{
				return;
			}
			FontStyle fontStyle = FontStyle.Regular;
			// Only values above 600 add Bold, so 600 itself stays regular.
			if ((int)record.ᜁ.ᜄ > 600)
			{
				fontStyle |= FontStyle.Bold;
			}
			if (record.ᜁ.ᜅ)
			{
				fontStyle |= FontStyle.Italic;
			}
			if (record.ᜁ.ᜆ)
			{
				fontStyle |= FontStyle.Underline;
			}
			if (record.ᜁ.ᜇ)
			{
				fontStyle |= FontStyle.Strikeout;
			}
			FontHandle fh = null;
			Font font = null;
			if (this.context.NamedDestinations().ContainsKey(text))
			{
				fh = new FontHandle(new FontSpec(this.context.NamedDestinations()[text] as ResourceEntry, num3, fontStyle), record.ᜁ);
			}
			else if (this.context.Metadata().ContainsKey(text))
			{
				fh = new FontHandle(new FontSpec(this.context.Metadata()[text] as ResourceEntry, num3, fontStyle), record.ᜁ);
			}
			else
			{
				bool flag = false;
				font = null;
				try
				{
					font = new Font(text, num3, fontStyle);
					// Asking for another family and getting Microsoft Sans Serif back counts as a
					// substitution, which sends the name to extraction.
					if (text != null && text != string.Empty && text != "Microsoft Sans Serif" && text != "MS Sans Serif" && font.Name != null && font.Name == "Microsoft Sans Serif")
					{
						flag = true;
					}
				}
				catch
				{
					flag = true;
					try
					{
						FontFamily fontFamily = new FontFamily(text);
						// If the requested style is missing and includes Bold but the family has
						// Italic, the font is retried as bold italic.
						if (fontStyle != FontStyle.Regular && !fontFamily.IsStyleAvailable(fontStyle) && (fontStyle & FontStyle.Bold) == FontStyle.Bold && fontFamily.IsStyleAvailable(FontStyle.Italic))
						{
							fontStyle |= FontStyle.Italic;
							font = new Font(text, num3, fontStyle);
							flag = false;
						}
					}
					catch
					{
					}
				}
				if (flag && text != null && text != string.Empty)
				{
					IntPtr intPtr = PathNative.CreateFontIndirect(record.ᜁ);
					if (intPtr != IntPtr.Zero)
					{
						try
						{
							FontFileInfo metafileHeader = default(FontFileInfo);
							MemoryStream memoryStream = EmbeddedFont.ExtractFontData(intPtr, ref metafileHeader);
							ResourceEntry entry = new ResourceEntry(text, memoryStream, metafileHeader);
							// Caching under the face name lets later records with that name hit
							// the metadata lookup.
							this.context.Metadata()[text] = entry;
							fh = new FontHandle(new FontSpec(entry, num3, fontStyle), record.ᜁ);
						}
						catch
						{
						}
						finally
						{
							// The native font handle is deleted whether or not extraction
							// succeeds.
							PathNative.DeleteObject(intPtr);
						}
					}
				}
			}
			if (fh == null)
			{
				if (font == null)
				{
					// Reached when no Font object was created and no lookup or extraction produced
					// a handle.
					throw new Exception("Erroneous call");
				}
				fh = new FontHandle(font, record.ᜁ);
			}
			this.GetCanvas().Resources().ᜀ(fh, record.ᜀ);
		}
	}
}
