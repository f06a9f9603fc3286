/*
 * Writes big-endian integers, Windows-1252 strings and raw bytes one after another into a fixed
 * buffer supplied by the caller, advancing a private cursor after each write. ReadFrom fills the
 * buffer from a stream at the cursor. The buffer is never grown, so it must be large enough for
 * every write.
 */
using System;
using System.IO;
using System.Text;
using EvoPdf;

internal sealed class ByteWriter
{
	private int position;

	private byte[] data;

	private static Encoding encoding;

	public byte[] Data
	{
		get
		{
			return data;
		}
	}

	private int Position
	{
		get
		{
			return position;
		}
		set
		{
			if (position != value)
			{
				position = value;
			}
		}
	}

	static ByteWriter()
	{
		int stringId = 17;
		// Windows-1252 is a single-byte code page, so WriteString advances the cursor by the
		// string's length.
		encoding = Encoding.GetEncoding("windows-1252");
	}

	public ByteWriter(byte[] buffer)
	{
		int stringId = 18;
		if (buffer == null)
		{
			throw new Exception(ViewerPreferences.DecryptString("", stringId));
		}
		data = buffer;
	}

	public void WriteInt32(int value)
	{
		// Most significant byte first: 0x01020304 is stored as 01 02 03 04.
		Data[Position] = (byte)(value >> 24);
		Position = Position + 1;
		Data[Position] = (byte)(value >> 16);
		Position = Position + 1;
		Data[Position] = (byte)(value >> 8);
		Position = Position + 1;
		Data[Position] = (byte)value;
		Position = Position + 1;
	}

	public void WriteUInt16(int value)
	{
		// Only the low 16 bits of value are stored, high byte first.
		Data[Position] = (byte)(value >> 8);
		Position = Position + 1;
		Data[Position] = (byte)value;
		Position = Position + 1;
	}

	public void WriteString(string text)
	{
		int stringId = 16;
		if (text == null)
		{
			throw new Exception(ViewerPreferences.DecryptString("", stringId));
		}
		byte[] bytes = encoding.GetBytes(text);
		Array.Copy(bytes, 0, Data, Position, bytes.Length);
		Position = Position + bytes.Length;
	}

	public void WriteBytes(byte[] bytes)
	{
		int stringId = 9;
		if (bytes == null)
		{
			throw new Exception(ViewerPreferences.DecryptString("", stringId));
		}
		Array.Copy(bytes, 0, Data, Position, bytes.Length);
		Position = Position + bytes.Length;
	}

	public void ReadFrom(BinaryReader reader, int length)
	{
		int stringId = 9;
		int total = 0;
		while (true)
		{
			// Read may return fewer bytes than requested, so the loop asks for the remainder at
			// the advancing offset.
			int read = reader.Read(Data, Position + total, length - total);
			// A zero result before length bytes have arrived means the stream ended early.
			if (read < 0 || (read == 0 && total < length))
			{
				throw new Exception(ViewerPreferences.DecryptString("", stringId));
			}
			total += read;
			if (total >= length)
			{
				break;
			}
		}
		// The cursor advances by length rounded up to a multiple of four: length 5 gives (5+3)&-4
		// = 8.
		Position = Position + (length + 3 & -4);
	}
}
