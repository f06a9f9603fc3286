using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace EvoPdf
{
	#region DigitalCertificatesCollection class


	/// <summary>
	/// This class is a collection of digital certificates that can be used for signing and for digitally sealing PDF documents      
	/// 
	/// Use the DigitalCertificatesStore class for getting an collection of DigitalCertificate objects       
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class DigitalCertificatesCollection : IEnumerable
	{
		#region Private methods and constructor

		private talvira.IArchive digitalCertificatesCollection;

		private DigitalCertificatesCollection()
		{ 
		}

		// internal method for creating DigitalCertificatesCollection from an IArchive object
		internal static DigitalCertificatesCollection Wrap(talvira.IArchive digitalCertificatesCollection)
		{
			if (digitalCertificatesCollection == null || digitalCertificatesCollection.Content() == null)
				throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesCollectionError2));

			DigitalCertificatesCollection digCertCollection = new DigitalCertificatesCollection();

			try
			{
				digCertCollection.digitalCertificatesCollection = digitalCertificatesCollection;
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesCollectionError1, ex.Message));
			} 

			return digCertCollection;
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Get the IEnumerator object
		/// </summary>
		/// <returns>IEnumerator object</returns>
		public IEnumerator GetEnumerator() 
		{
			return new CertificateEnumerator(this);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Get a certificate by its index
		/// </summary>
		/// <param name="index">Index of the certificate in this collection</param>
		/// <returns>A DigitalCertificate object with the given index</returns>
		public DigitalCertificate this[int index]
		{
			get 
			{  
				try
				{ 
				  	return DigitalCertificate.FromNative(this.digitalCertificatesCollection.Content().GetCertificate(index)); 
				}
				catch (Exception ex)
				{
					throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesCollectionError1, ex.Message));
				} 
			}
		}

		/// <summary>
		/// Get the size of this collection
		/// </summary>
		/// <returns>Size of the collection</returns>
		public int Count 
		{
			get 
			{  
				try
				{ 
				  	return this.digitalCertificatesCollection.Content().Count; 
				}
				catch (Exception ex)
				{
					throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesCollectionError1, ex.Message));
				} 
			}
		}
		#endregion

		#region public methods

		/// <summary>
		/// Get certificate by the serial number  
		/// If no certificate is found will return null
		/// </summary> 
		/// <param name="serialNumber">The serial number of the certificate</param> 
		/// <returns>A certificate with the given serial number</returns> 
		public DigitalCertificate GetCertBySerialNumber(byte[] serialNumber)
		{ 
			if (serialNumber == null)
				throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesCollectionError3));

			talvira.IStreamBlob internalDigitalCertificate = null;
			try 
			{ 
				internalDigitalCertificate = this.digitalCertificatesCollection.Content().GetCertBySerialNumber(serialNumber);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesCollectionError1, ex.Message));
			} 

			if (internalDigitalCertificate != null)
				return DigitalCertificate.FromNative(internalDigitalCertificate); 
			return null; 
		}

		/// <summary>
		/// Get certificate by the issuer name  
		/// If no certificate is found will return null
		/// </summary> 
		/// <param name="issuerName">The issuer name of the certificate</param> 
		/// <returns>A certificate with the given issuer name</returns> 
		public DigitalCertificate GetCertByIssuer(string issuerName)
		{ 
			if (issuerName == null)
				throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesCollectionError3));

			talvira.IStreamBlob internalDigitalCertificate = null;
			try 
			{ 
				internalDigitalCertificate = this.digitalCertificatesCollection.Content().GetCertByIssuer(issuerName);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesCollectionError1, ex.Message));
			} 

			if (internalDigitalCertificate != null)
				return DigitalCertificate.FromNative(internalDigitalCertificate); 
			return null; 
		}

		/// <summary>
		/// Gets certificate by the subject name  
		/// If no certificate is found it will return null.
		/// </summary> 
		/// <param name="subjectName">The subject name of the certificate</param> 
		/// <returns>A certificate with the given subject name</returns> 
		public DigitalCertificate GetCertBySubject(string subjectName)
		{ 
			if (subjectName == null)
				throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesCollectionError3));

			talvira.IStreamBlob internalDigitalCertificate = null;
			try 
			{ 
				internalDigitalCertificate = this.digitalCertificatesCollection.Content().GetCertBySubject(subjectName);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesCollectionError1, ex.Message));
			} 

			if (internalDigitalCertificate != null)
				return DigitalCertificate.FromNative(internalDigitalCertificate); 
			return null; 
		}

		#endregion

		#region CertificateEnumerator inner class

		/// <summary>
		/// CertificateEnumerator class allows to use foreach in C# for iterating over the DigitalCertificatesCollection
		/// </summary> 
		private class CertificateEnumerator : IEnumerator 
		{
			public CertificateEnumerator(DigitalCertificatesCollection digCertCollection) 
			{
				try
				{ 
					this.digitalCertificatesCollection = digCertCollection;
					this.enumerator = digCertCollection.digitalCertificatesCollection.Content().GetEnumerator();
				}
				catch 
				{
					throw new PdfDocumentException(MessageResources.DigitalCertificatesCollectionInnerError);
				}
			}

			public bool MoveNext() 
			{
				try
				{
					return this.enumerator.MoveNext();
				}
				catch 
				{
					throw new PdfDocumentException(MessageResources.DigitalCertificatesCollectionInnerError);
				}
			}

			public void Reset() 
			{  
				try
				{
					this.enumerator.Reset();
				}
				catch 
				{
					throw new PdfDocumentException(MessageResources.DigitalCertificatesCollectionInnerError);
				}
			}

			public object Current 
			{
				get 
				{ 
					try
					{
						return DigitalCertificate.FromNative((talvira.IStreamBlob)this.enumerator.Current);
					}
					catch 
					{
						throw new PdfDocumentException(MessageResources.DigitalCertificatesCollectionInnerError);
					}
				}
			}

			private DigitalCertificatesCollection digitalCertificatesCollection;
			private IEnumerator enumerator;
		}
 

		#endregion
	}
	
	#endregion



    /// <summary>
    /// This class allows to get a collection of digital certificates from a system certificate store, from a file or from PFX data.
    /// You can get a certificate by it's index in the collection, or by the serial number, the issuer name or the subject name.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class DigitalCertificatesStore
	{
		/// <summary>
		/// Get the collection of digital certificates for the Personal store.
		/// </summary>
		/// <returns>Collection of digital certificates for the Personal store</returns>
		public static DigitalCertificatesCollection GetCertificates()
		{
			try
			{
				return DigitalCertificatesCollection.Wrap(talvira.DocumentFactory.CreateEmpty()); 
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesStoreError1, ex.Message));
			}  
		}

		/// <summary>
		/// Get the collection of digital certificates for the given system store.
		/// </summary>
		/// <param name="sysCertStore">The system certificate store</param>
		/// <returns>Collection of digital certificates for the given system store</returns>
		public static DigitalCertificatesCollection GetCertificates(CertSystemStore sysCertStore)
		{
			try
			{
				return DigitalCertificatesCollection.Wrap(talvira.DocumentFactory.FromSource(talvira.EnumMapper.ConvertCertStore(sysCertStore))); 
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesStoreError2, ex.Message));
			}  
		}

		/// <summary>
		/// Get the collection of the digital certificates contained in a file.
		/// </summary>
        /// <param name="certFileName">The path to the certificate file</param> 
        /// <returns>Collection of certificates in a file</returns>
		public static DigitalCertificatesCollection GetCertificates(string certFileName)
		{
			return DigitalCertificatesStore.GetCertificates(certFileName, null);
		}

		/// <summary>
		/// Get the collection of the digital certificates contained in a file. Because 
		/// the file may be password protected, you can provide the password 
		/// </summary>
		/// <param name="certFileName">The path to the certificate file</param>
		/// <param name="password">The password that protects the certificate file</param>
		/// <returns>Collection of certificates in a file protected with a password</returns>
		public static DigitalCertificatesCollection GetCertificates(string certFileName, string password)
		{
			try
			{
				return DigitalCertificatesCollection.Wrap(talvira.DocumentFactory.FromPaths(certFileName, password)); 
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesStoreError3, ex.Message));
			}  
		}

		/// <summary>
		/// Get the collection of the digital certificates contained in a PFX file. Because 
		/// the file is password protected, you can provide the password 
		/// </summary>
		/// <param name="pfxData">The byte array with PFX file content</param>
		/// <param name="password">The password that protects the PFX file</param>
		/// <returns>Collection of certificates in PFX file protected with a password</returns>
		public static DigitalCertificatesCollection GetCertificates(byte[] pfxData, string password)
		{
			try
			{
				return DigitalCertificatesCollection.Wrap(talvira.DocumentFactory.FromBytes(pfxData, password)); 
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(String.Format(MessageResources.DigitalCertificatesStoreError4, ex.Message));
			}  
		}
	}
}
