/*
 * Reads a TrueType-style font from a named file or a caller's reader and returns either the raw
 * file bytes or bytes built for a chosen character set. WriteDocument opens the file and delegates
 * to WriteDocumentFromReader. That method rewinds seekable streams, normalizes the characters into
 * a key table, then runs the directory, location, glyph, code-table and output steps in a fixed
 * order before returning the payload. The directory step's result sets the ready flag, which
 * decides how GetCharIndex looks characters up.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace talvira
{
	internal sealed partial class FontTableReader
	{
		public FontTableReader(Encoding textEncoding, EmbeddedFont font)
		{
			if (textEncoding == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("¯shÿ-ÆÌÁCïHÐIã", 18));
			}
			if (font == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("¯shÿ-ÆÌÁCïHÐIã", 18));
			}
			this.encoding = textEncoding;
			this.source2 = font;
			this.NativeHandle(System.IntPtr.Zero);
			// The current name is replaced only by a non-empty font file name; otherwise it keeps
			// its empty default.
			if (font.FileName() != null && font.FileName() != string.Empty)
			{
				this.CurrentName(font.FileName());
			}
		}

		public byte[] WriteDocument(string fileName, Hashtable characters, bool isLocked, ArrayList glyphEntries, bool copyWhole)
		{
			if (fileName == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("¥vvs7Ú×ÉJùF¥eîÉÒ", 5));
			}
			if (characters == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("±lo|?ÔóÅTíBÃyýÎ", 5));
			}
			// WriteDocumentFromReader sets the key table, lock flag and entry list again, so these
			// values are set twice on this path.
			this.CurrentName(fileName);
			this.KeyTable(this.Normalize(characters));
			this.IsLocked(isLocked);
			// The entry list is a snapshot of the normalized table's keys, so it must be taken
			// after KeyTable is set.
			this.EntryList(new ArrayList(this.KeyTable().Keys));
			byte[] result = null;
			using (Stream stream = FontTableReader.OpenFileStream(fileName))
			{
				using (BinaryReader reader = new BinaryReader(stream, this.TextEncoding()))
				{
					result = this.WriteDocumentFromReader(reader, characters, isLocked, glyphEntries, copyWhole);
				}
			}
			return result;
		}

		public byte[] WriteDocumentFromReader(BinaryReader reader, Hashtable characters, bool isLocked, ArrayList glyphEntries, bool copyWhole)
		{
			if (reader == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("±lo|?ÔóÅTíBÃyýÎ", 11));
			}
			// A whole copy returns the stream's bytes unchanged and skips both the character check
			// and every table step, so characters may be null here.
			if (copyWhole)
			{
				byte[] array = null;
				if (reader.BaseStream.CanSeek)
				{
					reader.BaseStream.Position = 0L;
				}
				array = new byte[reader.BaseStream.Length];
				reader.BaseStream.Read(array, 0, (int)reader.BaseStream.Length);
				return array;
			}
			if (characters == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("±lo|?ÔóÅTíBÃyýÎ", 11));
			}
			this.KeyTable(this.Normalize(characters));
			this.IsLocked(isLocked);
			this.EntryList(new ArrayList(this.KeyTable().Keys));
			if (reader.BaseStream.CanSeek)
			{
				reader.BaseStream.Position = 0L;
			}
			// Each step reads from the same reader in turn, so this order must be kept.
			this.ReadTable(reader);
			this.IsReady(this.ReadTableDirectory(reader));
			this.Source(this.ReadLocationTable(reader));
			this.FillTables(reader, glyphEntries);
			this.BuildCodeTable(reader);
			this.PrepareOutput(reader);
			return this.ReadPayload(reader);
		}

		public Hashtable Normalize(Hashtable characters)
		{
			return this.NormalizeTable(characters, false);
		}

		public Hashtable NormalizeTable(Hashtable characters, bool replaceSpecial)
		{
			if (characters == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("¨cf9ÆÅËBõH³zæÚÖßdæQ", 13));
			}
			Hashtable hashtable = new Hashtable();
			foreach (object current in characters.Keys)
			{
				// Each key must be a boxed char; any other key type makes this cast throw
				// InvalidCastException.
				int num = (char)current;
				SortKey obj = this.GetEntry(num);
				// Characters without an entry are dropped. When two characters share a Level, the
				// one enumerated later overwrites the earlier one.
				if (obj != null)
				{
					if (replaceSpecial)
					{
						// The entry is looked up with the original code, and only the stored value
						// is replaced. For example, a soft hyphen (173) is stored as 45 and a
						// no-break space (160) as 32.
						if (num == 173)
						{
							num = 45;
						}
						else if (num == 160)
						{
							num = 32;
						}
					}
					hashtable[obj.Level()] = num;
				}
			}
			return hashtable;
		}

		public int GetCharIndex(char character)
		{
			SortKey entry;
			// When ready, the character goes through CharBuffer first. Codes at or beyond its
			// length give 0; with a 256-long buffer, 'Ā' (256) returns 0.
			if (this.IsReady())
			{
				if (character < this.CharBuffer().Length)
				{
					entry = this.GetEntry((int)this.CharBuffer()[(int)character]);
				}
				else
				{
					entry = null;
				}
			}
			else
			{
				entry = this.GetEntry((int)character);
			}
			if (entry != null)
			{
				return entry.Weight();
			}
			return 0;
		}

		public Panel ReadResult(BinaryReader reader)
		{
			if (reader == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("¯shÿ-Èû¹_ÀéýFøzýß", 7));
			}
			if (reader.BaseStream.CanSeek)
			{
				reader.BaseStream.Position = 0L;
			}
			return this.ReadGlyphMetrics(reader);
		}

		private string currentName = string.Empty;

		private bool isReady = true;

		private void SetKeyTable(Hashtable value)
		{
			this.keyTable = value;
		}

		/// <summary>
		/// This table and the two below are created on first access, so they never return null.
		/// </summary>
		private Hashtable PageTable()
		{
			if (this.cacheTable == null)
			{
				this.cacheTable = new Hashtable();
			}
			return this.cacheTable;
		}

		private void SetPageTable(Hashtable value)
		{
			this.cacheTable = value;
		}

		private Hashtable ObjectTable()
		{
			if (this.objectTable == null)
			{
				this.objectTable = new Hashtable();
			}
			return this.objectTable;
		}

		private Hashtable AliasTable()
		{
			if (this.aliasTable == null)
			{
				this.aliasTable = new Hashtable();
			}
			return this.aliasTable;
		}

		static FontTableReader()
		{
			SyncRoot = new object();
			// Both tag lists are in ascending order. The second list has the same tags as the
			// first, plus "cmap".
			KeyNames = new string[]
			{
				"cvt ",
				"fpgm",
				"glyf",
				"head",
				"hhea",
				"hmtx",
				"loca",
				"maxp",
				"prep"
			};
			AltSymbolNames = new string[]
			{
				"cmap",
				"cvt ",
				"fpgm",
				"glyf",
				"head",
				"hhea",
				"hmtx",
				"loca",
				"maxp",
				"prep"
			};
			// For i from 1 to 20, entry i is the floor of log2(i), and entry 0 is 0. For example,
			// 10 maps to 3 and 16 maps to 4.
			BitWidths = new int[]
			{
				0,
				0,
				1,
				1,
				2,
				2,
				2,
				2,
				3,
				3,
				3,
				3,
				3,
				3,
				3,
				3,
				4,
				4,
				4,
				4,
				4
			};
			DefaultEncoding = Encoding.GetEncoding("windows-1252");
		}
	}
}
