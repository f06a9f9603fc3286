/*
 * Builds a TrueType font subset holding only the requested glyphs. FillTables gathers the glyph
 * list with glyph 0 first, and BuildCodeTable copies those glyphs' outline bytes into a new glyf
 * buffer while recording each glyph's new offset. PrepareOutput encodes those offsets as a loca
 * buffer, and ReadPayload assembles the final font: a header, a table directory, then the table
 * data. The code needs that call order, because each step reads buffers the one before it sets.
 */
using System;
using System.Collections;
using System.IO;

namespace talvira
{
	internal sealed partial class FontTableReader
	{
		private void FillTables(BinaryReader reader, ArrayList entries)
		{
			if (reader == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 12));
			}
			// Glyph 0 is always added first, so it is kept even when no entries are passed; the
			// key table skips duplicates.
			if (!this.KeyTable().ContainsKey(0))
			{
				this.KeyTable().Add(0, null);
				this.EntryList().Add(0);
			}
			if (entries != null)
			{
				for (int num = 0; num < entries.Count; num++)
				{
					try
					{
						if (!this.KeyTable().Contains(entries[num]))
						{
							this.KeyTable().Add(entries[num], null);
							this.EntryList().Add(entries[num]);
						}
					}
					catch (Exception)
					{
					}
				}
			}
			int count = this.EntryList().Count;
			// Count is read again on every pass, so entries that ParseContent adds to the list are
			// parsed in the same loop.
			for (int i = 0; i < this.EntryList().Count; i++)
			{
				int glyph = (int)this.EntryList()[i];
				try
				{
					this.ParseContent(reader, glyph);
				}
				catch (Exception)
				{
				}
			}
		}

		public ushort ReadCount(BinaryReader binaryReader)
		{
			if (binaryReader == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
			}
			if (this.ReadEntry(binaryReader, "maxp") == null)
			{
				return 0;
			}
			// Skips the 4-byte version field of maxp so that the next uint16 read is the glyph
			// count.
			this.SkipBytes(binaryReader, 4);
			return this.ReadUInt16(binaryReader);
		}

		private void BuildCodeTable(BinaryReader reader)
		{
			if (reader == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
			}
			this.OffsetTable(new int[this.Source().GlyphOffsets().Length]);
			int[] glyphs = new int[this.EntryList().Count];
			for (int i = 0; i < glyphs.Length; i++)
			{
				// Glyph ids past the end of the source offset array fall back to glyph 0.
				if ((int)this.EntryList()[i] < this.Source().GlyphOffsets().Length)
				{
					glyphs[i] = (int)this.EntryList()[i];
				}
				else
				{
					glyphs[i] = 0;
				}
			}
			Array.Sort<int>(glyphs);
			int size = 0;
			for (int i = 0; i < glyphs.Length; i++)
			{
				int glyph = glyphs[i];
				try
				{
					size += this.Source().GlyphOffsets()[glyph + 1] - this.Source().GlyphOffsets()[glyph];
				}
				catch (Exception)
				{
				}
			}
			this.ItemCount(size);
			size = this.AlignToFourBytes(size);
			this.SecondaryBuffer(new byte[size]);
			int position = 0;
			int next = 0;
			Metrics table = this.FindTableEntry("glyf");
			// Glyphs that are not kept get the current position, so their entry has zero length.
			// For example, keeping glyphs 0 and 3 with source lengths 10 and 20 gives offsets 0,
			// 10, 10, 10, 30.
			for (int glyph = 0; glyph < this.OffsetTable().Length; glyph++)
			{
				this.OffsetTable()[glyph] = position;
				if (next >= glyphs.Length || glyphs[next] != glyph)
				{
					continue;
				}
				next++;
				// Skips repeated ids after sorting, so each glyph is copied once.
				while (next < glyphs.Length && glyphs[next] == glyph)
				{
					next++;
				}
				int start = this.Source().GlyphOffsets()[glyph];
				int length = this.Source().GlyphOffsets()[glyph + 1] - start;
				if (length > 0)
				{
					this.SeekAbsolute(reader, table.Width() + start);
					this.FillBuffer(reader, this.SecondaryBuffer(), position, length);
					position += length;
				}
			}
		}

		private byte[] ReadPayload(BinaryReader A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("+3454632251", 2));
			}
			// Starts at 2 for glyf and loca, which the loop skips because their data comes from
			// the rebuilt buffers.
			int tableCount = 2;
			int numOfBytesInData = 0;
			string[] names;
			if (this.IsLocked())
			{
				names = AltSymbolNames;
			}
			else
			{
				names = KeyNames;
			}
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				if (name == "glyf" || name == "loca")
				{
					continue;
				}
				Metrics entry = this.FindTableEntry(name);
				if (entry == null)
				{
					continue;
				}
				tableCount++;
				numOfBytesInData += this.AlignToFourBytes(entry.Height());
			}
			numOfBytesInData += this.ByteBuffer().Length;
			numOfBytesInData += this.SecondaryBuffer().Length;
			// The 12-byte header is followed by one 16-byte directory record per table: tag,
			// checksum, offset and length.
			int offset = tableCount * 16 + 12;
			numOfBytesInData += offset;
			ByteWriter memStream = new ByteWriter(new byte[numOfBytesInData]);
			memStream.WriteInt32(65536);
			memStream.WriteUInt16(tableCount);
			// Writes the search range, entry selector and range shift, with the looked-up value as
			// the power-of-two exponent.
			int num7 = BitWidths[tableCount];
			memStream.WriteUInt16((1 << (num7 & 0x1F)) * 16);
			memStream.WriteUInt16(num7);
			memStream.WriteUInt16((tableCount - (1 << (num7 & 0x1F))) * 16);
			int length = 0;
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				Metrics entry = this.FindTableEntry(name);
				if (entry == null)
				{
					continue;
				}
				memStream.WriteString(name);
				if (name == "glyf")
				{
					memStream.WriteInt32(this.ComputeHash(this.SecondaryBuffer()));
					length = this.ItemCount();
				}
				else if (name == "loca")
				{
					memStream.WriteInt32(this.ComputeHash(this.ByteBuffer()));
					// The unpadded lengths are recorded here, while offsets below move forward by
					// the 4-byte aligned size.
					length = this.Position();
				}
				else
				{
					memStream.WriteInt32(entry.Depth());
					length = entry.Height();
				}
				memStream.WriteInt32(offset);
				memStream.WriteInt32(length);
				offset += this.AlignToFourBytes(length);
			}
			// Table data is written in the same name order as the directory, so the offsets
			// computed above match where each table lands.
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				Metrics entry = this.FindTableEntry(name);
				if (entry == null)
				{
					continue;
				}
				if (name == "glyf")
				{
					memStream.WriteBytes(this.SecondaryBuffer());
					// The rebuilt buffers are cleared once written.
					this.SecondaryBuffer(null);
				}
				else if (name == "loca")
				{
					memStream.WriteBytes(this.ByteBuffer());
					this.ByteBuffer(null);
				}
				else
				{
					this.SeekAbsolute(A_0, entry.Width());
					memStream.ReadFrom(A_0, entry.Height());
				}
			}
			return memStream.Data;
		}

		private void PrepareOutput(BinaryReader A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 12));
			}
			int size;
			if (this.HasNoPending())
			{
				// In the short form, each entry takes 2 bytes and stores half the offset; in the
				// long form, each takes 4 bytes and stores the full offset.
				size = this.OffsetTable().Length * 2;
			}
			else
			{
				size = this.OffsetTable().Length * 4;
			}
			this.Position(size);
			this.ByteBuffer(new byte[this.AlignToFourBytes(this.Position())]);
			ByteWriter memStream = new ByteWriter(this.ByteBuffer());
			for (int index = 0; index < this.OffsetTable().Length; index++)
			{
				if (this.HasNoPending())
				{
					memStream.WriteUInt16(this.OffsetTable()[index] / 2);
				}
				else
				{
					memStream.WriteInt32(this.OffsetTable()[index]);
				}
			}
		}
	}
}
