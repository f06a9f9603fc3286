using System;

namespace talvira
{
	internal class CipherModeEngine
    {
		private BlockCipher cipher;

		private int bufferOffset = 0;

		private bool encrypting;

		private int blockSize = 16;

		private byte[] chainBlock = new byte[16];

		private byte[] tempBlock = new byte[16];

		private byte[] buffer = new byte[16];

        // 
        // choose the cipher for the key size and set the mode and initialisation vector
        // 
        internal CipherModeEngine(byte [] key, byte [] iv, bool forEncryption)
		{
			if (key.Length==blockSize)
			{
				cipher = new BlockCipher(BlockCipher.CipherDirection.Standard, key);
			}
			else
			{
				cipher = new BlockCipher(BlockCipher.CipherDirection.Extended, key);
			}
			
			Array.Copy(iv, 0, buffer, 0, iv.Length);
			Array.Copy(iv, 0, chainBlock, 0, iv.Length);
			
			if (forEncryption)
			{
				bufferOffset = buffer.Length;
			}
			encrypting = forEncryption;
		}

        // 
        //  buffers the input and processes every complete block, keeping the last block for the final call
        // 
        internal void ProcessBytes(byte[] input, int inOff, int length, byte[] output, int outOff)
		{
			int x = 0, y;
			if (length < 0)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",10));
			}
			
			if (bufferOffset!=0)
			{
				if (bufferOffset+length > buffer.Length)
				{
					Array.Copy(input, inOff, buffer, bufferOffset, y = buffer.Length-bufferOffset);
					x += ProcessBlock(buffer, 0, output, outOff);
					bufferOffset = 0;
					length -= y;
					inOff += y;
				}
				else
				{
					Array.Copy(input, inOff, buffer, bufferOffset, length);
					bufferOffset += length;
					return;
				}
			}

			while (length > buffer.Length)
			{
				x += ProcessBlock(input, inOff, output, outOff+x);
				
				length -= blockSize;
				inOff += blockSize;
			}

			Array.Copy(input, inOff, buffer, bufferOffset, length);
			bufferOffset += length;
		}

        // 
        // processes the end of the stream - pads the last block when encrypting, removes the padding when decrypting
        // 
        internal int TransformFinalBlock(byte[] output)
		{
			int x = 0;
			
			if (encrypting)
			{
				if (bufferOffset == blockSize)
				{
					x = ProcessBlock(buffer, 0, output, 0);
					bufferOffset = 0;
				}

				AddPadding(buffer, bufferOffset);
				x += ProcessBlock(buffer, 0, output, x);
			}
			else
			{
				if (bufferOffset == blockSize)
				{
					x = ProcessBlock(buffer, 0, output, 0);
					bufferOffset = 0;
				}

				x -= ReadPadding(output);
			}
			
			return x;
		}

        // 
        //  returns the number of bytes in the buffer ready for encryption or decryption calculations
        // 
        internal int AdvanceIndex(int length)
		{
			while (true)
			{
				int x = length + bufferOffset;
				int y = x % buffer.Length;
				if (y == 0)
				{
					return x-buffer.Length;
				}

				return x-y;
			}
		}

        // 
        //  returns the number of bytes in the buffer ready for encryption or decryption calculations, without decrementing
        //     by the block length, so that the last block is retained for final padding
        // 
        internal int GetBytesAvailable()
		{
			int total = bufferOffset;
			int remainder = total % buffer.Length;

			if (remainder == 0)
			{
				if (!encrypting)
				{
					return total;
				}

				return total+buffer.Length;
			}

			return total-remainder+buffer.Length;
		}

        // 
        // processes one block, chaining it with the previous one
        // 		
        private int ProcessBlock(byte[] input, int inOff, byte[] output, int outOff)
		{
			int x = 0;
			int y, by;

			if (inOff+blockSize > input.Length)
			{
				throw new ArgumentException(EvoPdf.ViewerPreferences.DecryptString("",8));
			}
		
			if (encrypting)
			{
				for (by=0; by < blockSize; by++)
				{
					chainBlock[by] ^= input[inOff+by];
				}
				
				x += cipher.EncryptBlock(chainBlock, output, outOff);
				
				Array.Copy(output, outOff, chainBlock, 0, chainBlock.Length);
			}
			else
			{
				Array.Copy(input, inOff, tempBlock, 0, blockSize);
				x += cipher.DecryptBlock(tempBlock, output, outOff);
				
				for (y=0; y < blockSize; y++)
				{
					output[outOff+y] ^= chainBlock[y];
				}

				byte[] swap = chainBlock;
				chainBlock = tempBlock;
				tempBlock = swap;
			}
			
			return x;
		}

        // 
        // fills the rest of the block with the padding byte and returns it
        // 
        private static int AddPadding(byte[] block, int offset)
		{
			byte padding = (byte)(block.Length-offset);

			while (offset < block.Length)
			{
				block[offset] = padding;
				offset += 1;
			}

			return padding;
		}

        // 
        //  returns the final padding byte - used in decryption
        // 
        private static int ReadPadding(byte[] block)
		{
			int a = block[block.Length-1] & 0xff;

			for (int x = 1; x <= a; x++)
			{
				if (block[block.Length-x] != a)
				{
					throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",12));
				}
			}

			return a;
		}
	}
}
