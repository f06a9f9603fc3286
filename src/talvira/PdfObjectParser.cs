/*
 * Turns PDF tokens from a lexer into object values: numbers, references, names, strings, arrays,
 * dictionaries, streams, indirect objects, cross-reference sections and trailers. The parser keeps
 * one token of lookahead in currentToken. Each Read method expects that token to be the first
 * token of what it reads, and leaves it on the token just after. Integers read ahead while
 * checking for an "n g R" reference wait in a queue, and ReadNextObject serves them first. After
 * any SeekReader, call NextToken (or use MoveTo or ReadObjectAt) before reading.
 */
using System;
using System.Text;
using System.Collections;
using System.Globalization;

namespace talvira
{
    internal class PdfObjectParser
    {
        /// <summary>
        /// The reader is used only to resolve a stream Length given as an indirect reference.
        /// </summary>
        private PdfReader reader;
        /// <summary>
        /// The byte source shared by the lexer and by the temporary lexer built in ReadStream; its
        /// position is saved and restored around reference lookups.
        /// </summary>
        private PdfTokenReader tokenReader;
        private PdfLexer lexer;
        /// <summary>
        /// One-token lookahead that every Read method inspects and then advances past.
        /// </summary>
        private PdfTokenType currentToken;
        /// <summary>
        /// Integers read past while looking for a reference keyword. ReadNextObject and
        /// ReadNumberOrReference take from here before reading the lexer.
        /// </summary>
        private Queue pendingNumbers = new Queue();

        /// <summary>
        /// The token reader is checked before the PDF reader, and each null throws a general
        /// Exception. The lexer is built over the same token reader so that both share one
        /// position.
        /// </summary>
        public PdfObjectParser(PdfReader pdfReader, PdfTokenReader pdfTokenReader)
        {
            const int stringId = 3;

            if (pdfTokenReader == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", stringId));
            }
            if (pdfReader == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", stringId));
            }

            tokenReader = pdfTokenReader;
            reader = pdfReader;
            lexer = new PdfLexer(pdfTokenReader);
        }

        /// <summary>
        /// Seeks, primes the lookahead and reads a full "n g obj ... endobj" object. The flags and
        /// the ref result work as in ReadValue.
        /// </summary>
        public IStreamState ReadObjectAt(long position, long objectNumber, bool skipAnyMismatch, ref bool skipped, bool ignoreNumber)
        {
            SeekReader(position);
            NextToken();
            return ReadValue(objectNumber, skipAnyMismatch, ref skipped, ignoreNumber);
        }

        /// <summary>
        /// Reading "12 0 obj": the first ReadNextObject reads 12, sees 0 followed by obj rather
        /// than R, queues the 0 and returns 12. The second call dequeues the 0 as the generation,
        /// which is then discarded. If objectNumber is 13 and 12 is found, the difference is 1, so
        /// skipped is set and null returned. If 11 is found instead, the object is skipped only
        /// when skipAnyMismatch is set; otherwise its body is read anyway. A negative objectNumber
        /// or ignoreNumber turns the check off.
        /// </summary>
        public IStreamState ReadValue(long objectNumber, bool skipAnyMismatch, ref bool skipped, bool ignoreNumber)
        {
            skipped = false;
            Expect(currentToken, PdfTokenType.Number);
            PdfNumber number = ReadNextObject() as PdfNumber;
            ReadNextObject();
            Expect(currentToken, PdfTokenType.ObjectStart);
            NextToken();

            if (objectNumber >= 0 && number.Value() != objectNumber && !ignoreNumber)
            {
                if (skipAnyMismatch || objectNumber - number.Value() == 1L)
                {
                    skipped = true;
                    return null;
                }
            }

            IStreamState value = ReadNextObject();
            // endobj is consumed only when present, so an object that ends without it still
            // returns its value and leaves the lookahead on the next token.
            if (currentToken == PdfTokenType.ObjectEnd)
            {
                Expect(currentToken, PdfTokenType.ObjectEnd);
                NextToken();
            }
            return value;
        }

