using System;
using System.Drawing;

using System.Runtime.InteropServices;

namespace EvoPdf
{
    /// <summary>
    /// Digital signature page element
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class DigitalSignatureElement : PageElement
    {
        #region Private fields

        DigitalCertificate _certificate = null;

        RectangleF _bounds = new RectangleF();

        string _reason = null;
        string _location = null;
        string _contactInfo = null;

        #endregion

        /// <summary>
        /// Creates a digital signature page element
        /// </summary>
        /// <param name="bounds">The signature bounds</param>
        /// <param name="certificate">The certificate used to generate the signature</param>
        public DigitalSignatureElement(RectangleF bounds, DigitalCertificate certificate)
        {
            this._certificate = certificate;
            this._bounds = bounds;
        }

        #region Public properties

        /// <summary>
        /// Gets the digital certificate that will be used to generate the signature
        /// </summary>
        public DigitalCertificate Certificate { get { return this._certificate; } }

        /// <summary>
        /// Gets or sets the signature bounds
        /// </summary>
        public RectangleF Bounds
        {
            get { return this._bounds; }
            set { this._bounds = value; }
        }

        /// <summary>
        /// Gets or sets the signing reason to be added to the signature
        /// </summary>
        public string Reason
        {
            get { return this._reason; }
            set { this._reason = value; }
        }

        /// <summary>
        /// Gets or sets the certificate location to be added to the signature
        /// </summary>
        public string Location
        {
            get { return this._location; }
            set { this._location = value; }
        }

        /// <summary>
        /// Gets or sets the certificate contact info to be added to the signature
        /// </summary>
        public string ContactInfo
        {
            get { return this._contactInfo; }
            set { this._contactInfo = value; }
        }

        #endregion

        #region Overriden methods
        
        /// <summary>
        /// Signing needs a PdfPage renderer. Any other kind of renderer is rejected before anything
        /// is created.
        /// </summary>
        internal override AddElementResult Render (EvoPdf.ElementsRenderer renderer)
		{
			if (renderer == null)
			{
				throw new PdfDocumentException ("The renderer cannot be null.");
			}

		    PdfPage pdfPage = null;
		    if (renderer is PdfPage) 
		    {
		        pdfPage = renderer as PdfPage;
		    }
		    else 
		    {
		        throw new PdfDocumentException("A digital signature can only be added to a PDF page.");
		    }

		    Document document = pdfPage.Document;

			// Documents whose native value equals ZoomMode2.ᜂ are refused; the message calls them
			// PDF/X.
			if (document.NativeDocument.ᜱ() == talvira.ZoomMode2.ᜂ)
			{
				throw new PdfDocumentException ("A digital signature cannot be added to a PDF/X document.");
			}

			talvira.IFieldInfo newAcroField = null;

			try
			{
                // A null certificate makes this line throw inside the try, so it is reported as a
                // PdfDocumentException like any native failure.
                newAcroField = document.NativeDocument.lq().Render(pdfPage.NativePage, this._bounds, this._certificate.nativeCertificate);

				// Reason, location and contact info go into the Title, Contents and Subject of the
				// new field, in that order. Null values are passed through unchanged.
				newAcroField.Title = this._reason;
				newAcroField.Contents = this._location;
                newAcroField.Subject = this._contactInfo;

                if (document.NativeDocument.ᜱ() == talvira.ZoomMode2.ᜁ)
                    newAcroField.Appearance.SetResources(document.NativeDocument.lm(this._bounds));
			}
			catch (System.Exception ex)
			{
				throw new PdfDocumentException (
						string.Format ("Could not add the digital signature. {0}", ex.Message));
			}

		    // The result always points to the signing page and repeats the requested bounds.
		    return new AddElementResult (pdfPage.Index, pdfPage,
					this._bounds); 
		}

        #endregion
    }
}
