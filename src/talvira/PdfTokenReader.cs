/*
 * Reads a seekable PDF stream one byte per character, with no text decoding, and supports both
 * forward tokenizing and backward scanning. ReadWord splits input on whitespace and the PDF
 * delimiter characters, returning a lone delimiter as its own token. FindPattern, ReadAscii and
 * SkipWhitespace move backwards from the current position, which is how markers near the end of a
 * file are located. Position is shared state: Peek and every scanner set it directly, and
 * FindPattern relies on ReadAscii leaving it where it began.
 */
using System;
using System.IO;
using System.Collections;

namespace talvira
{
	internal class PdfTokenReader : TextReader
	{
        private Stream stream;
        private string delimiters = "()<>[]{}/%";

        private Hashtable firstTable;

        private Hashtable secondTable;

        public long GetPosition()
        {
            return this.stream.Position;
        }

        public void SetPosition(long position)
        {
            this.stream.Position = position;
        }

        /// <summary>
        /// The stream must support seeking, because Peek, ReadLine and the backward scans assign
        /// Position directly; a null stream throws at once.
        /// </summary>
        public PdfTokenReader(Stream stream)
        {
            firstTable = new Hashtable();
            secondTable = new Hashtable();
            if (stream == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("Invalid Stream", 19));
            }
            this.stream = stream;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the reference is dropped. The stream itself is not closed, so its owner must
            // close it, and any later call on this reader fails on the null stream.
            this.stream = null;
            base.Dispose(disposing);
        }

        public override void Close()
        {
            Dispose(true);
        }

        /// <summary>
        /// Takes bytes as chars up to CR, LF or end of stream, and CR followed by LF counts as one
        /// break. Example: with ab, CR, LF, cd, the call returns "ab" and leaves the position on c.
        /// With ab, CR, cd, it reads c, sees no LF and steps back one. At end of stream the result
        /// is the empty string.
        /// </summary>
        public override string ReadLine()
        {
            string text = string.Empty;
            int num = this.stream.ReadByte();
            while (true)
            {
                if (num != -1 && !IsLineBreak((Char)num))
                {
                    text = text.Insert(text.Length, ((Char)num).ToString());
                    num = this.stream.ReadByte();
                    continue;
                }
                if (num == 13 && (num = this.stream.ReadByte()) != 10 && num != -1)
                {
                    this.stream.Position -= 1L;
                }
                return text;
            }
        }

        public override int Read()
        {
            return this.stream.ReadByte();
        }

        public override int Peek()
        {
            // Saves and restores Position around a single Read, so the byte stays next to be read.
            long position = this.stream.Position;
            int result = Read();
            this.stream.Position = position;
            return result;
        }

        public override int Read(char[] buffer, int index, int count)
        {
            // Copies up to count bytes into buffer starting at index and stops at end of stream.
            // It returns how many bytes were stored, 0 when already at end.
            int num = -1;
            int num2 = index;
            while (num2 < count + index)
            {
                num = Read();
                if (num == -1)
                {
                    break;
                }
                buffer[num2] = (Char)num;
                num2++;
            }
            return num2 - index;
        }

        public override int ReadBlock(char[] buffer, int index, int count)
        {
            return Read(buffer, index, count);
        }

        /// <summary>
        /// Builds the string one byte at a time until end of stream, and returns empty when already
        /// at the end.
        /// </summary>
        public override string ReadToEnd()
        {
            string text = string.Empty;
            int num = Read();
            while (true)
            {
                if (num == -1)
                {
                    return text;
                }
                text = text.Insert(text.Length, ((Char)num).ToString());
                num = this.stream.ReadByte();
            }
        }

        public bool IsLineBreak(char c)
        {
            if (c != '\n')
            {
                return c == '\r';
            }
            return true;
        }

        /// <summary>
        /// A char that isn't whitespace is then checked against the delimiters string.
        /// </summary>
        public bool IsWhitespaceOrDelimiter(char c)
        {
            if (!char.IsWhiteSpace(c))
            {
                return IsDelimiter(c);
            }
            return true;
        }