        /// <summary>
        /// Requires the lookahead to already be on the trailer keyword. The trailer body must be a
        /// dictionary.
        /// </summary>
        public IStreamState ReadTrailer()
        {
            Expect(currentToken, PdfTokenType.Trailer);
            NextToken();
            return ReadDictionary();
        }

        /// <summary>
        /// Advances first, so the caller must have positioned the reader just before startxref. The
        /// offset is read as a plain integer; the cast gives null if a reference were parsed
        /// instead.
        /// </summary>
        public long ReadStartXRef()
        {
            NextToken();
            Expect(currentToken, PdfTokenType.StartXRef);
            NextToken();
            return (ReadNumberOrReference() as PdfNumber).Value();
        }

        /// <summary>
        /// Resets the lexer but leaves currentToken and pendingNumbers untouched. A queued number
        /// from before the seek would still be served next, which is why ClearPendingObjects
        /// exists.
        /// </summary>
        public void SeekReader(long position)
        {
            tokenReader.SetPosition(position);
            lexer.Reset();
        }

        /// <summary>
        /// When the section does not start with xref, it is read as one indirect object with the
        /// number check off. It is then passed on for reference collection; the as-cast hands over
        /// null unless it is a stream. Otherwise the xref table is indexed and the trailer
        /// dictionary returned.
        /// </summary>
        public IStreamState ReadDocumentSection(Hashtable objects, PdfReader pdfReader)
        {
            IStreamState obj1 = null;
            NextToken();
            if (currentToken != PdfTokenType.XRef)
            {
                bool flag = false;
                obj1 = ReadValue(-1L, false, ref flag, false);
                pdfReader.CollectObjectRefs(obj1 as ContentBuffer, objects);
            }
            else
            {
                ReadXRefSection(pdfReader, objects);
                obj1 = ReadTrailer();
            }
            return obj1;
        }

        internal void ClearPendingObjects()
        {
            pendingNumbers.Clear();
        }

        /// <summary>
        /// Returns null without consuming anything for closing tokens (endobj, R, obj and unknown
        /// tokens too). Array and dictionary loops use that null as their stop signal. The PDF null
        /// keyword produces an object, not null, so a null element does not end an array.
        /// </summary>
        internal IStreamState ReadNextObject()
        {
            if (pendingNumbers.Count != 0)
            {
                return ReadNumberOrReference();
            }

            IStreamState obj = null;
            switch (currentToken)
            {
                case PdfTokenType.DictionaryStart:
                    obj = ReadDictionary();
                    break;
                case PdfTokenType.DictionaryEnd:
                case PdfTokenType.StreamStart:
                case PdfTokenType.StreamEnd:
                case PdfTokenType.HexStringEnd:
                case PdfTokenType.ArrayEnd:
                case PdfTokenType.Reference:
                case PdfTokenType.ObjectStart:
                case PdfTokenType.ObjectEnd:
                    obj = null;
                    break;
                case PdfTokenType.HexStringStart:
                    obj = ReadHexString();
                    break;
                case PdfTokenType.String:
                    obj = ReadString();
                    break;
                case PdfTokenType.UnicodeString:
                    obj = ReadUnicodeString();
                    break;
                case PdfTokenType.Number:
                    obj = ReadNumberOrReference();
                    break;
                case PdfTokenType.Real:
                    obj = ReadReal();
                    break;
                case PdfTokenType.Name:
                    obj = ReadName();
                    break;
                case PdfTokenType.ArrayStart:
                    obj = ReadArray();
                    break;
                case PdfTokenType.Boolean:
                    obj = ReadBoolean();
                    break;
                case PdfTokenType.Null:
                    obj = new ViewerPreferenceState();
                    NextToken();
                    break;
                default:
                    obj = null;
                    break;
            }
            return obj;
        }

