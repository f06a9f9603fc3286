/*
 * Wraps the Windows Uniscribe library (usp10.dll) to split text into script runs, shape a run into
 * glyphs, order runs visually and free the shaping cache. Itemizing is guarded so it returns a
 * failure code instead of calling native code when not on Windows NT. ScriptShape takes a
 * ScriptAnalysis such as the one inside an itemized ScriptItem, plus a cache pointer that
 * ScriptFreeCache releases.
 */
using System;
using System.Runtime.InteropServices;

namespace talvira
{
	internal class Uniscribe
	{
		internal struct ScriptItem
		{
			/// <summary>
			/// Offset of the run's first character within the itemized text.
			/// </summary>
			public int CharPosition;

			public Uniscribe.ScriptAnalysis Analysis;
		}

		internal struct ScriptControl
		{
			public int Bits;
		}

		internal struct ScriptAnalysis
		{
			public ushort Bits;

			public Uniscribe.ScriptState State;
		}

		internal struct ScriptVisualAttribute
		{
			public ushort Attributes;
		}

		internal struct ScriptState
		{
			public ushort Flags;
		}

		internal static uint ScriptItemize(string text, int length, int maxItems, ref Uniscribe.ScriptControl control, ref Uniscribe.ScriptState state, Uniscribe.ScriptItem[] items, ref int itemCount)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				// Returns the general failure HRESULT E_FAIL rather than loading usp10.dll on a
				// non-NT platform.
				return 0x80004005u;
			}
			return Uniscribe.ScriptItemizeNative(text, length, maxItems, ref control, ref state, items, ref itemCount);
		}

		[DllImport("usp10.dll", EntryPoint = "ScriptItemize", CharSet = CharSet.None, ExactSpelling = false)]
		private static extern uint ScriptItemizeNative([MarshalAs(UnmanagedType.LPWStr)] string text, int length, int maxItems, ref Uniscribe.ScriptControl control, ref Uniscribe.ScriptState state, [In][Out] Uniscribe.ScriptItem[] items, ref int itemCount);

		[DllImport("usp10.dll", EntryPoint = "ScriptShape", CharSet = CharSet.None, ExactSpelling = false)]
		internal static extern uint ScriptShape(IntPtr hdc, ref IntPtr cache, [MarshalAs(UnmanagedType.LPWStr)] string text, int length, int maxGlyphs, ref Uniscribe.ScriptAnalysis analysis, [Out][MarshalAs(UnmanagedType.LPArray)] ushort[] glyphs, [Out][MarshalAs(UnmanagedType.LPArray)] ushort[] logClusters, [Out][MarshalAs(UnmanagedType.LPArray)] Uniscribe.ScriptVisualAttribute[] visualAttributes, ref int glyphCount);

		[DllImport("usp10.dll", EntryPoint = "ScriptFreeCache", CharSet = CharSet.None, ExactSpelling = false)]
		internal static extern uint ScriptFreeCache(ref IntPtr cache);

		[DllImport("usp10.dll", EntryPoint = "ScriptLayout", CharSet = CharSet.None, ExactSpelling = false)]
		internal static extern uint ScriptLayout(int runCount, [In] byte[] levels, [Out] int[] visualToLogical, [Out] int[] logicalToVisual);

		/// <summary>
		/// Keeps only bits start through start+count-1 of value, in their original positions. For
		/// example, value 11 (binary 1011) with start 1 and count 2 gives 2. A count of zero or
		/// less gives 0.
		/// </summary>
		public static int BuildMask(int value, int start, int count)
		{
			int result = 0;
			int num = start;
			int num2 = start + count;
			while (num < num2)
			{
				// Single-bit mask for position num; for example, position 2 gives 4.
				int num4 = (int)Math.Pow(2.0, (double)num);
				int num5 = value & num4;
				result = (result | num5);
				num++;
			}
			return result;
		}
	}
}
