/*
 * Tokenises PDF syntax from a PdfTokenReader while keeping its own position. Every operation first
 * moves the reader to that position and stores the reader's new position afterwards, so the reader
 * may be used elsewhere between calls. NextToken returns a PdfTokenType, leaves the raw text in
 * token and records where the token began in tokenStart. After a lone '<', hex mode is on: each
 * call yields a hex digit run, a junk run or an escape until the closing '>'. Stream data, line
 * breaks and raw bytes are read through separate calls.
 */
using System;
using System.Text;

namespace talvira
{
	/// <summary>
	/// Splits PDF file syntax into tokens, reading straight from the token reader (no look-ahead is kept between tokens).
	/// </summary>
	internal class PdfLexer
	{
		private PdfTokenReader reader;

		private StringBuilder token = new StringBuilder();

		private StringBuilder stringToken = new StringBuilder();

		/// <summary>
		/// The lexer's own read position, which is where the next NextToken starts.
		/// </summary>
		private int position;

		/// <summary>
		/// Where the last token began, after any skipped whitespace and comments.
		/// </summary>
		private int tokenStart;

		/// <summary>
		/// Set by a lone '&lt;' and cleared by '&gt;' in ReadHexToken; it decides which reader
		/// NextToken uses.
		/// </summary>
		private bool inHexString;

		public PdfLexer(PdfTokenReader reader)
		{
			this.reader = reader;
			this.Reset();
		}

		public int Position
		{
			get
			{
				return this.position;
			}
			set
			{
				this.position = value;
			}
		}

		public int TokenStart
		{
			get
			{
				return this.tokenStart;
			}
		}

		public string TokenText()
		{
			return this.token.ToString();
		}

		public StringBuilder StringToken()
		{
			return this.stringToken;
		}

		/// <summary>
		/// Adopts the reader's current position, leaves hex mode and clears both text buffers.
		/// </summary>
		public void Reset()
		{
			this.inHexString = false;
			this.token.Length = 0;
			this.stringToken.Length = 0;
			this.position = (int)this.reader.GetPosition();
			this.tokenStart = this.position;
		}

		/// <summary>
		/// Moves the reader back to the lexer's position, for callers that read the reader
		/// directly.
		/// </summary>
		public void Resync()
		{
			this.reader.SetPosition(this.position);
		}

		/// <summary>
		/// Clears the token text and adopts the reader's position. Hex mode and stringToken are
		/// kept.
		/// </summary>
		public void DiscardBuffer()
		{
			this.token.Length = 0;
			this.position = (int)this.reader.GetPosition();
		}

		/// <summary>
		/// Skips only spaces and tabs. A line break after the stream keyword is left for
		/// SkipLineBreak.
		/// </summary>
		public void BeginStreamData()
		{
			this.reader.SetPosition(this.position);
			int c;
			while ((c = this.reader.Peek()) == ' ' || c == '\t')
			{
				this.reader.Read();
			}
			this.position = (int)this.reader.GetPosition();
		}

		/// <summary>
		/// Consumes CR LF, a lone CR or a lone LF. Any other character is stepped back over, and at
		/// end of data nothing moves.
		/// </summary>
		public void SkipLineBreak()
		{
			this.reader.SetPosition(this.position);
			int c = this.reader.Read();
			if (c == '\r')
			{
				if (this.reader.Peek() == '\n')
				{
					this.reader.Read();
				}
			}
			else if (c != '\n' && c != -1)
			{
				this.reader.SetPosition(this.reader.GetPosition() - 1);
			}
			this.position = (int)this.reader.GetPosition();
		}

		/// <summary>
		/// May return fewer than count bytes at the end of data. Each char is narrowed to its low 8
		/// bits.
		/// </summary>
		public byte[] ReadBytes(int count)
		{
			this.reader.SetPosition(this.position);
			char[] chars = new char[count];
			int read = this.reader.Read(chars, 0, count);
			byte[] data = new byte[read];
			for (int i = 0; i < read; i++)
			{
				data[i] = (byte)chars[i];
			}
			this.position = (int)this.reader.GetPosition();
			return data;
		}

