using System;

namespace EvoPdf
{
	/// <summary>
	/// The credentials the converter sends to the web server that asks for HTTP authentication
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class AuthenticationOptions
	{
		/// <summary>
		/// Gets or sets the username
		/// </summary>
		public string Username
		{
			get { return username; }
			set { username = value; }
		}

		/// <summary>
		/// Gets or sets the password
		/// </summary>
		public string Password
		{
			get { return password; }
			set { password = value; }
		}

		/// <summary>
		/// Gets or sets a flag indicating if the credentials of the current user are sent
		/// </summary>
		public bool UseDefaultCredentials
		{
			get { return useDefaultCredentials; }
			set { useDefaultCredentials = value; }
		}

		/// <summary>
		/// Username and Password start as empty strings, not null, and UseDefaultCredentials starts
		/// false. An untouched instance therefore holds empty explicit credentials rather than the
		/// current user's.
		/// </summary>
		private string username = String.Empty;
		private string password = String.Empty;
		private bool useDefaultCredentials;
	}
}
