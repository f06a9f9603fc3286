// Stand-in for the crypt32 functions that CertificateInfo calls under the name ត: CryptSignMessage (a detached
// PKCS#7 signature made with SignedCms and CmsSigner, SHA-256, signing time attribute, signer certificate included),
// CryptDecodeObject for X509_NAME (decodes the DER name into CERT_NAME_INFO in the caller's buffer; UTF8 and BMP
// strings are given as Unicode strings, of type 13 and 12), CertFreeCertificateContext and CertDuplicateCertificateContext.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace talvira
{
	internal static class ត
	{
		private const uint ERROR_INVALID_PARAMETER = 87;
		private const uint ERROR_MORE_DATA = 234;
		private const uint NTE_NO_KEY = 0x8009000D;
		private const uint CRYPT_E_ASN1_BADTAG = 0x8009310B;
		private const int X509_NAME = 7;

		private class RdnAttribute
		{
			internal string Oid;
			internal uint Type;
			internal byte[] Value;
		}

		internal static bool CertFreeCertificateContext(IntPtr pCertContext)
		{
			return Crypt32Native.CertFreeCertificateContext(pCertContext);
		}

		internal static IntPtr CertDuplicateCertificateContext(IntPtr pCertContext)
		{
			return Crypt32Native.CertDuplicateCertificateContext(pCertContext);
		}

		internal static bool CryptSignMessage(ref da pSignPara, bool fDetachedSignature, uint cToBeSigned, IntPtr[] rgpbToBeSigned, int[] rgcbToBeSigned, IntPtr pbSignedBlob, ref uint pcbSignedBlob)
		{
			X509Certificate2 certificate = Crypt32Native.GetCertificate(pSignPara.ᜂ);
			if (certificate == null || !certificate.HasPrivateKey)
			{
				Kernel32Native.SetLastError(certificate == null ? ERROR_INVALID_PARAMETER : NTE_NO_KEY);
				return false;
			}
			List<byte> content = new List<byte>();
			for (int i = 0; i < cToBeSigned; i++)
			{
				content.AddRange(Crypt32Native.ReadBlob(rgpbToBeSigned[i], rgcbToBeSigned[i]));
			}
			SignedCms signedCms = new SignedCms(new ContentInfo(content.ToArray()), fDetachedSignature);
			CmsSigner signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, certificate);
			// The digest is fixed to SHA-256, and the signing time and end-certificate-only
			// inclusion are fixed too, unlike crypt32's CryptSignMessage, which takes the hash
			// algorithm, authenticated attributes and certificates to include from the caller's
			// sign parameters.
			signer.DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1");
			signer.IncludeOption = X509IncludeOption.EndCertOnly;
			signer.SignedAttributes.Add(new Pkcs9SigningTime(DateTime.Now));
			signedCms.ComputeSignature(signer, true);
			byte[] signature = signedCms.Encode();
			if (pbSignedBlob == IntPtr.Zero)
			{
				pcbSignedBlob = (uint)signature.Length + 64;
				return true;
			}
			if (pcbSignedBlob < signature.Length)
			{
				pcbSignedBlob = (uint)signature.Length;
				Kernel32Native.SetLastError(ERROR_MORE_DATA);
				return false;
			}
			Marshal.Copy(signature, 0, pbSignedBlob, signature.Length);
			Marshal.Copy(new byte[pcbSignedBlob - signature.Length], 0, pbSignedBlob + signature.Length, (int)pcbSignedBlob - signature.Length);
			pcbSignedBlob = (uint)signature.Length;
			return true;
		}

		internal static bool CryptDecodeObject(uint dwCertEncodingType, IntPtr lpszStructType, IntPtr pbEncoded, int cbEncoded, uint dwFlags, IntPtr pvStructInfo, ref int pcbStructInfo)
		{
			// Only X509_NAME is decoded here, and any other structure type fails with
			// ERROR_INVALID_PARAMETER; the encoding type and flags are ignored. crypt32's
			// CryptDecodeObject handles many structure types and honours both arguments.
			if (lpszStructType != (IntPtr)X509_NAME)
			{
				Kernel32Native.SetLastError(ERROR_INVALID_PARAMETER);
				return false;
			}
			List<List<RdnAttribute>> rdns = ត.DecodeName(Crypt32Native.ReadBlob(pbEncoded, cbEncoded));
			if (rdns == null)
			{
				Kernel32Native.SetLastError(CRYPT_E_ASN1_BADTAG);
				return false;
			}
			int nameSize = Marshal.SizeOf(typeof(df));
			int rdnSize = Marshal.SizeOf(typeof(dd));
			int attributeSize = Marshal.SizeOf(typeof(de));
			int size = nameSize + rdns.Count * rdnSize;
			foreach (List<RdnAttribute> rdn in rdns)
			{
				foreach (RdnAttribute attribute in rdn)
				{
					size += attributeSize + attribute.Oid.Length + 1 + attribute.Value.Length;
				}
			}
			if (pvStructInfo == IntPtr.Zero)
			{
				pcbStructInfo = size;
				return true;
			}
			if (pcbStructInfo < size)
			{
				pcbStructInfo = size;
				Kernel32Native.SetLastError(ERROR_MORE_DATA);
				return false;
			}
			int oidOffset = (int)Marshal.OffsetOf(typeof(de), "ᜀ");
			int typeOffset = (int)Marshal.OffsetOf(typeof(de), "ᜁ");
			int valueOffset = (int)Marshal.OffsetOf(typeof(de), "ᜂ");
			int blobLengthOffset = (int)Marshal.OffsetOf(typeof(ElementNode), "ᜀ");
			int blobDataOffset = (int)Marshal.OffsetOf(typeof(ElementNode), "ᜁ");
			IntPtr rdnArray = pvStructInfo + nameSize;
			IntPtr attributeArray = rdnArray + rdns.Count * rdnSize;
			IntPtr data = attributeArray;
			foreach (List<RdnAttribute> rdn in rdns)
			{
				data += rdn.Count * attributeSize;
			}
			df name = default(df);
			name.ᜀ = (uint)rdns.Count;
			name.ᜁ = rdnArray;
			Marshal.StructureToPtr(name, pvStructInfo, false);
			for (int i = 0; i < rdns.Count; i++)
			{
				dd rdn = default(dd);
				rdn.ᜀ = (uint)rdns[i].Count;
				rdn.ᜁ = attributeArray;
				Marshal.StructureToPtr(rdn, rdnArray + i * rdnSize, false);
				foreach (RdnAttribute attribute in rdns[i])
				{
					byte[] oid = Encoding.ASCII.GetBytes(attribute.Oid + "\0");
					Marshal.Copy(oid, 0, data, oid.Length);
					Marshal.WriteIntPtr(attributeArray, oidOffset, data);
					data += oid.Length;
					Marshal.WriteInt32(attributeArray, typeOffset, (int)attribute.Type);
					Marshal.Copy(attribute.Value, 0, data, attribute.Value.Length);
					Marshal.WriteInt32(attributeArray, valueOffset + blobLengthOffset, attribute.Value.Length);
					Marshal.WriteIntPtr(attributeArray, valueOffset + blobDataOffset, data);
					data += attribute.Value.Length;
					attributeArray += attributeSize;
				}
			}
			pcbStructInfo = size;
			return true;
		}

		private static List<List<RdnAttribute>> DecodeName(byte[] data)
		{
			List<List<RdnAttribute>> rdns = new List<List<RdnAttribute>>();
			int offset = 0;
			int length;
			if (!ត.ReadHeader(data, ref offset, 0x30, out length))
			{
				return null;
			}
			int nameEnd = offset + length;
			while (offset < nameEnd)
			{
				if (!ត.ReadHeader(data, ref offset, 0x31, out length))
				{
					return null;
				}
				int setEnd = offset + length;
				List<RdnAttribute> rdn = new List<RdnAttribute>();
				while (offset < setEnd)
				{
					if (!ត.ReadHeader(data, ref offset, 0x30, out length))
					{
						return null;
					}
					int sequenceEnd = offset + length;
					if (!ត.ReadHeader(data, ref offset, 0x06, out length))
					{
						return null;
					}
					RdnAttribute attribute = new RdnAttribute();
					attribute.Oid = ត.DecodeOid(data, offset, length);
					offset += length;
					int tag = data[offset];
					if (!ត.ReadHeader(data, ref offset, tag, out length))
					{
						return null;
					}
					byte[] value = new byte[length];
					Array.Copy(data, offset, value, 0, length);
					offset += length;
					switch (tag)
					{
					case 0x0C:
						attribute.Type = 13;
						value = Encoding.Unicode.GetBytes(Encoding.UTF8.GetString(value));
						break;
					case 0x1E:
						attribute.Type = 12;
						value = Encoding.Unicode.GetBytes(Encoding.BigEndianUnicode.GetString(value));
						break;
					case 0x12:
						attribute.Type = 3;
						break;
					case 0x13:
						attribute.Type = 4;
						break;
					case 0x14:
						attribute.Type = 5;
						break;
					case 0x16:
						attribute.Type = 7;
						break;
					// Any other tag, such as VisibleString or UniversalString, becomes type 1
					// holding the raw content octets, whereas crypt32 reports those tags with
					// their own string types.
					default:
						attribute.Type = 1;
						break;
					}
					attribute.Value = value;
					rdn.Add(attribute);
					offset = sequenceEnd;
				}
				rdns.Add(rdn);
			}
			return rdns;
		}

		private static string DecodeOid(byte[] data, int offset, int length)
		{
			StringBuilder text = new StringBuilder();
			long value = 0;
			for (int i = offset; i < offset + length; i++)
			{
				value = (value << 7) | (long)(data[i] & 0x7F);
				if ((data[i] & 0x80) != 0)
				{
					continue;
				}
				if (text.Length == 0)
				{
					long first = Math.Min(value / 40, 2);
					text.Append(first).Append('.').Append(value - first * 40);
				}
				else
				{
					text.Append('.').Append(value);
				}
				value = 0;
			}
			return text.ToString();
		}

		internal static bool ReadHeader(byte[] data, ref int offset, int tag, out int length)
		{
			length = 0;
			if (offset + 2 > data.Length || data[offset] != tag)
			{
				return false;
			}
			int position = offset + 1;
			int first = data[position++];
			if (first < 0x80)
			{
				length = first;
			}
			else
			{
				int count = first & 0x7F;
				if (count == 0 || count > 4 || position + count > data.Length)
				{
					return false;
				}
				for (int i = 0; i < count; i++)
				{
					length = (length << 8) | data[position++];
				}
			}
			if (length < 0 || position + length > data.Length)
			{
				return false;
			}
			offset = position;
			return true;
		}
	}
}
