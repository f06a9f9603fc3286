/*
 * Parses a RIFF WAVE image held in memory by walking its chunks. It keeps the format fields from
 * "fmt " and copies the "data" bytes. It then maps the format code to a Stroke encoding and
 * rejects any code outside 1, 6 and 7.
 */
using System;
using System.IO;

namespace talvira
{
	internal class WaveFile
	{
		public int SampleRate;

		public int Channels;

		public int BitsPerSample;

		public Stroke Encoding;

		public byte[] Samples;

		public WaveFile(byte[] data)
		{
			// This needs at least the 12-byte RIFF header, with "RIFF" at offset 0 and "WAVE" at
			// offset 8.
			if (data.Length < 12 || ChunkId(data, 0) != "RIFF" || ChunkId(data, 8) != "WAVE")
			{
				throw new Exception("The sound is not a RIFF WAVE file");
			}
			int format = 0;
			int position = 12;
			while (position + 8 <= data.Length)
			{
				string id = ChunkId(data, position);
				int size = BitConverter.ToInt32(data, position + 4);
				int start = position + 8;
				// A chunk size larger than the remaining bytes is cut to what is left, so a
				// truncated data chunk still yields its available samples.
				size = Math.Min(size, data.Length - start);
				if (id == "fmt ")
				{
					format = BitConverter.ToInt16(data, start);
					this.Channels = BitConverter.ToInt16(data, start + 2);
					this.SampleRate = BitConverter.ToInt32(data, start + 4);
					// Bits per sample sits 14 bytes into the fmt chunk, after the block-align
					// field.
					this.BitsPerSample = BitConverter.ToInt16(data, start + 14);
				}
				else if (id == "data")
				{
					this.Samples = new byte[size];
					Array.Copy(data, start, this.Samples, 0, size);
				}
				// Chunks are padded to even length. For example, a 5-byte chunk starting at 20 is
				// followed by the next header at 26.
				position = start + size + (size & 1);
			}
			if (this.Samples == null || this.Channels == 0)
			{
				throw new Exception("The WAVE file has no format or data chunk");
			}
			switch (format)
			{
			case 1:
				// For PCM, 8-bit samples are Raw and wider samples are Signed.
				this.Encoding = this.BitsPerSample > 8 ? Stroke.Signed : Stroke.Raw;
				break;
			case 6:
				this.Encoding = Stroke.ALaw;
				break;
			case 7:
				this.Encoding = Stroke.muLaw;
				break;
			default:
				throw new Exception("Only PCM, A-law and mu-law WAVE files are supported");
			}
			// Each Signed sample's bytes are reversed from the file's little-endian order. For
			// example, the 16-bit bytes 0x34 0x12 become 0x12 0x34, and a trailing partial sample
			// is left as is.
			if (this.Encoding == Stroke.Signed)
			{
				int width = this.BitsPerSample / 8;
				for (int i = 0; i + width <= this.Samples.Length; i += width)
				{
					Array.Reverse(this.Samples, i, width);
				}
			}
		}

		public static WaveFile Read(Stream stream)
		{
			MemoryStream buffer = new MemoryStream();
			stream.CopyTo(buffer);
			return new WaveFile(buffer.ToArray());
		}

		private static string ChunkId(byte[] data, int offset)
		{
			return System.Text.Encoding.ASCII.GetString(data, offset, 4);
		}
	}
}
