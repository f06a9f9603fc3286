/*
 * Derives an encryption key, an owner key hash and a user hash from the user and owner passwords,
 * the viewer mode and the password kind, then writes them with the related numbers into this
 * dictionary before it is serialized. The setters mark the cached keys stale only when a value
 * really changes. EnsureKeys recomputes the keys lazily, on the first read or on ApplyTo. Each
 * step runs MD5 over 32-byte padded passwords and then applies RC4 passes, whose state lives in
 * the single 256-byte userKey buffer. The key length value (2 or 3 while revision is zero) chooses
 * between a single pass and a variant with 50 extra MD5 rounds and 19 extra RC4 rounds.
 */
using System;
using System.Text;
using System.Security.Cryptography;
namespace talvira {

/*
 * Computes the keys of the standard security handler and writes
 * them to the encryption dictionary.
 */


internal class StandardSecurityHandler : ElementDictionary {

    /*
     * The standard padding bytes.
     */
    private static byte[] padding ;

    /*
     * True when the keys were computed for the current settings.
     */
    private bool keysComputed = false;
    /// <summary>
    /// Set once in the constructor, which rejects null, so it is never null afterwards.
    /// </summary>
    private Document2 document = null;
    
    /// <summary>
    /// Not a password: this is the 256-byte RC4 state that PrepareKey rebuilds and Rc4 permutes on
    /// every call, so its contents between calls carry no meaning.
    /// </summary>
    private byte[] userKey = null;
    /// <summary>
    /// Holds the values 0 through 15, built once on first use and appended to two of the MD5
    /// inputs.
    /// </summary>
    private byte[] sequenceBytes = null;
    /// <summary>
    /// Cached results of EnsureKeys, valid only while keysComputed is true.
    /// </summary>
    private byte[] encryptionKey = null;
    private byte[] userHash = null;
    /// <summary>
    /// ComputeOwnerKeyHash also assigns this, and both user hash variants throw if it is still
    /// null, so it must be computed before the user hash.
    /// </summary>
    private byte[] ownerKeyHash;
    
    /*
     * The standard security handler revision.
     */
    private int revision = 0;

    private bool changed = false;
    
    /*
     * The MD5 hash provider.
     */    
    private MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

    /// <summary>
    /// Both passwords start empty and their setters reject null, so the Length checks in
    /// HasPassword never see null.
    /// </summary>
    private string userPassword = string.Empty;
    private string ownerPassword = string.Empty;
    /// <summary>
    /// The default mode gives 16-byte keys and a key length value of 3, which selects the variant
    /// with the extra rounds.
    /// </summary>
    private ViewMode viewerMode = ViewMode.Bits128;
    private FontFlags passwordKind = FontFlags.None;

    /// <summary>
    /// Installs the 32-byte padding table once, before any instance pads a password; Pad may read
    /// up to 32 bytes from it.
    /// </summary>
    static StandardSecurityHandler() {
        SetSharedKey(new byte[]{ 0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08, 0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A });
    }
    
    /*
     * Creates a new security handler for the given document.
     *
     * @param document the document to protect
     */
    public StandardSecurityHandler(Document2 document) {
        int x = 16;
        if (document == null) {
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", x));
        }
        this.document = document;
        document.lm(this);
        // Allocates the RC4 state buffer; PrepareKey and Rc4 index it from 0 to 255, so it must
        // hold 256 bytes.
        SetUserKey(new byte[256]);
    }

    protected static byte[] GetDefaultKey() {
        return padding;
    }

    protected static void SetSharedKey(byte[] value) {
        if (padding != value) {
            padding = value;
        }
    }

    public string GetStandardName() {
        return PdfStandard.Standard.ToString();
    }

    public ViewMode GetViewerMode() {
        return this.viewerMode;
    }

    /// <summary>
    /// Like the other setters, it clears keysComputed only when the value differs, so assigning the
    /// same value keeps the cached keys.
    /// </summary>
    public void SetViewerMode(ViewMode value) {
        if (this.viewerMode != value) {
            this.viewerMode = value;
            this.changed = true;
            this.keysComputed = false;
        }
    }

