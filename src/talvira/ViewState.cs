/*
 * Exposes a PdfEncryptor's passwords, permission bits, key size and algorithm through get/set
 * pairs that forward straight to the current encryptor. ReleaseNode and RestoreNode detach that
 * encryptor and later reattach it. While it is detached the field is null, so HasNode reports
 * false, and the forwarding methods, which do no null check, must not be called. Each permission
 * pair reads or toggles one ObjectFlags bit through Flags and SetFlags.
 */
using System;

namespace talvira
{
	internal class ViewState
	{
		private string ownerPassword;

		private string userPassword;

		private PdfEncryptor encryptor;

		private Document2 document;

		private PdfEncryptor savedEncryptor;

		private bool released;

		/// <summary>
		/// Returns early when already released, so a second call cannot overwrite savedEncryptor
		/// with the null that is now in encryptor.
		/// </summary>
		internal void ReleaseNode()
		{
			if (this.released)
			{
				return;
			}
			this.savedEncryptor = this.encryptor;
			this.encryptor = null;
			this.released = true;
		}

		/// <summary>
		/// Puts the saved encryptor back, replacing any encryptor that SetNode set in the meantime.
		/// </summary>
		internal void RestoreNode()
		{
			if (!this.released)
			{
				return;
			}
			this.encryptor = this.savedEncryptor;
			this.released = false;
		}

		/// <summary>
		/// True only when an encryptor is attached and it reports its password as valid.
		/// </summary>
		internal bool HasNode()
		{
			return this.encryptor != null && this.encryptor.IsPasswordValid();
		}

		public string OwnerPassword()
		{
			return this.StoredOwnerPassword();
		}

		public void SetOwnerPassword(string value)
		{
			this.StoreOwnerPassword(value);
		}

		public string UserPassword()
		{
			return this.StoredUserPassword();
		}

		public void SetUserPassword(string value)
		{
			this.StoreUserPassword(value);
		}

		/// <summary>
		/// A permission counts as granted when its bit is set. Every Can getter uses this same test
		/// with its own bit.
		/// </summary>
		public bool CanEditAnnotations()
		{
			return (this.Flags() & ObjectFlags.Hidden) > ObjectFlags.None;
		}

		/// <summary>
		/// Clears or sets only the Hidden bit and keeps the others. For example, flags
		/// Hidden|Locked with false become Locked.
		/// </summary>
		public void SetCanEditAnnotations(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Hidden);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Hidden);
		}

		public bool CanEditContent()
		{
			return (this.Flags() & ObjectFlags.Locked) > ObjectFlags.None;
		}

		public void SetCanEditContent(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Locked);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Locked);
		}

		public bool CanPrint()
		{
			return (this.Flags() & ObjectFlags.ReadOnly) > ObjectFlags.None;
		}

		public void SetCanPrint(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.ReadOnly);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.ReadOnly);
		}

		public bool CanPrintHighResolution()
		{
			return (this.Flags() & ObjectFlags.Expanded) > ObjectFlags.None;
		}

		public void SetCanPrintHighResolution(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Expanded);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Expanded);
		}

		public bool CanCopyContent()
		{
			return (this.Flags() & ObjectFlags.Collapsed) > ObjectFlags.None;
		}

		public void SetCanCopyContent(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Collapsed);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Collapsed);
		}

		public bool CanCopyAccessibilityContent()
		{
			return (this.Flags() & ObjectFlags.Pinned) > ObjectFlags.None;
		}

		public void SetCanCopyAccessibilityContent(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Pinned);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Pinned);
		}

		public bool CanFillFormFields()
		{
			return (this.Flags() & ObjectFlags.Disabled) > ObjectFlags.None;
		}

		public void SetCanFillFormFields(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Disabled);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Disabled);
		}

		public bool CanAssembleDocument()
		{
			return (this.Flags() & ObjectFlags.Selected) > ObjectFlags.None;
		}

		public void SetCanAssembleDocument(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Selected);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Selected);
		}

		/// <summary>
		/// Key size and algorithm pass through unchanged, as ScaleMode and RenderMode values from
		/// the encryptor's Mode and FilterKind.
		/// </summary>
		public ScaleMode KeySize()
		{
			return this.StoredKeySize();
		}

		public void SetKeySize(ScaleMode value)
		{
			this.StoreKeySize(value);
		}

		public string StoredOwnerPassword()
		{
			return this.encryptor.OwnerPassword();
		}

		public void StoreOwnerPassword(string value)
		{
			this.encryptor.SetOwnerPassword(value);
		}

		public string StoredUserPassword()
		{
			return this.encryptor.UserPassword();
		}

		public void StoreUserPassword(string value)
		{
			this.encryptor.SetUserPassword(value);
		}

		public ObjectFlags Flags()
		{
			return this.encryptor.Permissions();
		}

		/// <summary>
		/// Writes only when the new value differs, so unchanged permissions never reach
		/// SetPermissions.
		/// </summary>
		public void SetFlags(ObjectFlags value)
		{
			if (this.encryptor.Permissions() != value)
			{
				this.encryptor.SetPermissions(value);
			}
		}

		internal PdfEncryptor Node()
		{
			return this.encryptor;
		}

		/// <summary>
		/// Replaces the encryptor without touching released or savedEncryptor.
		/// </summary>
		internal void SetNode(PdfEncryptor value)
		{
			this.encryptor = value;
		}

		public ScaleMode StoredKeySize()
		{
			return this.encryptor.Mode();
		}

		public void StoreKeySize(ScaleMode value)
		{
			this.encryptor.SetMode(value);
		}

		public RenderMode EncryptionAlgorithm()
		{
			return this.encryptor.FilterKind();
		}

		public void SetEncryptionAlgorithm(RenderMode value)
		{
			this.encryptor.SetFilterKind(value);
		}


		/// <summary>
		/// Creates a fresh encryptor at once so the forwarding accessors work before any SetNode
		/// call.
		/// </summary>
		public ViewState(Document2 document)
		{
			this.ownerPassword = string.Empty;
			this.userPassword = string.Empty;
			this.encryptor = new PdfEncryptor();
			this.document = document;
		}
	}
}
