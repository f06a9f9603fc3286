/*
 * Reads a PDF from a seekable stream. The constructor finds startxref, parses the cross-reference
 * section it points to into xrefTable, and then follows each Prev link to older sections.
 * ResolveObject later turns references into objects on demand and caches each result on its
 * XRefEntry. Table rows come from classic sections through IndexObjects or from cross-reference
 * streams through CollectObjectRefs, and both keep the first entry stored for an object number.
 * Entries for objects inside object streams hold a LazyObject, which loads and caches the decoded
 * stream and gets a dedicated parser over its bytes.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace talvira
{
	[DefaultMember("Item")]
	internal class PdfReader
	{
		/// <summary>
		/// Source stream, which the constructor requires to be readable and seekable.
		/// </summary>
		private Stream stream;

		private PdfTokenReader tokenReader;

		private PdfObjectParser objectParser;

		/// <summary>
		/// Maps a boxed long object number to its XRefEntry. It is filled during construction and
		/// also by ResolveObject's fallback for object 1.
		/// </summary>
		private Hashtable xrefTable;

		/// <summary>
		/// One parser per decoded object-stream buffer, keyed by the ContentBuffer instance, so
		/// each buffer is wrapped in a parser only once.
		/// </summary>
		private Hashtable streamParsers = new Hashtable();

		/// <summary>
		/// Decoded object streams keyed by their own object number, filled by LoadObjectStream.
		/// </summary>
		private Hashtable objectStreams = new Hashtable();

		private ElementDictionary trailer;

		private TextSpan catalog;

		private long startXref;

		private PdfEncryptor security;

		[SpecialName]
		internal PdfReader.XRefEntry GetCachedEntry(long A_0)
		{
			// The Hashtable indexer yields null for a missing key. Keys are boxed longs, so a
			// lookup with an int key would not match.
			object entry = this.xrefTable[A_0];
			if (entry == null)
			{
				return null;
			}
			return entry as PdfReader.XRefEntry;
		}

		[SpecialName]
		public TextSpan GetCatalog()
		{
			// Resolved once and cached. It throws when the trailer's Root value is not a TextSpan.
			if (TextSpan.EqualTo(this.catalog, (TextSpan)null))
			{
				IStreamState root = this.GetTrailer().iv("Root");
				if (!(root is TextSpan))
				{
					throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 18));
				}
				this.catalog = root as TextSpan;
			}
			return this.catalog;
		}

		[SpecialName]
		internal long GetStartXref()
		{
			return this.startXref;
		}

		[SpecialName]
		public PdfTokenReader GetTokenReader()
		{
			// Created lazily so the constructor and GetObjectReader share one reader over the main
			// stream.
			if (this.tokenReader == null)
			{
				this.tokenReader = new PdfTokenReader(this.stream);
			}
			return this.tokenReader;
		}

		[SpecialName]
		public PdfObjectParser GetObjectReader()
		{
			if (this.objectParser == null)
			{
				this.objectParser = new PdfObjectParser(this, this.GetTokenReader());
			}
			return this.objectParser;
		}

		[SpecialName]
		internal ElementDictionary GetTrailer()
		{
			return this.trailer;
		}

		[SpecialName]
		internal PdfEncryptor GetSecurity()
		{
			return this.security;
		}

		[SpecialName]
		internal void SetSecurity(PdfEncryptor A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
			}
			this.security = A_0;
		}

		public PdfReader(Stream A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			if (!A_0.CanSeek || !A_0.CanRead)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			this.stream = A_0;
			this.xrefTable = new Hashtable();
			PdfTokenReader reader = this.GetTokenReader();
			PdfObjectParser parser = this.GetObjectReader();
			// The position returned by the startxref search is where the parser reads the start
			// offset of the newest cross-reference section.
			long position = reader.Seek(0L, SeekOrigin.End);
			reader.FindPattern("%%EOF");
			position = reader.FindPattern("startxref");
			parser.SeekReader(position);
			position = parser.ReadStartXRef();
			this.startXref = position;
			parser.SeekReader(position);
			// Only the first section read becomes the trailer. Sections reached through Prev only
			// add entries to xrefTable.
			this.trailer = (parser.ReadDocumentSection(this.xrefTable, this) as ElementDictionary);
			ElementDictionary section = this.trailer;
			// Each Prev value is an absolute file offset of an older section. Because existing
			// keys are not overwritten, entries read earlier take precedence.
			while (section.ContainsName("Prev"))
			{
				position = (section.iv("Prev") as PdfNumber).Value();
				parser.SeekReader(position);
				section = (parser.ReadDocumentSection(this.xrefTable, this) as ElementDictionary);
			}
		}

		/// <summary>
		/// Non-reference values are returned unchanged. For a reference, its Offset serves as the
		/// object number key. A missing entry yields a new ViewerPreferenceState instead of an
		/// exception.
		/// </summary>
		public IStreamState ResolveObject(IStreamState A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
			}
			if (!(A_0 is TextSpan))
			{
				return A_0;
			}
			TextSpan reference = A_0 as TextSpan;
			PdfReader.XRefEntry entry = this.GetCachedEntry(reference.Offset);
			// When object 1 has no entry and object 2 has a plain file offset, an object is read
			// at object 2's offset as number 1, stored as a new in-use entry and returned. A
			// compressed or missing object 2, or any exception, gives ViewerPreferenceState.
			if (entry == null && reference.Offset == 1L)
			{
				PdfReader.XRefEntry fallback = this.GetCachedEntry(2L);
				if (fallback == null || fallback.GetSource() != null)
				{
					return new ViewerPreferenceState();
				}
				PdfObjectParser fallbackParser = fallback.GetReader();
				long fallbackOffset = fallback.ResolveOffset();
				try
				{
					bool fallbackFailed = false;
					IStreamState value = fallbackParser.ReadObjectAt(fallbackOffset, 1L, true, ref fallbackFailed, false);
					PdfReader.XRefEntry created = new PdfReader.XRefEntry(PdfReader.EntryKind.InUse, fallbackOffset, null, this);
					created.Value = value;
					this.xrefTable[1L] = created;
					return value;
				}
				catch
				{
					return new ViewerPreferenceState();
				}
			}
			if (entry == null)
			{
				return new ViewerPreferenceState();
			}
			PdfObjectParser parser = entry.GetReader();
			long offset = entry.ResolveOffset();
			IStreamState result;
			if (entry.Value != null)
			{
				result = entry.Value;
			}
			else if (entry.GetSource() != null)
			{
				// Compressed objects are read with the object stream's parser at the offset inside
				// that stream. When security is set, a result that is an ITimeline has Reset
				// called on it.
				result = this.ReadObjectFromParser(parser, offset);
				if (this.GetSecurity() != null)
				{
					ITimeline timeline = result as ITimeline;
					if (timeline != null)
					{
						timeline.Reset();
					}
				}
			}
			else
			{
				// If the read at the recorded offset returns null and sets failed, the next
				// object's offset is tried for the same number when that object is not compressed.
				// As a last resort, the original offset is reread with the final flag set. For
				// example, if object 7 fails, object 8's offset is tried as object 7.
				bool failed = false;
				result = parser.ReadObjectAt(offset, reference.Offset, false, ref failed, false);
				if (result == null & failed)
				{
					PdfReader.XRefEntry next = this.GetCachedEntry(reference.Offset + 1L);
					if (next != null && next.GetSource() == null)
					{
						long nextOffset = next.ResolveOffset();
						failed = false;
						result = parser.ReadObjectAt(nextOffset, reference.Offset, true, ref failed, false);
						if (result == null & failed)
						{
							failed = false;
							result = parser.ReadObjectAt(offset, reference.Offset, false, ref failed, true);
						}
					}
					else
					{
						failed = false;
						result = parser.ReadObjectAt(offset, reference.Offset, false, ref failed, true);
					}
				}
			}
			// Stored even when null, and a null Value makes the next call repeat the whole read.
			entry.Value = result;
			return result;
		}

		private IStreamState ReadObjectFromParser(PdfObjectParser A_0, long A_1)
		{
			A_0.MoveTo(A_1);
			return A_0.ReadNextObject();
		}

		/// <summary>
		/// The byte position carries over from one range to the next because the rows of all Index
		/// ranges are packed back to back in the stream data.
		/// </summary>
		internal void CollectObjectRefs(ContentBuffer A_0, Hashtable A_1)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
			}
			A_0.WriteEntries();
			ArrayList ranges = this.GetIndexRanges(A_0);
			int position = 0;
			foreach (PdfReader.IndexRange range in ranges)
			{
				position = this.ReadXRefStreamRange(A_0, range, A_1, position);
			}
		}

		/// <summary>
		/// Reads one classic subsection: a first object number and a count, then, for each row, an
		/// offset, a generation that is read and discarded, and a type character. Only 'n' rows are
		/// stored. For example, with header 10 3 and an 'n' second row at offset 500, object 11
		/// maps to offset 500.
		/// </summary>
		internal void IndexObjects(PdfObjectParser A_0, Hashtable A_1)
		{
			long firstNumber = (A_0.ReadNextObject() as PdfNumber).Value();
			long count = (A_0.ReadNextObject() as PdfNumber).Value();
			for (int i = 0; i < count; i++)
			{
				long offset = (A_0.ReadNextObject() as PdfNumber).Value();
				(A_0.ReadNextObject() as PdfNumber).Value();
				if (A_0.ReadTypeCharacter() == 'n')
				{
					PdfReader.XRefEntry entry = new PdfReader.XRefEntry(PdfReader.EntryKind.InUse, offset, null, this);
					long number = firstNumber + i;
					if (!A_1.ContainsKey(number))
					{
						A_1[number] = entry;
					}
				}
			}
		}

		private PdfObjectParser GetStreamParser(PdfReader.LazyObject A_0)
		{
			if (A_0 == null)
			{
				// A null source means the object lives in the main file, so the main parser is
				// used.
				return this.objectParser;
			}
			ContentBuffer buffer = A_0.Load();
			PdfObjectParser parser = this.streamParsers[buffer] as PdfObjectParser;
			if (parser == null)
			{
				// The parser reads a non-writable MemoryStream over the buffer's decoded bytes.
				PdfTokenReader reader = new PdfTokenReader(new MemoryStream(buffer.GetData(), false));
				parser = new PdfObjectParser(this, reader);
				this.streamParsers[buffer] = parser;
			}
			return parser;
		}

		private ContentBuffer LoadObjectStream(long A_0)
		{
			// The object stream number must have an entry in xrefTable. The buffer is read at that
			// entry's offset, passed the security handler and its own number through Advance, and
			// then cached.
			ContentBuffer buffer = this.objectStreams[A_0] as ContentBuffer;
			if (buffer != null)
			{
				return buffer;
			}
			PdfReader.XRefEntry entry = this.GetCachedEntry(A_0);
			PdfObjectParser parser = entry.GetReader();
			bool failed = false;
			buffer = (parser.ReadObjectAt(entry.ResolveOffset(), -1L, false, ref failed, false) as ContentBuffer);
			buffer.Advance(this.GetSecurity(), A_0);
			buffer.WriteEntries();
			this.objectStreams[A_0] = buffer;
			return buffer;
		}

		private ArrayList GetIndexRanges(ContentBuffer A_0)
		{
			ArrayList ranges = new ArrayList();
			// A Size of zero is rejected.
			int size = (int)(A_0.iv("Size") as PdfNumber).Value();
			if (size == 0)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
			}
			IStreamState index = A_0.iv("Index");
			if (index == null)
			{
				// Without Index, a single range covers objects 0 up to Size minus one.
				ranges.Add(new PdfReader.IndexRange(size));
				return ranges;
			}
			ElementList list = this.ResolveObject(index) as ElementList;
			if (list == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
			}
			// Index must hold an even count of numbers, read as pairs.
			if ((list.Count & 1) != 0)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
			}
			int i = 0;
			while (i < list.Count)
			{
				int start = (int)(list.ᜊ(i) as PdfNumber).Value();
				i++;
				int end = (int)(list.ᜊ(i) as PdfNumber).Value();
				// The second number of each pair is a row count, stored in End. For example, Index
				// [0 5 20 3] covers objects 0 to 4 and 20 to 22.
				ranges.Add(new PdfReader.IndexRange(start, end));
				i++;
			}
			return ranges;
		}

		private int ReadXRefStreamRange(ContentBuffer A_0, PdfReader.IndexRange A_1, Hashtable A_2, int A_3)
		{
			int position = A_3;
			// W gives the byte width of each field in a row.
			ElementList widthList = this.ResolveObject(A_0.iv("W")) as ElementList;
			int fieldCount = widthList.Count;
			int[] widths = new int[fieldCount];
			for (int i = 0; i < fieldCount; i++)
			{
				widths[i] = (int)(widthList.ᜊ(i) as PdfNumber).Value();
			}
			long[] fields = new long[fieldCount];
			byte[] data = A_0.GetData();
			int count = A_1.End;
			for (int row = 0; row < count; row++)
			{
				for (int field = 0; field < fieldCount; field++)
				{
					int value = 0;
					// Each field is big-endian over its width and accumulated in an int. A zero
					// width yields 0. For example, with W [1 2 1], bytes 01 01 F4 00 give type 1
					// and offset 500.
					for (int k = 0; k < widths[field]; k++)
					{
						value <<= 8;
						value += data[position++];
					}
					fields[field] = value;
				}
				long offset = 0L;
				PdfReader.LazyObject source = null;
				// Type 1 stores a file offset. Type 2 stores the containing stream number and the
				// index within it, and loading is deferred to LoadObjectStream.
				if (fields[0] == 1L)
				{
					offset = fields[1];
				}
				else if (fields[0] == 2L)
				{
					source = new PdfReader.LazyObject(fields[1], fields[2], new PdfReader.ObjectLoader(this.LoadObjectStream));
				}
				PdfReader.XRefEntry entry = null;
				// Type 0 rows, which are free objects, produce no entry. Other type values are
				// cast to EntryKind in enum order, so 1 is InUse and 2 is Compressed.
				if (fields[0] != 0L)
				{
					entry = new PdfReader.XRefEntry((PdfReader.EntryKind)(int)fields[0], offset, source, this);
				}
				if (entry != null)
				{
					// The object number is the range start plus the row index.
					long number = A_1.Start + row;
					if (!A_2.ContainsKey(number))
					{
						A_2[number] = entry;
					}
				}
			}
			// Returned so the next range continues from the following byte.
			return position;
		}

		public enum EntryKind
		{
			Free,
			InUse,
			Compressed
		}

		public delegate ContentBuffer ObjectLoader(long A_0);

		/// <summary>
		/// End holds a row count, not a last object number. The single-argument form starts at 0.
		/// </summary>
		private struct IndexRange
		{
			public int Start;

			public int End;

			public IndexRange(int A_0, int A_1)
			{
				this.Start = A_0;
				this.End = A_1;
			}

			public IndexRange(int A_0)
			{
				this.Start = 0;
				this.End = A_0;
			}
		}

		/// <summary>
		/// Holds either a file offset or a LazyObject source. The parser is fetched on first use.
		/// </summary>
		internal class XRefEntry
		{
			private PdfReader.EntryKind kind;

			private PdfReader.LazyObject source;

			private PdfObjectParser reader;

			private long offset;

			private PdfReader owner;

			public IStreamState Value;

			[SpecialName]
			public PdfObjectParser GetReader()
			{
				if (this.reader == null)
				{
					this.reader = this.owner.GetStreamParser(this.source);
				}
				return this.reader;
			}

			[SpecialName]
			public long ResolveOffset()
			{
				// A nonzero offset is already final. A zero offset with no source is returned as
				// 0.
				if (this.offset != 0L)
				{
					return this.offset;
				}
				if (this.GetSource() == null)
				{
					return this.offset;
				}
				// The object stream begins with N pairs of object number and relative offset. The
				// pair at this object's index supplies the offset, which is added to First and
				// cached. For example, with N 3, pairs 12 0 13 40 14 95, index 1 and First 30, the
				// offset is 70.
				PdfObjectParser parser = this.GetReader();
				parser.MoveTo(0L);
				int objectCount = (int)(this.GetSource().Load().iv("N") as PdfNumber).Value();
				int[] pairs = new int[objectCount * 2];
				parser.ClearPendingObjects();
				for (int i = 0; i < objectCount; i++)
				{
					IStreamState item = parser.ReadNextObject();
					pairs[i * 2] = (int)(item as PdfNumber).Value();
					item = parser.ReadNextObject();
					pairs[i * 2 + 1] = (int)(item as PdfNumber).Value();
				}
				long index = this.GetSource().GetLength();
				if (index * 2L < pairs.Length)
				{
					this.offset = pairs[index * 2L + 1L];
					long first = (int)(this.GetSource().Load().iv("First") as PdfNumber).Value();
					this.offset += first;
					return this.offset;
				}
				// An index beyond the N pairs throws, with the stream number appended to the
				// message.
				string message = EvoPdf.ViewerPreferences.DecryptString("", 12);
				long number = this.GetSource().GetNumber();
				throw new Exception(message + number.ToString());
			}

			[SpecialName]
			public PdfReader.LazyObject GetSource()
			{
				return this.source;
			}

			public XRefEntry(PdfReader.EntryKind A_0, long A_1, PdfReader.LazyObject A_2, PdfReader A_3)
			{
				this.kind = A_0;
				this.offset = A_1;
				this.source = A_2;
				this.owner = A_3;
			}
		}

		/// <summary>
		/// Names an object by its containing stream number and its index in that stream. The
		/// decoded buffer is loaded through the loader on the first Load call and then kept.
		/// </summary>
		public class LazyObject
		{
			private long streamNumber;

			private long streamIndex;

			private ContentBuffer buffer;

			private PdfReader.ObjectLoader loader;

			[SpecialName]
			public ContentBuffer Load()
			{
				if (this.buffer == null)
				{
					this.buffer = this.loader(this.streamNumber);
				}
				return this.buffer;
			}

			/// <summary>
			/// Returns the index within the stream, not a length.
			/// </summary>
			[SpecialName]
			public long GetLength()
			{
				return this.streamIndex;
			}

			[SpecialName]
			internal long GetNumber()
			{
				return this.streamNumber;
			}

			public LazyObject(long A_0, long A_1, PdfReader.ObjectLoader A_2)
			{
				this.streamNumber = A_0;
				this.streamIndex = A_1;
				this.loader = A_2;
			}
		}
	}
}
