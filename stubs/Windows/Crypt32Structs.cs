// Stand-in for the crypt32 and kernel32 structures that CertificateInfo and CertificateStore marshal:
// CRYPT_DATA_BLOB (CryptDataBlob), CRYPT_INTEGER_BLOB (ElementNode), CRYPT_ALGORITHM_IDENTIFIER (CryptAlgorithmId),
// CERT_CONTEXT (cy), CERT_INFO up to Subject (dg), CRYPT_SIGN_MESSAGE_PARA (da), SYSTEMTIME (di),
// CERT_NAME_INFO (df), CERT_RDN (dd) and CERT_RDN_ATTR (de). The managed crypt32 stand-in fills them in unmanaged memory.
using System;
using System.Runtime.InteropServices;

namespace talvira
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct CryptDataBlob
	{
		public int cbData;
		public IntPtr pbData;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct ElementNode
	{
		public int ᜀ;
		public IntPtr ᜁ;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct CryptAlgorithmId
	{
		[MarshalAs(UnmanagedType.LPStr)]
		public string ᜀ;
		public ElementNode ᜁ;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct cy
	{
		public uint ᜀ;
		public IntPtr ᜁ;
		public uint ᜂ;
		public IntPtr ᜃ;
		public IntPtr ᜄ;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct dg
	{
		public uint ᜀ;
		public ElementNode ᜁ;
		public CryptAlgorithmId ᜂ;
		public ElementNode ᜃ;
		public System.Runtime.InteropServices.ComTypes.FILETIME ᜄ;
		public System.Runtime.InteropServices.ComTypes.FILETIME ᜅ;
		public ElementNode ᜆ;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct da
	{
		public uint ᜀ;
		public uint ᜁ;
		public IntPtr ᜂ;
		public CryptAlgorithmId ᜃ;
		public IntPtr ᜄ;
		public uint ᜅ;
		public IntPtr ᜆ;
		public uint ᜇ;
		public IntPtr ᜈ;
		public uint ᜉ;
		public IntPtr ᜊ;
		public uint ᜋ;
		public IntPtr ᜌ;
		public uint ᜍ;
		public uint ᜎ;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct di
	{
		public ushort ᜀ;
		public ushort ᜁ;
		public ushort ᜂ;
		public ushort ᜃ;
		public ushort ᜄ;
		public ushort ᜅ;
		public ushort ᜆ;
		public ushort ᜇ;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct df
	{
		public uint ᜀ;
		public IntPtr ᜁ;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct dd
	{
		public uint ᜀ;
		public IntPtr ᜁ;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct de
	{
		[MarshalAs(UnmanagedType.LPStr)]
		public string ᜀ;
		public uint ᜁ;
		public ElementNode ᜂ;
	}
}
