/*
 * Encodes a packed 1 bit image as a CCITT Group 4 bit stream. Pack unpacks each row into one byte
 * per pixel and hands it to EncodeRow. EncodeRow codes the row against the previous one (an
 * all-white row before the first) and picks pass, vertical or horizontal mode at each changing
 * element. WriteRun and WriteCode then append the codes MSB first to output through the
 * current/bitCount accumulator. Pack resets output, current and bitCount on entry, so an instance
 * packs one image at a time. The stream closes with two 12 bit EOL codes, padding and one extra
 * zero byte.
 */
using System;
using System.Collections.Generic;

namespace talvira
{
	//CCITT Group 4 (ITU-T T.6) coding of a 1 bit image for /CCITTFaxDecode with /K -1 and /BlackIs1 true:
	//1 bits are the black pixels, every row starts white, the rows are MSB first and byte aligned
	internal class ImageBitPacker
	{
		/// <summary>
		/// Indexed by exact run length: WriteRun uses entry n for a final run of n pixels, where n
		/// is 0 to 63.
		/// </summary>
		private static readonly int[][] WhiteTerminating = CodeTable(
			"00110101 000111 0111 1000 1011 1100 1110 1111 10011 10100 00111 01000 001000 000011 110100 110101 " +
			"101010 101011 0100111 0001100 0001000 0010111 0000011 0000100 0101000 0101011 0010011 0100100 0011000 00000010 00000011 00011010 " +
			"00011011 00010010 00010011 00010100 00010101 00010110 00010111 00101000 00101001 00101010 00101011 00101100 00101101 00000100 00000101 00001010 " +
			"00001011 01010010 01010011 01010100 01010101 00100100 00100101 01011000 01011001 01011010 01011011 01001010 01001011 00110010 00110011 00110100");

		private static readonly int[][] BlackTerminating = CodeTable(
			"0000110111 010 11 10 011 0011 0010 00011 000101 000100 0000100 0000101 0000111 00000100 00000111 000011000 " +
			"0000010111 0000011000 0000001000 00001100111 00001101000 00001101100 00000110111 00000101000 00000010111 00000011000 000011001010 000011001011 000011001100 000011001101 000001101000 000001101001 " +
			"000001101010 000001101011 000011010010 000011010011 000011010100 000011010101 000011010110 000011010111 000001101100 000001101101 000011011010 000011011011 000001010100 000001010101 000001010110 000001010111 " +
			"000001100100 000001100101 000001010010 000001010011 000000100100 000000110111 000000111000 000000100111 000000101000 000001011000 000001011001 000000101011 000000101100 000001011010 000001100110 000001100111");

		//runs of 64, 128 ... 1728
		private static readonly int[][] WhiteMakeup = CodeTable(
			"11011 10010 010111 0110111 00110110 00110111 01100100 01100101 01101000 01100111 011001100 011001101 011010010 011010011 " +
			"011010100 011010101 011010110 011010111 011011000 011011001 011011010 011011011 010011000 010011001 010011010 011000 010011011");

		private static readonly int[][] BlackMakeup = CodeTable(
			"0000001111 000011001000 000011001001 000001011011 000000110011 000000110100 000000110101 0000001101100 0000001101101 0000001001010 " +
			"0000001001011 0000001001100 0000001001101 0000001110010 0000001110011 0000001110100 0000001110101 0000001110110 0000001110111 0000001010010 " +
			"0000001010011 0000001010100 0000001010101 0000001011010 0000001011011 0000001100100 0000001100101");

		//runs of 1792, 1856 ... 2560, the same for both colours
		private static readonly int[][] ExtendedMakeup = CodeTable(
			"00000001000 00000001100 00000001101 000000010010 000000010011 000000010100 000000010101 000000010110 000000010111 000000011100 000000011101 000000011110 000000011111");

		//vertical codes for a1 - b1 = -3 ... 3
		private static readonly int[][] VerticalCodes = CodeTable("0000010 000010 010 1 011 000011 0000011");

		/// <summary>
		/// Collects finished bytes for the current Pack call.
		/// </summary>
		private List<byte> output;

		/// <summary>
		/// Holds the bits not yet flushed, with the oldest bit highest. bitCount stays between 0
		/// and 7 between WriteCode calls.
		/// </summary>
		private int current;

		private int bitCount;

