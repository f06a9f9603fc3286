namespace EvoPdf
{
	/// <summary>
	/// Specifies the type of network proxy to use
	/// </summary>
	public enum NetworkProxyType
	{
		/// <summary>
		/// No proxy will be used
		/// </summary>
		None = 0,
		/// <summary>
		/// Socks5 proxy. Only for C# and Delphi .NET
		/// </summary>
		Socks5 = 1,
		/// <summary>
		/// HTTP proxy. Only for C# and Delphi .NET
		/// </summary>
		Http = 2,
		/// <summary>
		/// A WinInet proxy configured for proxy caching. Only for Delphi.
		/// </summary>
		HttpCaching = 3
	}
}
