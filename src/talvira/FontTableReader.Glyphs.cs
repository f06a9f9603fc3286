/*
 * Reads TrueType tables from a BinaryReader into the reader's shared state: glyph offsets from
 * loca, component glyphs of composite glyphs from glyf, and character lookup tables from cmap.
 * ReadFont drives the main path, reading the directory, names and header tables, scaling metrics
 * to a 1000-unit space, then reading widths and the character map before building a 256-entry
 * width table. IsReady, set while scanning cmap records, decides whether GetEntry and
 * GetAlternateEntry read the lookup caches or the page tables, so ReadCharacterMap must run before
 * BuildWidthTable or any lookup.
 */
using System;
using System.IO;
using EvoPdf;

namespace talvira
{
	internal sealed partial class FontTableReader
	{
		/// <summary>
		/// Queues each glyph that a composite glyph refers to in KeyTable and EntryList. Source()
		/// is read as glyph start offsets into glyf, where glyph g spans entries g to g+1. An empty
		/// glyph (equal offsets) or a simple glyph adds nothing.
		/// </summary>
		private void AddCompositeComponents(BinaryReader reader, int glyph)
		{
			if (glyph >= this.Source().GetValues().Length)
			{
				return;
			}
			int offset = this.Source().GetValues()[glyph];
			if (offset == this.Source().GetValues()[glyph + 1])
			{
				return;
			}
			this.ReadEntry(reader, "glyf");
			// ReadEntry left the stream at the start of glyf, so this moves to the glyph's own
			// header.
			this.SkipBytes(reader, offset);
			// ReadInt16 keeps the sign, so a contour count of 0xFFFF reads as -1, which marks a
			// composite glyph.
			if (this.ReadInt16(reader) >= 0)
			{
				return;
			}
			// Skips the four 16-bit bounding-box values of the glyph header.
			this.SkipBytes(reader, 8);
			while (true)
			{
				int flags = this.ReadUInt16(reader);
				int component = this.ReadUInt16(reader);
				// KeyTable acts as a set, so a component already queued is not appended to
				// EntryList again.
				if (!this.KeyTable().ContainsKey(component))
				{
					this.KeyTable().Add(component, null);
					this.EntryList().Add(component);
				}
				// With bit 32 clear, this was the last component record.
				if ((flags & 32) == 0)
				{
					return;
				}
				// Bytes left in the record: arguments take 4 bytes with bit 1 set, else 2. A
				// single scale adds 2, separate x and y scales add 4, and a 2x2 matrix adds 8.
				// Example: flags 0x21 skip 4.
				int skip = (flags & 1) != 0 ? 4 : 2;
				if ((flags & 8) != 0)
				{
					skip += 2;
				}
				else if ((flags & 64) != 0)
				{
					skip += 4;
				}
				if ((flags & 128) != 0)
				{
					skip += 8;
				}
				this.SkipBytes(reader, skip);
			}
		}

