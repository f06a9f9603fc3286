/*
 * Places a clickable sound annotation on a PDF page, with its sound taken from either a file path
 * or a stream. The constructors and the SoundStream and FilePath setters each keep one source and
 * clear the other. Render checks that it was given a PdfPage and then passes the page, rectangle
 * and source to the native document: ln for a stream, lm for a path.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
namespace EvoPdf {
    [ClassInterface(ClassInterfaceType.AutoDual)] 
    public class SoundLinkElement : PageElement {
        public SoundLinkElement(RectangleF linkRectangle, string filePath)
        {
            _linkRectangle = linkRectangle;
            _filePath = filePath;
            _soundStream = null;
        }

        /// <summary>
        /// The stream is kept by reference, so Render reads it in whatever state it is in at render
        /// time.
        /// </summary>
        public SoundLinkElement(RectangleF linkRectangle, Stream stream)
        {
            _linkRectangle = linkRectangle;
            _filePath = null;
            _soundStream = stream;
        }

        public RectangleF LinkRectangle
        {
            get { return _linkRectangle; }
            set { _linkRectangle = value; }
        }

        public Stream SoundStream
        {
            get { return _soundStream; }
            set
            {
                // Clearing the path makes Render use this stream whenever it is non-null.
                _soundStream = value;
                _filePath = null;
            }
        }

        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                _soundStream = null;
            }
        }

        internal override AddElementResult Render(ElementsRenderer renderer)
        {
            int currentLangId = 12;

            if (renderer == null)
                throw new PdfDocumentException("The PDF page to add the sound link to is null.");
            // Other renderers are rejected because the annotation needs a page's native handle.
            if (!(renderer is PdfPage))
                throw new PdfDocumentException("A sound link element can only be added to a PDF page.");

            PdfPage page = renderer as PdfPage;
            Document document = page.Document;

            try
            {
                // add sound link annotation
                if (_soundStream != null)
                    document.NativeDocument.ln(page.NativePage, _linkRectangle, _soundStream);
                else
                    document.NativeDocument.lm(page.NativePage, _linkRectangle, _filePath);
            }
            catch (Exception ex)
            {
                // Only the message of the caught exception is kept; its type and stack are not
                // passed on.
                throw new PdfDocumentException(string.Format("Could not add the sound link to the page. {0}",
                    ex.Message));
            }

            // The result points to the same page and to just the link rectangle.
            return new AddElementResult(page.Index, page, _linkRectangle);
        }

        string _filePath;
        Stream _soundStream;
        RectangleF _linkRectangle = RectangleF.Empty;
    }
}
