using System;

namespace talvira
{
	/// <summary>
	/// Inflater for deflate data, optionally wrapped in a ZLib header with an Adler-32 checksum.
	/// </summary>
	internal class Inflater
	{
		private static readonly int[] RepeatBase;
		private static readonly int[] RepeatExtraBits;
		private static readonly int[] LengthBase;
		private static readonly int[] LengthExtraBits;
		private static readonly int[] DistanceBase;
		private static readonly int[] DistanceExtraBits;

		/// <summary>
		/// Wrapped input stream.
		/// </summary>
		private System.IO.Stream input;

		/// <summary>Running Adler-32 checksum of the inflated data.</summary>
		private long checksum = 1L;

		/// <summary>Bit buffer.</summary>
		private uint bitBuffer;

		/// <summary>Number of bits in bit buffer.</summary>
		private int bitsInBuffer;

		/// <summary>True if the stream has no ZLib header and checksum.</summary>
		private bool noHeader;

		/// <summary>Dictionary size indicated in the ZLib header.</summary>
		private int dictionarySize;

		/// <summary>Read position in the output window.</summary>
		private long readPosition;

		/// <summary>Write position in the output window.</summary>
		private long writePosition;

		/// <summary>Indicates that the current block is stored (uncompressed).</summary>
		private bool storedBlock;

		/// <summary>Remaining length in an uncompressed frame.</summary>
		private int storedRemaining;

		/// <summary>Bytes read from the input while filling the bit buffer.</summary>
		private byte[] fillBuffer = new byte[4];

		/// <summary>Cyclic output window.</summary>
		private byte[] window = new byte[65535];

		/// <summary>False once the final block header has been read.</summary>
		private bool moreBlocks = true;

		/// <summary>False once no more block data is available.</summary>
		private bool hasMoreData = true;

		/// <summary>Huffmann table for literal/length codes.</summary>
		private HuffmanTree literalTree;

		/// <summary>Huffmann table for distance codes.</summary>
		private HuffmanTree distanceTree;

		/// <summary>Indicates a complete inflation.</summary>
		private bool finished = false;

		/// <summary>
		/// Creates a new inflater
		/// </summary>
		public Inflater(System.IO.Stream stream) : this(stream, false)
		{
		}

		/// <summary>
		/// Creates a new inflater, optionally for a stream without ZLib header.
		/// </summary>
		public Inflater(System.IO.Stream stream, bool noHeader)
		{
			if (stream == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
			}
			if (stream.Length == 0L)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
			}
			this.input = stream;
			this.noHeader = noHeader;
			if (!this.noHeader)
			{
				this.ReadHeader();
			}
			this.ReadBlockHeader();
		}

		/// <summary>
		/// Number of bits currently held in the bit buffer.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected internal int BitsBuffered()
		{
			return this.bitsInBuffer;
		}

		protected void UpdateChecksum(byte[] buffer, int offset, int length)
		{
			Adler32.Update(ref checksum, buffer, offset, length);
		}

		/// <summary>
		/// Discards the remaining bits to realign on a next byte border.
		/// </summary>
		protected internal void AlignToByte()
		{
			bitBuffer >>= this.bitsInBuffer & 7;
			this.bitsInBuffer &= ~7;
		}

