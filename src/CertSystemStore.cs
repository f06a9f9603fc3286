namespace EvoPdf
{
	/// <summary>
	/// Certificate system store location
	/// </summary>
	public enum CertSystemStore
	{
		/// <summary>
		/// Store containing personal certificates
		/// </summary>
		PersonalCertificates = 0,
		/// <summary>
		/// Store containing trusted root certificates
		/// </summary>
		RootCertificationAuthorities = 1,
		/// <summary>
		/// Store containing intermediate certification authorities
		/// </summary>
		CertificationAuthorities = 2,
		/// <summary>
		/// Store containing certificates of software publishers that are trusted
		/// </summary>
		SoftwarePublisherCertificates = 3
	}
}
