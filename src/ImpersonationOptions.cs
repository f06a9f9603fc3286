using System;
using System.Runtime.InteropServices;

namespace EvoPdf
{
	/// <summary>
	/// This class specifies the options for user impersonation.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ImpersonationOptions
	{
		/// <summary>
		/// All three strings start as String.Empty, not null, and the setters store any value
		/// unchecked, including null. logonMode starts at the enum's default zero value, and
		/// current user impersonation is off until set.
		/// </summary>
		private bool currentUserImpersonation = false;
		private string username = String.Empty;
		private string domain = String.Empty;
		private string password = String.Empty;
		private ImpersonationLogonMode logonMode;

		/// <summary>
		/// Gets or sets a value that specifies if impersonation with the current user credentials 
		/// is used
		/// </summary>
		public bool CurrentUserImpersonation
		{
			set
			{
				currentUserImpersonation = value;
			}
			get { return currentUserImpersonation; }
		}

		/// <summary>
		/// Gets or sets the username of the identity to impersonate
		/// </summary>
		public string Username
		{
			set
			{
				username = value;
			}
			get { return username; }
		}

		/// <summary>
		/// Gets or sets the domain of the identity to impersonate
		/// </summary>
		public string Domain
		{
			set
			{
				domain = value;
			}
			get { return domain; }
		}

		/// <summary>
		/// Gets or sets the password of the identity to impersonate
		/// </summary>
		public string Password
		{
			set
			{
				password = value;
			}
			get { return password; }
		}

		/// <summary>
		/// Gets or sets the logon mode of the impersonation
		/// </summary>
		public ImpersonationLogonMode LogonMode
		{
			set
			{
				logonMode = value;
			}
			get { return logonMode; }
		}

	}
}