        /// <summary>
        /// Returns the first character of an object-type token, then advances.
        /// </summary>
        internal char ReadTypeCharacter()
        {
            Expect(currentToken, PdfTokenType.ObjectType);
            char obj = lexer.TokenText()[0];
            NextToken();
            return obj;
        }

        /// <summary>
        /// Seek plus priming of the lookahead, so the next Read method can start at once.
        /// </summary>
        internal void MoveTo(long position)
        {
            SeekReader(position);
            NextToken();
        }

        /// <summary>
        /// Skips the xref keyword, then hands each subsection to the reader. Every IndexObjects
        /// call must move the lookahead past its subsection, or this loop never ends.
        /// </summary>
        private void ReadXRefSection(PdfReader pdfReader, Hashtable objects)
        {
            NextToken();
            while (HasMoreXRefSubsections())
            {
                pdfReader.IndexObjects(this, objects);
            }
        }

        /// <summary>
        /// The trailer keyword ends the table, a number starts another subsection, and any other
        /// token throws.
        /// </summary>
        private bool HasMoreXRefSubsections()
        {
            if (currentToken == PdfTokenType.Trailer)
            {
                return false;
            }
            if (currentToken != PdfTokenType.Number)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
            }
            return true;
        }

        /// <summary>
        /// Looks up a message, appends detail when given and throws ApplicationException. It never
        /// returns, so callers may leave a result variable null after calling it.
        /// </summary>
        private void ThrowError(PdfErrorCode code, string detail)
        {
            const int stringId = 7;
            string str;
            switch (code)
            {
                case PdfErrorCode.UnexpectedEndOfStream:
                    str = EvoPdf.ViewerPreferences.DecryptString("", stringId);
                    break;
                case PdfErrorCode.UnexpectedToken:
                    str = EvoPdf.ViewerPreferences.DecryptString("", stringId);
                    break;
                case PdfErrorCode.DuplicateKey:
                    str = EvoPdf.ViewerPreferences.DecryptString("", stringId);
                    break;
                case PdfErrorCode.InvalidNumber:
                    str = EvoPdf.ViewerPreferences.DecryptString("", stringId);
                    break;
                case PdfErrorCode.InvalidReal:
                    str = EvoPdf.ViewerPreferences.DecryptString("", stringId);
                    break;
                default:
                    str = EvoPdf.ViewerPreferences.DecryptString("", stringId);
                    break;
            }

            if (detail != null)
            {
                str += detail;
            }

            throw new ApplicationException(str);
        }

        /// <summary>
        /// The name of the token actually found becomes the error detail.
        /// </summary>
        private void Expect(PdfTokenType actual, PdfTokenType expected)
        {
            if (actual != expected)
            {
                this.ThrowError(PdfErrorCode.UnexpectedToken, actual.ToString());
            }
        }

        private void NextToken()
        {
            currentToken = lexer.NextToken();
        }

        /// <summary>
        /// Drops the first character, the leading solidus of a PDF name, so "/Type" becomes "Type".
        /// </summary>
        private IStreamState ReadName()
        {
            Expect(currentToken, PdfTokenType.Name);
            ViewerPreference obj = new ViewerPreference(lexer.TokenText().Substring(1));
            NextToken();
            return obj;
        }

        /// <summary>
        /// Only the exact text "true" gives true; any other boolean token text gives false.
        /// </summary>
        private IStreamState ReadBoolean()
        {
            Expect(currentToken, PdfTokenType.Boolean);
            ViewerState obj = new ViewerState(lexer.TokenText() == "true");
            NextToken();
            return obj;
        }

