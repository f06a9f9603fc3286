/*
 * Provides the low-level reading helpers of FontTableReader and two builders that turn looked-up
 * entries into output. The numeric readers take a fixed number of bytes, pass them through
 * BytesToInt32 and cast to the wanted width. ReadEntry positions the stream at a named table for
 * the table readers. BuildEntries and EscapeName both depend on GetEntry, so the character map
 * must already be loaded.
 */
using System;
using System.Text;
using System.Collections;
using System.IO;

namespace talvira
{
    internal sealed partial class FontTableReader
    {
        /// <summary>
        /// Builds a list in the layout of a PDF CID font W array: a start Level followed by a list
        /// of Weight values for consecutive Levels. Example: sorted Levels 3, 4, 7 with weights
        /// 500, 600, 700 give 3 [500 600] 7 [700]. With Levels 3 and 4 only, the result is 3 [500]
        /// 4 [600]. No keys give an empty list.
        /// </summary>
        public ElementList BuildEntries(Hashtable usedChars, ArrayList extraGlyphs)
        {
            if (usedChars == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
            }

            ElementList result = new ElementList();
            ArrayList keys = new ArrayList();
            IDictionaryEnumerator enumerator = usedChars.GetEnumerator();
            while (enumerator.MoveNext())
            {
                DictionaryEntry entry = (DictionaryEntry)enumerator.Current;
                // Keys of usedChars must be boxed chars, or this cast throws. Characters with no
                // entry are skipped.
                int code = (char)entry.Key;
                SortKey found = this.GetEntry(code);
                if (found != null)
                {
                    keys.Add(found);
                }
            }

            if (extraGlyphs != null)
            {
                for (int i = 0; i < extraGlyphs.Count; i++)
                {
                    try
                    {
                        // Extra glyphs get Index 32 and a width from LookupGlyph. An item that is
                        // not a boxed int, or a lookup that throws, is dropped by the empty catch.
                        int glyph = (int)extraGlyphs[i];
                        SortKey added = new SortKey();
                        added.Level(glyph);
                        added.Index(32);
                        added.Weight(this.LookupGlyph(glyph));
                        keys.Add(added);
                    }
                    catch
                    {
                    }
                }
            }

            // Run detection below compares each Level with the previous one, so it depends on this
            // sort ordering the keys by Level.
            keys.Sort();
            int start = 0;
            int previous = 0;
            bool started = false;
            ElementList group = new ElementList();
            int count = keys.Count;
            for (int index = 0; index < count; index++)
            {
                SortKey key = keys[index] as SortKey;
                if (!started)
                {
                    started = true;
                    start = key.Level();
                    previous = key.Level() - 1;
                }

                // A gap or a repeated Level closes the current run. The last key also forces a
                // close, so with more than one key it always ends up in its own one-item run.
                if (previous + 1 != key.Level() || index + 1 == count)
                {
                    if (count > 1)
                    {
                        result.AppendItem(new PdfNumber((long)start));
                        if (index != 0)
                        {
                            result.AppendItem(group);
                        }

                        start = key.Level();
                        group = new ElementList();
                    }
                }

                group.AppendItem(new PdfNumber((long)key.Weight()));
                if (index + 1 == count)
                {
                    result.AppendItem(new PdfNumber((long)start));
                    result.AppendItem(group);
                }

                previous = key.Level();
            }

            return result;
        }

        /// <summary>
        /// Characters without an entry are dropped, so the result can be shorter than name. With no
        /// entry for 'B', "AB" yields one character.
        /// </summary>
        public string EscapeName(string name)
        {
            if (name == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 12));
            }

            char[] chars = new char[name.Length];
            int length = 0;
            int total = name.Length;
            for (int i = 0; i < total; i++)
            {
                char current = name[i];
                SortKey key = this.GetEntry((int)current);
                if (key != null)
                {
                    chars[length++] = (char)key.Level();
                }
            }

