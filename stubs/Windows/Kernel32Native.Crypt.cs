// Stand-in for the kernel32 functions that certificate loading calls: GetLastError (the last error code that the
// managed stand-ins report through SetLastError, per thread) and FileTimeToSystemTime.
using System;
using System.Runtime.InteropServices;

namespace talvira
{
	internal static partial class Kernel32Native
	{
		[ThreadStatic]
		private static uint lastError;

		internal static uint GetLastError()
		{
			return Kernel32Native.lastError;
		}

		internal static void SetLastError(uint errorCode)
		{
			Kernel32Native.lastError = errorCode;
		}

		internal static bool FileTimeToSystemTime(IntPtr lpFileTime, ref di lpSystemTime)
		{
			long fileTime = Marshal.ReadInt64(lpFileTime);
			if (fileTime < 0)
			{
				Kernel32Native.SetLastError(87);
				return false;
			}
			DateTime time = DateTime.FromFileTimeUtc(fileTime);
			lpSystemTime.ᜀ = (ushort)time.Year;
			lpSystemTime.ᜁ = (ushort)time.Month;
			lpSystemTime.ᜂ = (ushort)time.DayOfWeek;
			lpSystemTime.ᜃ = (ushort)time.Day;
			lpSystemTime.ᜄ = (ushort)time.Hour;
			lpSystemTime.ᜅ = (ushort)time.Minute;
			lpSystemTime.ᜆ = (ushort)time.Second;
			lpSystemTime.ᜇ = (ushort)time.Millisecond;
			return true;
		}
	}
}
