namespace EvoPdf
{
	/// <summary>
	/// The length of the encryption key
	/// </summary>
	public enum EncryptionKeySize
	{
		/// <summary>
		/// 256 bit length key
		/// </summary>
		EncryptKey256Bit = 3,
		/// <summary>
		/// 128 bit length key
		/// </summary>
		EncryptKey128Bit = 2,
		/// <summary>
		/// 40 bit length key
		/// </summary>
		EncryptKey40Bit = 1
	}
}
