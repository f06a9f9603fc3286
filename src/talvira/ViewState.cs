using System;

namespace talvira
{
	internal class ViewState
	{
		private string titleText;

		private string subtitleText;

		private PdfEncryptor encryptor;

		private Document2 document;

		private PdfEncryptor savedEncryptor;

		private bool released;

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

		internal void RestoreNode()
		{
			if (!this.released)
			{
				return;
			}
			this.encryptor = this.savedEncryptor;
			this.released = false;
		}

		internal bool HasNode()
		{
			return this.encryptor != null && this.encryptor.IsPasswordValid();
		}

		public string Title()
		{
			return this.TitleValue();
		}

		public void SetTitle(string value)
		{
			this.SetTitleValue(value);
		}

		public string Subtitle()
		{
			return this.SubtitleValue();
		}

		public void SetSubtitle(string value)
		{
			this.SetSubtitleValue(value);
		}

		public bool IsHidden()
		{
			return (this.Flags() & ObjectFlags.Hidden) > ObjectFlags.None;
		}

		public void SetHidden(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Hidden);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Hidden);
		}

		public bool IsLocked()
		{
			return (this.Flags() & ObjectFlags.Locked) > ObjectFlags.None;
		}

		public void SetLocked(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Locked);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Locked);
		}

		public bool IsReadOnly()
		{
			return (this.Flags() & ObjectFlags.ReadOnly) > ObjectFlags.None;
		}

		public void SetReadOnly(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.ReadOnly);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.ReadOnly);
		}

		public bool IsExpanded()
		{
			return (this.Flags() & ObjectFlags.Expanded) > ObjectFlags.None;
		}

		public void SetExpanded(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Expanded);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Expanded);
		}

		public bool IsCollapsed()
		{
			return (this.Flags() & ObjectFlags.Collapsed) > ObjectFlags.None;
		}

		public void SetCollapsed(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Collapsed);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Collapsed);
		}

		public bool IsPinned()
		{
			return (this.Flags() & ObjectFlags.Pinned) > ObjectFlags.None;
		}

		public void SetPinned(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Pinned);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Pinned);
		}

		public bool IsDisabled()
		{
			return (this.Flags() & ObjectFlags.Disabled) > ObjectFlags.None;
		}

		public void SetDisabled(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Disabled);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Disabled);
		}

		public bool IsSelected()
		{
			return (this.Flags() & ObjectFlags.Selected) > ObjectFlags.None;
		}

		public void SetSelected(bool value)
		{
			if (!value)
			{
				this.SetFlags(this.Flags() & ~ObjectFlags.Selected);
				return;
			}
			this.SetFlags(this.Flags() | ObjectFlags.Selected);
		}

		public ScaleMode Owner()
		{
			return this.OwnerNode();
		}

		public void SetOwnerNode(ScaleMode value)
		{
			this.SetOwner(value);
		}

		public string TitleValue()
		{
			return this.encryptor.UserPassword();
		}

		public void SetTitleValue(string value)
		{
			this.encryptor.SetUserPassword(value);
		}

		public string SubtitleValue()
		{
			return this.encryptor.OwnerPassword();
		}

		public void SetSubtitleValue(string value)
		{
			this.encryptor.SetOwnerPassword(value);
		}

		public ObjectFlags Flags()
		{
			return this.encryptor.Permissions();
		}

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

		internal void SetNode(PdfEncryptor value)
		{
			this.encryptor = value;
		}

		public ScaleMode OwnerNode()
		{
			return this.encryptor.Mode();
		}

		public void SetOwner(ScaleMode value)
		{
			this.encryptor.SetMode(value);
		}

		public RenderMode Content()
		{
			return this.encryptor.FilterKind();
		}

		public void SetContent(RenderMode value)
		{
			this.encryptor.SetFilterKind(value);
		}

		public void SetCanAssembleDocument(bool value) => this.SetSelected(value);
		public void SetCanCopyContent(bool value) => this.SetCollapsed(value);
		public void SetCanCopyAccessibilityContent(bool value) => this.SetPinned(value);
		public void SetCanEditAnnotations(bool value) => this.SetHidden(value);
		public void SetCanEditContent(bool value) => this.SetLocked(value);
		public void SetCanFillFormFields(bool value) => this.SetDisabled(value);
		public void SetCanPrint(bool value) => this.SetReadOnly(value);
		public void SetCanPrintHighResolution(bool value) => this.SetExpanded(value);
		public void SetEncryptionAlgorithm(RenderMode value) => this.SetContent(value);
		public void SetKeySize(ScaleMode value) => this.SetOwnerNode(value);
		public void SetOwnerPassword(string value) => this.SetTitle(value);
		public void SetUserPassword(string value) => this.SetSubtitle(value);

		public ViewState(Document2 document)
		{
			this.titleText = string.Empty;
			this.subtitleText = string.Empty;
			this.encryptor = new PdfEncryptor();
			this.document = document;
		}
	}
}
