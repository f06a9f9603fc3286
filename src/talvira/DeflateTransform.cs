/*
 * Writes a zlib stream to the output. The two-byte header goes out on the first call unless
 * noHeader is set, and the DeflateStream is created only when data first arrives. Every input byte
 * also updates an Adler-32 sum that starts at 1. The finishing call closes the deflater (or writes
 * an empty final block) and appends the sum in big-endian order, except in noHeader mode.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace talvira
{
	/// <summary>
	/// zlib (RFC 1950) compressor: header, deflate data and Adler-32 trailer, as the FlateDecode filter expects.
	/// </summary>
	internal class DeflateTransform
	{
		private Stream output;
		private DeflateStream deflater;
		private LineWeight level;
		private bool noHeader;
		private bool headerWritten;
		private long checksum = 1;

		public DeflateTransform(Stream output, LineWeight level, bool noHeader)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			this.output = output;
			this.level = level;
			this.noHeader = noHeader;
		}

		/// <summary>
		/// Can be called repeatedly with finish false. The call with finish true must come last,
		/// because it closes the deflater and writes the trailer.
		/// </summary>
		public void ᜂ(byte[] data, int offset, int count, bool finish)
		{
			if (!this.noHeader && !this.headerWritten)
			{
				this.WriteHeader();
			}
			if (this.deflater == null && count > 0)
			{
				// The DeflateStream is created leaving the output open, so the trailer can be
				// written after it closes.
				this.deflater = new DeflateStream(this.output, this.GetLevel(), true);
			}
			if (count > 0)
			{
				this.deflater.Write(data, offset, count);
				// The checksum covers the uncompressed input, as zlib requires.
				Adler32.Update(ref this.checksum, data, offset, count);
			}
			if (!finish)
			{
				return;
			}
			if (this.deflater != null)
			{
				this.deflater.Close();
				this.deflater = null;
			}
			else
			{
				//no data: a final empty block with fixed codes
				this.output.WriteByte(0x03);
				this.output.WriteByte(0x00);
			}
			if (!this.noHeader)
			{
				this.output.WriteByte((byte)(this.checksum >> 24));
				this.output.WriteByte((byte)(this.checksum >> 16));
				this.output.WriteByte((byte)(this.checksum >> 8));
				this.output.WriteByte((byte)this.checksum);
			}
			this.output.Flush();
		}

		private CompressionLevel GetLevel()
		{
			// Level0 maps to NoCompression, levels up to Level2 map to Fastest, and all others map
			// to Optimal.
			if (this.level == LineWeight.Level0)
			{
				return CompressionLevel.NoCompression;
			}
			if ((int)this.level <= (int)LineWeight.Level2)
			{
				return CompressionLevel.Fastest;
			}
			return CompressionLevel.Optimal;
		}

		private void WriteHeader()
		{
			int flags;
			if ((int)this.level <= (int)LineWeight.Level2)
			{
				flags = 0;
			}
			else if (this.level == LineWeight.Level5)
			{
				flags = 3;
			}
			else
			{
				flags = 2;
			}
			int cmf = 0x78;
			int flg = flags << 6;
			// This makes CMF * 256 + FLG a multiple of 31. With flags 3, FLG starts at 192, 30912
			// % 31 = 5, and 26 is added, giving the header 0x78 0xDA. Flags 0 and 2 give 0x78 0x01
			// and 0x78 0x9C.
			flg += 31 - ((cmf << 8) + flg) % 31;
			this.output.WriteByte((byte)cmf);
			this.output.WriteByte((byte)flg);
			this.headerWritten = true;
		}
	}
}
