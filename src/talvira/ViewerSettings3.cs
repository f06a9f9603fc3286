/*
 * Exposes document settings that all read and write a StandardSecurityHandler, which is created
 * lazily for the supplied Document2. Title and Label forward to the handler's user and owner
 * passwords. The boolean properties each toggle one FontFlags bit of the handler's password kind,
 * and Mode forwards the viewer mode. Render builds a WidgetAnnotation once and caches it, while
 * the Create family and its instance wrappers return new CertificateStore objects.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal sealed class ViewerSettings3 : IDocumentSettings
	{
		/// <summary>
		/// Null until State is first read; from then on it holds the one handler that every
		/// property shares.
		/// </summary>
		private StandardSecurityHandler state;

		/// <summary>
		/// Set by the first Render call and returned unchanged by all later calls.
		/// </summary>
		private WidgetAnnotation view;

		private Document2 document;

		public string Title
		{
			get
			{
				return this.State.GetUserPassword();
			}
			set
			{
				this.State.SetUserPassword(value);
			}
		}

		public string Label
		{
			get
			{
				return this.State.GetOwnerPassword();
			}
			set
			{
				this.State.SetOwnerPassword(value);
			}
		}

		public bool ReadOnly
		{
			get
			{
				// True whenever the ReadOnly bit is set, whatever other bits are present.
				return (this.State.GetPasswordKind() & FontFlags.ReadOnly) != 0;
			}
			// Read-modify-write on the shared flag set changes only the ReadOnly bit, so with
			// ReadOnly and Printable set, assigning false leaves just Printable. The other flag
			// setters follow the same pattern.
			set
			{
				if (value)
				{
					StandardSecurityHandler handler = this.State;
					handler.SetPasswordKind(handler.GetPasswordKind() | FontFlags.ReadOnly);
				}
				else
				{
					StandardSecurityHandler handler = this.State;
					handler.SetPasswordKind(handler.GetPasswordKind() & ~FontFlags.ReadOnly);
				}
			}
		}

		public bool Selectable
		{
			get
			{
				return (this.State.GetPasswordKind() & FontFlags.Selectable) != 0;
			}
			set
			{
				if (value)
				{
					StandardSecurityHandler handler = this.State;
					handler.SetPasswordKind(handler.GetPasswordKind() | FontFlags.Selectable);
				}
				else
				{
					StandardSecurityHandler handler = this.State;
					handler.SetPasswordKind(handler.GetPasswordKind() & ~FontFlags.Selectable);
				}
			}
		}

		public bool Printable
		{
			get
			{
				return (this.State.GetPasswordKind() & FontFlags.Printable) != 0;
			}
			set
			{
				if (value)
				{
					StandardSecurityHandler handler = this.State;
					handler.SetPasswordKind(handler.GetPasswordKind() | FontFlags.Printable);
				}
				else
				{
					StandardSecurityHandler handler = this.State;
					handler.SetPasswordKind(handler.GetPasswordKind() & ~FontFlags.Printable);
				}
			}
		}

		public bool Scrollable
		{
			get
			{
				return (this.State.GetPasswordKind() & FontFlags.Scrollable) != 0;
			}
			set
			{
				if (value)
				{
					StandardSecurityHandler handler = this.State;
					handler.SetPasswordKind(handler.GetPasswordKind() | FontFlags.Scrollable);
				}
				else
				{
					StandardSecurityHandler handler = this.State;
					handler.SetPasswordKind(handler.GetPasswordKind() & ~FontFlags.Scrollable);
				}
			}
		}

		public bool Annotated
		{
			get
			{
				return (this.State.GetPasswordKind() & FontFlags.Annotated) != 0;
			}
			set
			{
				if (value)
				{
					StandardSecurityHandler handler = this.State;
					handler.SetPasswordKind(handler.GetPasswordKind() | FontFlags.Annotated);
				}
				else
				{
					StandardSecurityHandler handler = this.State;
					handler.SetPasswordKind(handler.GetPasswordKind() & ~FontFlags.Annotated);
				}
			}
		}

		public bool Tagged
		{
			get
			{
				return (this.State.GetPasswordKind() & FontFlags.Tagged) != 0;
			}
			set
			{
				if (value)
				{
					StandardSecurityHandler handler = this.State;
					handler.SetPasswordKind(handler.GetPasswordKind() | FontFlags.Tagged);
				}
				else
				{
					StandardSecurityHandler handler = this.State;
					handler.SetPasswordKind(handler.GetPasswordKind() & ~FontFlags.Tagged);
				}
			}
		}

		public ViewMode Mode
		{
			get
			{
				return this.State.GetViewerMode();
			}
			set
			{
				// Skips the handler call when the mode already matches.
				if (this.State.GetViewerMode() != value)
				{
					this.State.SetViewerMode(value);
				}
			}
		}

		internal WidgetAnnotation View
		{
			get
			{
				return this.view;
			}
		}

		internal StandardSecurityHandler State
		{
			get
			{
				// The first access creates the handler, and later reads return the same instance.
				if (this.state == null)
				{
					this.InitializeState();
				}
				return this.state;
			}
		}

		/// <summary>
		/// Rejects a null document; the security handler is not built here but on first use of
		/// State.
		/// </summary>
		public ViewerSettings3(Document2 document) : base()
		{
			int code = 6;
			if (document == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", code));
			}
			this.document = document;
		}

		public static IArchive Create()
		{
			return new CertificateStore();
		}

		public static IArchive Create(LinkTarget target)
		{
			return new CertificateStore(target);
		}

		public static IArchive Create(string text, string key)
		{
			return new CertificateStore(text, key);
		}

		public static IArchive Create(byte[] data, string key)
		{
			return new CertificateStore(data, key);
		}

		/// <summary>
		/// Returns a new store from the parameterless Create, carrying none of this object's
		/// settings.
		/// </summary>
		public IArchive Clone()
		{
			return Create();
		}

		public IArchive CreateFrom(LinkTarget target)
		{
			return Create(target);
		}

		public IArchive CreateFromPair(string text, string key)
		{
			return Create(text, key);
		}

		/// <summary>
		/// Both null checks run on every call, even once the widget is cached; after the first
		/// call, new options, bounds and blob are ignored and the first widget is returned.
		/// </summary>
		public IFieldInfo Render(IRenderOptions options, RectangleF bounds, IStreamBlob blob)
		{
			int code = 18;
			if (options == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", code));
			}
			if (blob == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", code));
			}
			if (this.view == null)
			{
				this.view = new WidgetAnnotation(this.document, blob, options, bounds);
			}
			return this.view;
		}

		private void InitializeState()
		{
			this.state = new StandardSecurityHandler(this.document);
		}
	}
}
