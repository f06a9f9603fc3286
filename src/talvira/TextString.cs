/*
 * Holds a string value and writes it as a PDF string object: a literal inside parentheses with
 * escapes, or hex digits inside angle brackets. Constructors accept plain text with a leading
 * U+FEFF removed, hex or raw text, or bytes. Input bytes that begin FE FF are decoded as
 * big-endian UTF-16. The Bytes property caches the encoded form, and setting Text to a different
 * value clears that cache. Advance encrypts the value at most once per instance, guarded by
 * isReady; Serialize may encrypt again through the document state, then escapes or hex-encodes the
 * bytes and wraps them in delimiters.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using EvoPdf;

namespace talvira {
	[Serializable]
	internal class TextString : IStreamState, ITimeline {
		/// <summary>
		/// Auto lets GetBytes choose the encoding from the content, Literal forces the single-byte
		/// path, and Hex forces the unicode path.
		/// </summary>
		internal enum ValueFormat {
			Auto,
			Literal,
			Hex
		}

		/// <summary>
		/// The hex and byte constructors and Decode set this flag. Once it is true, IsEscaped can
		/// no longer change and Serialize writes the hex form.
		/// </summary>
		private bool isDecoded;
		private string text;
		private string sourceText;
		/// <summary>
		/// Lazily filled encoding of text, reused by Bytes, Advance and Serialize; the Text setter
		/// clears it.
		/// </summary>
		private byte[] bytes;
		private bool isLoaded;
		private bool isEscaped;
		private ValueFormat format;
		/// <summary>
		/// Once this is true, Advance returns at once; Reset sets it without encrypting.
		/// </summary>
		private bool isReady;
		private ZoomMode2 source;
		private LineCapStyle2 options;
		private bool isActive = true;

		public ZoomMode2 Source
		{
			get {
				return this.source;
			}
			set {
				this.source = value;
			}
		}

		public LineCapStyle2 Options
		{
			get {
				return this.options;
			}
			set {
				this.options = value;
			}
		}

		public bool IsActive
		{
			get {
				return this.isActive;
			}
			set {
				this.isActive = value;
			}
		}

		public string Text
		{
			get {
				return this.text;
			}
			set {
				// Only a real change discards the cached bytes, so assigning the same text keeps a
				// cached or already encrypted buffer.
				if (value != this.text) {
					this.text = value;
					this.bytes = null;
				}
			}
		}

		public string SourceText
		{
			set {
				this.sourceText = value;
			}
		}

		internal bool IsDecoded
		{
			get {
				return this.isDecoded;
			}
		}

		internal bool IsLoaded
		{
			get {
				return this.isLoaded;
			}
			set {
				if (this.isLoaded != value) {
					this.isLoaded = value;
				}
			}
		}

		internal bool IsEscaped
		{
			get {
				return this.isEscaped;
			}
			set {
				// Assignments are ignored after the value has been decoded.
				if (!this.isDecoded) {
					this.isEscaped = value;
				}
			}
		}

		internal ValueFormat Format
		{
			get {
				return this.format;
			}
			set {
				this.format = value;
			}
		}

		public bool IsReady()
		{
			return this.isReady;
		}

		internal byte[] Bytes
		{
			get {
				// Computed on first access and reused until Text changes.
				if (this.bytes == null) {
					this.bytes = this.GetBytes();
				}
				return this.bytes;
			}
		}

		public TextString()
		{
			this.MarkLoaded();
		}

		public TextString(string value)
		{
			if (value != null) {
				if (value.Length <= 0 || value[0] != '\ufeff')
				{
					this.text = value;
				}
				else
				{
					this.text = value.Substring(1);
				}
			}
			else
			{
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			}
			this.MarkLoaded();
		}

		public TextString(string value, bool isRaw)
		{
			if (value != null) {
				if (isRaw)
				{
					this.text = value;
				}
				else if (value == string.Empty)
				{
					this.text = value;
				}
				else
				{
					// Non-raw input is parsed as hex. For example, "FEFF0041" gives bytes FE FF 00
					// 41; the FE FF prefix selects UTF-16BE, so the text becomes "A".
					this.bytes = this.HexToBytes(value);
					// The array must hold more than two bytes, so a bare FE FF is decoded by
					// BytesToString instead.
					if (this.bytes.Length <= 2 || (this.bytes[0] != 254 || this.bytes[1] != 255))
					{
						this.text = ConversionHelper.BytesToString(this.bytes);
					}
					else
					{
						this.text = System.Text.Encoding.BigEndianUnicode.GetString(this.bytes, 2, this.bytes.Length - 2);
					}
				}
			}
			else
			{
				throw new Exception(ViewerPreferences.DecryptString("", 6));
			}
			this.isDecoded = true;
			this.MarkLoaded();
		}

		public TextString(byte[] data)
		{
			if (data != null) {
				this.bytes = data;
				if (this.bytes.Length <= 2 || (this.bytes[0] != 254 || this.bytes[1] != 255))
				{
					this.text = ConversionHelper.BytesToString(this.bytes);
				}
				else
				{
					this.text = System.Text.Encoding.BigEndianUnicode.GetString(this.bytes, 2, this.bytes.Length - 2);
				}
			}
			else
			{
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			}
			this.isDecoded = true;
			this.MarkLoaded();
		}

		public void Decode()
		{
			if (!this.IsDecoded) {
				byte[] buf = this.GetBytes();
				this.Text = ToHexString(buf);
				this.isDecoded = true;
			}
		}

		public void Advance(PdfEncryptor encryptor, long objectNumber)
		{
			// A second call does nothing, which keeps the value from being encrypted twice.
			if (this.isReady) {
				return;
			}
			this.isReady = true;
			byte[] array = null;
			// The input is chosen in this order: the cached bytes, then sourceText converted with
			// ToByteArray, then a fresh encoding of text.
			if (this.bytes != null) {
				array = this.bytes;
			}
			else if (this.sourceText != null) {
				array = ConversionHelper.ToByteArray(this.sourceText);
			}
			else {
				array = this.GetBytes();
			}
			try {
				// If encryption throws, the exception is caught and the unencrypted array is used.
				array = encryptor.EncryptObject(objectNumber, array, false);
			}
			catch {
			}
			// For decoded values the fields are set directly, and the cache takes the encrypted
			// array only if a cache existed. Other values go through the Text setter, which clears
			// the cache when the text differs.
			if (this.IsDecoded) {
				if (this.bytes != null) {
					this.bytes = array;
				}
				if (array.Length <= 2 || (array[0] != 254 || array[1] != 255))
				{
					this.text = ConversionHelper.BytesToString(array);
				}
				else
				{
					this.text = System.Text.Encoding.BigEndianUnicode.GetString(array, 2, array.Length - 2);
				}
				return;
			}
			if (array.Length <= 2 || (array[0] != 254 || array[1] != 255))
			{
				this.Text = ConversionHelper.BytesToString(array);
			}
			else
			{
				this.Text = System.Text.Encoding.BigEndianUnicode.GetString(array, 2, array.Length - 2);
			}
		}

		public void Reset()
		{
			this.isReady = true;
		}

		internal byte[] Serialize(Document2 document)
		{
			if (document == null) {
				throw new Exception(ViewerPreferences.DecryptString("", 15));
			}
			byte[] flatBuffer;
			// A decoded value with a buffer reuses that buffer; anything else is re-encoded from
			// text.
			if (this.IsDecoded && this.bytes != null) {
				flatBuffer = this.bytes;
			}
			else {
				flatBuffer = this.GetBytes();
			}
			// Two extra bytes of capacity leave room for the opening and closing delimiters.
			MemoryStream memoryStream = new MemoryStream(flatBuffer.Length + 2);
			string @string;
			if (this.IsDecoded) {
				@string = "<>";
			}
			else {
				@string = "()";
			}
			// Hex output skips escaping, because hex digits never need it.
			flatBuffer = this.PrepareBytes(flatBuffer, document, this.IsDecoded);
			if (this.IsDecoded) {
				// For example, bytes 0x28 0x41 become "2841", which is written as <2841>.
				flatBuffer = this.ToRawBytes(ToHexString(flatBuffer));
			}
			memoryStream.WriteByte((byte)@string[0]);
			memoryStream.Write(flatBuffer, 0, flatBuffer.Length);
			memoryStream.WriteByte((byte)@string[1]);
			return memoryStream.ToArray();
		}

		private byte[] ToRawBytes(string value)
		{
			byte[] buffer = null;
			if (value != null) {
				buffer = new byte[value.Length];
				int num = 0;
				int length = value.Length;
				while (num < length) {
					// Each char keeps only its low 8 bits.
					buffer[num] = (byte)value[num];
					num++;
				}
				return buffer;
			}
			throw new Exception(ViewerPreferences.DecryptString("", 16));
		}

		private void MarkLoaded()
		{
			this.isLoaded = true;
		}

		private byte[] PrepareBytes(byte[] data, Document2 document, bool skipEscape)
		{
			if (data == null) {
				throw new Exception(ViewerPreferences.DecryptString("", 14));
			}
			if (document == null) {
				throw new Exception(ViewerPreferences.DecryptString("", 14));
			}
			ViewState state = document.State;
			// Encryption happens only when the document has a state with a node and the value is
			// marked loaded; it uses the document reference's object number.
			if (state != null && this.IsLoaded && state.HasNode()) {
				long refNum = document.Reference.ObjectNumber;
				data = state.Node().EncryptObject(refNum, data, true);
			}
			if (!skipEscape) {
				data = this.Escape(data);
			}
			return data;
		}

		private byte[] Escape(byte[] data)
		{
			MemoryStream memoryStream;
			if (data != null) {
				memoryStream = new MemoryStream();
				int num = 0;
				int length = data.Length;
				while (num < length) {
					byte b = data[num];
					// Parentheses and backslash get a backslash prefix; form feed, backspace, LF,
					// CR and tab become \f, \b, \n, \r and \t. For example, "a(b" becomes a\(b.
					// All other bytes pass through unchanged.
					switch (b) {
					case 40:
					case 41:
					case 92:
						memoryStream.WriteByte(92);
						memoryStream.WriteByte(b);
						break;
					default:
						memoryStream.WriteByte(b);
						break;
					case 12:
						memoryStream.WriteByte(92);
						memoryStream.WriteByte(102);
						break;
					case 8:
						memoryStream.WriteByte(92);
						memoryStream.WriteByte(98);
						break;
					case 10:
						memoryStream.WriteByte(92);
						memoryStream.WriteByte(110);
						break;
					case 13:
						memoryStream.WriteByte(92);
						memoryStream.WriteByte(114);
						break;
					case 9:
						memoryStream.WriteByte(92);
						memoryStream.WriteByte(116);
						break;
					}
					num++;
				}
				byte[] result = ConversionHelper.ReadAllBytes(memoryStream);
				memoryStream.Close();
				return result;
			}
			throw new Exception(ViewerPreferences.DecryptString("", 4));
		}

		private bool IsSingleByte(string value)
		{
			if (value == null) {
				throw new Exception(ViewerPreferences.DecryptString("", 18));
			}
			bool result = true;
			int num = 0;
			int length = value.Length;
			while (num < length) {
				// Any char above 255 makes the string non-single-byte; an empty string counts as
				// single-byte.
				if (value[num] > 255) {
					return false;
				}
				num++;
			}
			return result;
		}

		private byte[] GetBytes()
		{
			bool flag;
			// In Auto mode, unescaped text containing a char above 255 takes the unicode path and
			// escaped text stays single-byte; an explicit Format overrides both choices.
			if (!this.IsEscaped) {
				flag = !this.IsSingleByte(this.text);
			}
			else {
				flag = false;
			}
			if (this.Format == ValueFormat.Literal) {
				flag = false;
			}
			else if (this.Format == ValueFormat.Hex) {
				flag = true;
			}
			return this.GetBytes(flag);
		}

		private byte[] GetBytes(bool unicode)
		{
			if (unicode) {
				return ConversionHelper.EncodeUnicode(this.text, !this.IsEscaped);
			}
			return this.ToRawBytes(this.text);
		}

		internal static string ToHexString(byte[] data)
		{
			StringBuilder stringBuilder = null;
			if (data != null) {
				stringBuilder = new StringBuilder();
				int num = 0;
				int length = data.Length;
				while (num < length) {
					// Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} gives "0AFF";
					// null gives an empty string.
					stringBuilder.AppendFormat("{0:X2}", data[num]);
					num++;
				}
				return stringBuilder.ToString();
			}
			return string.Empty;
		}

		private byte[] HexToBytes(string value)
		{
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList(value.Length);
			string text = value;
			for (int num = 0; num < text.Length; num++) {
				char c = text[num];
				// Non-alphanumeric chars such as spaces are skipped. Letters outside a–f still
				// pass this test and map to 0 in HexValue, so each one adds a zero nibble.
				if (char.IsLetterOrDigit(c)) {
					byte digit = this.HexValue(c);
					arrayList.Add(digit);
				}
			}
			return this.PackNibbles(arrayList);
		}

		private byte HexValue(char value)
		{
			byte result;
			if (value >= '0' && value <= '9')
			{
				result = (byte)(value - 48);
			}
			else if (value >= 'A' && value <= 'F')
			{
				result = (byte)(value - 65 + 10);
			}
			else if (value >= 'a' && value <= 'f')
			{
				result = (byte)(value - 97 + 10);
			}
			else
			{
				result = 0;
			}
			return result;
		}

		private byte[] PackNibbles(System.Collections.ArrayList values)
		{
			byte b = 0;
			bool flag = true;
			// Nibbles are paired high then low. With an odd count, the last nibble becomes a high
			// nibble with a zero low half, so 1,2,3 gives 0x12 0x30.
			System.Collections.ArrayList result = new System.Collections.ArrayList(values.Count / 2 + 1);
			foreach (object item in values) {
				byte value = (byte)item;
				if (flag) {
					b = (byte)(value << 4);
					flag = false;
				}
				else {
					b += value;
					result.Add(b);
					flag = true;
				}
			}
			if (!flag) {
				result.Add(b);
			}
			return (byte[])result.ToArray(typeof(byte));
		}

		internal static int Compare(TextString first, TextString second)
		{
			// Bytes are compared up to the shorter length, and the first difference is returned;
			// equal prefixes fall back to the length difference, so "ab" against "abc" gives -1.
			// Reading Bytes may fill either cache.
			byte[] array = first.Bytes;
			byte[] array2 = second.Bytes;
			int num = Math.Min(array.Length, array2.Length);
			int num2 = 0;
			int num3 = 0;
			while (num3 < num && num2 == 0) {
				num2 = (int)(array[num3] - array2[num3]);
				num3++;
			}
			if (num2 == 0) {
				num2 = array.Length - array2.Length;
			}
			return num2;
		}

		public void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null) {
				throw new Exception(ViewerPreferences.DecryptString("", 12));
			}
			// The value is serialized against the writer's root document, so encryption follows
			// that document's state.
			writer.WriteBytes(this.Serialize(writer.Root()));
		}

		internal static string DecodeBytes(byte[] data, int count)
		{
			// The first count bytes are widened one-to-one to chars. The method throws if data is
			// null or shorter than count.
			if (data == null) {
				throw new Exception(ViewerPreferences.DecryptString("", 10));
			}
			if (data.Length < count) {
				throw new Exception(ViewerPreferences.DecryptString("", 10));
			}
			char[] array = new char[count];
			int num = 0;
			int num2 = count;
			while (num < num2) {
				array[num] = (char)data[num];
				num++;
			}
			return new string(array);
		}
	}
}
