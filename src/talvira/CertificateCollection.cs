/*
 * Holds a list of certificate-like blobs and finds one by its byte data, its name or its title.
 * Each lookup scans the list in insertion order and returns the first match, or null when nothing
 * matches. Add and every lookup throw on a null argument before touching the list.
 */
using System;
using System.Collections;

namespace talvira
{
	internal class CertificateCollection : CollectionBase
	{
		public IStreamBlob this[int index]
		{
			get
			{
				// The 'as' cast gives null for an item that is not an IStreamBlob, and an index
				// outside 0..Count-1 throws from the underlying list.
				return base.List[index] as IStreamBlob;
			}
		}

		public IStreamBlob GetCertificate(int index) => this[index];
		/// <summary>
		/// Serial-number lookup reuses thumbprint matching, so it compares the given bytes with
		/// each blob's Data() output.
		/// </summary>
		public IStreamBlob GetCertBySerialNumber(byte[] serialNumber) => this.FindByThumbprint(serialNumber);
		public IStreamBlob GetCertByIssuer(string issuer) => this.FindByIssuer(issuer);
		public IStreamBlob GetCertBySubject(string subject) => this.FindBySubject(subject);

		public int Add(IStreamBlob item)
		{
			int result = 8;
			if (item == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", result));
			}
			return base.List.Add(item);
		}

		public IStreamBlob FindByThumbprint(byte[] thumbprint)
		{
			if (thumbprint == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));
			}
			IStreamBlob result = null;
			for (int i = 0; i < base.Count; i++)
			{
				IStreamBlob blob = this[i];
				// BytesEqual throws if Data() returns null, so one blob without data ends the
				// whole search with an exception.
				if (this.BytesEqual(blob.Data(), thumbprint))
				{
					result = blob;
					break;
				}
			}
			return result;
		}

		public IStreamBlob FindByIssuer(string issuer)
		{
			if (issuer == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
			}
			IStreamBlob result = null;
			for (int i = 0; i < base.Count; i++)
			{
				IStreamBlob blob = this[i];
				if (blob.Name() == issuer)
				{
					result = blob;
					break;
				}
			}
			return result;
		}

		public IStreamBlob FindBySubject(string subject)
		{
			if (subject == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
			}
			IStreamBlob result = null;
			for (int i = 0; i < base.Count; i++)
			{
				IStreamBlob blob = this[i];
				if (blob.Title() == subject)
				{
					result = blob;
					break;
				}
			}
			return result;
		}

		private bool BytesEqual(byte[] first, byte[] second)
		{
			if (first == null || second == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
			}
			// Lengths are compared first, so arrays of 3 and 4 bytes return false without looping,
			// and two empty arrays return true.
			bool result = first.Length == second.Length;
			if (!result)
			{
				return false;
			}
			for (int i = 0; i < first.Length; i++)
			{
				if (first[i] != second[i])
				{
					return false;
				}
			}
			return result;
		}
	}
}
