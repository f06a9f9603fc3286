using System;

namespace EvoPdf
{
	/// <summary>
	/// The ProxyOptions class is used to instruct the converter to use the network proxy
	/// data provided for all HTTP or HTTPS requests sent by the converter.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class ProxyOptions
	{
		/// <summary>
		/// Gets or sets the type of the network proxy.
		/// </summary>
		public NetworkProxyType Type
		{
			get { return proxyType; }
			set { proxyType = value; }
		}

		/// <summary>
		/// Gets or sets the proxy host name
		/// </summary>
		public string HostName
		{
			get { return hostName; }
			set { hostName = value; }
		}

		/// <summary>
		/// Gets or sets the proxy port number.
		/// </summary>
		public int PortNumber
		{
			get { return portNumber; }
			set { portNumber = value; }
		}

		/// <summary>
		/// Gets or sets the proxy username.
		/// </summary>
		public string Username
		{
			get { return username; }
			set { username = value; }
		}

		/// <summary>
		/// Gets or sets the proxy password
		/// </summary>
		public string Password
		{
			get { return password; }
			set { password = value; }
		}

		/// <summary>
		/// Gets or sets the addresses of hosts that do not use the network proxy specified.
		/// </summary>
		public string[] BypassedHosts
		{
			get { return bypassedHosts; }
			set { bypassedHosts = value; }
		}

		private NetworkProxyType proxyType;
		private string hostName = string.Empty;
		private int portNumber;
		private string username = string.Empty;
		private string password = string.Empty;
		private string[] bypassedHosts;
	}
}
