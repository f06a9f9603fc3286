/*
 * Packs objects into one object stream: WriteObject renders each item into an in-memory buffer and
 * records where it starts, and ApplyTo later writes a header of those records, then the buffered
 * bytes. "First" gives the header's byte length and "N" the number of records.
 */
using EvoPdf;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace talvira
{
	internal class ObjectWriter : ContentBuffer
	{
		/// <summary>
		/// Keys are buffer positions where objects start; values are the span offsets passed to
		/// WriteObject.
		/// </summary>
		private SortedMap offsets;

		private MemoryStream objectStream;

		private StreamWriter writer;

		private ObjectStreamWriter objectWriter;

		private Document2 document;

		[SpecialName]
		internal int GetEntryCount()
		{
			return this.offsets.Count;
		}

		internal ObjectWriter(Document2 document)
		{
			if (document == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			}
			this.document = document;
			this.objectStream = new MemoryStream(1000);
			this.objectWriter = new ObjectStreamWriter(this.objectStream);
			this.objectWriter.SetRoot(this.document);
			this.offsets = new SortedMap(16);
		}

		public void WriteObject(IStreamState item, TextSpan span)
		{
			long position = this.objectWriter.Position();
			// A second item written at the same position replaces the earlier record.
			this.offsets[position] = span.Offset;
			ViewState viewState = this.document.GetViewState();
			viewState.ReleaseNode();
			item.ApplyTo(this.objectWriter);
			viewState.RestoreNode();
		}

		public int FindObjectIndex(long position)
		{
			// Searches the stored span offsets (the map's values) rather than the buffer positions
			// used as keys.
			return this.offsets.IndexOfValue(position);
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			using (MemoryStream memoryStream = new MemoryStream((int)this.objectStream.Length + 100))
			{
				using (StreamWriter streamWriter = this.writer = new StreamWriter(memoryStream))
				{
					this.WriteOffsetTable();
					// Flushing makes BaseStream.Position equal the header length: with objects at
					// positions 0 and 15 carrying offsets 7 and 8, the header is "7 0 8 15 " and
					// First is 9.
					this.writer.Flush();
					this.SetItem("First", new PdfNumber(this.writer.BaseStream.Position));
					// Object bytes go straight to the base stream, so the header must be flushed
					// before this call or it would land after them.
					this.WriteObjectData();
					this.writer.Flush();
					this.SetData(memoryStream.ToArray());
				}
			}
			this.SetItem("N", new PdfNumber((long)this.offsets.Count));
			this.SetItem("Type", new ViewerPreference("ObjStm"));
			base.ApplyTo(writer);
		}

		private void WriteObjectData()
		{
			this.objectWriter.Flush();
			byte[] array = this.objectStream.ToArray();
			this.writer.BaseStream.Write(array, 0, array.Length);
		}

		private void WriteOffsetTable()
		{
			foreach (long key in this.offsets.Keys)
			{
				this.writer.Write(this.offsets[key]);
				this.writer.Write(" ");
				this.writer.Write(key);
				this.writer.Write(" ");
			}
		}
	}
}
