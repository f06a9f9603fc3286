/*
 * The constructor fills a table of 2^maxLength entries, each packing symbol << 4 | code length.
 * Decode peeks maxLength bits, reads one entry and consumes only that entry's length. The two
 * static builders produce the fixed deflate literal/length and distance codes.
 */
using System;

namespace talvira
{
	/// <summary>
	/// Canonical Huffman code of a deflate block, decoded through a table indexed by the next (least significant first) bits.
	/// </summary>
	internal class HuffmanTree
	{
		private int maxLength;

		private int[] table;

		public HuffmanTree(byte[] codeLengths)
		{
			int[] lengthCount = new int[16];
			foreach (byte length in codeLengths)
			{
				lengthCount[length]++;
				this.maxLength = Math.Max(this.maxLength, length);
			}
			// Symbols with length 0 take no code, so their count must not shift the first codes.
			lengthCount[0] = 0;
			int[] nextCode = new int[16];
			int code = 0;
			for (int bits = 1; bits < 16; bits++)
			{
				// For example, lengths {2,1,3,3} give counts 1, 1, 2 and first codes 0 for length
				// 1, 2 (10) for length 2 and 6 (110) for length 3.
				code = (code + lengthCount[bits - 1]) << 1;
				nextCode[bits] = code;
			}
			this.table = new int[1 << this.maxLength];
			for (int symbol = 0; symbol < codeLengths.Length; symbol++)
			{
				int length = codeLengths[symbol];
				if (length == 0)
				{
					continue;
				}
				int reversed = 0;
				int value = nextCode[length]++;
				// Codes are assigned most significant bit first but read least significant bit
				// first, so each code is reversed. For example, 110 of length 3 becomes index 3
				// (011).
				for (int i = 0; i < length; i++)
				{
					reversed = (reversed << 1) | ((value >> i) & 1);
				}
				// Every index whose low bits equal the reversed code gets this entry, because the
				// higher bits belong to the codes that follow.
				for (int index = reversed; index < this.table.Length; index += 1 << length)
				{
					this.table[index] = (symbol << 4) | length;
				}
			}
		}

		public int Decode(Inflater inflater)
		{
			int bits = inflater.PeekBits(this.maxLength);
			int available = this.maxLength;
			// A negative peek is retried with only the buffered bits. The result is -1 if the
			// matched code is longer than that count or if no code matches.
			if (bits < 0)
			{
				available = inflater.BitsBuffered();
				bits = inflater.PeekBits(available);
			}
			int entry = bits < 0 ? 0 : this.table[bits];
			int length = entry & 15;
			if (length == 0 || length > available)
			{
				return -1;
			}
			inflater.SkipBits(length);
			return entry >> 4;
		}

		public static HuffmanTree CreateFixedLiteralTree()
		{
			byte[] lengths = new byte[288];
			for (int i = 0; i < lengths.Length; i++)
			{
				lengths[i] = (byte)(i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8);
			}
			return new HuffmanTree(lengths);
		}

		public static HuffmanTree CreateFixedDistanceTree()
		{
			byte[] lengths = new byte[30];
			for (int i = 0; i < lengths.Length; i++)
			{
				lengths[i] = 5;
			}
			return new HuffmanTree(lengths);
		}
	}
}