    internal FontFlags GetPasswordKind() {
        return this.passwordKind;
    }

    internal void SetPasswordKind(FontFlags value) {
        if (this.passwordKind != value) {
            this.changed = true;
            this.passwordKind = value;
            this.keysComputed = false;
        }
    }

    /// <summary>
    /// A nonzero revision is returned as is; otherwise Bits40 gives 2 and every other mode gives 3.
    /// Any value above 2 turns on the extra MD5 and RC4 rounds elsewhere.
    /// </summary>
    public int GetKeyLength() {
        if (this.revision != 0) {
            return this.revision;
        }
        if (this.GetViewerMode() == ViewMode.Bits40) {
            return 2;
        }
        return 3;
    }

    internal string GetUserPassword() {
        return userPassword;
    }

    internal void SetUserPassword(string value) {
        int x = 1;
        if (value == null) {
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", x));
        }
        if (userPassword != value) {
            this.changed = true;
            userPassword = value;
            this.keysComputed = false;
        }
    }

    internal string GetOwnerPassword() {
        return ownerPassword;
    }

    internal void SetOwnerPassword(string value) {
        int x = 11;
        if (value == null) {
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", x));
        }
        if (ownerPassword != value) {
            this.changed = true;
            ownerPassword = value;
            this.keysComputed = false;
        }
    }

    /// <summary>
    /// The array is built only on first use and then cached; callers share it, so it must not be
    /// modified.
    /// </summary>
    protected byte[] CreateSequenceBytes() {
        if (sequenceBytes == null) {
            sequenceBytes = new byte[16];
            for (byte i = 0; i < 16; i++) {
                sequenceBytes[i] = i;
            }
        }
        return sequenceBytes;
    }

    protected byte[] GetUserKey() {
        return userKey;
    }

    protected void SetUserKey(byte[] value) {
        if (userKey != value) {
            userKey = value;
        }
    }

    protected MD5CryptoServiceProvider GetMd5Hasher() {
        return md5;
    }

    protected Encoding GetEncoding() {
        return Encoding.ASCII;
    }

    protected byte[] GetOwnerKeyHash() {
        return this.ownerKeyHash;
    }

    protected void SetOwnerKeyHash(byte[] value) {
        if (this.ownerKeyHash != value) {
            this.ownerKeyHash = value;
        }
    }

    /// <summary>
    /// Any password kind other than None counts as protection, even when both passwords are empty.
    /// </summary>
    internal bool HasPassword() {
        if (this.GetPasswordKind() != FontFlags.None) {
            return true;
        }
        if (ownerPassword.Length > 0) {
            return true;
        }
        return userPassword.Length > 0;
    }

    internal byte[] GetUserHash() {
        this.EnsureKeys();
        return userHash;
    }

    internal byte[] GetEncryptionKey() {
        this.EnsureKeys();
        return encryptionKey;
    }

    public override void ApplyTo(ObjectStreamWriter writer) {
        // Keys are computed before the entries are put, so the dictionary reflects the current
        // settings when the base class writes it.
        this.EnsureKeys();
        this.WriteEntries();
        base.ApplyTo(writer);
    }

    private void WriteEntries() {
        this.WriteFilter();
        this.WriteViewerMode();
        this.WriteKeyLength();
        WritePasswordKind();
        this.WriteEncryptionKey();
        this.WriteUserHash();
        WriteLengthInBits();
    }

    private void WriteFilter() {
        int x = 3;
        ViewerPreference value = CreateName(this.GetStandardName());
        this.Put(EvoPdf.ViewerPreferences.DecryptString("", x), value);
    }

    private void WriteViewerMode() {
        int x = 5;
        // Writes the enum's numeric value, not its name.
        PdfNumber value = new PdfNumber((long)(int)this.GetViewerMode());
        this.Put(EvoPdf.ViewerPreferences.DecryptString("", x), value);
    }

