/*
 * Compresses and expands data through an encrypt/decrypt-style interface, using DeflateTransform
 * to compress and Inflater to expand. The byte-array and string entry points wrap their input in a
 * MemoryStream and pass it to EncryptStream (compress) or DecryptStream (expand). They then read
 * the result back into an array and dispose both streams. The codecKind setting is read on each
 * EncryptStream call, so changing it affects only later compressions. Text is converted with
 * ASCII.
 */
using EvoPdf;
using System;
using System.IO;
using System.Text;

namespace talvira
{
	internal class FlateStreamCodec : ICipher
	{
		/// <summary>
		/// Set once by the static constructor and shared by every instance through Signature.
		/// </summary>
		private static string signature;

		/// <summary>
		/// Starts as Normal and is passed to DeflateTransform on each EncryptStream call.
		/// </summary>
		private CompressionType codecKind;

		public string Signature()
		{
			return signature;
		}

		public ImageQuality Cache()
		{
			return ImageQuality.Medium;
		}

		public Encoding TextEncoding()
		{
			return Encoding.ASCII;
		}

		public CompressionType CodecKind()
		{
			return this.codecKind;
		}

		public void CodecKind(CompressionType kind)
		{
			// Assigns only when the value differs; the next EncryptStream call uses the new value.
			if (this.codecKind != kind)
			{
				this.codecKind = kind;
			}
		}

		public FlateStreamCodec()
		{
			this.codecKind = CompressionType.Normal;
		}

		public byte[] EncryptBytes(byte[] data)
		{
			if (data == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("DefaultCryptoProvider.DecryptNullArgument", 0));
			}
			MemoryStream memoryStream = new MemoryStream(data);
			try
			{
				Stream stream = this.EncryptStream(memoryStream);
				try
				{
					return ConversionHelper.ReadAllBytes(stream);
				}
				finally
				{
					if (stream != null)
					{
						((IDisposable)stream).Dispose();
					}
				}
			}
			finally
			{
				if (memoryStream != null)
				{
					((IDisposable)memoryStream).Dispose();
				}
			}
		}

		public Stream EncryptStream(Stream input)
		{
			if (input == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("DefaultCryptoProvider.DecryptStreamNullArgument", 6));
			}
			MemoryStream memoryStream = new MemoryStream();
			// The cast converts CompressionType to LineWeight by numeric value.
			DeflateTransform deflater = new DeflateTransform(memoryStream, (LineWeight)this.CodecKind(), false);
			// The buffer is sized from input.Length, so the input must report a length. Position
			// is reset to zero, so the whole stream is compressed wherever the caller left it.
			byte[] array = new byte[input.Length];
			input.Position = 0L;
			input.Read(array, 0, array.Length);
			// Passes the whole buffer to the deflater in one call; the compressed bytes accumulate
			// in memoryStream, which is returned.
			deflater.ᜂ(array, 0, array.Length, true);
			return memoryStream;
		}

		/// <summary>
		/// Returns the ASCII bytes of text compressed by EncryptStream; for example, "abc" is
		/// compressed as the bytes 97, 98, 99.
		/// </summary>
		public byte[] ComputeHash(string text)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("DefaultCryptoProvider.EncryptNullArgument", 13));
			}
			MemoryStream memoryStream = new MemoryStream(this.TextEncoding().GetBytes(text));
			try
			{
				Stream stream = this.EncryptStream(memoryStream);
				try
				{
					return ConversionHelper.ReadAllBytes(stream);
				}
				finally
				{
					if (stream != null)
					{
						((IDisposable)stream).Dispose();
					}
				}
			}
			finally
			{
				if (memoryStream != null)
				{
					((IDisposable)memoryStream).Dispose();
				}
			}
		}

		/// <summary>
		/// Expands the ASCII bytes of text through DecryptStream, so text must carry compressed
		/// data that survives ASCII conversion.
		/// </summary>
		public byte[] ComputeTextHash(string text)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("DefaultCryptoProvider.EncryptNullArgument", 13));
			}
			MemoryStream memoryStream = new MemoryStream(this.TextEncoding().GetBytes(text));
			try
			{
				Stream stream = this.DecryptStream(memoryStream);
				try
				{
					return ConversionHelper.ReadAllBytes(stream);
				}
				finally
				{
					if (stream != null)
					{
						((IDisposable)stream).Dispose();
					}
				}
			}
			finally
			{
				if (memoryStream != null)
				{
					((IDisposable)memoryStream).Dispose();
				}
			}
		}

		public byte[] DecryptBytes(byte[] data)
		{
			if (data == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("DefaultCryptoProvider.EncryptNullArgument", 5));
			}
			// An empty array is returned as the same instance, without running the inflater.
			if (data.Length == 0)
			{
				return data;
			}
			MemoryStream memoryStream = new MemoryStream(data);
			try
			{
				Stream stream = this.DecryptStream(memoryStream);
				try
				{
					return ConversionHelper.ReadAllBytes(stream);
				}
				finally
				{
					if (stream != null)
					{
						((IDisposable)stream).Dispose();
					}
				}
			}
			finally
			{
				if (memoryStream != null)
				{
					((IDisposable)memoryStream).Dispose();
				}
			}
		}

		public Stream DecryptStream(Stream input)
		{
			if (input == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("DefaultCryptoProvider.EncryptStreamNullArgument", 1));
			}
			MemoryStream memoryStream = new MemoryStream();
			Inflater inflater = new Inflater(input);
			// Expanded output is copied in 32-byte chunks until Read returns zero; for example, 70
			// bytes arrive as 32, 32 and 6.
			byte[] array = new byte[32];
			int num;
			while ((num = inflater.Read(array, 0, array.Length)) > 0)
			{
				memoryStream.Write(array, 0, num);
			}
			return memoryStream;
		}

		static FlateStreamCodec()
		{
			// Stores the name text of the enum member via ToString.
			FlateStreamCodec.signature = StreamFilter.FlateDecode.ToString();
		}
	}
}
