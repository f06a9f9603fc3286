using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
namespace EvoPdf
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Security
	{
		// Fields
		private talvira.ViewState _pdfStandardSecurity;
		private bool _canAccessDocument = false;

		// Methods
		private void CheckSecurity()
		{
			if( !_canAccessDocument )
			{
				_canAccessDocument = true;

				_pdfStandardSecurity.SetSelected( true );
				_pdfStandardSecurity.SetPinned( true );
				_pdfStandardSecurity.SetCollapsed( true );
				_pdfStandardSecurity.SetHidden( true );
				_pdfStandardSecurity.SetLocked( true );
				_pdfStandardSecurity.SetDisabled( true );
				_pdfStandardSecurity.SetReadOnly( true );
				_pdfStandardSecurity.SetExpanded( true );

			}

		}

		// Constructors
		internal Security( Document document )
		{
			try
			{
				_pdfStandardSecurity = document.NativeDocument.ᝀ();
			}
			catch( Exception ex )
			{
				throw new PdfDocumentException( String.Format( "Could not get the document security settings. {0}", ex.Message ) );
			}
		}

		// Properties

		public bool CanAssembleDocument
		{
			get
			{
				return _pdfStandardSecurity.IsSelected();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetSelected( value );
			}
		}

		public bool CanCopyContent
		{
			get
			{
				return _pdfStandardSecurity.IsCollapsed();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetCollapsed( value );
			}
		}

		public bool CanCopyAccessibilityContent
		{
			get
			{
				return _pdfStandardSecurity.IsPinned();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetPinned( value );
			}
		}

		public bool CanEditAnnotations
		{
			get
			{
				return _pdfStandardSecurity.IsHidden();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetHidden( value );
			}
		}

		public bool CanEditContent
		{
			get
			{
				return _pdfStandardSecurity.IsLocked();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetLocked( value );
			}
		}

		public bool CanFillFormFields
		{
			get
			{
				return _pdfStandardSecurity.IsDisabled();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetDisabled( value );
			}
		}

		public bool CanPrintHighResolution
		{
			get
			{
				return _pdfStandardSecurity.IsExpanded();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetExpanded( value );
			}
		}

		public bool CanPrint
		{
			get
			{
				return _pdfStandardSecurity.IsReadOnly();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetReadOnly( value );
			}
		}

		public EncryptionKeySize KeySize
		{
			get
			{
				return talvira.EnumMapper.ToKeySize( _pdfStandardSecurity.Owner() );
			}
			set
			{
				_pdfStandardSecurity.SetOwnerNode( talvira.EnumMapper.ConvertKeySize( value ) );
			}
		}

		public EncryptionAlgorithm EncryptionAlgorithm
		{
			get
			{
				return talvira.EnumMapper.ToEncryptionAlgorithm( _pdfStandardSecurity.Content() );
			}
			set
			{
				_pdfStandardSecurity.SetContent( talvira.EnumMapper.ConvertEncryptionAlgorithm( value ) );
			}
		}

		public string OwnerPassword
		{
			get
			{
				return _pdfStandardSecurity.Title();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetTitle( value );
			}
		}

		public string UserPassword
		{
			get
			{
				return _pdfStandardSecurity.Subtitle();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetSubtitle( value );
			}
		}

	}
}
