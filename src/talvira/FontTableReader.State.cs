/*
 * Per-instance state of a FontTableReader: lookup tables, buffers and counters, with private
 * getter and setter pairs over them. Some pairs are not symmetric. AlternateLookupCache stores
 * into lookupCache but reads AliasTable(), and AlternatePageTable reads ObjectTable().
 * IsReady(ScheduleSettings) stores the header rather than the ready flag, so check each body
 * before assuming where a value goes. The last three methods forward to other reader methods under
 * another name.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace talvira
{
	internal sealed partial class FontTableReader
	{
		private static object SyncRoot;

		private static string[] KeyNames;

		private static string[] AltSymbolNames;

		private static int[] BitWidths;

		private static Encoding DefaultEncoding;

		private Encoding encoding;

		/// <summary>
		/// The EmbeddedFont this reader belongs to; State() returns it.
		/// </summary>
		private EmbeddedFont source2;

		private IntPtr nativeHandle;

		private Hashtable glyphMap;

		private Hashtable keyTable;

		private Hashtable lookupCache;

		private Hashtable cacheTable;

		private Hashtable objectTable;

		private Hashtable aliasTable;

		private ArrayList entryList;

		private bool isLocked;

		private ScheduleSettings header;

		private int[] indexTable;

		private IntArrayHolder source;

		private int[] offsetTable;

		private byte[] secondaryBuffer;

		private byte[] byteBuffer;

		private int itemCount;

		private int position;

		private char[] charBuffer;

		private Encoding apy
		{
			get { return this.encoding; }
		}

		internal Encoding TextEncoding()
		{
			return this.encoding;
		}

		internal EmbeddedFont State()
		{
			return this.source2;
		}

		internal void NativeHandle(IntPtr value)
		{
			this.nativeHandle = value;
		}

		internal string CurrentName()
		{
			return this.currentName;
		}

		internal void CurrentName(string value)
		{
			this.currentName = value;
		}

		/// <summary>
		/// Created on first use, so the table is never null after this call.
		/// </summary>
		private Hashtable NameTable()
		{
			if (this.glyphMap == null)
			{
				this.glyphMap = new Hashtable();
			}
			return this.glyphMap;
		}

		private Hashtable KeyTable()
		{
			return this.keyTable;
		}

		private void KeyTable(Hashtable value)
		{
			this.SetKeyTable(value);
		}

		private ArrayList EntryList()
		{
			return this.entryList;
		}

		private void EntryList(ArrayList value)
		{
			this.entryList = value;
		}

		private bool IsLocked()
		{
			return this.isLocked;
		}

		private void IsLocked(bool value)
		{
			this.isLocked = value;
		}

		internal bool IsReady()
		{
			return this.isReady;
		}

		private void IsReady(bool value)
		{
			this.isReady = value;
		}

		private void IsReady(ScheduleSettings value)
		{
			this.header = value;
		}

		/// <summary>
		/// True when the stored header's Bias is 0.
		/// </summary>
		private bool HasNoPending()
		{
			return this.header.Bias == 0;
		}

		private int[] IndexTable()
		{
			return this.indexTable;
		}

		private void IndexTable(int[] value)
		{
			this.indexTable = value;
		}

		private IntArrayHolder Source()
		{
			return this.source;
		}

		private void Source(IntArrayHolder value)
		{
			this.source = value;
		}

		private int[] OffsetTable()
		{
			return this.offsetTable;
		}

		private void OffsetTable(int[] value)
		{
			this.offsetTable = value;
		}

		private byte[] SecondaryBuffer()
		{
			return this.secondaryBuffer;
		}

		private void SecondaryBuffer(byte[] value)
		{
			this.secondaryBuffer = value;
		}

		private byte[] ByteBuffer()
		{
			return this.byteBuffer;
		}

		private void ByteBuffer(byte[] value)
		{
			this.byteBuffer = value;
		}

		private int ItemCount()
		{
			return this.itemCount;
		}

		private void ItemCount(int value)
		{
			this.itemCount = value;
		}

		private int Position()
		{
			return this.position;
		}

		private void Position(int value)
		{
			this.position = value;
		}

		private char[] CharBuffer()
		{
			return this.charBuffer;
		}

		private void CharBuffer(char[] value)
		{
			this.charBuffer = value;
		}

		private Hashtable LookupCache()
		{
			return this.lookupCache;
		}

		/// <summary>
		/// Writes lookupCache, the same field that AlternateLookupCache(Hashtable) sets and
		/// LookupCache() returns.
		/// </summary>
		private void SetGlyphMap(Hashtable value)
		{
			this.lookupCache = value;
		}

		private void AlternateLookupCache(Hashtable value)
		{
			this.lookupCache = value;
		}

		private Hashtable AlternateLookupCache()
		{
			return this.AliasTable();
		}

		private void AlternatePageTable(Hashtable value)
		{
			this.SetPageTable(value);
		}

		private Hashtable AlternatePageTable()
		{
			return this.ObjectTable();
		}

		/// <summary>
		/// EnabledEntries and AlternatePageTable both return ObjectTable(); DisabledEntries and
		/// AlternateLookupCache() both return AliasTable().
		/// </summary>
		private Hashtable EnabledEntries()
		{
			return this.ObjectTable();
		}

		private Hashtable DisabledEntries()
		{
			return this.AliasTable();
		}

		private void ParseContent(BinaryReader reader, int glyph)
		{
			this.AddCompositeComponents(reader, glyph);
		}

		private Panel ReadGlyphMetrics(BinaryReader reader)
		{
			return this.ReadFont(reader);
		}

		internal string MapText(string text)
		{
			return this.EscapeName(text);
		}
	}
}
