/*
 * Turns a string into PDF-ready text for a font, in one of two ways. When the glyph font is an
 * EmbeddedFont with a source font, FormatText runs Uniscribe itemization, bidi layout and shaping
 * under a static lock, then turns the glyph ids into a string through BuildString. If shaping
 * fails or yields no glyphs, or the font has no source font, the characters are reordered in
 * visual order by the GetStringTypeExW-based reorderers and then encoded for the font. WrapLines
 * picks the path from the font and the options. It returns one string, or one per
 * whitespace-separated word when options.Height() is nonzero.
 */
using System;
using System.Collections;
using System.Drawing;
using EvoPdf;

namespace talvira
{
	internal class TextShaper
	{
		/// <summary>
		/// Compared against the per-character values that GetStringTypeExW fills in for
		/// NativeLocale.CType2; every other value is treated as neutral by the reorderers.
		/// </summary>
		private const ushort LeftToRightType = 1;
		private const ushort RightToLeftType = 2;
		private const ushort EuropeanNumberType = 3;
		private const ushort EuropeanSeparatorType = 4;
		private const ushort EuropeanTerminatorType = 5;
		private const ushort ArabicNumberType = 6;
		private const ushort WhitespaceType = 10;

		/// <summary>
		/// Uniscribe HRESULTs. OutOfMemory leads to a retry with a bigger buffer, up to MaxAttempts
		/// times; ScriptNotInFont leads Shape to retry with altered analysis bits.
		/// </summary>
		private const uint OutOfMemory = 0x8007000E;
		private const uint ScriptNotInFont = 0x80040200;
		private const int MaxAttempts = 10;

		/// <summary>
		/// Guards the whole itemize, layout and shape sequence in TryShapeText, so only one thread
		/// at a time runs it.
		/// </summary>
		private static object syncRoot = new object();

		public static string[] WrapLines(string text, FontInfo font, IPdfWriterOptions options, bool preserveOrder)
		{
			// Null or empty input is returned as a one-element array holding that same value.
			if (text == null || text.Length == 0)
			{
				return new string[] { text };
			}
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			}
			// The font must be a SynchronizedFont, or this line throws. embeddedFont is null when
			// the glyph font is not an EmbeddedFont, for example a CjkFont.
			EmbeddedFont embeddedFont = (font as SynchronizedFont).GetGlyphFont() as EmbeddedFont;
			bool hasSourceFont = embeddedFont != null && embeddedFont.SourceFont() != null;
			bool rightToLeft = options != null && options.Ready();
			string formatted;
			if (hasSourceFont)
			{
				// A nonzero height switches to per-word output. Split(null) splits on whitespace,
				// so runs of spaces give empty words. An empty word fails itemization and goes
				// through the fallback in FormatText.
				if (options != null && options.Height() != 0f)
				{
					string[] words = text.Split((char[])null);
					if (rightToLeft)
					{
						// In right-to-left mode the word order is reversed before shaping, while
						// consecutive Latin-led words keep their order; see ReverseRuns.
						words = ReverseRuns(words);
					}
					for (int i = 0; i < words.Length; i++)
					{
						words[i] = FormatText(words[i], embeddedFont, rightToLeft);
					}
					return words;
				}
				formatted = FormatText(text, embeddedFont, rightToLeft);
			}
			else
			{
				// preserveOrder only skips reordering on this unshaped path. The shaping path
				// above always applies bidi ordering.
				formatted = preserveOrder ? text : Reorder(text, rightToLeft);
				if (embeddedFont != null && embeddedFont.SourceFont() == null)
				{
					if (options != null && options.Height() != 0f)
					{
						string[] parts = formatted.Split((char[])null);
						for (int i = 0; i < parts.Length; i++)
						{
							parts[i] = EncodeForFont(embeddedFont, parts[i]);
						}
						return parts;
					}
					formatted = EncodeForFont(embeddedFont, formatted);
				}
				// Text with no embedded font is converted with ToWinAnsi, except for CJK glyph
				// fonts, which keep the reordered string.
				if (embeddedFont == null && !(((SynchronizedFont)font).GetGlyphFont() is CjkFont))
				{
					formatted = FontBase.ToWinAnsi(formatted);
				}
			}
			if (formatted == null)
			{
				return null;
			}
			return new string[] { formatted };
		}

