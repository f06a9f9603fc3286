/*
 * Parses the header-type tables of a TrueType font file and decodes their fields, in file order,
 * into ScheduleSettings, Descriptor or FontHeader objects. Every reader shares one BinaryReader
 * and its stream position, so each method first positions the stream, through SeekAbsolute or by
 * calling ReadEntry with the table's tag, and then reads consecutive fields. Multi-byte values are
 * decoded big-endian by BytesToInt32. Static helpers open a read-only stream for files with a .ttf
 * extension, and ToTag packs a four-character tag into an unsigned integer.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;

namespace talvira
{
    internal sealed partial class FontTableReader
    {
        /// <summary>
        /// Seeks to the absolute offset returned by the "head" entry's Width() and reads the fields
        /// back to back. The order of the reads is the table layout, so reordering, adding or
        /// removing a read shifts every later field.
        /// </summary>
        private ScheduleSettings ReadTableDirectory(BinaryReader reader)
        {
            if (reader == null)
                throw new Exception("Binary reader is null!");

            Metrics table = FindTableEntry("head");
            SeekAbsolute(reader, table.Width());
            ScheduleSettings settings = new ScheduleSettings();

            settings.Repeats = ReadInt32(reader);
            settings.Lines = ReadInt32(reader);
            settings.Columns = ReadInt32(reader);
            settings.Rows = ReadInt32(reader);
            settings.Height = ReadInt16(reader);
            settings.Margin = ReadInt16(reader);
            settings.EndTicks = ReadInt64(reader);
            settings.StartTicks = ReadInt64(reader);
            settings.Width = ReadInt16(reader);
            settings.Depth = ReadInt16(reader);
            settings.Padding = ReadInt16(reader);
            settings.Border = ReadInt16(reader);
            settings.Spacing = ReadInt16(reader);
            settings.Channel = ReadUInt16(reader);
            settings.Stride = ReadInt16(reader);
            settings.Bias = ReadInt16(reader);
            settings.Tint = ReadInt16(reader);

            return settings;
        }

        private Descriptor ReadFontHeader(BinaryReader reader)
        {
            if (reader == null)
                throw new Exception("Binary reader is null!");

            ReadEntry(reader, "hhea");
            SkipBytes(reader, 4);

            Descriptor descriptor = new Descriptor();
            // Each field is two bytes read big-endian and cast to short, so values of 0x8000 and
            // above turn negative; for example, FF FE gives 65534, which becomes -2.
            descriptor.code = (short)BytesToInt32(reader.ReadBytes(2));
            descriptor.flags = (short)BytesToInt32(reader.ReadBytes(2));
            descriptor.kind = (short)BytesToInt32(reader.ReadBytes(2));
            // Unlike its neighbours, size is not cast to short, so it keeps the unsigned range 0
            // to 65535.
            descriptor.size = BytesToInt32(reader.ReadBytes(2));
            descriptor.mode = (short)BytesToInt32(reader.ReadBytes(2));
            descriptor.phase = (short)BytesToInt32(reader.ReadBytes(2));
            descriptor.group = (short)BytesToInt32(reader.ReadBytes(2));
            descriptor.slot = (short)BytesToInt32(reader.ReadBytes(2));
            descriptor.step = (short)BytesToInt32(reader.ReadBytes(2));
            // Twelve bytes between step and offset are passed over without being read.
            SkipBytes(reader, 12);
            descriptor.offset = BytesToInt32(reader.ReadBytes(2));
            return descriptor;
        }

        private FontHeader ReadFontMetrics(BinaryReader reader, int unitsPerEm)
        {
            if (reader == null)
                throw new Exception("Binary reader is null!");

            ReadEntry(reader, "OS/2");

            FontHeader header = new FontHeader();
            // The version is read first because it decides how many trailing fields exist further
            // down the table.
            int version = BytesToInt32(reader.ReadBytes(2));
            header.Flags = (short)BytesToInt32(reader.ReadBytes(2));
            header.Length = BytesToInt32(reader.ReadBytes(2));
            header.Offset = BytesToInt32(reader.ReadBytes(2));
            header.Format = (short)BytesToInt32(reader.ReadBytes(2));
            header.Index = (short)BytesToInt32(reader.ReadBytes(2));
            header.Count = (short)BytesToInt32(reader.ReadBytes(2));
            header.Kind = (short)BytesToInt32(reader.ReadBytes(2));
            header.Weight = (short)BytesToInt32(reader.ReadBytes(2));
            header.Tag = (short)BytesToInt32(reader.ReadBytes(2));
            header.Mode = (short)BytesToInt32(reader.ReadBytes(2));
            header.Ascent = (short)BytesToInt32(reader.ReadBytes(2));
            header.Width = (short)BytesToInt32(reader.ReadBytes(2));
            header.Height = (short)BytesToInt32(reader.ReadBytes(2));
            header.Leading = (short)BytesToInt32(reader.ReadBytes(2));
            header.Spacing = (short)BytesToInt32(reader.ReadBytes(2));
            // Data and Payload are kept as raw byte arrays, and the 16 bytes between them are
            // skipped.
            header.Data = reader.ReadBytes(10);
            SkipBytes(reader, 16);
            header.Payload = reader.ReadBytes(4);
            header.Size = BytesToInt32(reader.ReadBytes(2));
            header.Position = BytesToInt32(reader.ReadBytes(2));
            header.Checksum = BytesToInt32(reader.ReadBytes(2));
            header.Style = (short)BytesToInt32(reader.ReadBytes(2));
            header.Alignment = (short)BytesToInt32(reader.ReadBytes(2));
            header.Gap = (short)BytesToInt32(reader.ReadBytes(2));
            // The value is derived, not read; for example, Style 800, Alignment -200 and Gap 90
            // give 800 + 200 + 90 = 1090, truncated to short.
            header.Padding = (short)(header.Style - header.Alignment + header.Gap);
            header.Extent = BytesToInt32(reader.ReadBytes(2));
            header.Ordinal = BytesToInt32(reader.ReadBytes(2));
            // Span and Descent are four-byte fields that only tables with version above 0 contain.
            // For version 0 both are 0 and nothing more is read.
            header.Span = version > 0 ? BytesToInt32(reader.ReadBytes(4)) : 0;
            header.Descent = version > 0 ? BytesToInt32(reader.ReadBytes(4)) : 0;
            // This two-byte value is consumed only to reach Limit and is then discarded.
            if (version > 1)
                BytesToInt32(reader.ReadBytes(2));
            // Without a stored value, Limit is computed; for example, unitsPerEm 2048 gives 0.7f
            // widened to double (0.69999998...) times 2048 = 1433.59, truncated to 1433.
            header.Limit = version > 1 ? BytesToInt32(reader.ReadBytes(2)) : (int)((double)0.7f * unitsPerEm);
            return header;
        }

        /// <summary>
        /// Looks the tag up in NameTable() and returns the entry cast to Metrics. It throws for a
        /// null or empty name and returns null when the tag is absent, so callers must allow for
        /// null.
        /// </summary>
        private Metrics FindTableEntry(string name)
        {
            Metrics entry = null;

            if (name == null)
                throw new Exception("Input value is null");
            else if (name == string.Empty)
                throw new Exception("Input value is empty");
            else
            {
                entry = null;
                if (NameTable().ContainsKey(name))
                    entry = (Metrics)NameTable()[name];
            }

            return entry;
        }

        private void SeekAbsolute(BinaryReader reader, int offset)
        {
            if (reader == null)
                throw new Exception("Binary reader is null!");

            // The offset is measured from the start of the stream, so the stream must be seekable,
            // as the FileStream from OpenFileStream is.
            reader.BaseStream.Seek(offset, SeekOrigin.Begin);
        }

        private void SkipBytes(BinaryReader reader, int count)
        {
            if (reader == null)
                throw new Exception("Binary reader is null!");

            // Moves forward from the current position without reading, so it depends on every
            // earlier read having consumed exactly its field's width.
            reader.BaseStream.Seek(count, SeekOrigin.Current);
        }

        private string ReadName(BinaryReader reader, bool useFamilyName)
        {
            if (reader == null)
                throw new Exception("Binary reader is null!");

            // After a two-byte field is skipped, the header gives the record count and the offset
            // of string storage relative to the table start.
            Metrics tributaryTable = ReadEntry(reader, "name");
            SkipBytes(reader, 2);

            int recordCount = BytesToInt32(reader.ReadBytes(2));
            int relativeOffsetFromStartStreamCurrentPosition = BytesToInt32(reader.ReadBytes(2));
            int requestedNameId = useFamilyName ? 1 : 6;

            // Records are read one after another, 12 bytes each: platform, four skipped bytes,
            // name ID, length and offset. Only the first record whose name ID matches (1 for
            // family, otherwise 6) is used.
            for (int index = 0; index < recordCount; index++)
            {
                int platformId = BytesToInt32(reader.ReadBytes(2));
                reader.ReadBytes(4);
                int nameId = BytesToInt32(reader.ReadBytes(2));
                int lengthData = BytesToInt32(reader.ReadBytes(2));
                int recordOffset = BytesToInt32(reader.ReadBytes(2));

                if (nameId != requestedNameId)
                    continue;

                // The string lies at table start plus storage offset plus record offset. Platforms
                // 0 and 3 go to ReadCharString and any other platform to ReadEncodedString.
                SeekAbsolute(reader, tributaryTable.Width() + relativeOffsetFromStartStreamCurrentPosition + recordOffset);
                if (platformId == 0 || platformId == 3)
                    return ReadCharString(reader, lengthData);
                return ReadEncodedString(reader, lengthData);
            }

            // With no matching record, the file's name, extension included, is returned with
            // spaces replaced; "My Font.ttf" becomes "My-Font.ttf".
            return new System.IO.FileInfo(CurrentName()).Name.Replace(' ', '-');
        }

        private bool ReadHasValidTag(BinaryReader reader)
        {
            if (reader == null)
                throw new Exception("Binary reader is null!");

            // Consumes four bytes from the current position, so it must be called while the stream
            // is at the version field.
            byte[] byData = reader.ReadBytes(4);
            int uiVersion = BytesToInt32(byData);

            return IsValidSfntVersion(uiVersion);
        }

        private bool IsValidSfntVersion(int version)
        {
            // Only these two exact values are accepted; anything else, including a truncated read
            // that yields fewer bytes, returns false.
            if (version == 65536 || version == 1330926671)
                return true;
            return false;
        }

        /// <summary>
        /// Treats the array as big-endian: the last byte is shifted by 0 and each earlier byte by 8
        /// more. For example, {0x01, 0x02} gives 258, and an empty array gives 0. Four bytes with
        /// the top bit set wrap negative, so FF FF FF FF gives -1.
        /// </summary>
        private int BytesToInt32(byte[] data)
        {
            if (data == null)
                throw new Exception("Input value is null");

            int result = 0;
            int length;
            int index = 0;
            int shift = 0;

            length = data.Length;

            while (index < length)
            {
                result += (data[length - 1 - index] << shift);
                shift += 8;
                index++;
            }
            return result;
        }

        /// <summary>
        /// Only a non-empty name ending in .ttf is opened, read-only and shared for reading. The
        /// caller owns and must dispose the returned stream. Any other extension throws an
        /// exception with no message.
        /// </summary>
        internal static Stream OpenFileStream(string fileName)
        {
            if (fileName == string.Empty)
                throw new Exception("Input value is empty");
            else if (fileName == null)
                throw new Exception("Input value is null");
            else if (HasFontExtension(fileName) == true)
            {
                FileStream fileStream = null;
                Stream stream;

                try
                {
                    fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                catch (Exception)
                {
                    throw new Exception("Error creating stream for file " + fileName);
                }

                stream = fileStream;
                return stream;
            }
            else
            {
                throw new Exception();
            }
        }

        private static bool HasFontExtension(string fileName)
        {
            string extension;

            if (fileName == null)
                throw new Exception("Input value is null");
            if (fileName == string.Empty)
                throw new Exception("Input value is empty");

            // Lowercasing makes ".TTF" and ".Ttf" match as well.
            fileName = fileName.ToLower();   // update, case insensitive
            extension = Path.GetExtension(fileName);

            if (extension == null || extension.Length == 0)
                return false;

            // Drops the leading dot, so "font.ttf" compares "ttf"; "font.ttc" and a name without
            // an extension return false.
            extension = extension.Substring(1, extension.Length - 1);

            if (extension == "ttf")
                return true;

            return false;
        }

        /// <summary>
        /// Null entries are ignored. The mode selects the disabled or enabled collection, with
        /// entry.Level() as the key, and any other mode registers nothing.
        /// </summary>
        private void RegisterObject(ReadMode mode, SortKey entry)
        {
            if (entry == null)
                return;

            if (mode == ReadMode.Disabled)
            {
                DisabledEntries()[entry.Level()] = entry;
            }
            else if (mode == ReadMode.Enabled)
            {
                EnabledEntries()[entry.Level()] = entry;
            }
        }

        private uint ToTag(string tag)
        {
            if (tag == null)
                throw new Exception("The value is null");

            byte[] byvalue = System.Text.Encoding.ASCII.GetBytes(tag);
            // BitConverter.ToUInt32 throws when the tag encodes to fewer than four bytes; its
            // result is discarded.
            BitConverter.ToUInt32(byvalue, 0);

            // Packs the first byte into the low eight bits; "head" (68 65 61 64) becomes
            // 0x64616568. Bytes past the fourth are ignored.
            return (uint)((((byvalue[3] << 24) | (byvalue[2] << 16)) | (byvalue[1] << 8)) | (byvalue[0] << 0));
        }

    }
}
