using System;
using System.Security.Cryptography;
using System.Text;

namespace talvira
{
	//the licence of a converter or document: evaluation mode unless the key is a licence text signed with the product secret
	internal class VersionCheck
	{
		private string key;
		private string secret;
		private string[] revokedKeys;
		private string salt;
		private int version;
		private string product;
		private UserRecord record;

		public VersionCheck(string key, string secret, string[] revokedKeys, string salt, int version, string product)
		{
			this.secret = secret == null ? string.Empty : secret;
			this.revokedKeys = revokedKeys == null ? new string[0] : revokedKeys;
			this.salt = salt == null ? string.Empty : salt;
			this.version = version;
			this.product = product == null ? string.Empty : product;
			this.ᜃ(key);
		}

		//the licence key
		public string ᜅ()
		{
			return this.key;
		}

		//sets the licence key and verifies it again
		public void ᜃ(string key)
		{
			this.key = key;
			this.record = this.Verify(key);
		}

		public bool IsEvaluation()
		{
			if (this.record == null || !this.record.Verified)
			{
				return true;
			}
			return this.record.Active == ActiveState.Timed && this.record.Expires < DateTime.Today;
		}

		//a key is the licence text followed by its HMAC-SHA256 under the product secret, in base 64;
		//a null, empty, revoked, malformed or unsigned key, or no secret to check it with, gives no licence
		private UserRecord Verify(string key)
		{
			if (key == null || key.Trim().Length == 0 || this.secret.Length == 0)
			{
				return null;
			}
			for (int i = 0; i < this.revokedKeys.Length; i++)
			{
				if (key == this.revokedKeys[i])
				{
					return null;
				}
			}
			try
			{
				byte[] data = Convert.FromBase64String(key.Trim());
				if (data.Length <= 32)
				{
					return null;
				}
				byte[] expected;
				using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(this.secret + this.salt + this.product + this.version)))
				{
					expected = hmac.ComputeHash(data, 0, data.Length - 32);
				}
				int difference = 0;
				for (int i = 0; i < 32; i++)
				{
					difference |= expected[i] ^ data[data.Length - 32 + i];
				}
				if (difference != 0)
				{
					return null;
				}
				return UserRecord.Parse(Encoding.UTF8.GetString(data, 0, data.Length - 32));
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