        /// <summary>
        /// The lexer may have cut the literal at an inner parenthesis, so CompleteStringToken may
        /// re-read it. If that throws, the lexer goes back to the saved position and the first text
        /// is kept. The outer parentheses are stripped, so the text must be at least two characters
        /// long. SourceText keeps the unescaped bytes before UTF-16 decoding.
        /// </summary>
        private IStreamState ReadUnicodeString()
        {
            char[] chArray = lexer.TokenText().ToCharArray();
            int position = lexer.Position;
            try
            {
                if (CompleteStringToken(chArray))
                {
                    chArray = lexer.TokenText().ToCharArray();
                }
            }
            catch
            {
                lexer.Position = position;
                lexer.Resync();
            }
            string text = new string(chArray, 1, chArray.Length - 2);
            text = this.Unescape(text);
            string source = text;
            text = this.DecodeUtf16(text);
            TextString obj = new TextString(text);
            obj.SourceText = source;
            NextToken();
            return obj;
        }

        /// <summary>
        /// Counts unescaped parentheses from depth 1. For "(a(b)c)" the depth goes 2, 1, 0 at the
        /// last character, so the token is already whole and false is returned. If depth reaches 0
        /// earlier, the lexer is moved just past that parenthesis and resynced. If the text ends
        /// with depth still above 0, the lexer is asked to read on. Both cases return true so the
        /// caller fetches the token text again.
        /// </summary>
        private bool CompleteStringToken(char[] chars)
        {
            if (chars == null || chars.Length == 0 || chars[0] != '(')
            {
                return false;
            }

            int depth = 1;
            bool escaped = false;
            for (int index = 1; index < chars.Length; ++index)
            {
                char ch = chars[index];
                if (ch == '(')
                {
                    if (!escaped)
                    {
                        ++depth;
                    }
                    escaped = false;
                }
                else if (ch == ')')
                {
                    if (!escaped)
                    {
                        --depth;
                        if (depth == 0)
                        {
                            if (index >= chars.Length - 1)
                            {
                                return false;
                            }
                            lexer.Position = lexer.TokenStart + index + 1;
                            lexer.Resync();
                            return true;
                        }
                    }
                    escaped = false;
                }
                else
                {
                    // A backslash escapes only the next character, so in a doubled backslash the
                    // second one does not escape what follows.
                    escaped = ch == '\\' && !escaped;
                }
            }

            if (depth <= 0)
            {
                return false;
            }
            lexer.ContinueString(depth);
            return true;
        }

