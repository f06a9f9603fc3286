/*
 * Builds and reads user license records stored as one line of space-separated fields.
 * UserRecord.Parse checks the line's leading marker, drops one character, splits the rest on
 * spaces, and fills role, name, email, phone, expiry and an optional count. From the expiry date
 * it decides whether the record is permanent or timed. ToString writes the fields in that same
 * order. RecordFactory gives each VersionCheck built by Create a shared two-entry Defaults array.
 */
namespace talvira
{
	using System;
	using System.Configuration;
	using System.Globalization;
	using System.Security.Cryptography;
	using System.Text;

	internal class RecordFactory
	{
		/// <summary>
		/// Filled once by the static constructor. Create passes this same array instance to every
		/// VersionCheck, so any change to its entries is seen by all of them.
		/// </summary>
		public static string[] Defaults;

		public static VersionCheck Create(string source)
		{
			return new VersionCheck(source, EvoPdf.ViewerPreferences.DecryptString("", 1), Defaults, EvoPdf.ViewerPreferences.DecryptString("", 1), 9, EvoPdf.ViewerPreferences.DecryptString("", 1));
		}

		static RecordFactory()
		{
			Defaults = new string[] { EvoPdf.ViewerPreferences.DecryptString("", 17), EvoPdf.ViewerPreferences.DecryptString("", 17) };
		}
	}

	internal class UserRecord
	{
		private AccountType role;

		private ActiveState active;

		private string email;

		private string name;

		private string phone;

		private int count;

		private bool verified;

		/// <summary>
		/// A record that is never parsed keeps DateTime.MaxValue here.
		/// </summary>
		private DateTime expires = DateTime.MaxValue;

		public AccountType Role
		{
			get
			{
				return this.role;
			}
			set
			{
				this.role = value;
			}
		}

		public ActiveState Active
		{
			get
			{
				return this.active;
			}
			set
			{
				this.active = value;
			}
		}

		public string Phone
		{
			get
			{
				return this.phone;
			}
			set
			{
				this.phone = value;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		/// <summary>
		/// There is no getter, so ToString reads the backing field directly.
		/// </summary>
		public string Email
		{
			set
			{
				this.email = value;
			}
		}

		public DateTime Expires
		{
			get
			{
				return this.expires;
			}
			set
			{
				this.expires = value;
			}
		}

		public int Count
		{
			get
			{
				return this.count;
			}
			set
			{
				this.count = value;
			}
		}

		public bool Verified
		{
			get
			{
				return this.verified;
			}
			set
			{
				this.verified = value;
			}
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder(EvoPdf.ViewerPreferences.DecryptString("", 15));
			// Full and Customer each get their own text. Any other role, including Commission,
			// takes the last branch.
			stringBuilder.Append((this.role == AccountType.Full) ? EvoPdf.ViewerPreferences.DecryptString("", 15) : ((this.role == AccountType.Customer) ? EvoPdf.ViewerPreferences.DecryptString("", 15) : EvoPdf.ViewerPreferences.DecryptString("", 15)));
			stringBuilder.Append(EvoPdf.ViewerPreferences.DecryptString("", 15));
			stringBuilder.Append(this.name);
			stringBuilder.Append(EvoPdf.ViewerPreferences.DecryptString("", 15));
			stringBuilder.Append(this.email);
			stringBuilder.Append(EvoPdf.ViewerPreferences.DecryptString("", 15));
			stringBuilder.Append(this.phone);
			stringBuilder.Append(EvoPdf.ViewerPreferences.DecryptString("", 15));
			stringBuilder.Append(this.expires.ToString(EvoPdf.ViewerPreferences.DecryptString("", 15)));
			stringBuilder.Append(EvoPdf.ViewerPreferences.DecryptString("", 15));
			stringBuilder.Append(this.count.ToString());
			return stringBuilder.ToString();
		}

		public static UserRecord Parse(string text)
		{
			// The line is accepted if it starts with either marker, but only the first marker sets
			// Verified. A line with neither marker throws ConfigurationException.
			bool isVerified = text.StartsWith(EvoPdf.ViewerPreferences.DecryptString("", 12));
			if (!text.StartsWith(EvoPdf.ViewerPreferences.DecryptString("", 12)) && !isVerified)
			{
				throw new ConfigurationException(EvoPdf.ViewerPreferences.DecryptString("", 12));
			}
			// Removes exactly one character, so each marker is one character long. Fewer than five
			// fields after the split makes the indexing below throw IndexOutOfRangeException.
			text = text.Substring(1);
			UserRecord record = new UserRecord();
			string[] array = text.Split(new char[] { ' ' });
			if (array[0] == EvoPdf.ViewerPreferences.DecryptString("", 12))
			{
				record.Role = AccountType.Full;
			}
			else if (array[0] == EvoPdf.ViewerPreferences.DecryptString("", 12))
			{
				record.Role = AccountType.Customer;
			}
			else
			{
				record.Role = AccountType.Commission;
			}
			record.Name = array[1];
			record.Email = array[2];
			record.Phone = array[3];
			record.Expires = DateTime.ParseExact(array[4], EvoPdf.ViewerPreferences.DecryptString("", 12), CultureInfo.InvariantCulture);
			DateTime expiry = record.Expires;
			// Only the date part is compared. For example, 9999-12-31 gives Permanent, while
			// 2030-01-01 gives Timed.
			if (expiry.Year == DateTime.MaxValue.Year && expiry.Month == DateTime.MaxValue.Month && expiry.Day == DateTime.MaxValue.Day)
			{
				record.Active = ActiveState.Permanent;
			}
			else
			{
				record.Active = ActiveState.Timed;
			}
			// The sixth field is optional. Without it Count stays 0.
			if (array.Length > 5)
			{
				record.Count = int.Parse(array[5]);
			}
			record.Verified = isVerified;
			return record;
		}
	}
}