		/// <summary>
		/// Reverses the word order but keeps each maximal run of words that StartsWithLatin accepts
		/// in its original order. Example: ["a","b","X","c"], with X non-Latin, fills result from
		/// the end. The run a,b goes to slots 2 and 3, X to slot 1 and c to slot 0, giving
		/// ["c","X","a","b"].
		/// </summary>
		internal static string[] ReverseRuns(string[] words)
		{
			int count = words.Length;
			string[] result = new string[count];
			bool inRun = false;
			int runLength = 0;
			int index = 0;
			int target = count - 1;
			string word;
			while (index < count)
			{
				if (!inRun)
				{
					word = words[index];
					if (StartsWithLatin(word))
					{
						runLength = 0;
						inRun = true;
					}
					else
					{
						result[target] = word;
						index++;
						target--;
					}
				}
				else
				{
					// runLength counts the run's words; the loop continues while the next word is
					// also Latin.
					runLength++;
					index++;
					if (index < count)
					{
						word = words[index];
						if (StartsWithLatin(word))
						{
							continue;
						}
					}
					// The run ends at index-1, so it starts at index-runLength and is copied to
					// end at target.
					CopyRun(words, index - runLength, runLength, result, target);
					target -= runLength;
					inRun = false;
				}
			}
			return result;
		}

		private static bool StartsWithLatin(string word)
		{
			// An empty word gives '\0' and therefore counts as Latin. Any first code unit below
			// 255 counts, so 0xFF itself does not.
			char first = word.Length > 0 ? word[0] : '\0';
			return first < 255;
		}

		private static void CopyRun(string[] source, int start, int length, string[] destination, int lastIndex)
		{
			// Writes the run so that its last element lands at lastIndex, keeping the source
			// order.
			int target = lastIndex - length + 1;
			for (int i = 0; i < length; i++)
			{
				destination[target] = source[i + start];
				target++;
			}
		}