            return new string(chars, 0, length);
        }

        /// <summary>
        /// Rounds up to a multiple of four, since + binds tighter than &amp;. For example, 5 gives
        /// 8 and 8 stays 8.
        /// </summary>
        private int AlignToFourBytes(int value)
        {
            return value + 3 & -4;
        }

        /// <summary>
        /// An odd byte length drops its last byte: 7 reads 6 bytes and returns 3 characters.
        /// </summary>
        private string ReadCharString(BinaryReader reader, int byteLength)
        {
            if (reader == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
            }

            StringBuilder builder = new StringBuilder();
            byteLength /= 2;
            for (int i = 0; i < byteLength; i++)
            {
                builder.Append(this.ReadChar(reader));
            }

            return builder.ToString();
        }

        /// <summary>
        /// A short stream throws from FillBuffer rather than returning a truncated string. A
        /// negative length makes the array allocation throw.
        /// </summary>
        private string ReadEncodedString(BinaryReader reader, int length)
        {
            if (reader == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
            }

            byte[] buffer = new byte[length];
            this.FillBuffer(reader, buffer, 0, buffer.Length);
            return DefaultEncoding.GetString(buffer);
        }

        /// <summary>
        /// Loops because Read may return fewer bytes than requested. A return of 0 means the stream
        /// ended before count bytes arrived.
        /// </summary>
        private void FillBuffer(BinaryReader reader, byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int read = reader.Read(buffer, offset + total, count - total);
                if (read <= 0)
                {
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 2));
                }

                total += read;
            }
        }

        private char ReadChar(BinaryReader reader)
        {
            if (reader == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
            }

            return (char)this.BytesToInt32(reader.ReadBytes(2));
        }

        /// <summary>
        /// Unlike ReadInt16, 0xFFFF stays 65535.
        /// </summary>
        private ushort ReadUInt16(BinaryReader reader)
        {
            if (reader == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
            }

            return (ushort)this.BytesToInt32(reader.ReadBytes(2));
        }

        /// <summary>
        /// Casting to short keeps the 16-bit sign, so 0xFFFF reads as -1. AddCompositeComponents
        /// relies on this to detect composite glyphs.
        /// </summary>
        private short ReadInt16(BinaryReader reader)
        {
            if (reader == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));
            }

            return (short)this.BytesToInt32(reader.ReadBytes(2));
        }

        private int ReadInt32(BinaryReader reader)
        {
            if (reader == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));
            }

            return this.BytesToInt32(reader.ReadBytes(4));
        }

        private long ReadInt64(BinaryReader reader)
        {
            if (reader == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 18));
            }

            return this.BytesToInt32(reader.ReadBytes(8));
        }

        /// <summary>
        /// Seeks to the table start given by Width() and returns the entry. Callers use its
        /// Height(), which ReadLocationTable treats as the table's byte length.
        /// </summary>
        private Metrics ReadEntry(BinaryReader reader, string tag)
        {
            if (reader == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
            }

            if (tag == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
            }

            Metrics entry = this.FindTableEntry(tag);
            this.SeekAbsolute(reader, entry.Width());
            return entry;
        }

        /// <summary>
        /// Sums the data as 32-bit words with byte 0 most significant, keeping one running sum per
        /// byte position. In the default unchecked context the shifts and additions wrap, giving
        /// the word sum modulo 2^32. Trailing bytes past the last full word are ignored. Example:
        /// 00 00 01 02 00 00 00 03 gives 0x102 + 0x3 = 261.
        /// </summary>
        private int ComputeHash(byte[] data)
        {
            if (data == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
            }

            int position = 0;
            int byte3 = 0;
            int byte2 = 0;
            int byte1 = 0;
            int byte0 = 0;
            int words = data.Length / 4;
            for (int i = 0; i < words; i++)
            {
                byte0 += data[position++] & 255;
                byte1 += data[position++] & 255;
                byte2 += data[position++] & 255;
                byte3 += data[position++] & 255;
            }

            return byte3 + (byte2 << 8) + (byte1 << 16) + (byte0 << 24);
        }
    }
}