    private void WriteKeyLength() {
        int x = 18;
        PdfNumber value = new PdfNumber((long)this.GetKeyLength());
        this.Put(EvoPdf.ViewerPreferences.DecryptString("", x), value);
    }
    
    //this is the key length
    private void WriteLengthInBits() {
        int x = 3;
        // Converts bytes to bits: 5 bytes give 40 and 16 bytes give 128.
        PdfNumber value = new PdfNumber((long)(this.GetKeyLengthBytes() * 8));
        this.Put(EvoPdf.ViewerPreferences.DecryptString("", x), value);
    }

    private void WritePasswordKind() {
        int x = 7;
        PdfNumber value = new PdfNumber((long)(int)this.GetPasswordKind());
        this.Put(EvoPdf.ViewerPreferences.DecryptString("", x), value);
    }

    private void WriteUserHash() {
        int x = 10;
        TextString value = new TextString(this.GetUserHash());
        value.IsLoaded = false;
        this.Put(EvoPdf.ViewerPreferences.DecryptString("", x), value);
    }

    private void WriteEncryptionKey() {
        int x = 3;
        TextString value = new TextString(this.GetEncryptionKey());
        value.IsLoaded = false;
        this.Put(EvoPdf.ViewerPreferences.DecryptString("", x), value);
    }

    /*
     * Pads the text to 32 bytes and truncates
     * texts that are too long.
     *
     * @param text the text to be padded
     * @return the resulting byte array
     */
    private byte[] PadPassword(string text) {
        int x = 14;
        if (text == null) {
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", x));
        }

        // ASCII encoding turns every character outside its range into '?', so such passwords
        // reduce to the same bytes.
        byte[] buf = this.GetEncoding().GetBytes(text);
        return this.Pad(buf);
    }

    /// <summary>
    /// Always returns 32 bytes: "abc" becomes its 3 bytes followed by the first 29 padding bytes,
    /// empty data becomes the whole padding table, and 40 bytes are cut to their first 32.
    /// </summary>
    private byte[] Pad(byte[] data) {
        int x = 1;
        if (data == null) {
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", x));
        }
        byte[] result = new byte[32];
        int length = data.Length;
        if (length > 0) {
            System.Array.Copy(data, 0, result, 0, Math.Min(length, 32));
        }
        if (length < 32) {
            // Padding is always taken from the start of the table, whatever the length of the
            // data.
            System.Array.Copy(GetDefaultKey(), 0, result, length, 32 - length);
        }
        return result;
    }

    /*
     * Encrypts the data with RC4 using the given key.
     */
    private byte[] Rc4(byte[] data, byte[] key) {
        return this.Rc4(data, key, key.Length);
    }

    /// <summary>
    /// The output has the same length as data. Only the first length bytes of key seed the state,
    /// and the state is re-initialised each time, so calls do not affect one another.
    /// </summary>
    private byte[] Rc4(byte[] data, byte[] key, int length) {
        byte[] result = new byte[data.Length];
        this.PrepareKey(key, length);
        // From here on, length counts data bytes rather than key bytes.
        length = data.Length;
        
        int x0 = 0;
        int x1 = 0;  

        for (int i = 0; i < length; ++i) {
            x0 = (x0 + 1) % 256;
            // Each output byte advances the two indices, swaps two state bytes and XORs the input
            // with the state byte at their sum mod 256.
            x1 = (x1 + this.GetUserKey()[x0]) % 256;   
            byte swap = this.GetUserKey()[x0];
            this.GetUserKey()[x0] = this.GetUserKey()[x1];
            this.GetUserKey()[x1] = swap;
            
            int x2 = (this.GetUserKey()[x0] + this.GetUserKey()[x1]) % 256;
            byte x3 = this.GetUserKey()[x2];
            result[i] = (byte) (data[i] ^ x3);
        }

        return result;
    }