		/// <summary>
		/// Resumes a literal string at the given nesting depth, appending to token and stringToken
		/// without clearing them.
		/// </summary>
		public void ContinueString(int depth)
		{
			this.reader.SetPosition(this.position);
			this.ReadStringBody(depth);
			this.position = (int)this.reader.GetPosition();
		}

		public PdfTokenType NextToken()
		{
			this.reader.SetPosition(this.position);
			PdfTokenType type = this.inHexString ? this.ReadHexToken() : this.ReadToken();
			this.position = (int)this.reader.GetPosition();
			return type;
		}

		private PdfTokenType ReadToken()
		{
			int c = this.SkipWhitespace();
			this.tokenStart = (int)this.reader.GetPosition();
			this.token.Length = 0;
			if (c == -1)
			{
				return PdfTokenType.Eof;
			}
			// Consumes the character that SkipWhitespace only peeked.
			this.reader.Read();
			this.token.Append((char)c);
			switch (c)
			{
			case '[':
				return PdfTokenType.ArrayStart;
			case ']':
				return PdfTokenType.ArrayEnd;
			case '{':
			case '}':
				return PdfTokenType.Unknown;
			case '<':
				if (this.reader.Peek() == '<')
				{
					this.token.Append((char)this.reader.Read());
					return PdfTokenType.DictionaryStart;
				}
				// The next NextToken call goes through ReadHexToken until the closing '>'.
				this.inHexString = true;
				return PdfTokenType.HexStringStart;
			case '>':
				if (this.reader.Peek() == '>')
				{
					this.token.Append((char)this.reader.Read());
					return PdfTokenType.DictionaryEnd;
				}
				return PdfTokenType.Unknown;
			case '(':
				this.stringToken.Length = 0;
				this.ReadStringBody(1);
				// A body starting with the bytes FE FF, the UTF-16 big-endian mark, is reported as
				// a Unicode string.
				if (this.stringToken.Length >= 2 && this.stringToken[0] == '\u00FE' && this.stringToken[1] == '\u00FF')
				{
					return PdfTokenType.UnicodeString;
				}
				return PdfTokenType.String;
			case '/':
				// The name token keeps its leading '/', and #xx escapes are decoded.
				this.ReadRegular(true);
				return PdfTokenType.Name;
			default:
				this.ReadRegular(false);
				return this.Classify(this.token.ToString());
			}
		}

		private PdfTokenType ReadHexToken()
		{
			int c = this.SkipWhitespace();
			this.tokenStart = (int)this.reader.GetPosition();
			this.token.Length = 0;
			if (c == -1)
			{
				// End of data inside a hex string throws, whereas ReadToken reports Eof.
				throw new ApplicationException("Unexpected end of data in a hexadecimal string");
			}
			this.reader.Read();
			if (c == '>')
			{
				this.inHexString = false;
				this.token.Append('>');
				return PdfTokenType.HexStringEnd;
			}
			if (c == '\\')
			{
				this.token.Append('\\');
				int escaped = this.reader.Read();
				if (escaped != -1)
				{
					this.token.Append((char)escaped);
				}
				// A backslash is returned together with the character after it, if there is one.
				return PdfTokenType.HexStringWeirdEscape;
			}
			// Groups consecutive characters of the same class. For example, "4Fzz>" yields
			// HexDigit "4F", then HexStringWeird "zz", then HexStringEnd.
			bool hex = PdfLexer.IsHexDigit(c);
			this.token.Append((char)c);
			while ((c = this.reader.Read()) != -1 && c != '>' && c != '\\' && !PdfLexer.IsWhite(c) && PdfLexer.IsHexDigit(c) == hex)
			{
				this.token.Append((char)c);
			}
			if (c != -1)
			{
				// Steps back so the terminator starts the next token.
				this.reader.SetPosition(this.reader.GetPosition() - 1);
			}
			return hex ? PdfTokenType.HexDigit : PdfTokenType.HexStringWeird;
		}