        /// <summary>
        /// Joins each pair of chars into one big-endian UTF-16 code unit, high byte first: 0xFE
        /// then 0xFF gives U+FEFF. A final unpaired char is never appended.
        /// </summary>
        private string DecodeUtf16(string text)
        {
            StringBuilder stringBuilder = new StringBuilder(text.Length / 2);
            bool flag = true;
            char ch1 = '\0';
            string str = text;
            int index = 0;
            while (index != str.Length)
            {
                char ch2 = str[index];
                if (flag)
                    ch1 = (char)((uint)ch2 << 8);
                else
                    stringBuilder.Append(ch1 += ch2);
                flag = !flag;
                ++index;
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Line breaks are normalized before unescaping, so an escaped line break survives
        /// normalization and Unescape can then drop it. Text starting with the bytes 254, 255 (the
        /// UTF-16BE byte order mark) is decoded, mark included. SourceText keeps the undecoded
        /// form.
        /// </summary>
        private IStreamState ReadString()
        {
            Expect(currentToken, PdfTokenType.String);
            string text = lexer.StringToken().ToString();
            string normalized = this.NormalizeLineBreaks(text);
            string St = this.Unescape(normalized);
            string str = St;
            if (St.Length > 2 && St[0] == 254 && St[1] == 255)
                St = this.DecodeUtf16(St);
            TextString obj = new TextString(St);
            obj.SourceText = str;
            NextToken();
            return obj;
        }

        /// <summary>
        /// Bare CR, LF, CRLF or LFCR each become a single LF. After a backslash the break is copied
        /// as written, pair included.
        /// </summary>
        private string NormalizeLineBreaks(string text)
        {
            StringBuilder stringBuilder = new StringBuilder(text.Length);
            bool flag = false;
            int index1 = 0;
            for (int length = text.Length; index1 < length; ++index1)
            {
                char ch = text[index1];
                if (ch == '\\')
                {
                    flag = true;
                    stringBuilder.Append(ch);
                    continue;
                }

                if (ch == '\r' || ch == '\n')
                {
                    // A pair is two different break characters, so CR CR stays two breaks while CR
                    // LF counts as one.
                    bool pairedBreak = index1 < length - 1
                        && (text[index1 + 1] == '\r' || text[index1 + 1] == '\n')
                        && text[index1 + 1] != ch;
                    if (flag)
                    {
                        stringBuilder.Append(ch);
                        if (pairedBreak)
                        {
                            stringBuilder.Append(text[index1 + 1]);
                            ++index1;
                        }
                    }
                    else
                    {
                        stringBuilder.Append('\n');
                        if (pairedBreak)
                        {
                            ++index1;
                        }
                    }
                }
                else
                {
                    stringBuilder.Append(ch);
                }
                flag = false;
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// A backslash before a line break drops both, as a line continuation that takes a CRLF or
        /// LFCR pair too. For an unknown escape character, the backslash is dropped and the
        /// character kept. A trailing lone backslash is dropped.
        /// </summary>
        private string Unescape(string text)
        {
            StringBuilder stringBuilder = new StringBuilder(text.Length);
            bool flag = false;
            int index1 = 0;
            for (int length = text.Length; index1 < length; ++index1)
            {
                char ch = text[index1];
                if (flag)
                {
                    switch (ch)
                    {
                        case '\n':
                        case '\r':
                            if (index1 < length - 1
                                && (text[index1 + 1] == '\r' || text[index1 + 1] == '\n')
                                && text[index1 + 1] != ch)
                            {
                                ++index1;
                            }
                            break;
                        case '(':
                        case ')':
                        case '\\':
                            stringBuilder.Append(ch);
                            break;
                        case 'b':
                            stringBuilder.Append('\b');
                            break;
                        case 'f':
                            stringBuilder.Append('\f');
                            break;
                        case 'n':
                            stringBuilder.Append('\n');
                            break;
                        case 'r':
                            stringBuilder.Append('\r');
                            break;
                        case 't':
                            stringBuilder.Append('\t');
                            break;
                        default:
                            if (ch >= '0' && ch <= '7')
                            {
                                // ReadOctal starts at this digit and leaves index on the last
                                // character it used, so the loop's increment moves past it.
                                ch = this.ReadOctal(text, ref index1);
                            }
                            stringBuilder.Append(ch);
                            break;
                    }
                    flag = false;
                }
                else if (ch == '\\')
                {
                    flag = true;
                }
                else
                {
                    stringBuilder.Append(ch);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reads up to three octal digits: "101" gives 65, 'A'. It steps index back one so the
        /// caller's loop increment is not lost. When the digits run to the end of the text, the
        /// step-back is skipped and the caller's loop ends.
        /// </summary>
        private char ReadOctal(string text, ref int index)
        {
            int length = text.Length;
            int digits = 0;
            int value = 0;
            while (index < length && digits < 3)
            {
                char ch = text[index];
                if (ch > '7' || ch < '0')
                {
                    break;
                }
                value = (value << 3) + (ch - 48);
                ++digits;
                ++index;
            }
            if (index < length)
            {
                --index;
            }
            return (char)value;
        }

        /// <summary>
        /// Joins the text of every token up to the closing '&gt;'. Irregular tokens mark the result
        /// as not pure hex, and an irregular escape token loses its first character. That flag,
        /// inverted, is passed to the TextString constructor.
        /// </summary>
        private IStreamState ReadHexString()
        {
            Expect(currentToken, PdfTokenType.HexStringStart);
            NextToken();
            StringBuilder stringBuilder = new StringBuilder(100);
            bool isHex = true;
            while (currentToken != PdfTokenType.HexStringEnd)
            {
                string text = lexer.TokenText();
                if (currentToken == PdfTokenType.HexStringWeird)
                {
                    isHex = false;
                }
                else if (currentToken == PdfTokenType.HexStringWeirdEscape)
                {
                    isHex = false;
                    text = text.Substring(1);
                }
                stringBuilder.Append(text);
                NextToken();
            }
            Expect(currentToken, PdfTokenType.HexStringEnd);
            NextToken();
            return new TextString(stringBuilder.ToString(), !isHex);
        }

        /// <summary>
        /// For "5 0 R" it returns a reference to object 5, generation 0. For "5 7 ]" it returns 5
        /// and queues 7, so the next call returns 7 from the queue. That call then checks the
        /// following token for another pair in the same way.
        /// </summary>
        private IStreamState ReadNumberOrReference()
        {
            PdfNumber first;
            if (pendingNumbers.Count > 0)
            {
                first = pendingNumbers.Dequeue() as PdfNumber;
            }
            else
            {
                Expect(currentToken, PdfTokenType.Number);
                first = ReadInteger();
            }

            IStreamState result = first;
            if (currentToken == PdfTokenType.Number)
            {
                PdfNumber second = ReadInteger();
                if (currentToken == PdfTokenType.Reference)
                {
                    result = new TextSpan(first.Value(), (int)second.Value());
                    NextToken();
                }
                else
                {
                    pendingNumbers.Enqueue(second);
                }
            }
            return result;
        }

        private PdfNumber ReadInteger()
        {
            double value;
            // NumberStyles.Integer allows a leading sign and surrounding white space but no
            // decimal point. The parsed double is truncated to long.
            bool parsed = double.TryParse(lexer.TokenText(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            PdfNumber number = null;
            if (parsed)
            {
                number = new PdfNumber((long)value);
            }
            else
            {
                this.ThrowError(PdfErrorCode.InvalidNumber, lexer.TokenText());
            }
            NextToken();
            return number;
        }

        private IStreamState ReadReal()
        {
            Expect(currentToken, PdfTokenType.Real);
            double value;
            // Invariant culture makes '.' the decimal separator whatever the system locale.
            bool parsed = double.TryParse(lexer.TokenText(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            NumericElement number = null;
            if (parsed)
            {
                number = new NumericElement(value);
            }
            else
            {
                this.ThrowError(PdfErrorCode.InvalidReal, lexer.TokenText());
            }
            NextToken();
            return number;
        }

        /// <summary>
        /// Items are read until ReadNextObject returns null. Expect then throws if that null came
        /// from anything other than ']'.
        /// </summary>
        private IStreamState ReadArray()
        {
            Expect(currentToken, PdfTokenType.ArrayStart);
            NextToken();
            ElementList list = new ElementList();
            IStreamState item;
            while ((item = ReadNextObject()) != null)
            {
                list.AppendItem(item);
            }
            Expect(currentToken, PdfTokenType.ArrayEnd);
            NextToken();
            return list;
        }

        /// <summary>
        /// Entries are read until the empty entry appears. A stream keyword right after '&gt;&gt;'
        /// turns the dictionary into a stream's header.
        /// </summary>
        private IStreamState ReadDictionary()
        {
            Expect(currentToken, PdfTokenType.DictionaryStart);
            NextToken();
            ElementDictionary dictionary = new ElementDictionary();
            PdfDictionaryEntry entry;
            while ((entry = ReadDictionaryEntry()) != PdfDictionaryEntry.Empty)
            {
                dictionary.Put(entry.Key, entry.Value);
            }
            Expect(currentToken, PdfTokenType.DictionaryEnd);
            NextToken();
            if (currentToken != PdfTokenType.StreamStart)
            {
                return dictionary;
            }
            return ReadStream(dictionary);
        }

        /// <summary>
        /// Length must be a number or a reference; anything else throws. For a reference, the lexer
        /// in use is set aside and a fresh one is installed while the reader resolves it. The token
        /// reader position and the lexer are then restored, so ReadBytes starts at the stream data.
        /// Exactly Length bytes are read, and the next token must be endstream.
        /// </summary>
        private IStreamState ReadStream(ElementDictionary dictionary)
        {
            Expect(currentToken, PdfTokenType.StreamStart);
            lexer.BeginStreamData();
            lexer.SkipLineBreak();
            lexer.DiscardBuffer();
            IStreamState lengthValue = dictionary["Length"];
            PdfNumber length = lengthValue as PdfNumber;
            TextSpan reference = lengthValue as TextSpan;
            if (length == null && TextSpan.EqualTo(reference, (TextSpan)null))
            {
                this.ThrowError(PdfErrorCode.UnexpectedEndOfStream, (string)null);
            }
            if (TextSpan.NotEqualTo(reference, (TextSpan)null))
            {
                PdfLexer savedLexer = lexer;
                long position = tokenReader.GetPosition();
                lexer = new PdfLexer(tokenReader);
                length = reader.ResolveObject(reference) as PdfNumber;
                tokenReader.SetPosition(position);
                lexer = savedLexer;
            }
            int byteCount = (int)length.Value();
            byte[] data = lexer.ReadBytes(byteCount);
            ContentBuffer stream = new ContentBuffer(dictionary, data);
            stream.Bypass = true;
            NextToken();
            Expect(currentToken, PdfTokenType.StreamEnd);
            NextToken();
            return stream;
        }

        /// <summary>
        /// Returns the empty entry at a closing token. A key that is not a name throws. The value
        /// is null when the key is followed directly by a closing token.
        /// </summary>
        private PdfDictionaryEntry ReadDictionaryEntry()
        {
            IStreamState key = ReadNextObject();
            if (key == null)
            {
                return PdfDictionaryEntry.Empty;
            }
            ViewerPreference name = key as ViewerPreference;
            if (ViewerPreference.AreEqual(name, (ViewerPreference)null))
            {
                this.ThrowError(PdfErrorCode.DuplicateKey, EvoPdf.ViewerPreferences.DecryptString("", 15));
            }
            IStreamState value = ReadNextObject();
            return new PdfDictionaryEntry(name, value);
        }

        /// <summary>
        /// A key/value pair whose default instance, Empty, has both fields null and marks the end
        /// of a dictionary.
        /// </summary>
        private struct PdfDictionaryEntry
        {
            public static readonly PdfDictionaryEntry Empty;
            public ViewerPreference Key;
            public IStreamState Value;

            /// <summary>
            /// Keys are compared by the name type's equality and values by reference, and non-entry
            /// operands are never equal.
            /// </summary>
            public static bool operator == (PdfDictionaryEntry entry, object other)
            {
                if (other == null || !(other is PdfDictionaryEntry))
                {
                    return false;
                }
                PdfDictionaryEntry otherEntry = (PdfDictionaryEntry)other;
                return ViewerPreference.AreEqual(otherEntry.Key, entry.Key) && (object)entry.Value == (object)otherEntry.Value;
            }

            public static bool operator != (PdfDictionaryEntry entry, object other)
            {
                return !(entry == other);
            }

            public PdfDictionaryEntry (ViewerPreference key, IStreamState value)
            {
                this.Key = key;
                this.Value = value;
            }

            public override bool Equals (object obj)
            {
                return this == obj;
            }

            public override int GetHashCode ()
            {
                return base.GetHashCode();
            }

            static PdfDictionaryEntry()
            {
                Empty = new PdfDictionaryEntry(null, null);
            }
        }

        /// <summary>
        /// Selects the message used by ThrowError.
        /// </summary>
        private enum PdfErrorCode : int
        {
            Unknown = 0,
            UnexpectedToken = 1,
            InvalidReal = 2,
            InvalidNumber = 3,
            InvalidObject = 4,
            DuplicateKey = 5,
            UnexpectedEndOfStream = 6
        }
    }
}