		/// <summary>
		/// Reads bytes into a buffer after returning up to 4 bytes from the
		/// internal bit buffer.
		/// </summary>
		/// <param name="buffer">the buffer to read into</param>
		/// <param name="offset">the first position of buffer to be modified</param>
		/// <param name="length">the maximum number of bytes to read</param>
		/// <returns>the number of bytes read</returns>
		protected internal int ReadBytes(byte[] buffer, int offset, int length)
		{
			if (buffer == null)
			{
				throw new System.Exception("bytes cannot be null");
			}
			if (offset < 0)
			{
				throw new System.Exception("offset cannot be less than zero");
			}
			if (offset > buffer.Length - 1)
			{
				throw new System.Exception("offset cannot greater than input buffer");
			}
			if (length < 0)
			{
				throw new System.Exception("Assertion failed: length >= 0");
			}
			if (length > buffer.Length - offset)
			{
				throw new System.Exception("length is greater than input buffer");
			}
			if ((this.bitsInBuffer & 7) != 0)
			{
				throw new System.Exception("Assertion failed: (bitsInBuffer & 0x7) == 0");
			}
			if (length == 0)
			{
				return 0;
			}
			int count = 0;
			while (this.bitsInBuffer > 0 && length > 0)
			{
				buffer[offset++] = (byte)bitBuffer;
				bitsInBuffer -= 8;
				bitBuffer >>= 8;
				length--;
				count++;
			}
			if (length <= 0)
			{
				return count;
			}
			count += input.Read(buffer, offset, length);
			return count;
		}

		/// <summary>Fills the bit buffer with whole bytes from the input stream.</summary>
		protected void FillBitBuffer()
		{
			int c, x, y;
			{
				int freeBytes = 4 - (this.bitsInBuffer >> 3);
				int partial = (this.bitsInBuffer & 7) == 0 ? 0 : 1;
				c = freeBytes - partial;
			}
			if (c == 0)
			{
				return;
			}
			x = input.Read(this.fillBuffer, 0, c);
			y = 0;
			while (y < x)
			{
				bitBuffer |= (uint)this.fillBuffer[y] << this.bitsInBuffer;
				this.bitsInBuffer += 8;
				y++;
			}
		}

		/// <summary>Peeks numBits from the buffer without withdrawing them, filling the buffer if needed.
		/// 	</summary>
		/// <param name="numBits">the number of bits to be peeked</param>
		/// <returns>the bits or -1, if not enough bits were available.</returns>
		/// <exception cref="System.Exception"></exception>
		protected internal int PeekBits(int numBits)
		{
			if (numBits < 0)
			{
				throw new System.Exception("Assertion failed: numBits >= 0");
			}
			if (numBits > 32)
			{
				throw new System.Exception("Assertion failed: numBits <= CPOS_SIZE");
			}
			if (this.bitsInBuffer < numBits)
			{
				this.FillBitBuffer();
			}
			if (this.bitsInBuffer >= numBits)
			{
				uint x = ~(uint.MaxValue << numBits);
				return (int)(bitBuffer & x);
			}
			return -1;
		}

		/// <summary>Withdraws numBits from the buffer.</summary>
		/// <param name="numBits">the number of bits to be withdrawn.</param>
		/// <exception cref="System.Exception"></exception>
		protected internal void SkipBits(int numBits)
		{
			if (numBits < 0)
			{
				throw new System.Exception("Assertion failed: numBits >= 0");
			}
			if (numBits == 0)
			{
				return;
			}
			if (numBits < this.bitsInBuffer)
			{
				this.bitsInBuffer -= numBits;
				this.bitBuffer >>= numBits;
				return;
			}
			numBits -= this.bitsInBuffer;
			this.bitsInBuffer = 0;
			this.bitBuffer = 0;
			if (numBits <= 0)
			{
				return;
			}
			input.Position += numBits >> 3;
			numBits &= 7;
			if (numBits <= 0)
			{
				return;
			}
			this.FillBitBuffer();
			this.bitsInBuffer -= numBits;
			this.bitBuffer >>= numBits;
		}

		/// <summary>Reads and withdraws numBits from the buffer.</summary>
		/// <param name="numBits">the number of bits to be read</param>
		/// <returns>the bits or -1, if not enough bits were available.</returns>
		/// <exception cref="System.Exception"></exception>
		protected internal int ReadBits(int numBits)
		{
			int a = PeekBits(numBits);
			if (a == -1)
			{
				return -1;
			}
			bitsInBuffer -= numBits;
			bitBuffer >>= numBits;
			return a;
		}

