/*
 * Decodes LZW data with variable-width codes, packed most significant bit first, into an output
 * stream. The codes run from 9 to 12 bits wide. Decompress stores the input, output and bit-reader
 * state in fields that ReadCode, WriteEntry and the dictionary helpers share, so a single instance
 * must not decode two streams at once. Code 256 rebuilds the dictionary and code 257 ends
 * decoding. DecryptBytes, DecryptStream and ComputeTextHash decode through Decompress into a
 * MemoryStream, while the other interface members return null.
 */
using System;
using System.IO;
using System.Text;

namespace talvira
{
    internal class LzwDecoder : ICipher
    {
        public LzwDecoder()
        {
            // Each mask keeps the low 9, 10, 11 or 12 bits, and ReadCode selects one with
            // codeWidth minus 9.
            this.masks = new int[]
            {
                511,
                1023,
                2047,
                4095
            };
        }

        public ImageQuality Cache()
        {
            return ImageQuality.High;
        }

        public void Decompress(byte[] data, Stream output)
        {
            if (output == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("꫐\ue067ଃ⽋鬎굏팑頓뗕崗ۙॗȚ꥜/훞鎟敠Ꭳ", 4));
            }
            if (data == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("塈ଉ压鳪岷멐鱼杨籪셖﵀惾ʑ⌲﵊ႫḞ", 4));
            }
            this.data = data;
            this.output = output;
            this.position = 0;
            this.bitBuffer = 0;
            this.bitCount = 0;
            int code = 0;
            int previous = 0;
            // A new code is read on each pass, and decoding stops at code 257 or when ReadCode
            // throws at the end of the data.
            while ((code = this.ReadCode()) != 257)
            {
                if (code == 256)
                {
                    this.InitializeDictionary();
                    code = this.ReadCode();
                    if (code == 257)
                    {
                        break;
                    }
                    // The first code after a clear is a single byte, so it is written but adds no
                    // dictionary entry, because no previous string exists yet.
                    this.WriteEntry(this.dictionary[code]);
                    previous = code;
                }
                else if (code < this.nextCode)
                {
                    byte[] entry = this.dictionary[code];
                    this.WriteEntry(entry);
                    // The new entry is the previous string plus the first byte of the current one,
                    // so after "AB" and then "CD" the entry "ABC" is added.
                    this.AddEntryWithSuffix(this.dictionary[previous], entry[0]);
                    previous = code;
                }
                else
                {
                    byte[] entry = this.dictionary[previous];
                    entry = this.AppendEntry(entry, entry[0]);
                    this.WriteEntry(entry);
                    this.AddToDictionary(entry);
                    previous = code;
                }
            }
        }

        public void InitializeDictionary()
        {
            this.dictionary = new byte[8192][];
            for (int i = 0; i < 256; i++)
            {
                this.dictionary[i] = new byte[1];
                this.dictionary[i][0] = (byte)i;
            }
            // Codes 256 and 257 are reserved for clear and end, so new entries start at 258.
            this.nextCode = 258;
            this.codeWidth = 9;
        }

        public void WriteEntry(byte[] entry)
        {
            this.output.Write(entry, 0, entry.Length);
        }

        public void AddEntryWithSuffix(byte[] entry, byte suffix)
        {
            int num = entry.Length;
            byte[] array = new byte[num + 1];
            Array.Copy(entry, 0, array, 0, num);
            array[num] = suffix;
            this.AddToDictionary(array);
        }

        public void AddToDictionary(byte[] entry)
        {
            this.dictionary[this.nextCode++] = entry;
            // The width grows one code before the current width fills up. Adding entry 510 makes
            // nextCode 511, so code 511 is already read with 10 bits.
            if (this.nextCode == 511)
            {
                this.codeWidth = 10;
            }
            else if (this.nextCode == 1023)
            {
                this.codeWidth = 11;
            }
            else if (this.nextCode == 2047)
            {
                this.codeWidth = 12;
            }
        }

        public byte[] AppendEntry(byte[] entry, byte suffix)
        {
            int num = entry.Length;
            byte[] array = new byte[num + 1];
            Array.Copy(entry, 0, array, 0, num);
            array[num] = suffix;
            return array;
        }

        public int ReadCode()
        {
            // Bytes are shifted in from the right, and the code is taken from the oldest unread
            // bits. At width 9 with no bits left, two bytes give 16 bits, the value is bitBuffer
            // shifted right by 7 and masked with 511, and 7 bits stay buffered.
            this.bitBuffer = (this.bitBuffer << 8 | (int)this.data[this.position++]);
            this.bitCount += 8;
            if (this.bitCount < this.codeWidth)
            {
                this.bitBuffer = (this.bitBuffer << 8 | (int)this.data[this.position++]);
                this.bitCount += 8;
            }
            int result = (this.bitBuffer >> this.bitCount - this.codeWidth & this.masks[this.codeWidth - 9]);
            this.bitCount -= this.codeWidth;
            return result;
        }

        public string Signature()
        {
            return null;
        }

        public byte[] EncryptBytes(byte[] A_0)
        {
            return null;
        }

        public byte[] ComputeHash(string A_0)
        {
            return null;
        }

        public Stream EncryptStream(Stream A_0)
        {
            return null;
        }

        public byte[] ComputeTextHash(string str)
        {
            // Encoding.ASCII turns each character outside ASCII into '?' before decoding.
            byte[] bytes = Encoding.ASCII.GetBytes(str);
            MemoryStream memoryStream = new MemoryStream();
            this.Decompress(bytes, memoryStream);
            byte[] array = new byte[memoryStream.Length];
            memoryStream.Position = 0L;
            memoryStream.Read(array, 0, (int)memoryStream.Length);
            memoryStream.Close();
            memoryStream = null;
            return array;
        }

        public byte[] DecryptBytes(byte[] data)
        {
            MemoryStream memoryStream = new MemoryStream();
            this.Decompress(data, memoryStream);
            byte[] array = new byte[memoryStream.Length];
            memoryStream.Position = 0L;
            memoryStream.Read(array, 0, (int)memoryStream.Length);
            memoryStream.Close();
            memoryStream = null;
            return array;
        }

        public Stream DecryptStream(Stream input)
        {
            MemoryStream memoryStream = new MemoryStream();
            byte[] array = new byte[input.Length];
            // The whole input is read from its start. The returned stream's position is left at
            // its end.
            input.Position = 0L;
            input.Read(array, 0, (int)input.Length);
            this.Decompress(array, memoryStream);
            return memoryStream;
        }

        private byte[][] dictionary;

        private byte[] data;

        private Stream output;

        private int nextCode;

        private int position;

        private int bitBuffer;

        private int bitCount;

        private int[] masks;

        private int codeWidth = 9;
    }
}
