/*
 * Wraps a native security-settings object taken from the document and exposes its permission
 * flags, passwords, key size and encryption algorithm as properties. Getters read straight from
 * the native object, and key size and algorithm are translated through EnumMapper in both
 * directions. Each permission or password setter first calls CheckSecurity, which on its first run
 * in an instance turns every permission on. Later changes then build on that permissive state.
 */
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
		/// <summary>
		/// Becomes true on the first CheckSecurity run, so the grant-all step happens at most once
		/// per instance.
		/// </summary>
		private bool _canAccessDocument = false;

		// Methods
		private void CheckSecurity()
		{
			if( !_canAccessDocument )
			{
				// Set before the native calls below, so the step counts as done even if one of
				// those calls throws.
				_canAccessDocument = true;

				// Grants all eight permissions, so a setter that then turns one off leaves the
				// other seven on; for example, setting CanPrint to false first yields every
				// permission except printing.
				_pdfStandardSecurity.SetCanAssembleDocument( true );
				_pdfStandardSecurity.SetCanCopyAccessibilityContent( true );
				_pdfStandardSecurity.SetCanCopyContent( true );
				_pdfStandardSecurity.SetCanEditAnnotations( true );
				_pdfStandardSecurity.SetCanEditContent( true );
				_pdfStandardSecurity.SetCanFillFormFields( true );
				_pdfStandardSecurity.SetCanPrint( true );
				_pdfStandardSecurity.SetCanPrintHighResolution( true );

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
				// Any failure while reading the native settings becomes a PdfDocumentException
				// with the original message appended, and the original exception is not attached
				// as the inner exception.
				throw new PdfDocumentException( String.Format( "Could not get the document security settings. {0}", ex.Message ) );
			}
		}

		// Properties

		public bool CanAssembleDocument
		{
			get
			{
				return _pdfStandardSecurity.CanAssembleDocument();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetCanAssembleDocument( value );
			}
		}

		public bool CanCopyContent
		{
			get
			{
				return _pdfStandardSecurity.CanCopyContent();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetCanCopyContent( value );
			}
		}

		public bool CanCopyAccessibilityContent
		{
			get
			{
				return _pdfStandardSecurity.CanCopyAccessibilityContent();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetCanCopyAccessibilityContent( value );
			}
		}

		public bool CanEditAnnotations
		{
			get
			{
				return _pdfStandardSecurity.CanEditAnnotations();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetCanEditAnnotations( value );
			}
		}

		public bool CanEditContent
		{
			get
			{
				return _pdfStandardSecurity.CanEditContent();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetCanEditContent( value );
			}
		}

		public bool CanFillFormFields
		{
			get
			{
				return _pdfStandardSecurity.CanFillFormFields();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetCanFillFormFields( value );
			}
		}

		public bool CanPrintHighResolution
		{
			get
			{
				return _pdfStandardSecurity.CanPrintHighResolution();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetCanPrintHighResolution( value );
			}
		}

		public bool CanPrint
		{
			get
			{
				return _pdfStandardSecurity.CanPrint();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetCanPrint( value );
			}
		}

		public EncryptionKeySize KeySize
		{
			get
			{
				return talvira.EnumMapper.ToKeySize( _pdfStandardSecurity.KeySize() );
			}
			set
			{
				// Unlike the permission and password setters, this setter does not call
				// CheckSecurity, so it never triggers the grant-all step.
				_pdfStandardSecurity.SetKeySize( talvira.EnumMapper.ConvertKeySize( value ) );
			}
		}

		public EncryptionAlgorithm EncryptionAlgorithm
		{
			get
			{
				return talvira.EnumMapper.ToEncryptionAlgorithm( _pdfStandardSecurity.EncryptionAlgorithm() );
			}
			set
			{
				_pdfStandardSecurity.SetEncryptionAlgorithm( talvira.EnumMapper.ConvertEncryptionAlgorithm( value ) );
			}
		}

		public string OwnerPassword
		{
			get
			{
				return _pdfStandardSecurity.OwnerPassword();
			}
			set
			{
				// Setting a password also runs the grant-all step first, so any permission not set
				// explicitly ends up granted.
				this.CheckSecurity();

				_pdfStandardSecurity.SetOwnerPassword( value );
			}
		}

		public string UserPassword
		{
			get
			{
				return _pdfStandardSecurity.UserPassword();
			}
			set
			{
				this.CheckSecurity();

				_pdfStandardSecurity.SetUserPassword( value );
			}
		}

	}
}