		/// <summary>Reads an unsigned 16 bit integer in big endian order.</summary>
		/// <exception cref="System.Exception"></exception>
		protected internal int ReadUInt16BigEndian()
		{
			return ReadBits(8) << 8 | ReadBits(8);
		}

		/// <summary>Reads an unsigned 16 bit integer in little endian order.</summary>
		/// <exception cref="System.Exception"></exception>
		protected internal int ReadUInt16()
		{
			return ReadBits(8) | ReadBits(8) << 8;
		}

		/// <summary>Reads an unsigned 32 bit integer in big endian order.</summary>
		/// <exception cref="System.Exception"></exception>
		protected internal long ReadUInt32BigEndian()
		{
			return ((uint)(ReadBits(8) << 24) | (uint)(ReadBits(8) << 16) | (uint)(ReadBits(8) << 8) | (uint)ReadBits(8));
		}

		/// <summary>Checks headers for a ZLib stream and inits required values for the following inflate process.
		/// 	</summary>
		/// <exception cref="System.Exception"></exception>
		/// <exception cref="System.FormatException"></exception>
		/// <exception cref="System.NotImplementedException"></exception>
		protected void ReadHeader()
		{
			int deflateMethod = 8;
			// Value for a DEFLATE stream
			int header = ReadUInt16BigEndian();
			if (header == -1)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
			}
			if (header % 31 != 0)
			{
				throw new System.FormatException("A ZLib header's check bits must indicate a multiple of 31 when readed as unsigned 16 bit integer (little endian, see also RFC 1950).");
			}
			if ((header & 0xf00) >> 8 != deflateMethod)
			{
				throw new System.FormatException("A ZLib's CM field must indicate DEFLATE (see RFC 1950).");
			}
			dictionarySize = (int)System.Math.Pow(2.0, (((header & 0xf000) >> 12) + 8));
			if (this.dictionarySize > 1 << 15)
			{
				throw new System.FormatException("A ZLib's info field (CINFO) must not indicate window sizes greater than 32kib (see RFC 1950).");
			}
			if ((header & 0x20) >> 5 == 1)
			{
				throw new System.NotImplementedException("For ZLib streams PDF requires that the dictionary flag must not be set (see PDF 1.7 spec section 3.3.3).");
			}
		}

		/// <summary>Read dynamic tables from the stream.</summary>
		/// <exception cref="System.FormatException"></exception>
		protected void ReadDynamicHuffmanTables(out HuffmanTree literals, out HuffmanTree distances)
		{
			byte lastLength = 0;
			int literalCount = ReadBits(5);
			int distanceCount = ReadBits(5);
			int codeLengthCount = ReadBits(4);
			if (literalCount < 0 || distanceCount < 0 || codeLengthCount < 0)
			{
				throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 4));
			}
			literalCount += 257;
			distanceCount++;
			int total = literalCount + distanceCount;
			byte[] lengths = new byte[total];
			byte[] codeLengths = new byte[19];
			codeLengthCount += 4;
			int index = 0;
			// Code lengths for the code length alphabet are stored in a fixed permuted order
			while (index < codeLengthCount)
			{
				int codeLength = ReadBits(3);
				if (codeLength < 0)
				{
					throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 4));
				}
				codeLengths[DeflateTables.CodeLengthOrder[index++]] = (byte)codeLength;
			}
			HuffmanTree codeLengthTree = new HuffmanTree(codeLengths);
			index = 0;
			while (index < total)
			{
				int symbol = codeLengthTree.Decode(this);
				if ((symbol & ~0xf) == 0)
				{
					// Code is from 0..15, that means it is an instant code length
					lengths[index++] = lastLength = (byte)symbol;
					continue;
				}
				if (symbol < 0)
				{
					throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 4));
				}
				if (symbol < 17)
				{
					// Repeat of the previous length needs a previous length
					if (index == 0)
					{
						throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 4));
					}
				}
				else
				{
					lastLength = 0;
				}
				int repeatIndex = symbol - 16;
				int repeat = ReadBits(RepeatExtraBits[repeatIndex]);
				if (repeat < 0)
				{
					throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 4));
				}
				repeat += RepeatBase[repeatIndex];
				if (index + repeat > total)
				{
					throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 4));
				}
				while (repeat-- > 0)
				{
					lengths[index++] = lastLength;
				}
			}
			byte[] part = new byte[literalCount];
			System.Array.Copy((System.Array)lengths, 0, (System.Array)part, 0, literalCount);
			literals = new HuffmanTree(part);
			part = new byte[distanceCount];
			System.Array.Copy((System.Array)lengths, literalCount, (System.Array)part, 0, distanceCount);
			distances = new HuffmanTree(part);
		}

		/// <summary>
		/// Read the next block header. Returns true if a block header was read.
		/// </summary>
		/// <exception cref="System.FormatException"></exception>
		protected bool ReadBlockHeader()
		{
			if (!this.moreBlocks)
			{
				return false;
			}
			int isFinal = ReadBits(1);
			if (isFinal == -1)
			{
				return false;
			}
			int blockType = ReadBits(2);
			if (blockType == -1)
			{
				return false;
			}
			this.moreBlocks = isFinal == 0;
			switch (blockType)
			{
				case 0:
				{
					this.storedBlock = true;
					this.AlignToByte();
					int length = ReadUInt16();
					int inverted = ReadUInt16();
					if (length != (inverted ^ 0xffff))
					{
						throw new System.FormatException("Garbage found");
					}
					if (length > 65535)
					{
						throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 19));
					}
					storedRemaining = length;
					literalTree = null;
					distanceTree = null;
					return true;
				}

				case 1:
				{
					storedBlock = false;
					storedRemaining = -1;
					literalTree = HuffmanTree.CreateFixedLiteralTree();
					distanceTree = HuffmanTree.CreateFixedDistanceTree();
					return true;
				}

				case 2:
				{
					storedBlock = false;
					storedRemaining = -1;
					this.ReadDynamicHuffmanTables(out literalTree, out distanceTree);
					return true;
				}

				default:
				{
					throw new System.FormatException("Assertion failed: BTYPE_INVALID");
				}
			}
		}

		/// <summary>Inflates compressed data into the window and returns true if any progress was made.</summary>
		/// <exception cref="System.FormatException"></exception>
		private bool Inflate()
		{
			int free = 65535 - (int)(this.writePosition - this.readPosition);
			bool progress = false;
			while (free >= 258)
			{
				int symbol = literalTree.Decode(this);
				if ((symbol & ~0xff) == 0)
				{
					this.window[this.writePosition++ % 65535L] = (byte)symbol;
					progress = true;
					free--;
					continue;
				}
				if (symbol < 257)
				{
					if (symbol >= 256)
					{
						// End of block
						return progress | (hasMoreData = this.ReadBlockHeader());
					}
					throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 9));
				}
				if (symbol > 285)
				{
					throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 9));
				}
				int length = LengthBase[symbol - 257];
				int extraBits = LengthExtraBits[symbol - 257];
				if (extraBits > 0)
				{
					int extra = this.ReadBits(extraBits);
					if (extra < 0)
					{
						throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 9));
					}
					length += extra;
				}
				int distCode = distanceTree.Decode(this);
				if (distCode < 0)
				{
					throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 9));
				}
				if (distCode >= DistanceBase.Length)
				{
					throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 9));
				}
				int distance = DistanceBase[distCode];
				extraBits = DistanceExtraBits[distCode];
				if (extraBits > 0)
				{
					int extra = this.ReadBits(extraBits);
					if (extra < 0)
					{
						throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 9));
					}
					distance += extra;
				}
				for (int i = 0; i < length; i++)
				{
					this.window[this.writePosition % 65535L] = this.window[(this.writePosition - distance) % 65535L];
					this.writePosition++;
					free--;
				}
				progress = true;
			}
			return progress;
		}

		/// <summary>
		/// Reads inflated data into the given buffer.
		/// </summary>
		/// <param name="buffer">The buffer to read the decompressed bytes to.</param>
		/// <param name="offset">The buffer's offset where to start writing at.</param>
		/// <param name="length">Number of bytes to read.</param>
		/// <returns>Returns the number of bytes written to the buffer.</returns>
		public int Read(byte[] buffer, int offset, int length)
		{
			if (buffer == null)
			{
				throw new System.Exception("outBytes cannot be null");
			}
			if (offset < 0)
			{
				throw new System.Exception("offset cannot be less than zero");
			}
			if (offset > buffer.Length - 1)
			{
				throw new System.Exception("offset cannot greater than input buffer");
			}
			if (length < 0)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 16));
			}
			if (length > buffer.Length - offset)
			{
				throw new System.Exception("length is greater than input buffer");
			}
			int requested = length;
			while (length > 0)
			{
				if (this.readPosition < this.writePosition)
				{
					// copy uncompressed bytes from cyclic buffer to output buffer
					int start = (int)(this.readPosition % 65535L);
					int count = Math.Min(65535 - start, (int)(this.writePosition - this.readPosition));
					count = Math.Min(count, length);
					System.Array.Copy((System.Array)this.window, start, (System.Array)buffer, offset, count);
					this.readPosition += count;
					offset += count;
					length -= count;
					continue;
				}
				if (!this.hasMoreData)
				{
					break;
				}
				long previousWrite = this.writePosition;
				if (this.storedBlock)
				{
					if (this.storedRemaining != 0)
					{
						// copy stored block bytes to cyclic buffer
						int position = (int)(this.writePosition % 65535L);
						int expected = System.Math.Min(this.storedRemaining, 65535 - position);
						int received = this.ReadBytes(this.window, position, expected);
						if (expected != received)
						{
							throw new System.FormatException(EvoPdf.ViewerPreferences.DecryptString("", 16));
						}
						this.storedRemaining -= received;
						this.writePosition += received;
					}
					else
					{
						bool more = hasMoreData = this.ReadBlockHeader();
						if (!more)
						{
							break;
						}
					}
				}
				else if (!this.Inflate())
				{
					break;
				}
				if (previousWrite < this.writePosition)
				{
					int from = (int)(previousWrite % 65535L);
					int to = (int)(this.writePosition % 65535L);
					if (from < to)
					{
						this.UpdateChecksum(this.window, from, to - from);
					}
					else
					{
						this.UpdateChecksum(this.window, from, 65535 - from);
						if (to > 0)
						{
							this.UpdateChecksum(this.window, 0, to);
						}
					}
				}
			}
			if (!this.hasMoreData && !this.finished && !this.noHeader)
			{
				// verify the trailing checksum
				this.AlignToByte();
				if (this.ReadUInt32BigEndian() != this.checksum)
				{
					throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 16));
				}
				this.finished = true;
			}
			return requested - length;
		}

		static Inflater()
		{
			RepeatBase = new int[] { 3, 3, 11 };
			RepeatExtraBits = new int[] { 2, 3, 7 };
			LengthBase = new int[] {3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31, 35, 43, 51, 59, 67, 83, 99, 115, 131, 163,
				195, 227, 258};
			LengthExtraBits = new int[] { 0, 0, 0, 0, 0, 0, 0, 0, 1,  1,  1,  1,  2,  2,  2,  2,  3,  3,  3,  3,  4,  4,  4,  4,  5,  5, 5,
				5,  0};
			DistanceBase = new int[] { 1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769, 1025, 1537, 2049,
				3073, 4097, 6145, 8193, 12289, 16385, 24577};
			DistanceExtraBits = new int[] { 0, 0, 0, 0, 1, 1, 2, 2,  3,  3,  4,  4,  5,  5,  6,  6,  7,  7,  8,  8,  9,  9,  10, 10, 11, 11,
				12, 12, 13, 13};
		}
	}
}
