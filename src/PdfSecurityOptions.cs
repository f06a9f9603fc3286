using System.Runtime.InteropServices;

namespace EvoPdf
{
    /// <summary>
	/// Used for defining the security options such as encryption algorithm, encryption key size, 
	/// user/owner password and access permissions to the generated PDF document.
	/// </summary>
	/// <including file="Doc/Pdf/PdfDocumentOptions.xmldoc" path="//member[@name='M:SecurityOptions']/*" />	
	[ClassInterface(ClassInterfaceType.AutoDual)]
    public class PdfSecurityOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether the document assembling is enabled
        /// </summary>
        /// <include file="Doc/Pdf/SecurityOptions.xmldoc" path="//member[@name='P:CanAssembleDocument']/*" />
        public bool CanAssembleDocument
		{
			get { return assembleDocument; }
			set { assembleDocument = value; }
		}

        /// <summary>
        /// Gets or sets a value indicating whether the document content copying is enabled
        /// </summary>
        /// <include file="Doc/Pdf/SecurityOptions.xmldoc" path="//member[@name='P:CanCopyContent']/*" />
        public bool CanCopyContent
		{
			get { return copyContent; }
			set { copyContent = value; }
		}

        /// <summary>
        /// Gets or sets a value indicating whether the document content copying for accessibility is enabled
        /// </summary>
        /// <include file="Doc/Pdf/SecurityOptions.xmldoc" path="//member[@name='P:CanCopyContentForAccessibility']/*" />
        public bool CanCopyAccessibilityContent
		{
			get { return copyAccessibilityContent; }
			set { copyAccessibilityContent = value; }
		}		

        /// <summary>
        /// Gets or sets a value indicating whether the annotations and form controls modifiing is enabled
        /// </summary>
        /// <include file="Doc/Pdf/SecurityOptions.xmldoc" path="//member[@name='P:CanEditAnnotations']/*" />
        public bool CanEditAnnotations
		{
			get { return editAnnotations; }
			set { editAnnotations = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the document content modifing is enabled
        /// </summary>
        /// <include file="Doc/Pdf/SecurityOptions.xmldoc" path="//member[@name='P:CanEditContent']/*" />
        public bool CanEditContent
		{
			get { return editContent; }
			set { editContent = value; }
		}

        /// <summary>
        /// Gets or sets a value indicating whether the form fields filling is enabled
        /// </summary>
        /// <include file="Doc/Pdf/SecurityOptions.xmldoc" path="//member[@name='P:CanFillFormFields']/*" />
        public bool CanFillFormFields
		{
			get { return fillFormFields; }
			set { fillFormFields = value; }
		}

        /// <summary>
        /// Gets or sets a value indicating whether the document printing is enabled
        /// </summary>
        /// <include file="Doc/Pdf/SecurityOptions.xmldoc" path="//member[@name='P:CanPrint']/*" />
        public bool CanPrint
		{
			get { return print; }
			set { print = value; }
		}

        /// <summary>
        /// Gets or sets a value indicating whether the document printing in high resolution is enabled
        /// </summary>
        /// <include file="Doc/Pdf/SecurityOptions.xmldoc" path="//member[@name='P:CanPrintHighResolution']/*" />
        public bool CanPrintHighResolution
		{
			get { return printHighResolution; }
			// This flag is stored independently of CanPrint; neither setter adjusts the other.
			set { printHighResolution = value; }
		}

        /// <summary>
        /// Gets or sets the encryption key size
        /// </summary>
        /// <include file="Doc/Pdf/SecurityOptions.xmldoc" path="//member[@name='P:KeySize']/*" />
        public EncryptionKeySize KeySize
		{
			get { return keySize; }
			set { keySize = value; }
		}

        /// <summary>
        /// Gets or sets a value indicating the encryption algorithm used for encrypting the PDF document
        /// </summary>
        /// <include file="Doc/Pdf/SecurityOptions.xmldoc" path="//member[@name='P:EncryptionAlgorithm']/*" />
		public EncryptionAlgorithm EncryptionAlgorithm
		{
			get { return encryptionAlgorithm; }
			set { encryptionAlgorithm = value; }
		}

        /// <summary>
        /// The password that is used to encrypt the document in such a way that only the owner can open and edit the document
        /// </summary>
        /// <include file="Doc/Pdf/SecurityOptions.xmldoc" path="//member[@name='P:OwnerPassword']/*" />
        public string OwnerPassword
		{
			get { return ownerPassword; }
			// Any value is stored as given, including null, which SecurityChanged then counts as a
			// change.
			set { ownerPassword = value; }
		}

        /// <summary>
        /// The password that is used to encrypt the document in such a way that only someone who knows the password
        /// can open and edit the document based on the access rights.        
        /// </summary>
        /// <include file="Doc/Pdf/SecurityOptions.xmldoc" path="//member[@name='P:UserPassword']/*" />
        public string UserPassword
		{
			get { return userPassword; }
			// Any value is stored as given, including null, which SecurityChanged then counts as a
			// change.
			set { userPassword = value; }
		}

		/// <summary>
		/// Gets a value indicating if the security options have changed
		/// </summary>
		internal bool SecurityChanged 
		{
			// True as soon as any permission flag has been cleared or either password is null or
			// non-empty. The defaults set below (all flags true, both passwords empty) therefore
			// read as unchanged. KeySize and EncryptionAlgorithm are not part of this test, so
			// changing only those leaves the result false.
			get	{ return assembleDocument != true ||
					copyContent != true ||
					copyAccessibilityContent != true ||
					editAnnotations != true ||
					editContent != true ||
					fillFormFields != true ||
					printHighResolution != true ||
					print != true ||
					ownerPassword == null ||
					ownerPassword.Length > 0 ||
					userPassword == null ||
					userPassword.Length > 0;
			}
		}

		/// <summary>
		/// Every permission starts as true so that untouched options leave SecurityChanged false. A
		/// new permission flag should follow the same default and be added to the SecurityChanged
		/// test.
		/// </summary>
		private bool assembleDocument = true;
		private bool copyContent = true;
		private bool copyAccessibilityContent = true;
		private bool editAnnotations = true;
		private bool editContent = true;
		private bool fillFormFields = true;
		private bool printHighResolution = true;
		private bool print = true;
		/// <summary>
		/// These defaults apply when nothing is set. Since SecurityChanged ignores them, setting
		/// them alone does not mark the options as changed.
		/// </summary>
		private EncryptionKeySize keySize = EncryptionKeySize.EncryptKey128Bit;
		private EncryptionAlgorithm encryptionAlgorithm = EncryptionAlgorithm.RC4;

		/// <summary>
		/// Starting both passwords at an empty string keeps SecurityChanged false for untouched
		/// options. Assigning null instead makes it true.
		/// </summary>
		private string ownerPassword = string.Empty;
		private string userPassword = string.Empty;
	}
}