		/// <summary>
		/// Short form (HasNoPending true) reads one 16-bit entry per two bytes of the table length
		/// from Height() and doubles it. Long form reads 32-bit entries. Example: a 516-byte short
		/// table gives 258 entries, and a stored 0x10 becomes 32.
		/// </summary>
		private IntArrayHolder ReadLocationTable(BinaryReader reader)
		{
			if (reader == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 4));
			}
			Metrics entry = this.ReadEntry(reader, "loca");
			IntArrayHolder offsets = new IntArrayHolder();
			if (this.HasNoPending())
			{
				int count = entry.Height() / 2;
				offsets.SetValues(new int[count]);
				for (int i = 0; i < count; i++)
				{
					offsets.GetValues()[i] = this.ReadUInt16(reader) * 2;
				}
			}
			else
			{
				int count = entry.Height() / 4;
				offsets.SetValues(new int[count]);
				for (int i = 0; i < count; i++)
				{
					offsets.GetValues()[i] = this.ReadInt32(reader);
				}
			}
			return offsets;
		}

		/// <summary>
		/// With IsReady set, each byte code is looked up directly. Otherwise each byte is decoded
		/// through apy, stored in CharBuffer at its index and looked up by character, falling back
		/// to code 32, then to width 0.
		/// </summary>
		private int[] BuildWidthTable()
		{
			int[] widths = new int[256];
			this.CharBuffer(new char[256]);
			if (this.IsReady())
			{
				for (int code = 0; code < 256; code++)
				{
					SortKey entry = this.GetEntry(code);
					widths[code] = entry == null ? 0 : entry.Weight();
				}
				return widths;
			}
			byte[] single = new byte[1];
			for (int code = 0; code < 256; code++)
			{
				single[0] = (byte)code;
				string text = apy.GetString(single);
				char ch = text.Length > 0 ? text[0] : '?';
				this.CharBuffer()[code] = ch;
				SortKey entry = this.GetEntry((int)ch);
				if (entry == null)
				{
					entry = this.GetEntry(32);
				}
				widths[code] = entry == null ? 0 : entry.Weight();
			}
			return widths;
		}

		/// <summary>
		/// A missing table yields null rather than an exception.
		/// </summary>
		internal SortKey GetEntry(int code)
		{
			SortKey result = null;
			if (!this.IsReady())
			{
				if (this.PageTable() != null)
				{
					result = (SortKey)this.PageTable()[code];
				}
			}
			else if (this.LookupCache() != null)
			{
				result = (SortKey)this.LookupCache()[code];
			}
			return result;
		}

		/// <summary>
		/// Same rule as GetEntry, over the tables that ReadCustomSubtable and ReadActualSubtable
		/// fill.
		/// </summary>
		internal SortKey GetAlternateEntry(int code)
		{
			SortKey result = null;
			if (!this.IsReady())
			{
				if (this.AlternatePageTable() != null)
				{
					result = (SortKey)this.AlternatePageTable()[code];
				}
			}
			else if (this.AlternateLookupCache() != null)
			{
				result = (SortKey)this.AlternateLookupCache()[code];
			}
			return result;
		}

		/// <summary>
		/// Metrics are scaled by 1000 / header.Margin. Example: Margin 2048 and a value of 1638
		/// give about 799.8.
		/// </summary>
		private Panel ReadFont(BinaryReader reader)
		{
			if (reader == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 19));
			}
			this.ReadTable(reader);
			Panel font = new Panel();
			font.Title = this.ReadName(reader, false);
			font.Subtitle = this.ReadName(reader, true);
			// A failure reading this count is swallowed, leaving Priority at its default.
			try
			{
				font.Priority = (int)this.ReadCount(reader);
			}
			catch
			{
			}
			ScheduleSettings header = this.ReadTableDirectory(reader);
			Descriptor descriptor = this.ReadFontHeader(reader);
			FontHeader fontHeader = this.ReadFontMetrics(reader, (int)header.Margin);
			RenderOptions options = this.ReadMetrics(reader);
			if (options == null)
			{
				options = new RenderOptions();
				// The fallback angle is the negated arctangent of step over slot, in degrees: step
				// 1 with slot 1 gives -45.
				float angle = (float)(-Math.Atan2((double)descriptor.step, (double)descriptor.slot));
				options.SetScale((float)ConversionHelper.ToDegrees(angle));
			}
			this.IndexTable(this.ReadWidths(reader, descriptor.offset, (int)header.Margin));
			// Must precede the IsReady read below and BuildWidthTable, since it sets IsReady and
			// the lookup tables.
			this.ReadCharacterMap(reader);
			font.Locked = options.GetEnabled();
			font.OffsetX = (float)(int)options.GetScale();
			font.IsExpanded = this.IsReady();
			font.RowCount = (int)header.Spacing;
			font.Focused = (header.Spacing & 2) != 0;
			font.Dirty = (header.Spacing & 1) != 0;
			float scale = 1000f / header.Margin;
			font.Angle = fontHeader.Style * scale;
			font.OffsetY = descriptor.code * scale;
			font.MinWidth = fontHeader.Limit * scale;
			font.Spacing = fontHeader.Alignment * scale;
			font.Opacity = descriptor.flags * scale;
			font.MaxWidth = fontHeader.Padding * scale;
			font.SelectedIndex = (int)Math.Ceiling((double)(descriptor.kind * scale));
			int left = (int)(header.Width * scale);
			int top = (int)Math.Ceiling((double)(font.OffsetY + font.SelectedIndex));
			int right = (int)(header.Padding * scale);
			int bottom = (int)font.Opacity;
			font.Bounds = new BoundingBox(left, top, right, bottom);
			font.Zoom = 80f;
			font.ColumnWidths = this.IndexTable();
			font.ColumnWidths = this.BuildWidthTable();
			font.Enabled = this.NameTable()["glyf"] != null;
			return font;
		}

		/// <summary>
		/// Skips the version, then reads the record count. For each kind ResolveGlyphKind assigns,
		/// the last record of that kind wins, and an unseen kind keeps offset 0. IsReady is cleared
		/// first and set only by a Fill record.
		/// </summary>
		private void ReadCharacterMap(BinaryReader reader)
		{
			this.ReadEntry(reader, "cmap");
			this.SkipBytes(reader, 2);
			int count = this.BytesToInt32(reader.ReadBytes(2));
			this.IsReady(false);
			int customOffset = 0;
			int actualOffset = 0;
			int fillOffset = 0;
			for (int i = 0; i < count; i++)
			{
				int platform = this.BytesToInt32(reader.ReadBytes(2));
				int encoding = this.BytesToInt32(reader.ReadBytes(2));
				int offset = this.BytesToInt32(reader.ReadBytes(4));
				switch (this.ResolveGlyphKind(platform, encoding))
				{
				case BorderStyle2.Fill:
					this.IsReady(true);
					fillOffset = offset;
					break;
				case BorderStyle2.Actual:
					actualOffset = offset;
					break;
				case BorderStyle2.Custom:
					customOffset = offset;
					break;
				}
			}
			this.ReadCustomSubtable(reader, customOffset);
			this.ReadActualSubtable(reader, actualOffset);
			this.ReadSegment(reader, fillOffset);
		}

		/// <summary>
		/// Offset is relative to the cmap start. Each format kind picks its reader. Other kinds or
		/// a non-positive offset leave AlternateLookupCache unchanged.
		/// </summary>
		private void ReadCustomSubtable(BinaryReader reader, int offset)
		{
			Metrics entry = this.FindTableEntry("cmap");
			if (offset <= 0)
			{
				return;
			}
			this.SeekAbsolute(reader, entry.Width() + offset);
			int format = this.BytesToInt32(reader.ReadBytes(2));
			RotationOffset kind = this.ClassifyFormat(format);
			if (kind == RotationOffset.Auto)
			{
				this.AlternateLookupCache(this.ReadFormat2Map(reader, null, 0, ReadMode.Disabled));
				return;
			}
			if (kind == RotationOffset.Fixed)
			{
				this.AlternateLookupCache(this.ReadFormat4Map(reader, null, 0, ReadMode.Disabled));
				return;
			}
			if (kind == RotationOffset.Stretch)
			{
				this.AlternateLookupCache(this.ReadFormat0Map(reader, null, 0, ReadMode.Disabled));
			}
		}

		/// <summary>
		/// Only a Fixed format is read, with ReadMode.Enabled, into AlternatePageTable. Anything
		/// else leaves it unchanged.
		/// </summary>
		private void ReadActualSubtable(BinaryReader reader, int offset)
		{
			Metrics entry = this.FindTableEntry("cmap");
			if (offset <= 0)
			{
				return;
			}
			this.SeekAbsolute(reader, entry.Width() + offset);
			int format = this.BytesToInt32(reader.ReadBytes(2));
			if (this.ClassifyFormat(format) != RotationOffset.Fixed)
			{
				return;
			}
			this.AlternatePageTable(this.ReadFormat4Map(reader, null, 0, ReadMode.Enabled));
		}
	}
}
