/*
 * Wraps AES (Rijndael with a 128-bit block) in ECB mode without padding, so each call encrypts or
 * decrypts exactly one 16-byte block on its own. The encryptor and decryptor are built once in the
 * constructor and reused.
 */
using System;
using System.Security.Cryptography;

namespace talvira
{
	internal class BlockCipher
	{
		internal enum CipherDirection
		{
			Standard,
			Extended
		}

		private ICryptoTransform encryptor;

		private ICryptoTransform decryptor;

		internal BlockCipher(CipherDirection direction, byte[] key)
		{
			RijndaelManaged rijndael = new RijndaelManaged();
			rijndael.Mode = CipherMode.ECB;
			rijndael.Padding = PaddingMode.None;
			rijndael.BlockSize = 128;
			rijndael.KeySize = direction == CipherDirection.Standard ? 128 : 256;
			rijndael.Key = key;
			this.encryptor = rijndael.CreateEncryptor();
			this.decryptor = rijndael.CreateDecryptor();
		}

		/// <summary>
		/// Reads bytes 0 to 15 of input, writes the block at outOff in output and returns the count
		/// written.
		/// </summary>
		internal int EncryptBlock(byte[] input, byte[] output, int outOff)
		{
			return this.encryptor.TransformBlock(input, 0, 16, output, outOff);
		}

		internal int DecryptBlock(byte[] input, byte[] output, int outOff)
		{
			return this.decryptor.TransformBlock(input, 0, 16, output, outOff);
		}
	}
}
