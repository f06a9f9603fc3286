/*
 * Parses TrueType/OpenType font structures from a BinaryReader: the table directory, cmap
 * subtables, horizontal metrics and the post table. ReadTable has to run first. It fills NameTable
 * with each table's offset and length, which FindTableEntry and the ReadEntry-based readers then
 * use, and it may shift every offset by the value ReadFontEntry returns. ReadSegment then seeks
 * into cmap and, for a format 4 subtable, builds a Hashtable from character code to SortKey
 * entries and stores it with SetGlyphMap. Each entry holds a glyph id, a value from LookupGlyph
 * and the code. Multi-byte values are read by passing raw byte slices to BytesToInt32.
 */
using System.Collections;
using System.IO;
using EvoPdf;
using System;

namespace talvira
{
    internal sealed partial class FontTableReader
    {
        private void ReadSegment(BinaryReader reader, int offset)
        {
            int format = default(int);
            int key = 7 + 3 + 2;
            if (reader == null)
            {
                throw new Exception(ViewerPreferences.DecryptString("01487A4C3066594F682B623D563E744B3A38792A4B3F5F28", key));
            }
            // A non-positive subtable offset leaves the glyph map untouched.
            if (offset <= 0)
            {
                return;
            }
            Metrics entry = this.FindTableEntry("cmap");
            // Width holds the table's file offset, so this seeks to the subtable relative to the
            // start of cmap.
            this.SeekAbsolute(reader, entry.Width() + offset);
            format = this.BytesToInt32(reader.ReadBytes(2));
            // Unrecognised formats map to Format0 in ClassifyFormat, so any subtable other than
            // format 4 is ignored here.
            if (this.ClassifyFormat(format) != RotationOffset.Format4)
            {
                return;
            }
            // The reader now sits just past the format field, which is where ReadFormat4Map
            // expects to start.
            this.SetGlyphMap(this.ReadFormat4Map(reader, (byte[])null, 0, FontTableReader.ReadMode.Disabled));
        }

