/*
 * Encrypts and decrypts PDF object data under passwords, and reads or writes the encryption
 * dictionary that describes the scheme. There are two families of key handling. The first uses MD5
 * to derive keys and RC4 to build the O and U entries, and encrypts objects with RC4 or, when
 * filterKind is Filtered, with AES. The second applies when Mode() is ScaleMode.Center: it checks
 * passwords with SHA-256, wraps a random 32-byte file key under each password, and encrypts every
 * object with that file key. Setters mark the state changed and clear keysComputed, so the next
 * UserKey, OwnerKey, EncryptObject or ApplyTo call rebuilds the keys through ComputeKeys. When
 * reading an existing document, ReadEncryptEntries loads the stored entries and marks the keys as
 * computed. ApplyStringValue then tests a password and, if it matches, leaves the object key or
 * file key in place for EncryptObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using talvira;

namespace talvira
{
	/// <summary>
	/// The encryptor is itself a dictionary: ApplyTo fills this instance with its own encryption
	/// entries and then lets the base class serialize it.
	/// </summary>
	internal class PdfEncryptor : ElementDictionary
	{
		/// <summary>
		/// Cache flag for ComputeKeys. Mode, permission and password setters clear it. It is set
		/// after the keys are computed and also after ReadEncryptEntries, so that values read from
		/// a file are not regenerated.
		/// </summary>
		private bool keysComputed;
		/// <summary>
		/// Stays null if creating the MD5 provider throws in the constructor; password setters and
		/// the MD5 key path then throw instead.
		/// </summary>
		private MD5CryptoServiceProvider md5;
		/// <summary>
		/// A single 256-byte permutation shared by every RC4 call; each call reinitializes it, so
		/// two RC4 operations on one instance must not overlap.
		/// </summary>
		private byte[] rc4State;
		/// <summary>
		/// First file identifier; it is mixed into the MD5 key hash and the revision-3 U entry, so
		/// it must match the ID array written with the document.
		/// </summary>
		private byte[] documentId;
		/// <summary>
		/// O and U entries. In Center mode each is 48 bytes: a 32-byte SHA-256 hash, then an 8-byte
		/// validation salt, then an 8-byte key salt.
		/// </summary>
		private byte[] ownerKey;
		private byte[] userKey;
		/// <summary>
		/// Base object key for the non-Center modes, KeyLengthBytes long; per-object keys are
		/// derived from it in EncryptObject.
		/// </summary>
		private byte[] encryptionKey;
		private ObjectFlags permissions;
		private int version;
		private bool changed;
		/// <summary>
		/// Padding table shared by all instances; each constructor stores it under staticKeyLock,
		/// and PadBytes and BytesToPassword read it.
		/// </summary>
		private static byte[] staticKey;
		private static object staticKeyLock = new object();
		private bool initialized;
		/// <summary>
		/// The signed P integer as written to or read from the dictionary; permissions holds only
		/// the flag bits.
		/// </summary>
		private int permissionValue;
		private string ownerPassword = string.Empty;
		private string userPassword = string.Empty;
		private ScaleMode mode = ScaleMode.Stretch;
		private RenderMode filterKind = RenderMode.Normal;
		/// <summary>
		/// Four bytes appended to the per-object key before hashing, only when filterKind is
		/// Filtered.
		/// </summary>
		private static readonly byte[] objectKeySalt = new byte[] { 0x73, 0x41, 0x6C, 0x54 };
		/// <summary>
		/// UE, OE and Perms entries, used only in Center mode.
		/// </summary>
		private byte[] userEncryptedFileKey;
		private byte[] ownerEncryptedFileKey;
		private byte[] encryptedPermissions;
		/// <summary>
		/// 32-byte AES-256 key used for every object in Center mode. It is random when writing, and
		/// DecryptFileKey recovers it from UE or OE when reading.
		/// </summary>
		private byte[] fileKey;
		/// <summary>
		/// 16-byte salts: bytes 0-7 are the validation salt and bytes 8-15 the key salt.
		/// </summary>
		private byte[] userSalt;
		private byte[] ownerSalt;
		private RandomNumberGenerator random = RandomNumberGenerator.Create();
		private SHA256Managed sha256;
		/// <summary>
		/// When false and Version() is above 2, four 0xFF bytes are added to the MD5 input of
		/// ComputeEncryptionKey.
		/// </summary>
		private bool encryptEnabled = true;
		/// <summary>
		/// V and R as read from a dictionary; when positive, WriteEncryptEntries writes them back
		/// instead of values derived from mode.
		/// </summary>
		private int versionValue;
		private int revisionValue;
		/// <summary>
		/// Key length in bits from the Length entry. Zero makes KeyLengthBytes fall back to a
		/// default per mode.
		/// </summary>
		private int keyLengthBits;

		/// <summary>
		/// Creates the SHA-256 instance on first use and reuses it afterwards.
		/// </summary>
		private SHA256Managed Sha256Hasher()
		{
			if (this.sha256 == null)
			{
				this.sha256 = new SHA256Managed();
			}
			return this.sha256;
		}

		/// <summary>
		/// Both array items are the same string object built from DocumentId(). Calling this fixes
		/// the random ID if none exists yet, so the written ID matches the one used in key
		/// derivation.
		/// </summary>
		public ElementList CreateFileIdArray()
		{
			TextString text = new TextString(this.DocumentId());
			text.IsLoaded = false;
			ElementList list = new ElementList();
			list.AppendItem(text);
			list.AppendItem(text);
			return list;
		}

		public ScaleMode Mode()
		{
			return this.mode;
		}

		/// <summary>
		/// Only a real change marks the state changed and forces the keys to be recomputed.
		/// </summary>
		public void SetMode(ScaleMode value)
		{
			if (this.mode != value)
			{
				this.mode = value;
				this.changed = true;
				this.keysComputed = false;
			}
		}

		public RenderMode FilterKind()
		{
			return this.filterKind;
		}

		public void SetFilterKind(RenderMode value)
		{
			this.filterKind = value;
		}

		internal ObjectFlags Permissions()
		{
			return this.permissions;
		}

		/// <summary>
		/// P is derived from the flags. OR with -3904 (0xFFFFF0C0) forces bits 0xC0 and everything
		/// from 0x1000 upward, and AND with -4 clears the two lowest bits. For example, flags 0x4
		/// give 0xFFFFF0C4 (-3900). When Version() is above 2, only the low 12 bits are kept,
		/// giving 0xC4 (196). Version() is read here, so changing the mode later does not recompute
		/// this value.
		/// </summary>
		internal void SetPermissions(ObjectFlags value)
		{
			this.changed = true;
			this.permissions = value;
			this.permissionValue = (((int)this.permissions | -3904) & -4);
			if (this.Version() > 2)
			{
				this.permissionValue &= 4095;
			}
			this.keysComputed = false;
		}

		/// <summary>
		/// A nonzero explicit version wins. Otherwise ScaleMode.Fit reports 2 and every other mode,
		/// Center included, reports 3.
		/// </summary>
		public int Version()
		{
			if (this.version != 0)
			{
				return this.version;
			}
			if (this.Mode() == ScaleMode.Fit)
			{
				return 2;
			}
			return 3;
		}

		internal string OwnerPassword()
		{
			return this.ownerPassword;
		}

		/// <summary>
		/// Null is rejected, and the MD5 provider is required whatever the mode. Setting the same
		/// value again changes nothing.
		/// </summary>
		internal void SetOwnerPassword(string value)
		{
			if (value == null)
			{
				throw new Exception("ERRMSG_NULL_PASSWORD_NOT_ALLOWED");
			}
			if (this.Md5Hasher() == null)
			{
				throw new Exception("ERRMSG_MD5_NOT_AVAILABLE");
			}
			if (this.ownerPassword != value)
			{
				this.changed = true;
				this.ownerPassword = value;
				this.keysComputed = false;
			}
		}

		internal string UserPassword()
		{
			return this.userPassword;
		}

		internal void SetUserPassword(string value)
		{
			if (value == null)
			{
				throw new Exception("ERRMSG_NULL_PASSWORD_NOT_ALLOWED");
			}
			if (this.Md5Hasher() == null)
			{
				throw new Exception("ERRMSG_MD5_NOT_AVAILABLE");
			}
			if (this.userPassword != value)
			{
				this.changed = true;
				this.userPassword = value;
				this.keysComputed = false;
			}
		}

		/// <summary>
		/// Generates a random 16-byte ID on first use and returns the same array afterwards.
		/// </summary>
		protected byte[] DocumentId()
		{
			if (this.documentId == null)
			{
				this.documentId = new byte[16];
				this.random.GetBytes(this.documentId);
			}
			return this.documentId;
		}

		protected byte[] Rc4State()
		{
			return this.rc4State;
		}

		protected void SetRc4State(byte[] state)
		{
			if (this.rc4State != state)
			{
				this.rc4State = state;
			}
		}

		protected MD5CryptoServiceProvider Md5Hasher()
		{
			return this.md5;
		}

		/// <summary>
		/// Code page 28591 (ISO-8859-1) turns each password character into one byte before padding.
		/// </summary>
		protected Encoding TextEncoding()
		{
			return Encoding.GetEncoding(28591);
		}

		protected byte[] EncryptionKey()
		{
			return this.encryptionKey;
		}

		protected void SetEncryptionKey(byte[] key)
		{
			if (this.encryptionKey != key)
			{
				this.encryptionKey = key;
			}
		}

		/// <summary>
		/// Nonzero permission flags other than all eight flags count as a restriction and give
		/// true. With no flags, or all of them, the result depends on whether either password is
		/// non-empty. The result is false whenever initialized is false.
		/// </summary>
		internal bool IsPasswordValid()
		{
			ObjectFlags flags = this.Permissions();
			ObjectFlags allFlags = ObjectFlags.Print | ObjectFlags.Modify | ObjectFlags.Copy | ObjectFlags.Annotate | ObjectFlags.FillForms | ObjectFlags.Extract | ObjectFlags.Assemble | ObjectFlags.HighQualityPrint;
			bool result;
			if ((int)flags != 0 && flags != allFlags)
			{
				result = true;
			}
			else
			{
				result = this.userPassword.Length > 0 || this.ownerPassword.Length > 0;
			}
			if (!this.initialized)
			{
				return false;
			}
			return result;
		}

		internal void SetInitialized(bool value)
		{
			this.initialized = value;
		}

		/// <summary>
		/// UserKey and OwnerKey both run ComputeKeys first, so reading them may generate keys,
		/// salts and, in Center mode, a new file key.
		/// </summary>
		internal byte[] UserKey()
		{
			this.ComputeKeys();
			return this.userKey;
		}

		internal byte[] OwnerKey()
		{
			this.ComputeKeys();
			return this.ownerKey;
		}

		internal bool HasChanged()
		{
			return this.changed;
		}

		internal bool EncryptEnabled()
		{
			return this.encryptEnabled;
		}

		internal void SetEncryptEnabled(bool value)
		{
			this.encryptEnabled = value;
		}

		protected static byte[] StaticKey()
		{
			return PdfEncryptor.staticKey;
		}

		/// <summary>
		/// Monitor.Enter/Exit inside try/finally behaves like a lock statement, so concurrent
		/// constructors replace the shared table one at a time.
		/// </summary>
		protected static void SetStaticKey(byte[] key)
		{
			object lockObject = PdfEncryptor.staticKeyLock;
			Monitor.Enter(lockObject);
			try
			{
				if (PdfEncryptor.staticKey != key)
				{
					PdfEncryptor.staticKey = key;
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}

		/// <summary>
		/// The static table is set first because PadPassword reads it. SetPermissions runs while
		/// mode is still its default, ScaleMode.Stretch, so Version() is 3 and the 12-bit mask
		/// applies. A failure to create MD5 is swallowed, leaving md5 null.
		/// </summary>
		internal PdfEncryptor()
		{
			PdfEncryptor.SetStaticKey(new byte[] { 0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08, 0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A });
			this.SetRc4State(new byte[256]);
			this.SetInitialized(true);
			this.SetPermissions(ObjectFlags.Default);
			try
			{
				this.md5 = new MD5CryptoServiceProvider();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Loads an existing encryption dictionary. Only the Standard filter is accepted.
		/// </summary>
		internal void ReadEncryptEntries(ElementDictionary dictionary)
		{
			if (dictionary == null)
			{
				throw new Exception("ERRMSG_ENCRYPTDICT_NOT_AVAILABLE");
			}
			ViewerPreference filter = PdfObjectWriter.Unwrap(dictionary["Filter"]) as ViewerPreference;
			if (filter.Name != "Standard")
			{
				throw new Exception("ERRMSG_UNSUPPORTED_FILTER (" + filter.Name + ")");
			}
			// Bits 3903 (0xF3F) are kept as flags; they are exactly the bits that SetPermissions
			// does not force with -3904.
			this.permissionValue = dictionary.GetInteger("P");
			this.permissions = (ObjectFlags)(this.permissionValue & 3903);
			// At this point mode holds the R number cast to ScaleMode; the length-based choice
			// below replaces it.
			this.mode = (ScaleMode)dictionary.GetInteger("R");
			this.versionValue = dictionary.GetInteger("V");
			this.revisionValue = dictionary.GetInteger("R");
			// An R of 4 whose value differs from V is rejected.
			if (this.mode == (ScaleMode)4 && (int)this.mode != dictionary.GetInteger("V"))
			{
				throw new Exception("ERRMSG_INVALID_ENCRYPTION_INFO");
			}
			// An R of 5 carries the UE, OE and Perms entries, which the AES password checks need.
			if (this.mode == (ScaleMode)5)
			{
				this.userEncryptedFileKey = dictionary.GetObject("UE").Bytes;
				this.ownerEncryptedFileKey = dictionary.GetObject("OE").Bytes;
				this.encryptedPermissions = dictionary.GetObject("Perms").Bytes;
			}
			this.userKey = dictionary.GetObject("U").Bytes;
			this.ownerKey = dictionary.GetObject("O").Bytes;
			// With no Length entry, the default comes from the R value stored in mode:
			// ScaleMode.Fit gives 40 bits, Stretch 128, anything else 256.
			if (dictionary.HasName("Length"))
			{
				this.keyLengthBits = dictionary.GetInteger("Length");
			}
			else if (this.mode == ScaleMode.Fit)
			{
				this.keyLengthBits = 40;
			}
			else if (this.mode == ScaleMode.Stretch)
			{
				this.keyLengthBits = 128;
			}
			else
			{
				this.keyLengthBits = 256;
			}
			// Chooses the working mode from the length and V. For example, 128 bits with V 2 gives
			// Stretch with RC4; 128 with V 4 gives Stretch with AES unless StdCF's CFM is V2; 40
			// gives Fit; 256 gives Center; 64 with V 2 gives Stretch.
			if (this.keyLengthBits == 128 && dictionary.GetInteger("V") < 4)
			{
				this.mode = ScaleMode.Stretch;
				this.filterKind = RenderMode.Normal;
			}
			else if (this.keyLengthBits == 128 && dictionary.GetInteger("V") == 4)
			{
				this.mode = ScaleMode.Stretch;
				if ((((dictionary["CF"] as ElementDictionary)["StdCF"] as ElementDictionary)["CFM"] as ViewerPreference).Name != "V2")
				{
					this.filterKind = RenderMode.Filtered;
				}
				else
				{
					this.filterKind = RenderMode.Normal;
				}
			}
			else if (this.keyLengthBits == 40)
			{
				this.mode = ScaleMode.Fit;
			}
			else if (this.keyLengthBits > 128 || this.keyLengthBits <= 40 || this.keyLengthBits % 8 != 0 || dictionary.GetInteger("V") >= 4)
			{
				this.mode = ScaleMode.Center;
			}
			else
			{
				this.mode = ScaleMode.Stretch;
				this.filterKind = RenderMode.Normal;
			}
			// A length that is not a multiple of 8 first falls into the Center branch, for example
			// 100 bits, and is then rejected here.
			if (this.keyLengthBits != 0 && this.keyLengthBits % 8 != 0 && (this.mode == ScaleMode.Fit || this.mode == ScaleMode.Stretch || this.mode == ScaleMode.Center))
			{
				throw new Exception("ERRMSG_INVALID_LENGTH_VALUE_IN_ENCRYPTDICT");
			}
			// Marks the keys as present so that ComputeKeys does not overwrite the read O and U
			// with values built from empty passwords.
			this.keysComputed = true;
		}

		/// <summary>
		/// Tests a password against the loaded entries, trying it as the user password first and
		/// then as the owner password. The document's ID is installed first because key derivation
		/// reads DocumentId(). The previous ID is restored on failure. On success, encryptionKey or
		/// fileKey is left ready for EncryptObject.
		/// </summary>
		internal bool ApplyStringValue(string password, TextString documentIdText)
		{
			if (password == null)
			{
				throw new Exception("ERRMSG_INVALID_USE_OF_USERPASSWORD");
			}
			if (documentIdText == null)
			{
				throw new Exception("ERRMSG_DOCUMENT_ID_NOT_AVAILABLE");
			}
			bool result = false;
			byte[] previousId = this.documentId;
			this.documentId = documentIdText.Bytes.Clone() as byte[];
			if (this.CheckUserPassword(password))
			{
				this.userPassword = password;
				result = true;
			}
			else if (this.CheckOwnerPassword(password))
			{
				this.ownerPassword = password;
				result = true;
			}
			else
			{
				this.encryptionKey = null;
				result = false;
			}
			if (!result)
			{
				this.documentId = previousId;
			}
			return result;
		}

		/// <summary>
		/// objectNumber carries the object number in its low 32 bits and the generation in the high
		/// 32 bits. Only the low three bytes of the number and the low two bytes of the generation
		/// enter the key. Center mode skips per-object keys and uses fileKey directly.
		/// </summary>
		internal byte[] EncryptObject(long objectNumber, byte[] data, bool encrypt)
		{
			if (data == null)
			{
				throw new Exception("ERRMSG_MD5_PASSWORD_NOT_AVAILABLE");
			}
			this.ComputeKeys();
			if (this.Mode() == ScaleMode.Center)
			{
				if (encrypt)
				{
					return this.EncryptWithFileKey(data);
				}
				return this.DecryptWithFileKey(data);
			}
			int generation = (int)(objectNumber >> 32);
			int length;
			byte[] key;
			// With a 5-byte key, the buffer is 10 bytes and the length is recorded as 10 before
			// hashing. HashObjectKey returns the full 16-byte MD5 hash because 10 is not above 16,
			// and Math.Min then uses the first 10 bytes as the RC4 key.
			if (this.EncryptionKey().Length == 5)
			{
				key = new byte[this.EncryptionKey().Length + 5];
				int index = 0;
				int count = this.EncryptionKey().Length;
				while (index < count)
				{
					key[index] = this.EncryptionKey()[index];
					index++;
				}
				int position = this.EncryptionKey().Length - 1;
				key[++position] = (byte)objectNumber;
				key[++position] = (byte)(objectNumber >> 8);
				key[++position] = (byte)(objectNumber >> 16);
				key[++position] = (byte)generation;
				key[++position] = (byte)(generation >> 8);
				length = key.Length;
				key = this.HashObjectKey(key);
			}
			else
			{
				// Other key lengths hash key plus object and generation bytes, with the salt added
				// for AES, and use all 16 MD5 bytes. For example, a 16-byte key gives a 21-byte
				// input, or 25 bytes with AES.
				if (this.FilterKind() != RenderMode.Filtered)
				{
					key = new byte[this.EncryptionKey().Length + 5];
				}
				else
				{
					key = new byte[this.EncryptionKey().Length + 9];
				}
				Array.Copy(this.EncryptionKey(), key, this.EncryptionKey().Length);
				int position = this.EncryptionKey().Length - 1;
				key[++position] = (byte)objectNumber;
				key[++position] = (byte)(objectNumber >> 8);
				key[++position] = (byte)(objectNumber >> 16);
				key[++position] = (byte)generation;
				key[++position] = (byte)(generation >> 8);
				if (this.FilterKind() == RenderMode.Filtered)
				{
					key[++position] = objectKeySalt[0];
					key[++position] = objectKeySalt[1];
					key[++position] = objectKeySalt[2];
					key[++position] = objectKeySalt[3];
				}
				key = this.Md5Hasher().ComputeHash(key);
				length = key.Length;
			}
			length = Math.Min(length, key.Length);
			if (this.FilterKind() != RenderMode.Filtered)
			{
				// RC4 is its own inverse, so the encrypt flag does not matter on this path.
				return this.Rc4(data, key, length);
			}
			if (!encrypt)
			{
				return this.DecryptAes(data, key);
			}
			return this.EncryptAes(data, key);
		}

		/// <summary>
		/// UserKey() and OwnerKey() run ComputeKeys before the entries are written. Length is
		/// written in bits, for example 5 bytes becomes 40.
		/// </summary>
		internal void WriteEncryptEntries(ElementDictionary dictionary)
		{
			dictionary.SetText("Filter", "Standard");
			dictionary.SetNumber("P", this.permissionValue);
			TextString userKeyText = new TextString(this.UserKey());
			userKeyText.IsLoaded = false;
			dictionary.Assign("U", userKeyText);
			TextString ownerKeyText = new TextString(this.OwnerKey());
			ownerKeyText.IsLoaded = false;
			dictionary.Assign("O", ownerKeyText);
			dictionary.SetNumber("Length", this.KeyLengthBytes() * 8);
			// The RC4 branch derives V from the mode's numeric value and R from that value plus
			// one, unless values were read from a file; it writes no crypt filters.
			if (this.filterKind != RenderMode.Filtered && this.Mode() != ScaleMode.Center)
			{
				if (this.versionValue > 0)
				{
					dictionary.SetNumber("V", this.versionValue);
				}
				else
				{
					dictionary.SetNumber("V", (int)this.mode);
				}
				if (this.revisionValue > 0)
				{
					dictionary.SetNumber("R", this.revisionValue);
				}
				else
				{
					dictionary.SetNumber("R", (int)this.mode + 1);
				}
				return;
			}
			// The AES branch uses the mode value plus two for both V and R, and points the stream
			// and string filters at StdCF.
			if (this.versionValue > 0)
			{
				dictionary.SetNumber("V", this.versionValue);
			}
			else
			{
				dictionary.SetNumber("V", (int)this.mode + 2);
			}
			if (this.revisionValue > 0)
			{
				dictionary.SetNumber("R", this.revisionValue);
			}
			else
			{
				dictionary.SetNumber("R", (int)this.mode + 2);
			}
			dictionary.SetText("StmF", "StdCF");
			dictionary.SetText("StrF", "StdCF");
			dictionary.Assign("CF", new ElementDictionary(this.CreateCryptFilters()));
			// Only Center mode writes the wrapped file keys and the encrypted permissions block.
			if (this.Mode() == ScaleMode.Center)
			{
				TextString userFileKeyText = new TextString(this.userEncryptedFileKey);
				userFileKeyText.IsLoaded = false;
				dictionary.Assign("UE", userFileKeyText);
				TextString ownerFileKeyText = new TextString(this.ownerEncryptedFileKey);
				ownerFileKeyText.IsLoaded = false;
				dictionary.Assign("OE", ownerFileKeyText);
				TextString permissionsText = new TextString(this.encryptedPermissions);
				permissionsText.IsLoaded = false;
				dictionary.Assign("Perms", permissionsText);
			}
		}

		/// <summary>
		/// The password is converted with TextEncoding and then padded to 32 bytes.
		/// </summary>
		private byte[] PadPassword(string password)
		{
			if (password == null)
			{
				throw new Exception("ERRMSG_NULL_PASSWORD_NOT_ALLOWED");
			}
			byte[] bytes = this.TextEncoding().GetBytes(password);
			return this.PadBytes(bytes);
		}

		/// <summary>
		/// A 5-byte input keeps its 5 bytes, followed by the first 27 bytes of the static table.
		/// Inputs of 32 bytes or more are cut to 32, and an empty input yields the whole table.
		/// Null throws.
		/// </summary>
		private byte[] PadBytes(byte[] data)
		{
			if (data != null)
			{
				byte[] padded = new byte[32];
				int length = data.Length;
				if (length >= 32)
				{
					Array.Copy(data, 0, padded, 0, Math.Min(length, 32));
				}
				else
				{
					if (length > 0)
					{
						Array.Copy(data, 0, padded, 0, length);
					}
					Array.Copy(PdfEncryptor.StaticKey(), 0, padded, length, 32 - length);
				}
				return padded;
			}
			throw new Exception("ERRMSG_NULL_PASSWORD_NOT_ALLOWED");
		}

		private byte[] Rc4(byte[] data, byte[] key)
		{
			return this.Rc4(data, key, key.Length);
		}

		/// <summary>
		/// Each call runs key scheduling into the shared state first. The keyLength parameter is
		/// then reused as the data length for the keystream loop, and the output has the same
		/// length as the input.
		/// </summary>
		private byte[] Rc4(byte[] data, byte[] key, int keyLength)
		{
			byte[] output = new byte[data.Length];
			this.InitializeRc4(key, keyLength);
			keyLength = data.Length;
			int x = 0;
			int y = 0;
			int i = 0;
			while (i < keyLength)
			{
				x = (x + 1) % 256;
				y = (y + this.Rc4State()[x]) % 256;
				byte swap = this.Rc4State()[x];
				this.Rc4State()[x] = this.Rc4State()[y];
				this.Rc4State()[y] = swap;
				int index = (this.Rc4State()[x] + this.Rc4State()[y]) % 256;
				byte keyByte = this.Rc4State()[index];
				output[i] = (byte)(data[i] ^ keyByte);
				i++;
			}
			return output;
		}

		/// <summary>
		/// A fresh random 16-byte IV is used on every call. The engine output is sized with
		/// AdvanceIndex for the bulk bytes, and whatever GetBytesAvailable reports is then flushed
		/// by TransformFinalBlock. MemoryStream.ToArray still returns the contents after Dispose.
		/// </summary>
		private byte[] EncryptAes(byte[] data, byte[] key)
		{
			MemoryStream memoryStream = new MemoryStream();
			byte[] iv = this.CreateRandomIv();
			CipherModeEngine engine = new CipherModeEngine(key, iv, true);
			byte[] buffer = new byte[engine.AdvanceIndex(data.Length)];
			engine.ProcessBytes(data, 0, data.Length, buffer, 0);
			memoryStream.Write(buffer, 0, buffer.Length);
			buffer = new byte[engine.GetBytesAvailable()];
			engine.TransformFinalBlock(buffer);
			memoryStream.Write(buffer, 0, buffer.Length);
			memoryStream.Dispose();
			return memoryStream.ToArray();
		}

		/// <summary>
		/// The first 16 bytes of the data are taken as the IV. Input of 16 bytes or fewer is
		/// returned unchanged, for example a 16-byte input leaves nothing after the IV.
		/// TransformFinalBlock returns how many bytes it produced, and the final buffer is trimmed
		/// to that count.
		/// </summary>
		private byte[] DecryptAes(byte[] data, byte[] key)
		{
			MemoryStream memoryStream = new MemoryStream();
			byte[] iv = new byte[16];
			int remaining = data.Length;
			int offset = 0;
			int count = Math.Min(iv.Length - offset, remaining);
			Array.Copy(data, 0, iv, offset, count);
			remaining -= count;
			offset += count;
			if (offset != iv.Length || remaining <= 0)
			{
				return data;
			}
			CipherModeEngine engine = new CipherModeEngine(key, iv, false);
			byte[] buffer = new byte[engine.AdvanceIndex(remaining)];
			engine.ProcessBytes(data, offset, remaining, buffer, 0);
			memoryStream.Write(buffer, 0, buffer.Length);
			buffer = new byte[engine.GetBytesAvailable()];
			remaining = engine.TransformFinalBlock(buffer);
			if (buffer.Length == remaining)
			{
				memoryStream.Write(buffer, 0, buffer.Length);
			}
			else
			{
				byte[] trimmed = new byte[remaining];
				Array.Copy(buffer, 0, trimmed, 0, remaining);
				memoryStream.Write(trimmed, 0, trimmed.Length);
			}
			memoryStream.Dispose();
			return memoryStream.ToArray();
		}

		private byte[] EncryptWithFileKey(byte[] data)
		{
			return this.EncryptAes(data, this.fileKey);
		}

		private byte[] DecryptWithFileKey(byte[] data)
		{
			return this.DecryptAes(data, this.fileKey);
		}

		private byte[] CreateRandomIv()
		{
			byte[] iv = new byte[16];
			this.random.GetBytes(iv);
			return iv;
		}

		/// <summary>
		/// RC4 key scheduling: the key is repeated cyclically over 256 bytes, so a 5-byte key fills
		/// position i with key[i % 5]. The state is then shuffled in a single pass.
		/// </summary>
		private void InitializeRc4(byte[] key, int keyLength)
		{
			byte[] expandedKey = new byte[256];
			int index = 0;
			while (index < 256)
			{
				expandedKey[index] = key[index % keyLength];
				this.Rc4State()[index] = (byte)index;
				index++;
			}
			int j = 0;
			int i = 0;
			while (i < 256)
			{
				j = (j + this.Rc4State()[i] + expandedKey[i]) % 256;
				byte swap = this.Rc4State()[i];
				this.Rc4State()[i] = this.Rc4State()[j];
				this.Rc4State()[j] = swap;
				i++;
			}
		}

		/// <summary>
		/// Converts the read length from bits to bytes, so 128 bits gives 16. With no length set,
		/// ScaleMode.Fit gives 5, Stretch 16, and every other mode 32.
		/// </summary>
		protected internal int KeyLengthBytes()
		{
			if (this.keyLengthBits != 0)
			{
				return this.keyLengthBits / 8;
			}
			if (this.Mode() == ScaleMode.Fit)
			{
				return 5;
			}
			if (this.Mode() != ScaleMode.Stretch)
			{
				return 32;
			}
			return 16;
		}

		/// <summary>
		/// An empty owner password falls back to the user password. The padded user password is
		/// RC4-encrypted with the owner hash. When Version() is above 2, nineteen more passes
		/// follow, each with the key XORed with the round number 1 through 19.
		/// </summary>
		private byte[] ComputeOwnerKey()
		{
			string password;
			if (this.OwnerPassword() == null || this.OwnerPassword().Length == 0)
			{
				password = this.UserPassword();
			}
			else
			{
				password = this.OwnerPassword();
			}
			byte[] key = this.ComputeOwnerHash(password);
			byte[] padded = this.PadPassword(this.UserPassword());
			byte[] result = this.Rc4(padded, key, key.Length);
			if (this.Version() > 2)
			{
				for (byte round = 1; round < 20; round++)
				{
					byte[] roundKey = this.XorBytes(key, round);
					result = this.Rc4(result, roundKey, roundKey.Length);
				}
			}
			return result;
		}

		/// <summary>
		/// Draws a new owner salt. The value is SHA-256 over the UTF-8 password, the validation
		/// salt and the whole userKey, followed by both salt halves, 48 bytes in all. userKey must
		/// therefore already be computed.
		/// </summary>
		private byte[] ComputeOwnerValidationKey()
		{
			byte[] validationSalt = new byte[8];
			byte[] keySalt = new byte[8];
			this.ownerSalt = new byte[16];
			this.random.GetBytes(this.ownerSalt);
			byte[] passwordBytes = Encoding.UTF8.GetBytes(this.ownerPassword);
			Array.Copy(this.ownerSalt, 0, validationSalt, 0, 8);
			Array.Copy(this.ownerSalt, 8, keySalt, 0, 8);
			byte[] input = new byte[passwordBytes.Length + validationSalt.Length + this.userKey.Length];
			Array.Copy(passwordBytes, 0, input, 0, passwordBytes.Length);
			Array.Copy(validationSalt, 0, input, passwordBytes.Length, validationSalt.Length);
			Array.Copy(this.userKey, 0, input, passwordBytes.Length + validationSalt.Length, this.userKey.Length);
			byte[] hash = this.Sha256Hasher().ComputeHash(input);
			byte[] result = new byte[hash.Length + validationSalt.Length + keySalt.Length];
			Array.Copy(hash, 0, result, 0, hash.Length);
			Array.Copy(validationSalt, 0, result, hash.Length, validationSalt.Length);
			Array.Copy(keySalt, 0, result, hash.Length + validationSalt.Length, keySalt.Length);
			return result;
		}

		/// <summary>
		/// The key salt half of ownerSalt replaces the validation salt in the hash. The hash is
		/// used as an AES-256-CBC key with a zero IV and no padding, which encrypts the 32-byte
		/// fileKey into 32 bytes. ownerSalt and fileKey must exist before this runs.
		/// </summary>
		private byte[] ComputeOwnerEncryptedFileKey()
		{
			byte[] validationSalt = new byte[8];
			byte[] keySalt = new byte[8];
			byte[] passwordBytes = Encoding.UTF8.GetBytes(this.ownerPassword);
			Array.Copy(this.ownerSalt, 0, validationSalt, 0, 8);
			Array.Copy(this.ownerSalt, 8, keySalt, 0, 8);
			byte[] input = new byte[passwordBytes.Length + validationSalt.Length + this.userKey.Length];
			Array.Copy(passwordBytes, 0, input, 0, passwordBytes.Length);
			Array.Copy(keySalt, 0, input, passwordBytes.Length, validationSalt.Length);
			Array.Copy(this.userKey, 0, input, passwordBytes.Length + validationSalt.Length, this.userKey.Length);
			byte[] hash = this.Sha256Hasher().ComputeHash(input);
			Rijndael rijndael = Rijndael.Create();
			rijndael.Mode = CipherMode.CBC;
			rijndael.KeySize = 256;
			rijndael.Key = hash;
			rijndael.IV = new byte[16];
			rijndael.Padding = PaddingMode.None;
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write);
			cryptoStream.Write(this.fileKey, 0, this.fileKey.Length);
			cryptoStream.Close();
			memoryStream.Dispose();
			return memoryStream.ToArray();
		}

		/// <summary>
		/// MD5 of the padded password, rehashed 50 more times when Version() is above 2, then cut
		/// to KeyLengthBytes. A length above the 16-byte MD5 output would make Array.Copy throw.
		/// </summary>
		private byte[] ComputeOwnerHash(string password)
		{
			byte[] padded = this.PadPassword(password);
			byte[] hash = this.Md5Hasher().ComputeHash(padded);
			if (this.Version() > 2)
			{
				for (int i = 0; i < 50; i++)
				{
					hash = this.Md5Hasher().ComputeHash(hash);
				}
			}
			byte[] key = new byte[this.KeyLengthBytes()];
			Array.Copy(hash, key, key.Length);
			return key;
		}

		/// <summary>
		/// The branch depends on which salt is set: the owner verifier sets ownerSalt, and the user
		/// verifier clears it. The key is rebuilt with the key salt, then OE or UE is decrypted
		/// with AES-256-CBC, zero IV and no padding, into fileKey.
		/// </summary>
		private void DecryptFileKey(string password)
		{
			byte[] key = null;
			byte[] encrypted = null;
			if (this.ownerSalt != null)
			{
				byte[] validationSalt = new byte[8];
				byte[] keySalt = new byte[8];
				byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
				byte[] userKeyPart = new byte[48];
				Array.Copy(this.userKey, 0, userKeyPart, 0, 48);
				Array.Copy(this.ownerSalt, 0, validationSalt, 0, 8);
				Array.Copy(this.ownerSalt, 8, keySalt, 0, 8);
				byte[] input = new byte[passwordBytes.Length + validationSalt.Length + userKeyPart.Length];
				Array.Copy(passwordBytes, 0, input, 0, passwordBytes.Length);
				Array.Copy(keySalt, 0, input, passwordBytes.Length, keySalt.Length);
				Array.Copy(userKeyPart, 0, input, passwordBytes.Length + validationSalt.Length, userKeyPart.Length);
				key = this.Sha256Hasher().ComputeHash(input);
				encrypted = this.ownerEncryptedFileKey;
			}
			else if (this.userSalt != null)
			{
				byte[] validationSalt = new byte[8];
				byte[] keySalt = new byte[8];
				byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
				Array.Copy(this.userSalt, 0, validationSalt, 0, 8);
				Array.Copy(this.userSalt, 8, keySalt, 0, 8);
				byte[] input = new byte[passwordBytes.Length + keySalt.Length];
				Array.Copy(passwordBytes, 0, input, 0, passwordBytes.Length);
				Array.Copy(keySalt, 0, input, passwordBytes.Length, keySalt.Length);
				key = this.Sha256Hasher().ComputeHash(input);
				encrypted = this.userEncryptedFileKey;
			}
			Rijndael rijndael = Rijndael.Create();
			rijndael.Mode = CipherMode.CBC;
			rijndael.KeySize = 256;
			rijndael.Key = key;
			rijndael.IV = new byte[16];
			rijndael.Padding = PaddingMode.None;
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateDecryptor(), CryptoStreamMode.Write);
			cryptoStream.Write(encrypted, 0, encrypted.Length);
			cryptoStream.Close();
			memoryStream.Dispose();
			this.fileKey = memoryStream.ToArray();
		}

		/// <summary>
		/// Returns a new array; the input is not changed.
		/// </summary>
		private byte[] XorBytes(byte[] data, byte value)
		{
			if (data == null)
			{
				throw new Exception("ERRMSG_INVALID_KEY_VALUE");
			}
			byte[] result = new byte[data.Length];
			int i = 0;
			int count = data.Length;
			while (i < count)
			{
				result[i] = (byte)(data[i] ^ value);
				i++;
			}
			return result;
		}

		/// <summary>
		/// The MD5 input is the padded password, the O entry, P as four little-endian bytes and the
		/// document ID. For example, P -3904 contributes C0 F0 FF FF. When Version() is above 2,
		/// the hash is rehashed 50 times over its first KeyLengthBytes bytes. The result is stored
		/// in encryptionKey, and that same array is returned.
		/// </summary>
		private byte[] ComputeEncryptionKey(string password, byte[] ownerEntry)
		{
			if (password == null)
			{
				throw new Exception("ERRMSG_NULL_PASSWORD_NOT_ALLOWED");
			}
			if (ownerEntry == null)
			{
				throw new Exception("ERRMSG_INVALID_KEY_VALUE");
			}
			byte[] padded = this.PadPassword(password);
			List<byte> list = new List<byte>();
			list.AddRange(padded);
			list.AddRange(ownerEntry);
			byte[] permissionBytes = new byte[]
			{
				(byte)this.permissionValue,
				(byte)(this.permissionValue >> 8),
				(byte)(this.permissionValue >> 16),
				(byte)(this.permissionValue >> 24)
			};
			list.AddRange(permissionBytes);
			list.AddRange(this.DocumentId());
			if (this.Version() > 2 && !this.EncryptEnabled())
			{
				list.Add(255);
				list.Add(255);
				list.Add(255);
				list.Add(255);
			}
			byte[] input = list.ToArray();
			if (this.Md5Hasher() == null)
			{
				throw new Exception("ERRMSG_MD5_NOT_AVAILABLE");
			}
			byte[] hash = this.Md5Hasher().ComputeHash(input);
			int length = this.KeyLengthBytes();
			if (this.Version() > 2)
			{
				for (int i = 0; i < 50; i++)
				{
					byte[] part = new byte[length];
					Array.Copy(hash, part, part.Length);
					hash = this.Md5Hasher().ComputeHash(part);
				}
			}
			this.SetEncryptionKey(new byte[length]);
			Array.Copy(hash, this.EncryptionKey(), this.EncryptionKey().Length);
			return this.EncryptionKey();
		}

		/// <summary>
		/// A new random 32-byte file key; it must be created before UE, OE and Perms are computed.
		/// </summary>
		private void CreateFileKey()
		{
			this.fileKey = new byte[32];
			this.random.GetBytes(this.fileKey);
		}

		/// <summary>
		/// Version 2 selects the 32-byte RC4 entry; every other version selects the hashed entry.
		/// </summary>
		private byte[] ComputeUserKey()
		{
			byte[] result;
			if (this.Version() == 2)
			{
				result = this.ComputeUserKeyRevision2();
			}
			else
			{
				result = this.ComputeUserKeyRevision3();
			}
			return result;
		}

		/// <summary>
		/// Draws a new user salt. The value is SHA-256 of the UTF-8 password plus the validation
		/// salt, followed by both salt halves, 48 bytes in all.
		/// </summary>
		private byte[] ComputeUserValidationKey()
		{
			byte[] validationSalt = new byte[8];
			byte[] keySalt = new byte[8];
			this.userSalt = new byte[16];
			this.random.GetBytes(this.userSalt);
			byte[] passwordBytes = Encoding.UTF8.GetBytes(this.userPassword);
			Array.Copy(this.userSalt, 0, validationSalt, 0, 8);
			Array.Copy(this.userSalt, 8, keySalt, 0, 8);
			byte[] input = new byte[passwordBytes.Length + validationSalt.Length];
			Array.Copy(passwordBytes, 0, input, 0, passwordBytes.Length);
			Array.Copy(validationSalt, 0, input, passwordBytes.Length, validationSalt.Length);
			byte[] hash = this.Sha256Hasher().ComputeHash(input);
			byte[] result = new byte[hash.Length + validationSalt.Length + keySalt.Length];
			Array.Copy(hash, 0, result, 0, hash.Length);
			Array.Copy(validationSalt, 0, result, hash.Length, validationSalt.Length);
			Array.Copy(keySalt, 0, result, hash.Length + validationSalt.Length, keySalt.Length);
			return result;
		}

		/// <summary>
		/// Wraps fileKey under SHA-256 of the password plus the key salt, using the same AES-CBC
		/// settings as the owner wrap.
		/// </summary>
		private byte[] ComputeUserEncryptedFileKey()
		{
			byte[] validationSalt = new byte[8];
			byte[] keySalt = new byte[8];
			byte[] passwordBytes = Encoding.UTF8.GetBytes(this.userPassword);
			Array.Copy(this.userSalt, 0, validationSalt, 0, 8);
			Array.Copy(this.userSalt, 8, keySalt, 0, 8);
			byte[] input = new byte[passwordBytes.Length + keySalt.Length];
			Array.Copy(passwordBytes, 0, input, 0, passwordBytes.Length);
			Array.Copy(keySalt, 0, input, passwordBytes.Length, keySalt.Length);
			byte[] hash = this.Sha256Hasher().ComputeHash(input);
			Rijndael rijndael = Rijndael.Create();
			rijndael.Mode = CipherMode.CBC;
			rijndael.KeySize = 256;
			rijndael.Key = hash;
			rijndael.IV = new byte[16];
			rijndael.Padding = PaddingMode.None;
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write);
			cryptoStream.Write(this.fileKey, 0, this.fileKey.Length);
			cryptoStream.Close();
			memoryStream.Dispose();
			return memoryStream.ToArray();
		}

		/// <summary>
		/// The 16-byte block holds P as four little-endian bytes, four 0xFF bytes and eight fixed
		/// bytes. It is AES-256 ECB-encrypted with fileKey and no padding, so the output is exactly
		/// 16 bytes.
		/// </summary>
		private byte[] ComputeEncryptedPermissions()
		{
			byte[] block = new byte[16];
			byte[] permissionBytes = new byte[]
			{
				(byte)this.permissionValue,
				(byte)(this.permissionValue >> 8),
				(byte)(this.permissionValue >> 16),
				(byte)(this.permissionValue >> 24)
			};
			Array.Copy(permissionBytes, 0, block, 0, permissionBytes.Length);
			int position = permissionBytes.Length;
			block[position++] = byte.MaxValue;
			block[position++] = byte.MaxValue;
			block[position++] = byte.MaxValue;
			block[position++] = byte.MaxValue;
			block[position++] = 84;
			block[position++] = 97;
			block[position++] = 100;
			block[position++] = 98;
			block[position++] = 98;
			block[position++] = 98;
			block[position++] = 98;
			block[position++] = 98;
			Rijndael rijndael = Rijndael.Create();
			rijndael.Mode = CipherMode.ECB;
			rijndael.KeySize = 256;
			rijndael.Key = this.fileKey;
			rijndael.IV = new byte[16];
			rijndael.Padding = PaddingMode.None;
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write);
			cryptoStream.Write(block, 0, block.Length);
			cryptoStream.Close();
			memoryStream.Close();
			return memoryStream.ToArray();
		}

		/// <summary>
		/// Padding an empty string yields the whole static table, and encrypting it with RC4 under
		/// the key gives a 32-byte U entry.
		/// </summary>
		private byte[] ComputeUserKeyRevision2()
		{
			if (this.EncryptionKey() == null)
			{
				throw new Exception("ERRMSG_ENCRYPTIONKEY_NOT_AVAILABLE");
			}
			byte[] padding = this.PadPassword(string.Empty);
			return this.Rc4(padding, this.EncryptionKey());
		}

		/// <summary>
		/// MD5 of the table plus the document ID, RC4-encrypted with the key, then 19 more passes
		/// with the key XORed with 1 through 19. The 16 bytes are padded to 32 with table bytes,
		/// and CheckUserPassword compares only the first 16.
		/// </summary>
		private byte[] ComputeUserKeyRevision3()
		{
			if (this.EncryptionKey() == null)
			{
				throw new Exception("ERRMSG_ENCRYPTIONKEY_NOT_AVAILABLE");
			}
			List<byte> list = new List<byte>();
			byte[] padding = this.PadPassword(string.Empty);
			list.AddRange(padding);
			list.AddRange(this.DocumentId());
			byte[] input = list.ToArray();
			byte[] hash = this.Md5Hasher().ComputeHash(input);
			byte[] firstBlock = new byte[16];
			Array.Copy(hash, 0, firstBlock, 0, firstBlock.Length);
			byte[] result = this.Rc4(firstBlock, this.EncryptionKey());
			for (byte round = 1; round < 20; round++)
			{
				byte[] roundKey = this.XorBytes(this.EncryptionKey(), round);
				result = this.Rc4(result, roundKey, roundKey.Length);
			}
			return this.PadBytes(result);
		}

		/// <summary>
		/// Order matters. In Center mode, the user entry comes before the owner entry because the
		/// owner hash includes userKey, and fileKey comes before UE, OE and Perms. Otherwise, O
		/// comes first because the encryption key hashes it, and U needs the encryption key.
		/// </summary>
		private void ComputeKeys()
		{
			if (this.keysComputed)
			{
				return;
			}
			if (this.Mode() == ScaleMode.Center)
			{
				this.userKey = this.ComputeUserValidationKey();
				this.ownerKey = this.ComputeOwnerValidationKey();
				this.CreateFileKey();
				this.userEncryptedFileKey = this.ComputeUserEncryptedFileKey();
				this.ownerEncryptedFileKey = this.ComputeOwnerEncryptedFileKey();
				this.encryptedPermissions = this.ComputeEncryptedPermissions();
			}
			else
			{
				if (this.Md5Hasher() == null)
				{
					throw new Exception("ERRMSG_NOT_ENOUGH_INFO_FOR_ENCRYPTION");
				}
				this.ownerKey = this.ComputeOwnerKey();
				this.encryptionKey = this.ComputeEncryptionKey(this.UserPassword(), this.ownerKey);
				this.userKey = this.ComputeUserKey();
			}
			this.keysComputed = true;
		}

		/// <summary>
		/// Input of 16 bytes or fewer returns the full MD5 hash. Longer input is trimmed to
		/// KeyLengthBytes plus 5, capped at 16.
		/// </summary>
		private byte[] HashObjectKey(byte[] data)
		{
			if (data == null)
			{
				throw new Exception("ERRMSG_DECRYPTION_NOT_SUPPORTED");
			}
			int length = data.Length;
			byte[] hash = this.Md5Hasher().ComputeHash(data);
			byte[] result = hash;
			if (length > 16)
			{
				int count = Math.Min(this.KeyLengthBytes() + 5, 16);
				result = new byte[count];
				Array.Copy(hash, 0, result, 0, count);
			}
			return result;
		}

		/// <summary>
		/// Overwrites encryptionKey with the key derived from the candidate password, and leaves it
		/// there whatever the outcome.
		/// </summary>
		private bool CheckUserPassword(string password)
		{
			bool result;
			if (this.mode == ScaleMode.Center)
			{
				return this.VerifyUserPasswordAes(password);
			}
			this.encryptionKey = this.ComputeEncryptionKey(password, this.ownerKey);
			byte[] computed = this.ComputeUserKey();
			if (this.Version() == 2)
			{
				result = this.BytesEqual(computed, this.userKey);
			}
			else
			{
				// The same lengths are required, and only the first 16 bytes are compared.
				result = this.BytesEqual(computed, this.userKey, 16);
			}
			return result;
		}

		/// <summary>
		/// The salt is taken from bytes 32-47 of U, and ownerSalt is cleared so that DecryptFileKey
		/// takes the user branch. The first 32 stored bytes are compared with SHA-256 of the
		/// password plus the validation salt. DecryptFileKey runs after the comparison in either
		/// case.
		/// </summary>
		private bool VerifyUserPasswordAes(string password)
		{
			byte[] validationSalt = new byte[8];
			byte[] keySalt = new byte[8];
			byte[] expected = new byte[32];
			this.userSalt = new byte[16];
			this.ownerSalt = null;
			byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
			Array.Copy(this.userKey, 0, expected, 0, expected.Length);
			Array.Copy(this.userKey, 32, this.userSalt, 0, 16);
			Array.Copy(this.userSalt, 0, validationSalt, 0, validationSalt.Length);
			Array.Copy(this.userSalt, validationSalt.Length, keySalt, 0, keySalt.Length);
			byte[] input = new byte[passwordBytes.Length + validationSalt.Length];
			Array.Copy(passwordBytes, 0, input, 0, passwordBytes.Length);
			Array.Copy(validationSalt, 0, input, passwordBytes.Length, validationSalt.Length);
			byte[] hash = this.Sha256Hasher().ComputeHash(input);
			bool result = false;
			int index = 0;
			while (index < 32 && expected[index] == hash[index])
			{
				index++;
			}
			if (index >= 32)
			{
				result = true;
			}
			this.DecryptFileKey(password);
			return result;
		}

		/// <summary>
		/// Undoes ComputeOwnerKey with the candidate's owner hash. For Version() above 2, it
		/// applies RC4 with the key XORed with 19 down to 0, and XOR with 0 is the plain key. The
		/// recovered user password must then pass CheckUserPassword, and only then are both
		/// passwords stored.
		/// </summary>
		private bool CheckOwnerPassword(string password)
		{
			if (this.mode == ScaleMode.Center)
			{
				return this.VerifyOwnerPasswordAes(password);
			}
			this.encryptionKey = this.ComputeOwnerHash(password);
			byte[] key = this.ownerKey;
			if (this.Version() == 2)
			{
				key = this.Rc4(key, this.encryptionKey);
			}
			else if (this.Version() > 2)
			{
				for (int i = 0; i < 20; i++)
				{
					byte[] roundKey = this.XorBytes(this.encryptionKey, (byte)(20 - i - 1));
					key = this.Rc4(key, roundKey);
				}
			}
			this.encryptionKey = null;
			string recoveredPassword = this.BytesToPassword(key);
			if (!this.CheckUserPassword(recoveredPassword))
			{
				return false;
			}
			this.userPassword = recoveredPassword;
			this.ownerPassword = password;
			return true;
		}

		/// <summary>
		/// The salt comes from bytes 32-47 of O, and the hash also covers the first 48 bytes of U.
		/// Setting ownerSalt makes DecryptFileKey unwrap OE.
		/// </summary>
		private bool VerifyOwnerPasswordAes(string password)
		{
			byte[] validationSalt = new byte[8];
			byte[] keySalt = new byte[8];
			byte[] expected = new byte[32];
			this.ownerSalt = new byte[16];
			byte[] userKeyPart = new byte[48];
			Array.Copy(this.userKey, 0, userKeyPart, 0, 48);
			byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
			Array.Copy(this.ownerKey, 0, expected, 0, expected.Length);
			Array.Copy(this.ownerKey, 32, this.ownerSalt, 0, 16);
			Array.Copy(this.ownerSalt, 0, validationSalt, 0, validationSalt.Length);
			Array.Copy(this.ownerSalt, validationSalt.Length, keySalt, 0, keySalt.Length);
			byte[] input = new byte[passwordBytes.Length + validationSalt.Length + userKeyPart.Length];
			Array.Copy(passwordBytes, 0, input, 0, passwordBytes.Length);
			Array.Copy(validationSalt, 0, input, passwordBytes.Length, validationSalt.Length);
			Array.Copy(userKeyPart, 0, input, passwordBytes.Length + validationSalt.Length, userKeyPart.Length);
			byte[] hash = this.Sha256Hasher().ComputeHash(input);
			bool result = false;
			int index = 0;
			while (index < 32 && expected[index] == hash[index])
			{
				index++;
			}
			if (index >= 32)
			{
				result = true;
			}
			this.DecryptFileKey(password);
			return result;
		}

		/// <summary>
		/// Cuts the data at the first place where two consecutive bytes match the start of the
		/// padding table, then decodes the prefix. With no match, the whole array is decoded.
		/// </summary>
		private string BytesToPassword(byte[] data)
		{
			int length = data.Length;
			int i = 0;
			while (i < length)
			{
				if (data[i] == staticKey[0] && i < length - 1 && data[i + 1] == staticKey[1])
				{
					length = i;
					break;
				}
				i++;
			}
			return TextString.DecodeBytes(data, length);
		}

		/// <summary>
		/// Two nulls are equal, one null is not, and arrays of different lengths are never equal.
		/// </summary>
		private bool BytesEqual(byte[] first, byte[] second)
		{
			bool equal = true;
			if (first == null || second == null)
			{
				return first == second;
			}
			if (first.Length != second.Length)
			{
				return false;
			}
			int i = 0;
			int count = first.Length;
			while (i < count)
			{
				if (first[i] != second[i])
				{
					equal = false;
					break;
				}
				i++;
			}
			return equal;
		}

		/// <summary>
		/// Either array shorter than count throws. Arrays of different lengths are unequal even
		/// when their first count bytes match.
		/// </summary>
		private bool BytesEqual(byte[] first, byte[] second, int count)
		{
			bool equal = true;
			if (first != null && second != null)
			{
				if (first.Length < count || second.Length < count)
				{
					throw new Exception("ERRMSG_INCORRECT_BUFFER_SIZE");
				}
				if (first.Length != second.Length)
				{
					return false;
				}
				int i = 0;
				while (i < count)
				{
					if (first[i] != second[i])
					{
						equal = false;
						break;
					}
					i++;
				}
			}
			else
			{
				equal = (first == second);
			}
			return equal;
		}

		/// <summary>
		/// Builds the StdCF filter: CFM is AESV2, or AESV3 in Center mode; AuthEvent is EFOpen;
		/// Length is 128, or 32 in Center mode.
		/// </summary>
		private ElementDictionary CreateCryptFilters()
		{
			ElementDictionary filters = new ElementDictionary();
			ElementDictionary standardFilter = new ElementDictionary();
			if (!standardFilter.HasKey(new ViewerPreference("CFM")))
			{
				if (this.Mode() != ScaleMode.Center)
				{
					standardFilter.Put(new ViewerPreference("CFM"), new ViewerPreference("AESV2"));
				}
				else
				{
					standardFilter.Put(new ViewerPreference("CFM"), new ViewerPreference("AESV3"));
				}
			}
			if (!standardFilter.HasKey(new ViewerPreference("AuthEvent")))
			{
				standardFilter.Put(new ViewerPreference("AuthEvent"), new ViewerPreference("EFOpen"));
			}
			if (!standardFilter.HasKey(new ViewerPreference("Length")))
			{
				if (this.Mode() != ScaleMode.Center)
				{
					standardFilter.Put(new ViewerPreference("Length"), new PdfNumber(128L));
				}
				else
				{
					standardFilter.Put(new ViewerPreference("Length"), new PdfNumber(32L));
				}
			}
			if (!filters.HasKey(new ViewerPreference("StdCF")))
			{
				filters.Put(new ViewerPreference("StdCF"), standardFilter);
			}
			return filters;
		}

		/// <summary>
		/// Keys are computed before the entries are written, so U, O, UE, OE and Perms hold current
		/// values before the base class serializes this dictionary.
		/// </summary>
		public override void ApplyTo(ObjectStreamWriter writer)
		{
			this.ComputeKeys();
			this.WriteOwnEntries();
			base.ApplyTo(writer);
		}

		private void WriteOwnEntries()
		{
			this.WriteEncryptEntries(this);
		}
	}
}
