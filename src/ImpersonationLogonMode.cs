namespace EvoPdf
{
	/// <summary>
	/// The impersonation logon mode
	/// </summary>
	public enum ImpersonationLogonMode
	{
		/// <summary>
		/// Automatically detect the impersonation logon mode
		/// </summary>
		Automatic = 0,
		/// <summary>
		/// The credentials are used exactly as entered
		/// </summary>
		Explicit = 1
	}
}