        /// <summary>
        /// Falls back to Format0 when the number matches no defined RotationOffset value.
        /// </summary>
        private RotationOffset ClassifyFormat(int format)
        {
            RotationOffset result = RotationOffset.Format0;
            System.Array values = System.Enum.GetValues(typeof(RotationOffset));
            for (int x = 0; x < values.Length; x++)
            {
                if ((int)values.GetValue(x) == format)
                {
                    result = (RotationOffset)format;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Platform 3 with encoding 0 or 1 gives Symbol or Unicode, and platform 1 with encoding 0
        /// gives MacRoman. Every other pair gives Unknown.
        /// </summary>
        private BorderStyle2 ResolveGlyphKind(int platformId, int encodingId)
        {
            BorderStyle2 result = BorderStyle2.Unknown;
            if (platformId == 3)
            {
                if (encodingId == 0)
                    result = BorderStyle2.Symbol;
                else if (encodingId == 1)
                    result = BorderStyle2.Unicode;
            }
            else if (platformId == 1)
            {
                if (encodingId == 0)
                    result = BorderStyle2.MacRoman;
            }
            return result;
        }

        private Hashtable ReadFormat4Map(BinaryReader reader, byte[] buffer, int offset, FontTableReader.ReadMode mode)
        {
            Hashtable result = new Hashtable();
            // The format field was already consumed by the caller, so the first value read is the
            // subtable length in bytes.
            int length = this.BytesToInt32(reader.ReadBytes(2));
            // Skips the language field.
            this.SkipBytes(reader, 2);
            // The stored value is twice the segment count.
            int segCount = this.BytesToInt32(reader.ReadBytes(2)) / 2;
            // Skips searchRange, entrySelector and rangeShift.
            this.SkipBytes(reader, 6);
            int[] endCodes = new int[segCount];
            for (int x = 0; x < segCount; x++)
            {
                endCodes[x] = this.BytesToInt32(reader.ReadBytes(2));
            }
            // Skips the reserved pad word between the end and start code arrays.
            this.SkipBytes(reader, 2);
            int[] startCodes = new int[segCount];
            for (int x = 0; x < segCount; x++)
            {
                startCodes[x] = this.BytesToInt32(reader.ReadBytes(2));
            }
            int[] idDeltas = new int[segCount];
            for (int x = 0; x < segCount; x++)
            {
                idDeltas[x] = this.BytesToInt32(reader.ReadBytes(2));
            }
            int[] idRangeOffsets = new int[segCount];
            for (int x = 0; x < segCount; x++)
            {
                idRangeOffsets[x] = this.BytesToInt32(reader.ReadBytes(2));
            }
            // Whatever words remain after the 8-word header and the four per-segment arrays form
            // the glyph id array. For example, length 64 with 4 segments gives 32 - 8 - 16 = 8
            // glyph ids.
            int glyphCount = length / 2 - 8 - segCount * 4;
            int[] glyphIds = new int[glyphCount];
            for (int x = 0; x < glyphCount; x++)
            {
                glyphIds[x] = this.BytesToInt32(reader.ReadBytes(2));
            }
            for (int segment = 0; segment < segCount; segment++)
            {
                for (int code = startCodes[segment]; code <= endCodes[segment]; code++)
                {
                    // Code 0xFFFF, which closes the terminal segment, is never mapped.
                    if (code == 65535)
                        break;
                    int glyph;
                    if (idRangeOffsets[segment] != 0)
                    {
                        // Rebases the standard idRangeOffset address onto glyphIds, which begins
                        // segCount words after idRangeOffsets[segment]. For example, with 2
                        // segments, segment 0, offset 4, start 32 and code 34: 0 + 2 - 2 + 2 = 2.
                        // Indices past the array's end skip the code.
                        int glyphIndex = segment + idRangeOffsets[segment] / 2 - segCount + code - startCodes[segment];
                        if (glyphIndex >= glyphIds.Length)
                            continue;
                        // Addition binds tighter than &, so the sum is taken modulo 65536. For
                        // example, 65 + 65507 = 65572 becomes 36.
                        glyph = glyphIds[glyphIndex] + idDeltas[segment] & 65535;
                    }
                    else
                    {
                        glyph = code + idDeltas[segment] & 65535;
                    }
                    SortKey entry = new SortKey();
                    entry.Level(glyph);
                    entry.Weight(this.LookupGlyph(entry.Level()));
                    int charCode = code;
                    // When IsReady() is true, codes 0xF000 to 0xF0FF are folded to their low byte.
                    // For example, 0xF041 is stored under 0x41.
                    if (this.IsReady() && (code & 65280) == 61440)
                        charCode = code & 255;
                    entry.Index(charCode);
                    // The indexer overwrites, so if two codes fold to the same key, the later one
                    // wins.
                    result[charCode] = entry;
                    this.RegisterObject(mode, entry);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads 256 one-byte glyph ids after a 4-byte header, keyed by their position 0 to 255.
        /// </summary>
        private Hashtable ReadFormat2Map(BinaryReader reader, byte[] buffer, int offset, FontTableReader.ReadMode mode)
        {
            Hashtable hashtable = new Hashtable();
            this.SkipBytes(reader, 4);
            for (int x = 0; x < 256; x++)
            {
                SortKey entry = new SortKey();
                entry.Level((int)reader.ReadByte());
                entry.Weight(this.LookupGlyph(entry.Level()));
                entry.Index(x);
                hashtable.Add(x, entry);
                this.RegisterObject(mode, entry);
            }
            return hashtable;
        }

        /// <summary>
        /// Reads a first code and a count, then count 16-bit glyph ids mapped to consecutive codes
        /// starting at firstCode.
        /// </summary>
        private Hashtable ReadFormat0Map(BinaryReader reader, byte[] buffer, int offset, FontTableReader.ReadMode mode)
        {
            Hashtable hashtable = new Hashtable();
            this.SkipBytes(reader, 4);
            int firstCode = this.BytesToInt32(reader.ReadBytes(2));
            int entryCount = this.BytesToInt32(reader.ReadBytes(2));
            for (int z = 0; z < entryCount; z++)
            {
                SortKey entry = new SortKey();
                entry.Level(this.BytesToInt32(reader.ReadBytes(2)));
                entry.Weight(this.LookupGlyph(entry.Level()));
                int charCode = z + firstCode;
                entry.Index(charCode);
                hashtable.Add(charCode, entry);
                this.RegisterObject(mode, entry);
            }
            return hashtable;
        }

        /// <summary>
        /// Indices past the end are clamped to the last element. For example, with a table of 10
        /// entries, index 15 returns element 9.
        /// </summary>
        public int LookupGlyph(int index)
        {
            if (index >= this.IndexTable().Length)
                index = this.IndexTable().Length - 1;
            return this.IndexTable()[index];
        }

        private int[] ReadWidths(BinaryReader reader, int count, int unitsPerEm)
        {
            int[] result = default(int[]);
            int key = 5;
            if (reader == null)
            {
                throw new Exception(ViewerPreferences.DecryptString("", key));
            }
            result = new int[count];
            // Each hmtx record is a 16-bit advance width followed by a 16-bit left side bearing.
            // Only the width is kept.
            this.ReadEntry(reader, "hmtx");
            for (int x = 0; x < count; x++)
            {
                int y = this.BytesToInt32(reader.ReadBytes(2));
                // Scales to 1000 units per em with integer truncation. For example, 1024 at 2048
                // units per em gives 500.
                result[x] = y * 1000 / unitsPerEm;
                reader.ReadBytes(2);
            }
            return result;
        }

        private RenderOptions ReadMetrics(BinaryReader reader)
        {
            int key = 1;
            if (reader == null)
            {
                throw new Exception(ViewerPreferences.DecryptString("02487C4E396E2B6F650F6F0E7E217F0D791F3C7B", key));
            }
            this.ReadEntry(reader, "post");
            // Skips the post table version.
            this.SkipBytes(reader, 4);
            RenderOptions options = new RenderOptions();
            int first = this.BytesToInt32(reader.ReadBytes(2));
            int second = this.BytesToInt32(reader.ReadBytes(2));
            // Casting to short makes the first word signed before the second word is scaled in.
            // For example, 0xFFFF and 8192 give -1 + 0.5 = -0.5.
            options.SetScale((short)first + second / 16384f);
            // Skips underline position and thickness to reach the 32-bit fixed-pitch flag.
            this.SkipBytes(reader, 4);
            options.SetEnabled(this.BytesToInt32(reader.ReadBytes(4)) != 0);
            return options;
        }

        private void ReadTable(BinaryReader reader)
        {
            int key = 7 + 3 + 7;
            if (reader == null)
            {
                throw new Exception(ViewerPreferences.DecryptString("0148794C31665E4F642362355C3979472A626652", key));
            }
            if (!this.ReadHasValidTag(reader))
            {
                throw new Exception("The font data is not a valid TrueType or OpenType font. " + this.CurrentName());
            }
            // Clears any glyph map from an earlier read so ReadSegment can set a fresh one.
            glyphMap = null;
            int tableCount = this.BytesToInt32(reader.ReadBytes(2));
            // Skips searchRange, entrySelector and rangeShift in the offset table header.
            this.SkipBytes(reader, 6);
            int offsetShift = 0;
            Metrics bestEntry = null;
            string bestName = null;
            int bestDistance = Int32.MaxValue;
            int targetLength = 0x1400;
            for (int index = 0; index < tableCount; index++)
            {
                byte[] tag = reader.ReadBytes(4);
                string name = this.TextEncoding().GetString(tag);
                Metrics entry = new Metrics();
                // Each directory record follows the tag with checksum, offset and length, stored
                // as Depth, Width and Height.
                entry.Depth(this.BytesToInt32(reader.ReadBytes(4)));
                entry.Width(this.BytesToInt32(reader.ReadBytes(4)));
                entry.Height(this.BytesToInt32(reader.ReadBytes(4)));
                this.NameTable().Add(name, entry);
                // Tracks the table whose length is nearest targetLength. The strict comparison
                // keeps the earliest table on ties.
                if (Math.Abs(entry.Height() - targetLength) < bestDistance)
                {
                    bestDistance = Math.Abs(entry.Height() - targetLength);
                    bestName = name;
                    bestEntry = entry;
                }
            }
            if (bestEntry != null)
            {
                offsetShift = this.ReadFontEntry(bestEntry, bestName, reader);
            }
            // A zero shift leaves the offsets as read. Any other value is added to every table's
            // offset.
            if (offsetShift == 0)
            {
                return;
            }
            foreach (Metrics table in this.NameTable().Values)
            {
                table.Width(table.Width() + offsetShift);
            }
        }
    }
}