        public bool IsDelimiter(char c)
        {
            string text = delimiters;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == c)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches backwards. First it skips whitespace just before the position, then it compares
        /// a pattern-length window ending at the position and slides it back one byte per miss.
        /// Example: at position 100 with a pattern of length 5, bytes 95 to 99 are compared; on a
        /// miss the window becomes 94 to 98. On a match the position is left at the match's start,
        /// which is also returned.
        /// </summary>
        public long FindPattern(string pattern)
        {
            long num = this.GetPosition();
            SkipWhitespace();
            string b = this.ReadAscii(pattern.Length);
            num = this.GetPosition() - (long)pattern.Length;
            while (b.CompareTo(pattern) != 0)
            {
                if (num < 0L)
                {
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("Not found", 6) + pattern + EvoPdf.ViewerPreferences.DecryptString("Not found", 6));
                }
                // ReadAscii restored the position to the window's end, so stepping back one moves
                // the whole window back by one byte.
                this.SetPosition(this.GetPosition() - 1);
                b = this.ReadAscii(pattern.Length);
                num = this.GetPosition() - (long)pattern.Length;
            }
            this.SetPosition(num);
            return num;
        }

        /// <summary>
        /// Returns the length bytes just before the current position and leaves the position where
        /// it was; too few preceding bytes throw. ASCII decoding turns bytes above 127 into '?'.
        /// </summary>
        public string ReadAscii(int length)
        {
            System.Text.Encoding aSCII = System.Text.Encoding.ASCII;
            byte[] array = new byte[length];
            if (this.GetPosition() < (long)length)
            {
                throw new Exception("The %%EOF and startxref markers that end a PDF file were not found. The data is not a PDF document or is incomplete.");
            }
            this.SetPosition(this.GetPosition() - (long)length);
            if (this.stream.Read(array, 0, length) < length)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("Stream Too SHort ", 5));
            }
            return aSCII.GetString(array);
        }

        /// <summary>
        /// Moves backwards until the byte just before the position is not whitespace. Each pass
        /// reads one byte forward, so stepping back two lands one byte further back. Example: data
        /// ending in F, LF, LF, scanned from its end, stops with the position right after F. At
        /// position 0 it throws.
        /// </summary>
        public void SkipWhitespace()
        {
            if (this.GetPosition() == 0L)
            {
                throw new Exception("There is no data before the end of the file. The data is empty or is not a PDF document.");
            }
            this.SetPosition(this.GetPosition() - 1L);
            while (char.IsWhiteSpace((Char)Read()))
            {
                this.SetPosition(this.GetPosition() - 2L);
            }
        }

        public void SkipTrailingWhitespace()
        {
            // Nothing moves when already at the end. Otherwise the first non-whitespace byte is
            // left as the next to read. Running off the end leaves Position at Length, because -1
            // cast to char is not whitespace and ends the loop.
            if (this.GetPosition() == this.stream.Length)
            {
                return;
            }
            int num;
            do
            {
                num = Read();
            }
            while (char.IsWhiteSpace((Char)num));
            if (num == -1)
            {
                this.SetPosition(this.stream.Length);
                return;
            }
            this.SetPosition(this.GetPosition() - 1L);
        }

        /// <summary>
        /// A delimiter comes back alone, so "/Type" yields "/" and then "Type". Other tokens run
        /// until whitespace, a delimiter or end of stream, and at end of stream the result is
        /// empty.
        /// </summary>
        public string ReadWord()
        {
            string text = string.Empty;
            SkipTrailingWhitespace();
            int num = Peek();
            if (IsDelimiter((Char)num))
            {
                num = ReadNextChar(ref text);
                return text;
            }
            while (num != -1 && !IsWhitespaceOrDelimiter((Char)num))
            {
                num = ReadNextChar(ref text);
                num = Peek();
            }
            return text;
        }

        public long Seek(long offset, SeekOrigin origin)
        {
            return this.stream.Seek(offset, origin);
        }

        /// <summary>
        /// Appends the byte to text unless at end of stream, and returns it either way so callers
        /// can test for -1.
        /// </summary>
        private int ReadNextChar(ref string text)
        {
            int num = Read();
            if (num != -1)
            {
                text = text.Insert(text.Length, ((Char)num).ToString());
            }
            return num;
        }
    }
}
