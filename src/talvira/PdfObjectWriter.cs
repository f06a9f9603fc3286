using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace talvira
{
	//the cross-reference context of a document: it numbers the objects, keeps where each one was written,
	//writes the xref table (or the xref stream) with the trailer, and resolves references to objects
	internal partial class PdfObjectWriter
	{
		private ElementDictionary trailer;
		private Document2 document;
		private bool indirect;
		private Dictionary<IStreamState, TextSpan> numbers = new Dictionary<IStreamState, TextSpan>(new IdentityComparer());
		private Hashtable objects = new Hashtable();
		private SortedList<long, long[]> entries = new SortedList<long, long[]>();
		private long lastNumber;

		public PdfObjectWriter()
		{
		}

		//the trailer dictionary: /Root, /Info, /ID and /Encrypt are put in it while the objects are written
		public ElementDictionary EnsureCurrentNode()
		{
			if (this.trailer == null)
			{
				this.trailer = new ElementDictionary();
			}
			return this.trailer;
		}

		public void SetCatalog(Document2 value)
		{
			this.document = value;
		}

		public Document2 Catalog()
		{
			return this.document;
		}

		//object streams and an xref stream instead of the classic table
		public bool IsIndirect
		{
			get { return this.indirect; }
		}

		public void SetIndirect(bool value)
		{
			this.indirect = value;
		}

		public TextSpan FindOrCreateEntry(IStreamState item, out bool created)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			TextSpan span;
			if (this.numbers.TryGetValue(item, out span))
			{
				created = false;
				return span;
			}
			span = new TextSpan(++this.lastNumber, 0);
			this.Bind(span, item);
			created = true;
			return span;
		}

		//an object that already has a number (an object of a loaded file); new numbers follow the highest one
		internal void Bind(TextSpan span, IStreamState item)
		{
			this.numbers[item] = span;
			this.objects[span] = item;
			if (span.Offset > this.lastNumber)
			{
				this.lastNumber = span.Offset;
			}
		}

		public void RegisterEntry(long offset, TextSpan span)
		{
			this.entries[span.Offset] = new long[] { 1, offset, span.Length };
		}

		//an object written inside an object stream: the number of the stream and the index of the object in it
		public void RegisterEntryFor(ObjectWriter objectStream, TextSpan span)
		{
			bool created;
			TextSpan stream = this.FindOrCreateEntry(objectStream, out created);
			this.entries[span.Offset] = new long[] { 2, stream.Offset, objectStream.GetEntryCount() };
		}

		public void WriteBody(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			ElementDictionary trailer = this.EnsureCurrentNode();
			long start = writer.Position();
			if (this.indirect)
			{
				this.WriteCrossReferenceStream(writer, trailer, start);
			}
			else
			{
				long size = this.lastNumber + 1;
				writer.WriteString("xref\n0 " + size.ToString(CultureInfo.InvariantCulture) + "\n");
				for (long number = 0; number < size; number++)
				{
					long[] entry = this.GetEntry(number, size);
					writer.WriteString(string.Format(CultureInfo.InvariantCulture, "{0:D10} {1:D5} {2}\r\n", entry[1], entry[2], entry[0] == 0 ? "f" : "n"));
				}
				trailer.Put("Size", new PdfNumber(size));
				writer.WriteString("trailer\n");
				trailer.ApplyTo(writer);
				writer.WriteString("\n");
			}
			writer.WriteString("startxref\n" + start.ToString(CultureInfo.InvariantCulture) + "\n%%EOF\n");
			this.entries.Clear();
		}

		//the xref stream is the last object: /Type /XRef with the trailer entries, rows of 1 + 4 + 2 bytes
		private void WriteCrossReferenceStream(ObjectStreamWriter writer, ElementDictionary trailer, long start)
		{
			ContentBuffer stream = new ContentBuffer();
			bool created;
			TextSpan span = this.FindOrCreateEntry(stream, out created);
			this.RegisterEntry(start, span);
			long size = this.lastNumber + 1;
			byte[] rows = new byte[size * 7];
			for (long number = 0; number < size; number++)
			{
				long[] entry = this.GetEntry(number, size);
				long row = number * 7;
				rows[row] = (byte)entry[0];
				for (int i = 0; i < 4; i++)
				{
					rows[row + 1 + i] = (byte)(entry[1] >> (24 - 8 * i));
				}
				rows[row + 5] = (byte)(entry[2] >> 8);
				rows[row + 6] = (byte)entry[2];
			}
			foreach (DictionaryEntryWrapper item in trailer)
			{
				stream.SetEntry(item.GetKey(), item.GetValue());
			}
			stream.Put("Type", new ViewerPreference("XRef"));
			stream.Put("Size", new PdfNumber(size));
			stream.Put("W", new ElementList(new int[] { 1, 4, 2 }));
			stream.Keys();
			stream.WriteBytes(rows);
			writer.WriteString(span.Offset.ToString(CultureInfo.InvariantCulture) + " 0 obj\n");
			stream.ApplyTo(writer);
			writer.WriteString("\nendobj\n");
		}

		//{type, field 2, field 3}: type 0 entries make the list of free objects
		private long[] GetEntry(long number, long size)
		{
			long[] entry;
			if (number > 0 && this.entries.TryGetValue(number, out entry))
			{
				return entry;
			}
			long next = number + 1;
			while (next < size && this.entries.ContainsKey(next))
			{
				next++;
			}
			return new long[] { 0, next < size ? next : 0, number == 0 ? 65535 : 0 };
		}

		public IStreamState Resolve(IStreamState item)
		{
			Wrapper wrapper = item as Wrapper;
			if (wrapper != null)
			{
				return wrapper.Inner;
			}
			TextSpan span = item as TextSpan;
			if (span == null)
			{
				return item;
			}
			IStreamState result = null;
			this.LoadObject(span, ref result);
			if (result == null)
			{
				result = this.objects[span] as IStreamState;
			}
			return result;
		}

		//the loading side reads an object of the file (a loaded file keeps its own table of read objects)
		partial void LoadObject(TextSpan span, ref IStreamState result);

		//resolves the object and, down to the given depth (-1: all the way), the references it holds
		public IStreamState ResolveDepth(IStreamState item, int depth)
		{
			IStreamState result = this.Resolve(item);
			if (depth != 0)
			{
				ElementDictionary dictionary = result as ElementDictionary;
				if (dictionary != null)
				{
					dictionary.RenderAt(this, depth - 1);
				}
				ElementList list = result as ElementList;
				if (list != null)
				{
					list.RenderAt(this, depth - 1);
				}
			}
			return result;
		}

		public IStreamState ResolveNode(IStreamState item, bool deep)
		{
			return this.ResolveNodeDepth(item, deep, -1);
		}

		public IStreamState ResolveNodeDepth(IStreamState item, bool deep, int depth)
		{
			if (!deep)
			{
				return this.Resolve(item);
			}
			return this.ResolveDepth(item, depth);
		}

		public static IStreamState Unwrap(IStreamState item)
		{
			Wrapper wrapper = item as Wrapper;
			if (wrapper != null)
			{
				return wrapper.Inner;
			}
			return item;
		}

		//a read dictionary is replaced by the object made from it: its number and the references to it go to the new object
		public void LinkNodes(IStreamState source, IStreamState target)
		{
			if (source == null || target == null)
			{
				return;
			}
			this.LinkLoaded(source, target);
			TextSpan span;
			if (!this.numbers.TryGetValue(source, out span))
			{
				return;
			}
			this.numbers.Remove(source);
			this.Bind(span, target);
		}

		//a changed object of a loaded document is written with the document
		public void AppendNode(IStreamState item)
		{
			if (item == null || this.document == null)
			{
				return;
			}
			this.document.lm(PdfObjectWriter.Unwrap(item));
			this.document.lo(true);
		}

		public void ᜂ(IStreamState item)
		{
			this.AppendNode(item);
		}

		private class IdentityComparer : IEqualityComparer<IStreamState>
		{
			public bool Equals(IStreamState x, IStreamState y)
			{
				return object.ReferenceEquals(x, y);
			}

			public int GetHashCode(IStreamState obj)
			{
				return RuntimeHelpers.GetHashCode(obj);
			}
		}
	}
}
