/*
 * Holds the message texts for failures while reaching digital certificates: the collection, the
 * Personal store, the system store, a file and PFX data. The texts that contain {0} are format
 * strings that take one argument, filled with String.Format or a similar call.
 */
namespace EvoPdf
{
	internal static class MessageResources
	{
		internal const string DigitalCertificatesCollectionError1 = "Could not access the digital certificates collection. {0}";
		internal const string DigitalCertificatesCollectionError2 = "The digital certificates collection is not available";
		internal const string DigitalCertificatesCollectionError3 = "The certificate search value cannot be null";
		internal const string DigitalCertificatesCollectionInnerError = "Could not enumerate the digital certificates collection";
		internal const string DigitalCertificatesStoreError1 = "Could not get the certificates of the Personal store. {0}";
		internal const string DigitalCertificatesStoreError2 = "Could not get the certificates of the system store. {0}";
		internal const string DigitalCertificatesStoreError3 = "Could not get the certificates from the file. {0}";
		internal const string DigitalCertificatesStoreError4 = "Could not get the certificates from the PFX data. {0}";
	}
}
