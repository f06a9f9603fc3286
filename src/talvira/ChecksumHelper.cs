/*
 * Produces a hash of an image item by serializing it with ConversionHelper.WriteContent into a
 * memory stream, rewinding the stream and hashing it with one shared algorithm instance. The
 * instance is created lazily under a lock on syncRoot and falls back from MD5 to SHA1 if
 * constructing MD5 throws, so the digest length depends on which one was created.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace talvira
{
	internal sealed class ChecksumHelper
	{
		private static object syncRoot;

        private static HashAlgorithm hashAlgorithm;

        /// <summary>
        /// Get the MD5 object
        /// </summary>
        /// <returns></returns>
        private static HashAlgorithm Hasher
        {
            get
            {
                lock (syncRoot)
                {
                    if (hashAlgorithm == null)
                    {
                        try
                        {
                            hashAlgorithm = new MD5CryptoServiceProvider();
                        }
                        catch
                        {
                            hashAlgorithm = new SHA1CryptoServiceProvider();
                        }
                    }
                }
                return hashAlgorithm;
            }
        }

        /// <summary>
        /// Internally used method for computing the checksum of the given item
        /// </summary>
        public static byte[] ComputeHash2(IImageItem item)
        {
            if (item == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
            }
            // A second lock, on the type, lets only one caller at a time use the shared
            // HashAlgorithm instance, which every call reuses.
            lock (typeof(ChecksumHelper))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    ConversionHelper.WriteContent(memoryStream, item);
                    // Rewind after writing, otherwise hashing would start at the end of the stream
                    // and read no bytes.
                    memoryStream.Position = 0L;
                    return Hasher.ComputeHash(memoryStream);
                }
            }
        }

        /// <summary>
        /// Static constructor
        /// </summary>
        static ChecksumHelper()
        {
            syncRoot = new object();
            hashAlgorithm = null;
        }
	}
}
