// Stand-in for kernel32 GetStringTypeExW with CT_CTYPE2: the bidirectional class of each character (C2_LEFTTORIGHT 1,
// C2_RIGHTTOLEFT 2, C2_EUROPENUMBER 3, C2_EUROPESEPARATOR 4, C2_EUROPETERMINATOR 5, C2_ARABICNUMBER 6,
// C2_COMMONSEPARATOR 7, C2_BLOCKSEPARATOR 8, C2_SEGMENTSEPARATOR 9, C2_WHITESPACE 10, C2_OTHERNEUTRAL 11),
// from the Unicode blocks and character categories.
using System.Globalization;

namespace talvira
{
	internal static partial class Kernel32Native
	{
		internal static bool GetStringTypeExW(uint locale, uint infoType, string text, int count, ushort[] types)
		{
			if (infoType != NativeLocale.CType2 || text == null || types == null)
			{
				return false;
			}
			// A count of -1 writes nothing and still returns true, while kernel32 reads -1 as a
			// null-terminated string. The classes come from block ranges and categories, not full
			// Unicode bidi data.
			for (int i = 0; i < count && i < text.Length && i < types.Length; i++)
			{
				types[i] = Kernel32Native.BidiType(text[i]);
			}
			return true;
		}

		private static ushort BidiType(char ch)
		{
			if ((ch >= '\u0660' && ch <= '\u0669') || (ch >= '\u06F0' && ch <= '\u06F9'))
			{
				return 6;
			}
			if ((ch >= '\u0590' && ch <= '\u08FF') || (ch >= '\uFB1D' && ch <= '\uFDFF') || (ch >= '\uFE70' && ch <= '\uFEFF'))
			{
				return 2;
			}
			if (ch >= '0' && ch <= '9')
			{
				return 3;
			}
			switch (ch)
			{
			case '+':
			case '-':
				return 4;
			case '#':
			case '$':
			case '%':
			case '\u00B0':
			case '\u00B1':
			case '\u2030':
				return 5;
			case ',':
			case '.':
			case ':':
			case '/':
			case '\u00A0':
				return 7;
			case '\n':
			case '\r':
			case '\u001C':
			case '\u001D':
			case '\u001E':
			case '\u0085':
			case '\u2029':
				return 8;
			case '\t':
			case '\u000B':
			case '\u001F':
				return 9;
			case ' ':
			case '\f':
			case '\u2028':
				return 10;
			}
			switch (char.GetUnicodeCategory(ch))
			{
			case UnicodeCategory.CurrencySymbol:
				return 5;
			case UnicodeCategory.DecimalDigitNumber:
				return 3;
			case UnicodeCategory.SpaceSeparator:
				return 10;
			case UnicodeCategory.Control:
				return 0;
			case UnicodeCategory.ConnectorPunctuation:
			case UnicodeCategory.DashPunctuation:
			case UnicodeCategory.OpenPunctuation:
			case UnicodeCategory.ClosePunctuation:
			case UnicodeCategory.InitialQuotePunctuation:
			case UnicodeCategory.FinalQuotePunctuation:
			case UnicodeCategory.OtherPunctuation:
			case UnicodeCategory.MathSymbol:
			case UnicodeCategory.ModifierSymbol:
			case UnicodeCategory.OtherSymbol:
				return 11;
			}
			return 1;
		}
	}
}