		public static string FormatText(string text, EmbeddedFont font, bool rightToLeft)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 8));
			}
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 8));
			}
			ushort[] glyphs;
			// Shaping counts only if it succeeds and produces at least one glyph; otherwise the
			// text is reordered and mapped through the font file.
			if (TryShapeText(text, font, rightToLeft, out glyphs) && glyphs != null && glyphs.Length != 0)
			{
				return BuildString(font, glyphs);
			}
			string result = Reorder(text, rightToLeft);
			result = EncodeForFont(font, result);
			return result;
		}

		private static string Reorder(string text, bool rightToLeft)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 5));
			}
			if (rightToLeft)
			{
				return ReorderForRightToLeft(text);
			}
			return ReorderForLeftToRight(text);
		}

		internal static bool TryShapeText(string text, EmbeddedFont font, bool rightToLeft, out ushort[] glyphs)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 15));
			}
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 15));
			}
			glyphs = null;
			// The three steps depend on each other. Itemize gives the script items, Layout orders
			// them visually from their levels, and Shape walks them in that visual order.
			lock (syncRoot)
			{
				Uniscribe.ScriptItem[] items;
				int itemCount;
				if (!Itemize(text, rightToLeft, out items, out itemCount))
				{
					return false;
				}
				int[] visualToLogical;
				int[] logicalToVisual;
				if (!Layout(GetBidiLevels(items, itemCount), itemCount, out visualToLogical, out logicalToVisual))
				{
					return false;
				}
				return Shape(text, items, font.SourceFont(), itemCount, visualToLogical, out glyphs);
			}
		}

		private static bool Itemize(string text, bool rightToLeft, out Uniscribe.ScriptItem[] items, out int itemCount)
		{
			if (text == null || text.Length == 0)
			{
				items = null;
				itemCount = 0;
				return false;
			}
			// Example: a 5-character text starts with 6 slots, raised to the minimum of 16. Each
			// OutOfMemory result doubles this to 32, 64 and so on, for at most MaxAttempts retries
			// before giving up.
			int attempts = 0;
			int maxItems = text.Length + 1;
			itemCount = 0;
			while (true)
			{
				Uniscribe.ScriptControl control = default(Uniscribe.ScriptControl);
				Uniscribe.ScriptState state = default(Uniscribe.ScriptState);
				maxItems = Math.Max(16, maxItems);
				items = new Uniscribe.ScriptItem[maxItems];
				if (rightToLeft)
				{
					// Sets the low bit of the initial state flags when the paragraph is
					// right-to-left.
					state.Flags |= 1;
				}
				uint hr = Uniscribe.ScriptItemize(text, text.Length, maxItems, ref control, ref state, items, ref itemCount);
				if (hr == 0u)
				{
					return true;
				}
				if (hr != OutOfMemory || attempts >= MaxAttempts)
				{
					items = null;
					itemCount = 0;
					return false;
				}
				attempts++;
				maxItems *= 2;
			}
		}

		private static bool Shape(string text, Uniscribe.ScriptItem[] items, Font font, int itemCount, int[] visualToLogical, out ushort[] glyphs)
		{
			glyphs = null;
			// items needs itemCount+1 entries because each run's end is read from the next item's
			// CharPosition. ScriptItemize writes that extra terminating item.
			if (text == null || text.Length == 0 || items == null || items.Length < itemCount + 1 || font == null || visualToLogical == null || visualToLogical.Length != itemCount)
			{
				return false;
			}
			// The 1×1 bitmap exists only to supply a device context; the font's HFONT is selected
			// into it for ScriptShape.
			using (Bitmap bitmap = new Bitmap(1, 1))
			{
				IntPtr hfont = font.ToHfont();
				Graphics graphics = Graphics.FromImage(bitmap);
				IntPtr hdc = graphics.GetHdc();
				IntPtr previousFont = GdiNative.SelectObject(hdc, hfont);
				IntPtr scriptCache = IntPtr.Zero;
				ArrayList result = new ArrayList();
				try
				{
					for (int i = 0; i < itemCount; i++)
					{
						// Runs are taken in visual order through visualToLogical, so the collected
						// glyph stream is already in display order.
						int item = visualToLogical[i];
						int start = items[item].CharPosition;
						string run = text.Substring(start, items[item + 1].CharPosition - start);
						int attempts = 0;
						int bufferSize = 0;
						int glyphCount;
						ushort[] runGlyphs;
						uint hr;
						do
						{
							// The buffer grows by 1.5 times the run length on each attempt.
							// Example: a 4-character run tries 6, then 12, then 18 slots.
							bufferSize += run.Length * 3 / 2;
							runGlyphs = new ushort[bufferSize];
							ushort[] clusters = new ushort[bufferSize];
							Uniscribe.ScriptVisualAttribute[] attributes = new Uniscribe.ScriptVisualAttribute[bufferSize];
							glyphCount = 0;
							hr = Uniscribe.ScriptShape(hdc, ref scriptCache, run, run.Length, bufferSize, ref items[item].Analysis, runGlyphs, clusters, attributes, ref glyphCount);
							if (hr == ScriptNotInFont)
							{
								// Clears the low ten bits of the item's analysis and shapes the
								// run again.
								items[item].Analysis.Bits &= 0xFC00;
							}
							else if (hr != 0u && (hr != OutOfMemory || attempts >= MaxAttempts))
							{
								glyphs = null;
								return false;
							}
							attempts++;
						}
						while (hr != 0u);
						AppendGlyphs(result, runGlyphs, glyphCount);
					}
				}
				finally
				{
					// Teardown runs even on early return: it frees the script cache, restores the
					// previous font, releases the HDC and disposes the Graphics. The HFONT made by
					// ToHfont is deleted here, since GDI objects from ToHfont belong to the
					// caller.
					Uniscribe.ScriptFreeCache(ref scriptCache);
					GdiNative.SelectObject(hdc, previousFont);
					graphics.ReleaseHdc(hdc);
					graphics.Dispose();
					GdiNative.DeleteObject(hfont);
				}
				glyphs = (ushort[])result.ToArray(typeof(ushort));
			}
			return true;
		}

		private static bool Layout(byte[] levels, int count, out int[] visualToLogical, out int[] logicalToVisual)
		{
			visualToLogical = null;
			logicalToVisual = null;
			// ScriptLayout needs exactly one embedding level per item. Zero items or a level array
			// of another length fail before any native call.
			if (levels == null || levels.Length != count || count <= 0)
			{
				return false;
			}
			visualToLogical = new int[count];
			logicalToVisual = new int[count];
			if (Uniscribe.ScriptLayout(count, levels, visualToLogical, logicalToVisual) == 0u)
			{
				return true;
			}
			visualToLogical = null;
			logicalToVisual = null;
			return false;
		}

		private static void AppendGlyphs(ArrayList target, ushort[] glyphs, int count)
		{
			// If the buffer holds fewer than count glyphs, nothing is added.
			if (target == null || glyphs == null || glyphs.Length < count)
			{
				return;
			}
			for (int i = 0; i < count; i++)
			{
				ushort glyph = glyphs[i];
				target.Add(glyph);
			}
		}

		private static byte[] GetBidiLevels(Uniscribe.ScriptItem[] items, int count)
		{
			if (items == null || items.Length < count)
			{
				return null;
			}
			byte[] levels = new byte[count];
			for (int i = 0; i < count; i++)
			{
				// Each item's level is the value Uniscribe.BuildMask extracts from its analysis
				// state flags. These levels are what ScriptLayout orders by.
				int level = Uniscribe.BuildMask(items[i].Analysis.State.Flags, 0, 5);
				levels[i] = (byte)level;
			}
			return levels;
		}

		public static string BuildString(EmbeddedFont font, ushort[] glyphs)
		{
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			if (glyphs == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			// The font is told which glyph ids are used before they are emitted. Each glyph id
			// becomes one char code in the encoded string.
			font.RegisterGlyphs(glyphs);
			char[] chars = new char[glyphs.Length];
			for (int i = 0; i < glyphs.Length; i++)
			{
				chars[i] = (char)glyphs[i];
			}
			return ConversionHelper.BytesToString(ConversionHelper.EncodeUnicode(new string(chars), false));
		}

		private static string EncodeForFont(EmbeddedFont font, string text)
		{
			if (font == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 11));
			}
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 11));
			}
			string result = text;
			font.GetInteger(result);
			// The text is stripped of whitespace before MapText, so spaces do not reach the font
			// mapping.
			result = ContentStreamWriter.StripWhitespace(result);
			result = font.FontFile().MapText(result);
			result = ConversionHelper.BytesToString(ConversionHelper.EncodeUnicode(result, false));
			return result;
		}

		private static string ReorderForRightToLeft(string text)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 1));
			}
			// chars starts as a copy of the text. Output is written from the last slot leftward,
			// and every slot is overwritten once the loop runs.
			char[] chars = text.ToCharArray();
			bool rightToLeft = true;
			bool nextIsRightToLeft = true;
			ushort[] types = new ushort[text.Length];
			Kernel32Native.GetStringTypeExW(2048u, NativeLocale.CType2, text, text.Length, types);
			// position is the slot where the next right-to-left character lands. pending counts
			// the left-to-right or number characters held to its left in logical order. Example:
			// "XYab", with X and Y right-to-left, gives "abYX".
			int position = types.Length - 1;
			int pending = 0;
			// Text with no right-to-left or Arabic-number character is returned unchanged.
			if (!ContainsRightToLeft(types))
			{
				return new string(chars);
			}
			for (int i = 0; i < types.Length; i++)
			{
				char ch = text[i];
				ushort type = types[i];
				if (IsLeftToRight(type))
				{
					InsertPending(chars, ch, true, ref position, ref pending);
					rightToLeft = false;
				}
				else if (IsRightToLeftOrArabicNumber(type))
				{
					FlushAndPlace(chars, ch, true, ref position, ref pending);
					rightToLeft = true;
				}
				else if (IsEuropeanNumberOrSeparator(type) || (IsEuropeanTerminator(type) && PreviousIsEuropeanNumber(types, i) && rightToLeft))
				{
					InsertPending(chars, ch, true, ref position, ref pending);
				}
				else if (IsParenthesis(ch))
				{
					PlaceMirrored(chars, ch, ref position, ref pending);
				}
				else
				{
					// A neutral character looks ahead for the next strong type. If none is found,
					// nextIsRightToLeft keeps its previous value, which starts as true.
					for (int j = i; j < types.Length; j++)
					{
						ushort next = types[j];
						if (IsLeftToRight(next) || (!rightToLeft && IsEuropeanNumber(next)))
						{
							nextIsRightToLeft = false;
							break;
						}
						if (IsRightToLeftOrArabicNumber(next) || (rightToLeft && IsEuropeanNumber(next)))
						{
							nextIsRightToLeft = true;
							break;
						}
					}
					if (rightToLeft || nextIsRightToLeft)
					{
						FlushAndPlace(chars, ch, true, ref position, ref pending);
					}
					else
					{
						InsertPending(chars, ch, true, ref position, ref pending);
					}
				}
			}
			return new string(chars);
		}

		private static string ReorderForLeftToRight(string text)
		{
			if (text == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 5));
			}
			// This mirrors the right-to-left version. Output fills from slot 0 forward, and
			// right-to-left characters form the pending run, which InsertPending reverses.
			// Example: "abXY" gives "abYX".
			char[] chars = text.ToCharArray();
			bool leftToRight = true;
			bool nextIsLeftToRight = true;
			ushort[] types = new ushort[text.Length];
			Kernel32Native.GetStringTypeExW(2048u, NativeLocale.CType2, text, text.Length, types);
			int position = 0;
			int pending = 0;
			if (!ContainsRightToLeft(types))
			{
				return new string(chars);
			}
			for (int i = 0; i < types.Length; i++)
			{
				char ch = text[i];
				ushort type = types[i];
				if (IsRightToLeftOrArabicNumber(type))
				{
					InsertPending(chars, ch, false, ref position, ref pending);
					leftToRight = false;
				}
				else if (IsLeftToRight(type))
				{
					FlushAndPlace(chars, ch, false, ref position, ref pending);
					leftToRight = true;
				}
				else if (IsEuropeanNumberOrSeparator(type) || (IsEuropeanTerminator(type) && NextIsEuropeanNumber(types, i)))
				{
					if (leftToRight)
					{
						FlushAndPlace(chars, ch, false, ref position, ref pending);
						leftToRight = true;
					}
					else
					{
						// Inside a right-to-left run the digit is inserted at the run's left end.
						// Then position steps past it and pending drops, so the next digit follows
						// it. Example: "XY12" after left-to-right text gives "12YX".
						InsertPending(chars, ch, false, ref position, ref pending);
						position++;
						pending--;
						leftToRight = false;
					}
				}
				else if (IsWhitespace(type) && PreviousIsEuropeanNumber(types, i) && !leftToRight)
				{
					// Whitespace after a number inside a right-to-left run moves position back
					// over the digits just placed, so they rejoin the pending run. The space is
					// then inserted ahead of them.
					int end = pending + position;
					while (IsEuropeanNumber(types[end - 1]))
					{
						pending++;
						position--;
						end--;
					}
					InsertPending(chars, ch, false, ref position, ref pending);
					leftToRight = false;
				}
				else
				{
					for (int j = i; j < types.Length; j++)
					{
						ushort next = types[j];
						if (IsRightToLeft(next) || (!leftToRight && IsEuropeanNumber(next)))
						{
							nextIsLeftToRight = false;
							break;
						}
						if (IsLeftToRight(next) || (leftToRight && IsEuropeanNumber(next)))
						{
							nextIsLeftToRight = true;
							break;
						}
					}
					if (leftToRight || nextIsLeftToRight)
					{
						FlushAndPlace(chars, ch, false, ref position, ref pending);
					}
					else
					{
						InsertPending(chars, ch, false, ref position, ref pending);
					}
				}
			}
			return new string(chars);
		}

		private static bool NextIsEuropeanNumber(ushort[] types, int index)
		{
			if (types == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			}
			// The last index has no successor and returns false.
			if (index < 0 || index >= types.Length - 1)
			{
				return false;
			}
			return types[index + 1] == EuropeanNumberType;
		}

		private static bool PreviousIsEuropeanNumber(ushort[] types, int index)
		{
			if (types == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 11));
			}
			// Index 0 has no predecessor and returns false.
			if (index - 1 < 0 || index >= types.Length)
			{
				return false;
			}
			return types[index - 1] == EuropeanNumberType;
		}

		private static void FlushAndPlace(char[] chars, char ch, bool backwards, ref int position, ref int pending)
		{
			if (chars == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 15));
			}
			// Skips past the pending run, places ch beyond it and advances position, which ends
			// the run.
			position = backwards ? position - pending : position + pending;
			pending = 0;
			chars[position] = ch;
			position = backwards ? position - 1 : position + 1;
		}

		private static bool ContainsRightToLeft(ushort[] types)
		{
			if (types == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 1));
			}
			for (int i = 0; i < types.Length; i++)
			{
				if (types[i] == RightToLeftType || types[i] == ArabicNumberType)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Shifts the pending run one slot toward the writing direction and puts ch at position.
		/// Backwards, the run keeps logical order: "ab" becomes "ab". Forwards, each new character
		/// goes first, so "XY" becomes "YX".
		/// </summary>
		private static void InsertPending(char[] chars, char ch, bool backwards, ref int position, ref int pending)
		{
			if (chars == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 10));
			}
			if (backwards)
			{
				for (int k = pending; k > 0; k--)
				{
					chars[position - k] = chars[position - k + 1];
				}
			}
			else
			{
				for (int k = pending; k > 0; k--)
				{
					chars[position + k] = chars[position + k - 1];
				}
			}
			chars[position] = ch;
			pending = pending + 1;
		}

		/// <summary>
		/// Always writes leftward and is called only by the right-to-left reorderer. It ends the
		/// pending run like FlushAndPlace, but stores the opposite parenthesis.
		/// </summary>
		private static void PlaceMirrored(char[] chars, char ch, ref int position, ref int pending)
		{
			if (chars == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 12));
			}
			position = position - pending;
			pending = 0;
			chars[position] = ch == '(' ? ')' : '(';
			position = position - 1;
		}

		private static bool IsLeftToRight(ushort type)
		{
			return type == LeftToRightType;
		}

		private static bool IsRightToLeftOrArabicNumber(ushort type)
		{
			return type == RightToLeftType || type == ArabicNumberType;
		}

		private static bool IsRightToLeft(ushort type)
		{
			return type == RightToLeftType;
		}

		private static bool IsEuropeanNumberOrSeparator(ushort type)
		{
			return type == EuropeanNumberType || type == EuropeanSeparatorType;
		}

		private static bool IsEuropeanNumber(ushort type)
		{
			return type == EuropeanNumberType;
		}

		private static bool IsEuropeanTerminator(ushort type)
		{
			return type == EuropeanTerminatorType;
		}

		private static bool IsWhitespace(ushort type)
		{
			return type == WhitespaceType;
		}

		private static bool IsParenthesis(char ch)
		{
			return ch == '(' || ch == ')';
		}
	}
}