		public byte[] Pack(byte[] rows, int width, int height)
		{
			if (rows == null)
			{
				throw new ArgumentNullException("rows");
			}
			// Each input row is padded to whole bytes. For example, width 10 gives a stride of 2.
			int stride = (width + 7) / 8;
			this.output = new List<byte>();
			this.current = 0;
			this.bitCount = 0;
			// Starts all zero, which is the imaginary white reference row that the first row is
			// coded against.
			byte[] reference = new byte[width];
			byte[] line = new byte[width];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					// Pixel x sits in byte x/8 at bit 7 - x%8. For example, x = 10 reads byte 1
					// shifted right by 5.
					line[x] = (byte)((rows[y * stride + (x >> 3)] >> (7 - (x & 7))) & 1);
				}
				this.EncodeRow(line, reference, width);
				// The buffers are swapped instead of copied. The old reference is fully
				// overwritten by the next row's unpacking.
				byte[] swap = reference;
				reference = line;
				line = swap;
			}
			// { 1, 12 } writes 000000000001. Two of these make the end-of-block mark.
			this.WriteCode(new int[] { 1, 12 });
			this.WriteCode(new int[] { 1, 12 });
			// Pads the last partial byte with zero bits. For example, bitCount 3 with current 101
			// becomes 10100000.
			if (this.bitCount > 0)
			{
				this.output.Add((byte)(this.current << (8 - this.bitCount)));
			}
			//the writer's next, still empty, byte closes the buffer
			this.output.Add(0);
			return this.output.ToArray();
		}

		private void EncodeRow(byte[] line, byte[] reference, int width)
		{
			// a0 = -1 is the imaginary white pixel before the row, and color 0 (white) is the
			// colour being coded.
			int a0 = -1;
			int color = 0;
			while (a0 < width)
			{
				int a1 = NextChange(line, a0, width);
				int b1 = NextChange(reference, a0, width);
				// b1 must be a change to the colour opposite a0's. A change to the same colour is
				// skipped to the next one.
				if (b1 < width && reference[b1] == color)
				{
					b1 = NextChange(reference, b1, width);
				}
				int b2 = NextChange(reference, b1, width);
				// Pass mode: b2 lies left of a1, so a0 jumps to b2 and the colour stays the same.
				if (b2 < a1)
				{
					this.WriteCode(new int[] { 1, 4 });
					a0 = b2;
				}
				else if (Math.Abs(a1 - b1) <= 3)
				{
					this.WriteCode(VerticalCodes[a1 - b1 + 3]);
					a0 = a1;
					color = 1 - color;
				}
				else
				{
					// Horizontal mode writes two runs: a0 to a1 in the current colour, then a1 to
					// a2 in the other. Math.Max makes the first run of a row start at 0. For
					// example, a0 = -1 and a1 = 4 give a run of 4.
					int a2 = NextChange(line, a1, width);
					this.WriteCode(new int[] { 1, 3 });
					this.WriteRun(a1 - Math.Max(a0, 0), color);
					this.WriteRun(a2 - a1, 1 - color);
					a0 = a2;
				}
			}
		}

		//the first pixel after start whose colour differs from the pixel before it (white before the row)
		private static int NextChange(byte[] line, int start, int width)
		{
			// A start of -1 begins the scan at pixel 0. When no change is found, width is
			// returned, which ends EncodeRow's loop.
			int i = start + 1;
			if (i < 0)
			{
				i = 0;
			}
			while (i < width)
			{
				// The pixel before 0 counts as white, so a row that starts black has its first
				// change at 0.
				int before = i == 0 ? 0 : line[i - 1];
				if (line[i] != before)
				{
					return i;
				}
				i++;
			}
			return width;
		}

		private void WriteRun(int length, int color)
		{
			// Example: a run of 2600 writes the 2560 code, then terminating[40]. A run of 1900
			// writes ExtendedMakeup[1] (1856), then terminating[44]. Every run ends with a
			// terminating code, even a run of length 0.
			while (length >= 2560)
			{
				this.WriteCode(ExtendedMakeup[12]);
				length -= 2560;
			}
			if (length >= 1792)
			{
				this.WriteCode(ExtendedMakeup[(length - 1792) / 64]);
				length %= 64;
			}
			else if (length >= 64)
			{
				// Example: a white run of 130 uses WhiteMakeup[1] (128), leaving 2 for the
				// terminating code.
				this.WriteCode((color == 0 ? WhiteMakeup : BlackMakeup)[length / 64 - 1]);
				length %= 64;
			}
			this.WriteCode((color == 0 ? WhiteTerminating : BlackTerminating)[length]);
		}

		private void WriteCode(int[] code)
		{
			// code[1] bits are written from the highest down. For example, { 1, 4 } emits 0001.
			for (int i = code[1] - 1; i >= 0; i--)
			{
				this.current = (this.current << 1) | ((code[0] >> i) & 1);
				this.bitCount++;
				if (this.bitCount == 8)
				{
					this.output.Add((byte)this.current);
					this.current = 0;
					this.bitCount = 0;
				}
			}
		}

		//each code as { value, bit length }
		private static int[][] CodeTable(string codes)
		{
			// The bit length comes from the word itself, because Convert.ToInt32 drops leading
			// zeros. For example, "0011" becomes { 3, 4 }.
			string[] words = codes.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int[][] table = new int[words.Length][];
			for (int i = 0; i < words.Length; i++)
			{
				table[i] = new int[] { Convert.ToInt32(words[i], 2), words[i].Length };
			}
			return table;
		}
	}
}