    /*
     * Initializes the RC4 state from the given key.
     */
    private void PrepareKey(byte[] key, int length) {
        // The key is repeated cyclically to 256 bytes; with a 5-byte key, keyBytes[7] is key[2]. A
        // length of zero would make the modulo throw.
        byte[] keyBytes = new byte[256];
        for (int i = 0; i < 256; ++i) {
            keyBytes[i] = key[i % length];
            this.GetUserKey()[i] = (byte) i;
        }
        int j = 0;
        // Shuffles the identity permutation set up above, using the repeated key to choose each
        // swap partner.
        for (int i = 0; i < 256; ++i) {
            j = (j + this.GetUserKey()[i] + keyBytes[i]) % 256;
            byte swap = this.GetUserKey()[i];
            this.GetUserKey()[i] = this.GetUserKey()[j];
            this.GetUserKey()[j] = swap;
        }
    }

    /*
     * Computes the encryption key length depending on the protection needed.
     *
     * @return the encryption key length
     */
    protected internal int GetKeyLengthBytes() {
        int x = 0;
        // When revision is zero, Bits40 gives 5 bytes, Bits128 gives 16 and any other mode gives
        // 0.
        if (this.revision != 0) {
            if (this.revision == 2) {
                return 5;
            }
            // For a nonzero revision other than 2, the size comes from the Length entry, which
            // must already be in the dictionary as a number.
            return (int)(this["Length"] as PdfNumber).Value() / 8;
        }
        if (this.GetViewerMode() == ViewMode.Bits40) {
            return 5;
        }
        if (this.GetViewerMode() == ViewMode.Bits128) {
            return 16;
        }
        return 0;
    }

    private byte[] ComputeEncryptionKey() {
        string password;
        // The user password is used when it is non-empty; otherwise the owner password is used.
        if (this.GetUserPassword() == null || this.GetUserPassword().Length == 0) {
            password = this.GetOwnerPassword();
        } else {
            password = this.GetUserPassword();
        }
        byte[] hash = this.HashPassword(password);
        byte[] padded = this.PadPassword(this.GetOwnerPassword());
        // RC4 over the 32 padded bytes of the owner password, so the key is always 32 bytes long.
        byte[] result = this.Rc4(padded, hash, hash.Length);
        // For key length value 2 or less, one RC4 pass is the whole result.
        if (this.GetKeyLength() <= 2) {
            return result;
        }
        // The 19 further passes use the hash XORed with 1 through 19, so each round has a
        // different key of the same length.
        for (byte i = 1; i < 20; ++i) {
            byte[] key = this.Xor(hash, i);
            result = this.Rc4(result, key, key.Length);
        }
        return result;
    }

    private byte[] HashPassword(string password) {
        byte[] padded = this.PadPassword(password);
        // ComputeHash stores its digest in Hash, and the loop below rehashes that 16-byte value 50
        // times.
        this.GetMd5Hasher().ComputeHash(padded);
        if (this.GetKeyLength() > 2) {
            for (int i = 0; i < 50; ++i) {
                byte[] hash = this.GetMd5Hasher().Hash;
                this.GetMd5Hasher().ComputeHash(hash);
            }
        }
        // Keeps the first 5 or 16 bytes of the 16-byte digest, depending on GetKeyLengthBytes.
        byte[] result = new byte[this.GetKeyLengthBytes()];
        System.Array.Copy(this.GetMd5Hasher().Hash, result, result.Length);
        return result;
    }
    
    /*
     * Generates the user hash.
     *
     * @return the user hash
     */
    private byte[] ComputeUserHash() {
        // Key length value 2 takes the single-pass path; every other value, revision numbers
        // included, takes the multi-round path.
        if (this.GetKeyLength() == 2) {
            return this.ComputeUserHashRevision2();
        }
        return this.ComputeUserHashRevision3();
    }

    /*
     * Generates the user hash for standard revision 2.
     *
     * @return the user hash
     */
    private byte[] ComputeUserHashRevision2() {
        int x = 14;
        if (this.GetOwnerKeyHash() == null) {
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", x));
        }
        byte[] key = this.PadPassword(string.Empty);
        // Encrypts the 32 padding bytes with the owner key hash, so this user hash is 32 bytes.
        return this.Rc4(key, this.GetOwnerKeyHash());
    }

