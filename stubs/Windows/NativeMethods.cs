// Stand-in for the kernel32/advapi32 functions that ProcessLauncher calls to start the renderer process
// (CreatePipe, SetHandleInformation, CreateProcess, ReadFile, WriteFile, CloseHandle, GetLastError and the
// impersonation calls). Handles are keys into a table; the child is a System.Diagnostics.Process whose
// redirected standard input and output are the two pipes. Impersonation is not available and fails with
// ERROR_NOT_SUPPORTED.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace talvira
{
	internal static class NativeMethods
	{
		private const uint ERROR_FILE_NOT_FOUND = 2;
		private const uint ERROR_INVALID_HANDLE = 6;
		private const uint ERROR_NOT_SUPPORTED = 50;
		private const uint ERROR_BROKEN_PIPE = 109;
		private const uint CREATE_NO_WINDOW = 0x08000000;

		internal struct SecurityAttributes
		{
			public uint buy;
			public IntPtr ᜁ;
			public int ᜂ;
		}

		internal struct StartupInfo
		{
			public uint ᜀ;
			public IntPtr lpReserved;
			public IntPtr lpDesktop;
			public IntPtr lpTitle;
			public uint dwX;
			public uint dwY;
			public uint dwXSize;
			public uint dwYSize;
			public uint dwXCountChars;
			public uint dwYCountChars;
			public uint dwFillAttribute;
			public uint ᜋ;
			public short wShowWindow;
			public short cbReserved2;
			public IntPtr lpReserved2;
			public IntPtr ᜏ;
			public IntPtr ᜐ;
			public IntPtr hStdError;
		}

		internal struct ProcessInformation
		{
			public IntPtr ᜀ;
			public IntPtr buz;
			public uint ᜂ;
			public uint dwThreadId;
		}

		//one end of a pipe; the parent's end gets the child's stream when the child starts
		private class PipeEnd
		{
			public PipeEnd Other;
			public bool IsRead;
			public Stream Stream;
		}

		private static readonly Hashtable handles = new Hashtable();
		private static long nextHandle = 0x1000;

		[ThreadStatic]
		private static uint lastError;

		private static IntPtr Register(object value)
		{
			lock (handles)
			{
				nextHandle += 4;
				handles[nextHandle] = value;
				return new IntPtr(nextHandle);
			}
		}

		private static object Lookup(IntPtr handle)
		{
			lock (handles)
			{
				return handles[handle.ToInt64()];
			}
		}

		private static int Fail(uint error)
		{
			lastError = error;
			return 0;
		}

		public static uint GetLastError()
		{
			return lastError;
		}

		/// <summary>
		/// size and attributes are ignored. The two ends pass no data between each other: a read or
		/// write on either fails with ERROR_INVALID_HANDLE until CreateProcess attaches a child
		/// stream to it, unlike kernel32 pipes, which work at once.
		/// </summary>
		public static int CreatePipe(out IntPtr readPipe, out IntPtr writePipe, ref SecurityAttributes attributes, uint size)
		{
			PipeEnd readEnd = new PipeEnd();
			PipeEnd writeEnd = new PipeEnd();
			readEnd.IsRead = true;
			readEnd.Other = writeEnd;
			writeEnd.Other = readEnd;
			readPipe = Register(readEnd);
			writePipe = Register(writeEnd);
			return 1;
		}

		/// <summary>
		/// mask and flags are ignored and inheritance is not changed; only the handle's presence in
		/// the table is checked.
		/// </summary>
		public static int SetHandleInformation(IntPtr handle, uint mask, uint flags)
		{
			return Lookup(handle) != null ? 1 : Fail(ERROR_INVALID_HANDLE);
		}

		public static int CreateProcess(string applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes, int inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, ref StartupInfo startupInfo, out ProcessInformation processInformation)
		{
			processInformation = new ProcessInformation();
			// A null applicationName fails here, while kernel32 takes the program from
			// commandLine.
			if (applicationName == null || !File.Exists(applicationName))
				return Fail(ERROR_FILE_NOT_FOUND);

			PipeEnd input = Lookup(startupInfo.ᜏ) as PipeEnd;
			PipeEnd output = Lookup(startupInfo.ᜐ) as PipeEnd;
			Process process = new Process();
			process.StartInfo.FileName = applicationName;
			process.StartInfo.Arguments = commandLine == null ? string.Empty : commandLine;
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.CreateNoWindow = (creationFlags & CREATE_NO_WINDOW) != 0;
			process.StartInfo.RedirectStandardInput = input != null;
			process.StartInfo.RedirectStandardOutput = output != null;
			if (currentDirectory != null)
				process.StartInfo.WorkingDirectory = currentDirectory;
			try
			{
				process.Start();
			}
			catch (Exception)
			{
				return Fail(ERROR_FILE_NOT_FOUND);
			}
			if (input != null)
				input.Other.Stream = process.StandardInput.BaseStream;
			if (output != null)
				output.Other.Stream = process.StandardOutput.BaseStream;
			processInformation.ᜀ = Register(process);
			processInformation.buz = Register(process);
			// dwThreadId stays 0, unlike kernel32, which returns the primary thread's id.
			processInformation.ᜂ = (uint)process.Id;
			return 1;
		}

		public static int CreateProcessWithLogonW(string userName, string domain, string password, uint logonFlags, string applicationName, string commandLine, uint creationFlags, IntPtr environment, string currentDirectory, ref StartupInfo startupInfo, out ProcessInformation processInformation)
		{
			processInformation = new ProcessInformation();
			return Fail(ERROR_NOT_SUPPORTED);
		}

		public static int LogonUser(string userName, string domain, string password, uint logonType, uint logonProvider, out IntPtr token)
		{
			token = IntPtr.Zero;
			return Fail(ERROR_NOT_SUPPORTED);
		}

		public static int CreateProcessAsUser(IntPtr token, string applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes, int inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, ref StartupInfo startupInfo, out ProcessInformation processInformation)
		{
			processInformation = new ProcessInformation();
			return Fail(ERROR_NOT_SUPPORTED);
		}

		public static int DuplicateTokenEx(IntPtr token, uint desiredAccess, ref SecurityAttributes attributes, int impersonationLevel, int tokenType, ref IntPtr newToken)
		{
			return Fail(ERROR_NOT_SUPPORTED);
		}

		public static int ReadFile(IntPtr handle, IntPtr buffer, uint count, out uint read, IntPtr overlapped)
		{
			read = 0;
			PipeEnd end = Lookup(handle) as PipeEnd;
			if (end == null || !end.IsRead || end.Stream == null)
				return Fail(ERROR_INVALID_HANDLE);
			try
			{
				byte[] bytes = new byte[Math.Min(count, 1048576u)];
				int n = end.Stream.Read(bytes, 0, bytes.Length);
				if (n <= 0)
					return Fail(ERROR_BROKEN_PIPE);
				Marshal.Copy(bytes, 0, buffer, n);
				read = (uint)n;
				return 1;
			}
			catch (Exception)
			{
				return Fail(ERROR_BROKEN_PIPE);
			}
		}

		public static int WriteFile(IntPtr handle, IntPtr buffer, uint count, out uint written, IntPtr overlapped)
		{
			written = 0;
			PipeEnd end = Lookup(handle) as PipeEnd;
			if (end == null || end.IsRead || end.Stream == null)
				return Fail(ERROR_INVALID_HANDLE);
			try
			{
				byte[] bytes = new byte[count];
				Marshal.Copy(buffer, bytes, 0, (int)count);
				end.Stream.Write(bytes, 0, bytes.Length);
				end.Stream.Flush();
				written = count;
				return 1;
			}
			catch (Exception)
			{
				return Fail(ERROR_BROKEN_PIPE);
			}
		}

		/// <summary>
		/// Returns 1 even for an unknown handle, where kernel32 fails with ERROR_INVALID_HANDLE.
		/// </summary>
		public static int CloseHandle(IntPtr handle)
		{
			object value;
			lock (handles)
			{
				value = handles[handle.ToInt64()];
				handles.Remove(handle.ToInt64());
			}
			PipeEnd end = value as PipeEnd;
			if (end != null && end.Stream != null)
			{
				try
				{
					end.Stream.Close();
				}
				catch { }
				end.Stream = null;
			}
			return 1;
		}
	}
}
