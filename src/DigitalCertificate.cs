/*
 * Wraps a native certificate object for COM callers. FromNative is the only way to create one, and
 * each property forwards straight to a method of the wrapped IStreamBlob, without caching or
 * conversion.
 */
using System;
using System.Runtime.InteropServices;
using talvira;

namespace EvoPdf
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class DigitalCertificate
	{
		private DigitalCertificate()
		{
		}

		/// <summary>
		/// Rejecting null here lets every getter call the wrapped object without its own check.
		/// </summary>
		internal static DigitalCertificate FromNative(IStreamBlob nativeCertificate)
		{
			if (nativeCertificate == null)
			{
				throw new PdfDocumentException("The certificate cannot be null.");
			}
			return new DigitalCertificate
			{
				nativeCertificate = nativeCertificate
			};
		}

		internal IStreamBlob nativeCertificate;

		public int Version
		{
			get
			{
				return this.nativeCertificate.Length();
			}
		}

		public byte[] SerialNumber
		{
			get
			{
				return this.nativeCertificate.Data();
			}
		}

		public string Issuer
		{
			get
			{
				return this.nativeCertificate.Name();
			}
		}

		public string Subject
		{
			get
			{
				return this.nativeCertificate.Title();
			}
		}

		public DateTime StartDate
		{
			get
			{
				return this.nativeCertificate.CreatedAt();
			}
		}

		public DateTime EndDate
		{
			get
			{
				return this.nativeCertificate.ModifiedAt();
			}
		}
	}
}
