/*
 * Reads raw TrueType table bytes for a System.Drawing font through GDI and finds where those bytes
 * sit in a binary stream. ExtractFontData selects the font into a temporary memory device context
 * and asks GetFontData for one table by tag, all under the shared SyncRoot lock. ReadFontEntry
 * turns a table name into a tag with ToTag, fetches the bytes, then scans the reader backwards
 * comparing with BytesEqual, restoring the stream position afterwards.
 */
using System;

namespace talvira
{
    internal sealed partial class FontTableReader
    {
        private byte[] ExtractFontData(System.Drawing.Font font, uint table)
        {
            if (font == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
            }

            byte[] result = null;
            // Every GDI call below, cleanup included, runs under this shared lock; the finally
            // block releases it even when an exception escapes.
            object syncRoot = FontTableReader.SyncRoot;
            System.Threading.Monitor.Enter(syncRoot);
            try
            {
                IntPtr screenDc = GdiNative.GetDC(IntPtr.Zero);
                IntPtr dc = GdiNative.CreateCompatibleDC(screenDc);
                GdiNative.ReleaseDC(IntPtr.Zero, screenDc);
                IntPtr hfont = font.ToHfont();
                IntPtr previous = GdiNative.SelectObject(dc, hfont);
                // A null buffer and zero length only ask for the table size; uint.MaxValue is
                // GDI_ERROR, and then the font handle and DC are freed before throwing.
                uint size = GdiNative.GetFontData(dc, table, 0u, null, 0u);
                if (size == uint.MaxValue)
                {
                    Kernel32Native.GetLastError();
                    try
                    {
                        GdiNative.DeleteObject(hfont);
                        GdiNative.DeleteDC(dc);
                    }
                    catch
                    {
                    }

                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
                }

                result = new byte[(int) size];
                GdiNative.GetFontData(dc, table, 0u, result, size);
                GdiNative.SelectObject(dc, previous);
                GdiNative.DeleteObject(hfont);
                GdiNative.DeleteDC(dc);
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }

            return result;
        }

        private int ReadFontEntry(Metrics metrics, string tableName, System.IO.BinaryReader reader)
        {
            if (metrics == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
            }

            if (tableName == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
            }

            if (reader == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
            }

            System.Drawing.Font font = State().SourceFont();
            int result = 0;
            if (font == null)
            {
                return result;
            }

            uint tag = this.ToTag(tableName);
            byte[] tableData = this.ExtractFontData(font, tag);
            if (tableData == null)
            {
                return result;
            }

            int position = (int) reader.BaseStream.Position;
            int offset = metrics.Width();
            // Tries offsets Width, Width-4, ... down to the last non-negative one, reading Height
            // bytes each time; since BytesEqual needs equal lengths, only a Height equal to the
            // table size can match.
            while (offset >= 0)
            {
                reader.BaseStream.Position = (long) offset;
                byte[] candidate = reader.ReadBytes(metrics.Height());
                if (this.BytesEqual(tableData, candidate))
                {
                    // Zero or negative: a match at offset 4 with Width 12 gives 4 - 12 = -8; with
                    // no match the result stays 0.
                    result = offset - metrics.Width();
                    break;
                }

                offset -= 4;
            }

            reader.BaseStream.Position = (long) position;
            return result;
        }

        private bool BytesEqual(byte[] first, byte[] second)
        {
            // Two null arrays also count as unequal.
            if (first == null || second == null)
            {
                return false;
            }

            if (first.Length != second.Length)
            {
                return false;
            }

            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i])
                {
                    return false;
                }
            }

            return true;
        }
        
        private enum ReadMode
        {
            Disabled = 0,
            Enabled = 1
        }
    }
}
