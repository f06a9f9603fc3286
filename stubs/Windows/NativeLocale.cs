// Stand-in for the winnls.h constants the text code passes to kernel32 GetStringTypeExW.
namespace talvira
{
	internal static class NativeLocale
	{
		internal const uint CType2 = 2u;
	}
}