		private void ReadStringBody(int depth)
		{
			while (depth > 0)
			{
				int c = this.reader.Read();
				if (c == -1)
				{
					throw new ApplicationException("Unexpected end of data in a string");
				}
				this.token.Append((char)c);
				// Escapes are kept raw in stringToken as a backslash plus the next character, so
				// an escaped parenthesis never changes the depth. The closing ')' is not added to
				// stringToken.
				if (c == '\\')
				{
					this.stringToken.Append('\\');
					c = this.reader.Read();
					if (c == -1)
					{
						// With depth unchanged, the next Read returns -1 and the loop throws.
						continue;
					}
					this.token.Append((char)c);
				}
				else if (c == '(')
				{
					depth++;
				}
				else if (c == ')' && --depth == 0)
				{
					break;
				}
				this.stringToken.Append((char)c);
			}
		}

		private void ReadRegular(bool name)
		{
			int c;
			while ((c = this.reader.Read()) != -1 && !PdfLexer.IsWhite(c) && !this.reader.IsDelimiter((char)c))
			{
				// "#41" becomes 'A'. "#4" followed by a non-hex character becomes the char with
				// value 4. A '#' not followed by a hex digit stays literal.
				if (name && c == '#' && PdfLexer.IsHexDigit(this.reader.Peek()))
				{
					int high = PdfLexer.HexValue(this.reader.Read());
					int low = this.reader.Peek();
					if (PdfLexer.IsHexDigit(low))
					{
						this.reader.Read();
						c = (high << 4) | PdfLexer.HexValue(low);
					}
					else
					{
						c = high;
					}
				}
				this.token.Append((char)c);
			}
			if (c != -1)
			{
				this.reader.SetPosition(this.reader.GetPosition() - 1);
			}
		}

		private PdfTokenType Classify(string text)
		{
			switch (text)
			{
			case "true":
			case "false":
				return PdfTokenType.Boolean;
			case "null":
				return PdfTokenType.Null;
			case "obj":
				return PdfTokenType.ObjectStart;
			case "endobj":
				return PdfTokenType.ObjectEnd;
			case "stream":
				return PdfTokenType.StreamStart;
			case "endstream":
				return PdfTokenType.StreamEnd;
			case "R":
				return PdfTokenType.Reference;
			case "xref":
				return PdfTokenType.XRef;
			case "trailer":
				return PdfTokenType.Trailer;
			case "startxref":
				return PdfTokenType.StartXRef;
			case "f":
			case "n":
				return PdfTokenType.ObjectType;
			}
			// The token text is never empty, because it holds at least the first character. A
			// leading sign is allowed: "-.5" is Real, while "+" and "1.2.3" are Unknown.
			int start = (text[0] == '+' || text[0] == '-') ? 1 : 0;
			int digits = 0;
			int points = 0;
			for (int i = start; i < text.Length; i++)
			{
				if (text[i] >= '0' && text[i] <= '9')
				{
					digits++;
				}
				else if (text[i] == '.')
				{
					points++;
				}
				else
				{
					return PdfTokenType.Unknown;
				}
			}
			if (digits == 0 || points > 1)
			{
				return PdfTokenType.Unknown;
			}
			return points == 0 ? PdfTokenType.Number : PdfTokenType.Real;
		}

		private int SkipWhitespace()
		{
			int c;
			while ((c = this.reader.Peek()) != -1)
			{
				if (c == '%')
				{
					// A comment runs to the end of its line, and the CR or LF that ends it is
					// consumed as well.
					while ((c = this.reader.Read()) != -1 && c != '\r' && c != '\n')
					{
					}
				}
				else if (PdfLexer.IsWhite(c))
				{
					this.reader.Read();
				}
				else
				{
					break;
				}
			}
			return c;
		}

		private static bool IsWhite(int c)
		{
			// NUL counts as whitespace as well.
			return c == ' ' || c == '\n' || c == '\r' || c == '\t' || c == '\f' || c == 0;
		}

		private static bool IsHexDigit(int c)
		{
			return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
		}

		private static int HexValue(int c)
		{
			// Setting bit 0x20 lower-cases a letter, so 'B' and 'b' both give 11.
			return c <= '9' ? c - '0' : (c | 0x20) - 'a' + 10;
		}
	}
}
