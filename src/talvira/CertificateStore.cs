/*
 * Builds an in-memory list of certificate wrappers from a Windows system store, a PFX file or PFX
 * bytes, and lets callers look entries up. Each constructor fills the list through one loader.
 * Both loaders enumerate the native store, duplicate each certificate context so its wrapper holds
 * its own reference, and then close the store. Lookups hand off to CertificateCollection. Dispose
 * disposes each wrapper once and drops the list, after which Content returns null.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace talvira
{
	internal class CertificateStore : IArchive, IDisposable
	{
		public CertificateStore()
		{
			// With no argument, the MY member is used, which names the current user's personal
			// store.
			this.LoadSystemStore(LinkTarget.MY);
		}

		public CertificateStore(LinkTarget storeName)
		{
			this.LoadSystemStore(storeName);
		}

		public CertificateStore(string fileName, string password)
		{
			this.LoadFromFile(fileName, password);
		}

		public CertificateStore(byte[] data, string password)
		{
			this.LoadFromBytes(data, password);
		}

		private void LoadSystemStore(LinkTarget storeName)
		{
			this.certificates = new CertificateCollection();
			// The enum member's name is passed as the store name, so the member's spelling must
			// match a system store name.
			IntPtr intPtr = Crypt32Native.CertOpenSystemStore(IntPtr.Zero, storeName.ToString());
			if (intPtr == IntPtr.Zero)
			{
				uint lastError = Kernel32Native.GetLastError();
				throw new Exception(string.Format(EvoPdf.ViewerPreferences.DecryptString("", 1), lastError));
			}
			IntPtr intPtr2 = Crypt32Native.CertEnumCertificatesInStore(intPtr, (IntPtr)0);
			while (intPtr2 != IntPtr.Zero)
			{
				// Each enumeration call frees the context it was given, so the copy made here is
				// what lets the wrapper outlive the loop and the store close.
				CertificateInfo value = new CertificateInfo(Crypt32Native.CertDuplicateCertificateContext(intPtr2));
				this.certificates.Add(value);
				intPtr2 = Crypt32Native.CertEnumCertificatesInStore(intPtr, intPtr2);
			}
			if (intPtr != IntPtr.Zero)
			{
				Crypt32Native.CertCloseStore(intPtr, 0);
			}
		}

		private void LoadFromFile(string fileName, string password)
		{
			if (!File.Exists(fileName))
			{
				throw new FileNotFoundException(EvoPdf.ViewerPreferences.DecryptString("", 7), fileName);
			}
			byte[] data = ReadFile(fileName);
			this.LoadFromBytes(data, password);
		}

		private void LoadFromBytes(byte[] data, string password)
		{
			IntPtr intPtr = IntPtr.Zero;
			IntPtr intPtr2 = IntPtr.Zero;
			CryptDataBlob blob = default(CryptDataBlob);
			// The bytes are copied into unmanaged memory because the native calls take a pointer.
			blob.cbData = data.Length;
			blob.pbData = Marshal.AllocHGlobal(data.Length);
			Marshal.Copy(data, 0, blob.pbData, data.Length);
			// This test only checks that the bytes decode as PFX; a wrong password shows up as a
			// failed import below.
			if (!Crypt32Native.PFXIsPFXBlob(ref blob))
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
			}
			intPtr = Crypt32Native.PFXImportCertStore(ref blob, password, 32u);
			if (intPtr == IntPtr.Zero)
			{
				// The Win32 error code is turned into its system message text for the thrown
				// exception.
				int lastWin32Error = (int)Kernel32Native.GetLastError();
				throw new Exception(new Win32Exception(lastWin32Error).Message);
			}
			Marshal.FreeHGlobal(blob.pbData);
			this.certificates = new CertificateCollection();
			intPtr2 = Crypt32Native.CertEnumCertificatesInStore(intPtr, (IntPtr)0);
			while (intPtr2 != IntPtr.Zero)
			{
				CertificateInfo value = new CertificateInfo(Crypt32Native.CertDuplicateCertificateContext(intPtr2));
				this.certificates.Add(value);
				intPtr2 = Crypt32Native.CertEnumCertificatesInStore(intPtr, intPtr2);
			}
			if (intPtr != IntPtr.Zero)
			{
				Crypt32Native.CertCloseStore(intPtr, 0);
			}
		}

		public void Dispose()
		{
			if (!this.disposed)
			{
				if (this.certificates != null)
				{
					// The count is read once before the loop, and every wrapper is disposed by
					// index.
					int count = this.Content().Count;
					for (int i = 0; i < count; i++)
					{
						this.Content()[i].Dispose();
					}
					// Clearing the field and setting the flag make a second Dispose call do
					// nothing.
					this.certificates = null;
				}
				this.disposed = true;
				GC.SuppressFinalize(this);
			}
		}

		public CertificateCollection Content()
		{
			return this.certificates;
		}

		/// <summary>
		/// Create, Open and OpenFile only look up entries: each returns the first matching wrapper
		/// or null.
		/// </summary>
		public IStreamBlob Create(byte[] thumbprint)
		{
			if (thumbprint == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
			}
			return this.certificates.FindByThumbprint(thumbprint);
		}

		public IStreamBlob Open(string issuer)
		{
			if (issuer == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 15));
			}
			return this.certificates.FindByIssuer(issuer);
		}

		public IStreamBlob OpenFile(string subject)
		{
			if (subject == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
			}
			return this.certificates.FindBySubject(subject);
		}

		private static byte[] ReadFile(string fileName)
		{
			if (!File.Exists(fileName))
			{
				// LoadFromFile checks that the file exists before calling here, so on that path
				// this null return is not reached.
				return null;
			}
			FileStream fileStream = File.OpenRead(fileName);
			byte[] result;
			try
			{
				// The stream length is cast to int and used to size a buffer for the whole file.
				int offset = (int)fileStream.Length;
				byte[] array = new byte[offset];
				fileStream.Seek(0L, SeekOrigin.Begin);
				fileStream.Read(array, 0, offset);
				result = array;
			}
			finally
			{
				if (fileStream != null)
				{
					((IDisposable)fileStream).Dispose();
				}
			}
			return result;
		}

		private CertificateCollection certificates;

		private bool disposed;
	}
}
