// Stand-in for the crypt32 certificate store functions that CertificateStore calls (CertOpenSystemStore,
// CertEnumCertificatesInStore, CertDuplicateCertificateContext, CertFreeCertificateContext, CertCloseStore,
// PFXIsPFXBlob, PFXImportCertStore). Stores are X509Store (current user) or the X509Certificate2Collection of an
// imported PFX; each certificate context is a CERT_CONTEXT with its CERT_INFO built in unmanaged memory and
// reference counted as in crypt32. Errors are reported through Kernel32Native.GetLastError.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace talvira
{
	internal static class Crypt32Native
	{
		private const uint ERROR_INVALID_PARAMETER = 87;
		private const uint CRYPT_E_NOT_FOUND = 0x80092004;
		private const uint ERROR_INVALID_PASSWORD = 86;

		private class CertContext
		{
			internal X509Certificate2 Certificate;
			internal int References;
			internal IntPtr Info;
			internal List<IntPtr> Memory = new List<IntPtr>();
		}

		private static readonly object sync = new object();
		private static readonly Dictionary<IntPtr, X509Certificate2[]> stores = new Dictionary<IntPtr, X509Certificate2[]>();
		private static readonly Dictionary<IntPtr, CertContext> contexts = new Dictionary<IntPtr, CertContext>();

		internal static IntPtr CertOpenSystemStore(IntPtr hProv, string storeName)
		{
			X509Store store;
			switch (storeName.ToUpperInvariant())
			{
			case "MY":
				store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
				break;
			case "ROOT":
				store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
				break;
			case "CA":
				store = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
				break;
			default:
				store = new X509Store(storeName, StoreLocation.CurrentUser);
				break;
			}
			try
			{
				store.Open(OpenFlags.ReadOnly);
				X509Certificate2[] certificates = new X509Certificate2[store.Certificates.Count];
				store.Certificates.CopyTo(certificates, 0);
				return Crypt32Native.AddStore(certificates);
			}
			catch (CryptographicException)
			{
				Kernel32Native.SetLastError(CRYPT_E_NOT_FOUND);
				return IntPtr.Zero;
			}
			finally
			{
				store.Close();
			}
		}

		internal static bool PFXIsPFXBlob(ref CryptDataBlob pPFX)
		{
			byte[] data = Crypt32Native.ReadBlob(pPFX.pbData, pPFX.cbData);
			int offset = 0;
			int length;
			// Only the leading SEQUENCE and a one-byte INTEGER equal to 3 are checked, while
			// crypt32 tries to decode the outer layer of the blob as a PFX packet.
			if (!ត.ReadHeader(data, ref offset, 0x30, out length) || !ត.ReadHeader(data, ref offset, 0x02, out length))
			{
				return false;
			}
			return length == 1 && data[offset] == 3;
		}

		internal static IntPtr PFXImportCertStore(ref CryptDataBlob pPFX, string szPassword, uint dwFlags)
		{
			X509Certificate2Collection collection = new X509Certificate2Collection();
			try
			{
				// dwFlags is ignored and keys always import as exportable, whereas crypt32 makes
				// them exportable only when CRYPT_EXPORTABLE is passed.
				collection.Import(Crypt32Native.ReadBlob(pPFX.pbData, pPFX.cbData), szPassword, X509KeyStorageFlags.Exportable);
			}
			catch (CryptographicException)
			{
				Kernel32Native.SetLastError(ERROR_INVALID_PASSWORD);
				return IntPtr.Zero;
			}
			X509Certificate2[] certificates = new X509Certificate2[collection.Count];
			collection.CopyTo(certificates, 0);
			return Crypt32Native.AddStore(certificates);
		}

		internal static IntPtr CertEnumCertificatesInStore(IntPtr hCertStore, IntPtr pPrevCertContext)
		{
			lock (Crypt32Native.sync)
			{
				X509Certificate2[] certificates;
				if (!Crypt32Native.stores.TryGetValue(hCertStore, out certificates))
				{
					Kernel32Native.SetLastError(ERROR_INVALID_PARAMETER);
					return IntPtr.Zero;
				}
				int index = 0;
				if (pPrevCertContext != IntPtr.Zero)
				{
					index = Array.IndexOf(certificates, Crypt32Native.contexts[pPrevCertContext].Certificate) + 1;
					Crypt32Native.CertFreeCertificateContext(pPrevCertContext);
				}
				if (index >= certificates.Length)
				{
					Kernel32Native.SetLastError(CRYPT_E_NOT_FOUND);
					return IntPtr.Zero;
				}
				return Crypt32Native.CreateContext(certificates[index], hCertStore);
			}
		}

		internal static IntPtr CertDuplicateCertificateContext(IntPtr pCertContext)
		{
			lock (Crypt32Native.sync)
			{
				CertContext context;
				if (Crypt32Native.contexts.TryGetValue(pCertContext, out context))
				{
					context.References++;
				}
				return pCertContext;
			}
		}

		internal static bool CertFreeCertificateContext(IntPtr pCertContext)
		{
			lock (Crypt32Native.sync)
			{
				CertContext context;
				if (Crypt32Native.contexts.TryGetValue(pCertContext, out context) && --context.References == 0)
				{
					Marshal.DestroyStructure(context.Info, typeof(dg));
					foreach (IntPtr memory in context.Memory)
					{
						Marshal.FreeHGlobal(memory);
					}
					Crypt32Native.contexts.Remove(pCertContext);
				}
				return true;
			}
		}

		internal static bool CertCloseStore(IntPtr hCertStore, uint dwFlags)
		{
			// dwFlags is ignored: with CERT_CLOSE_STORE_CHECK_FLAG crypt32 returns false with
			// CRYPT_E_PENDING_CLOSE while contexts are still open, but here the store closes at
			// once.
			lock (Crypt32Native.sync)
			{
				if (Crypt32Native.stores.Remove(hCertStore))
				{
					Marshal.FreeHGlobal(hCertStore);
					return true;
				}
				Kernel32Native.SetLastError(ERROR_INVALID_PARAMETER);
				return false;
			}
		}

		internal static X509Certificate2 GetCertificate(IntPtr pCertContext)
		{
			lock (Crypt32Native.sync)
			{
				CertContext context;
				return Crypt32Native.contexts.TryGetValue(pCertContext, out context) ? context.Certificate : null;
			}
		}

		private static IntPtr AddStore(X509Certificate2[] certificates)
		{
			lock (Crypt32Native.sync)
			{
				IntPtr handle = Marshal.AllocHGlobal(1);
				Crypt32Native.stores[handle] = certificates;
				return handle;
			}
		}

		private static IntPtr CreateContext(X509Certificate2 certificate, IntPtr store)
		{
			CertContext context = new CertContext();
			context.Certificate = certificate;
			context.References = 1;
			// This CERT_INFO gets only version, serial number, signature algorithm OID, issuer,
			// validity and subject; the public key and extensions stay zero, whereas crypt32 fills
			// them from the certificate.
			dg info = default(dg);
			info.ᜀ = (uint)(certificate.Version - 1);
			info.ᜁ = Crypt32Native.CreateBlob(context, certificate.GetSerialNumber());
			info.ᜂ.ᜀ = certificate.SignatureAlgorithm.Value;
			info.ᜃ = Crypt32Native.CreateBlob(context, certificate.IssuerName.RawData);
			info.ᜄ = Crypt32Native.ToFileTime(certificate.NotBefore);
			info.ᜅ = Crypt32Native.ToFileTime(certificate.NotAfter);
			info.ᜆ = Crypt32Native.CreateBlob(context, certificate.SubjectName.RawData);
			IntPtr infoPointer = Crypt32Native.Allocate(context, Marshal.SizeOf(typeof(dg)));
			Marshal.StructureToPtr(info, infoPointer, false);
			context.Info = infoPointer;
			cy certContext = default(cy);
			certContext.ᜀ = 0x00010001;
			ElementNode encoded = Crypt32Native.CreateBlob(context, certificate.RawData);
			certContext.ᜁ = encoded.ᜁ;
			certContext.ᜂ = (uint)encoded.ᜀ;
			certContext.ᜃ = infoPointer;
			certContext.ᜄ = store;
			IntPtr pointer = Crypt32Native.Allocate(context, Marshal.SizeOf(typeof(cy)));
			Marshal.StructureToPtr(certContext, pointer, false);
			Crypt32Native.contexts[pointer] = context;
			return pointer;
		}

		private static IntPtr Allocate(CertContext context, int size)
		{
			IntPtr memory = Marshal.AllocHGlobal(size);
			context.Memory.Add(memory);
			return memory;
		}

		private static ElementNode CreateBlob(CertContext context, byte[] data)
		{
			ElementNode blob = default(ElementNode);
			blob.ᜀ = data.Length;
			blob.ᜁ = Crypt32Native.Allocate(context, Math.Max(data.Length, 1));
			Marshal.Copy(data, 0, blob.ᜁ, data.Length);
			return blob;
		}

		private static System.Runtime.InteropServices.ComTypes.FILETIME ToFileTime(DateTime time)
		{
			long value = time.ToUniversalTime().ToFileTimeUtc();
			System.Runtime.InteropServices.ComTypes.FILETIME fileTime = default(System.Runtime.InteropServices.ComTypes.FILETIME);
			fileTime.dwLowDateTime = (int)value;
			fileTime.dwHighDateTime = (int)(value >> 32);
			return fileTime;
		}

		internal static byte[] ReadBlob(IntPtr data, int length)
		{
			byte[] bytes = new byte[length];
			Marshal.Copy(data, bytes, 0, length);
			return bytes;
		}
	}
}
