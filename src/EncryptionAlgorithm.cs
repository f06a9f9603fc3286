namespace EvoPdf
{
	/// <summary>
	/// Specifies the encryption algorithm used to encrypt the document
	/// </summary>
	public enum EncryptionAlgorithm
	{
		/// <summary>
		/// RC4 encryption algorithm
		/// </summary>
		RC4 = 1,
		/// <summary>
		/// AES encryption algorithm
		/// </summary>
		AES = 2
	}
}