    /*
     * Generates the user hash for standard revision 3 or later.
     *
     * @return the user hash
     */
    private byte[] ComputeUserHashRevision3() {
        int x = 1;
        if (this.GetOwnerKeyHash() == null) {
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", x));
        }
        System.Collections.ArrayList data = new System.Collections.ArrayList();
        byte[] padded = this.PadPassword(string.Empty);
        data.AddRange(padded);
        // MD5 input is 48 bytes: 32 padding bytes followed by the values 0 through 15.
        data.AddRange(this.CreateSequenceBytes());
        byte[] bytes = (byte[])data.ToArray(typeof(byte));
        byte[] hash = this.GetMd5Hasher().ComputeHash(bytes);
        byte[] digest = new byte[16];
        // An MD5 digest is 16 bytes long, so this copy keeps the whole digest.
        System.Array.Copy(hash, 0, digest, 0, digest.Length);
        byte[] result = this.Rc4(digest, this.GetOwnerKeyHash());
        for (byte i = 1; i < 20; ++i) {
            byte[] key = this.Xor(this.GetOwnerKeyHash(), i);
            result = this.Rc4(result, key, key.Length);
        }
        // The 16 RC4 output bytes are followed by the first 16 padding bytes, giving 32 bytes.
        return this.Pad(result);
    }

    /*
     * Combines each byte of the data with the given value.
     */
    private byte[] Xor(byte[] data, byte value) {
        int x = 19;
        if (data == null) {
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", x));
        }
        byte[] result = new byte[data.Length];
        for (int i = 0; i < data.Length; ++i) {
            result[i] = (byte)(data[i] ^ value);
        }
        return result;
    }

    /*
     * Computes the owner key hash from the password and the encryption key.
     */
    private byte[] ComputeOwnerKeyHash(string password, byte[] key) {
        int x = 1;
        if (password == null) {
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", x));
        }
        if (key == null) {
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", x));
        }
        byte[] bytes = this.PadPassword(password);
        System.Collections.ArrayList data = new System.Collections.ArrayList();
        data.AddRange(bytes);
        data.AddRange(key);
        // The password kind is split little-endian into four bytes; the value 0x0104 becomes 04 01
        // 00 00.
        byte[] kind = new byte[]{(byte)(int)this.GetPasswordKind(), (byte)((int)this.GetPasswordKind() >> 8), (byte)((int)this.GetPasswordKind() >> 16), (byte)((int)this.GetPasswordKind() >> 24)};
        data.AddRange(kind);
        data.AddRange(this.CreateSequenceBytes());
        // The buffer holds 84 bytes: 32 padded password bytes, the 32-byte encryption key, 4 kind
        // bytes and 16 sequence bytes.
        byte[] buffer = (byte[])data.ToArray(typeof(byte));
        this.GetMd5Hasher().ComputeHash(buffer);
        if (this.GetKeyLength() > 2) {
            for (int i = 0; i < 50; ++i) {
                byte[] hash = this.GetMd5Hasher().Hash;
                this.GetMd5Hasher().ComputeHash(hash);
            }
        }
        // Replaces any earlier owner key hash with a new array of 5 or 16 bytes, filled from the
        // final digest.
        this.SetOwnerKeyHash(new byte[this.GetKeyLengthBytes()]);
        System.Array.Copy(this.GetMd5Hasher().Hash, this.GetOwnerKeyHash(), this.GetOwnerKeyHash().Length);
        return this.GetOwnerKeyHash();
    }

    /*
     * Computes the keys when the settings changed.
     */
    private void EnsureKeys() {
        // The order is required: the owner key hash needs the encryption key, and the user hash
        // throws unless the owner key hash exists.
        if (!this.keysComputed) {
            encryptionKey = this.ComputeEncryptionKey();
            this.ownerKeyHash = this.ComputeOwnerKeyHash(this.GetOwnerPassword(), encryptionKey);
            userHash = this.ComputeUserHash();
            this.keysComputed = true;
        }
    }
}
}
