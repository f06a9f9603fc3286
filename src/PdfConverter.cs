using System;
using System.IO;
using System.Text;

namespace EvoPdf
{
	/// <summary>
	/// Converts a HTML web page or HTML string to a .PDF from .NET. 
	/// The generated .PDF documents preserve the HTML formatting and include links.
	/// This class can be used from .NET Applications or .NET Websites or .NET COM Applications and use all the classes and objects available in Microsoft.NET Framework
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class PdfConverter : HtmlToPdfConverter
	{
		/// <summary>
		/// Creates a new PdfConverter object
		/// </summary>
		public PdfConverter()
		{
		}

		/// <summary>
		/// Creates a new PdfConverter object with specified html viewer width
		/// </summary>
        /// <param name="htmlViewerWidth">The width in pixels of the HTML viewer (browser control) which renders the web page in the current thread</param>
		public PdfConverter(int htmlViewerWidth) : base(htmlViewerWidth, 0)
		{
		}

		/// <summary>
		/// Creates a new PdfConverter object with specified html viewer width and height
		/// </summary>
		/// <param name="htmlViewerWidth">The width in pixels of the HTML viewer (browser control) which renders the web page in the current thread</param>
		/// <param name="htmlViewerHeight">The height in pixels of the HTML viewer (browser control) which renders the web page in the current thread</param>
		public PdfConverter(int htmlViewerWidth, int htmlViewerHeight) : base(htmlViewerWidth, htmlViewerHeight)
		{
		}

		/// <summary>
		/// Creates a Document object, converts the HTML at the specified Url to PDF, add the PDF into the Document object and return it.
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings
		/// </summary>
		/// <param name="url">The Url of the web page which will be converted</param>
		/// <returns>A Document object containing one PDF Page</returns>
		public Document GetPdfDocumentObjectFromUrl(string url)
		{
			// The conversion uses whatever inherited HtmlToPdfConverter settings are on this
			// instance at call time. Set those properties before calling, not afterwards.
			return this.ConvertUrlToPdfDocumentObject(url);
		}

		/// <summary>
		/// Creates a Document object, converts the HTML file from the specified path to PDF, add the PDF into the Document object and return it
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlFilePath">The file path to the HTML document which will be converted</param>
		/// <returns>A Document object containing one PDF Page</returns>
		public Document GetPdfDocumentObjectFromHtmlFile(string htmlFilePath)
		{
			// htmlFilePath is forwarded without any check. Existence and format errors surface
			// from the base method.
			return this.ConvertHtmlFileToPdfDocumentObject(htmlFilePath);
		}

		/// <summary>
		/// Creates a Document object, converts the provided HTML string to PDF, add the PDF into the Document object and return it.
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlString">The HTML string to be converted to PDF</param>
		/// <returns>A Document object containing one PDF Page</returns>
		public Document GetPdfDocumentObjectFromHtmlString(string htmlString)
		{
			// Passes null as the base URL so this overload and the two-argument one go through the
			// same base method. What null means for relative URLs is decided there.
			return this.ConvertHtmlToPdfDocumentObject(htmlString, null);
		}

		/// <summary>
		/// Creates a Document object, converts the provided HTML string to PDF, add the PDF into the Document object and return it.
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlString">The HTML string to be converted to PDF</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images, css and links</param>
		/// <returns>A Document object containing one PDF Page</returns>
		public Document GetPdfDocumentObjectFromHtmlString(string htmlString, string baseUrl)
		{
			// One base URL serves images, css and links alike.
			return this.ConvertHtmlToPdfDocumentObject(htmlString, baseUrl);
		}

		/// <summary>
		/// Creates a Document object, converts the provided HTML string to PDF, add the PDF into the Document object and return it.
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlString">The HTML string to be converted to PDF</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images and css</param>
		/// <param name="internalLinksBaseUrl">The absolute base URL to be used for resolving relative URLs for internal links</param>
		/// <returns>A Document object containing one PDF Page</returns>
		public Document GetPdfDocumentObjectFromHtmlString(string htmlString, string baseUrl, string internalLinksBaseUrl)
		{
			// Here baseUrl resolves only images and css, and internal links resolve against
			// internalLinksBaseUrl. The two-argument overload uses its single baseUrl for links
			// too, so moving a caller between overloads changes how links resolve.
			return this.ConvertHtmlToPdfDocumentObject(htmlString, baseUrl, internalLinksBaseUrl);
		}

		/// <summary>
		/// Creates a Document object, converts the provided HTML from the charachter stream to PDF, add the PDF into the Document object and return it.
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings
		/// </summary>
		/// <param name="htmlStream">The Stream to be converted to PDF</param>
		/// <param name="textEncoding">The Encoding used to decode the characters in the HTML stream</param>
		/// <returns>A Document object containing one PDF Page</returns>
		public Document GetPdfDocumentObjectFromHtmlStream(Stream htmlStream, Encoding textEncoding)
		{
			// textEncoding is forwarded unchanged and the base URL is null, matching the string
			// overload without a base URL.
			return this.ConvertHtmlStreamToPdfDocumentObject(htmlStream, textEncoding, null);
		}

		/// <summary>
		/// Creates a Document object, converts the provided HTML from the charachter stream to PDF, add the PDF into the Document object and return it.
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings
		/// </summary>
		/// <param name="htmlStream">The Stream to be converted to PDF</param>
		/// <param name="textEncoding">The Encoding used to decode the characters in the HTML stream</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images, css and links</param>
		/// <returns>A Document object containing one PDF Page</returns>
		public Document GetPdfDocumentObjectFromHtmlStream(Stream htmlStream, Encoding textEncoding, string baseUrl)
		{
			return this.ConvertHtmlStreamToPdfDocumentObject(htmlStream, textEncoding, baseUrl);		
		}

		/// <summary>
		/// Creates a Document object, converts the provided HTML from the charachter stream to PDF, add the PDF into the Document object and return it.
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings
		/// </summary>
		/// <param name="htmlStream">The Stream to be converted to PDF</param>
		/// <param name="textEncoding">The Encoding used to decode the characters in the HTML stream</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images and css</param>
		/// <param name="internalLinksBaseUrl">The absolute base URL to be used for resolving relative URLs for internal links</param>
		/// <returns>A Document object containing one PDF Page</returns>
		public Document GetPdfDocumentObjectFromHtmlStream(Stream htmlStream, Encoding textEncoding, string baseUrl, string internalLinksBaseUrl)
		{
			// The encoding decodes the input stream only. The two base URLs keep the same
			// images/css versus internal-links split as the string overloads.
			return this.ConvertHtmlStreamToPdfDocumentObject(htmlStream, textEncoding, baseUrl, internalLinksBaseUrl);
		}

		/// <summary>
		/// Converts to PDF the HTML document at the specified Url and returns the PDF bytes   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings
		/// </summary>
		/// <param name="url">The Url of the web page which will be converted</param>
		/// <returns>A byte array that is a collection of elements. Each element is of type System.Byte representing the PDF document bytes</returns>
		public byte[] GetPdfBytesFromUrl(string url)
		{
			// Same conversion as GetPdfDocumentObjectFromUrl, but it returns the serialized PDF
			// bytes instead of a Document that can still be edited.
			return this.ConvertUrl(url);
		}

		/// <summary>
		/// Converts to PDF the HTML file from the specified path and returns the PDF bytes   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings
		/// </summary>
		/// <param name="htmlFilePath">The file path to the HTML document which will be converted</param>
		/// <returns>A byte array that is a collection of elements. Each element is of type System.Byte representing the PDF document bytes</returns>
		public byte[] GetPdfBytesFromHtmlFile(string htmlFilePath)
		{
			return this.ConvertHtmlFile(htmlFilePath);
		}

		/// <summary>
		/// Converts to PDF the provided HTML string and returns the PDF bytes   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings   
		/// </summary>
		/// <param name="htmlString">The HTML string to be converted to PDF</param>
		/// <returns>A byte array that is a collection of elements. Each element is of type System.Byte representing the PDF document bytes</returns>
		public byte[] GetPdfBytesFromHtmlString(string htmlString)
		{
			// Null base URL, as in GetPdfDocumentObjectFromHtmlString(string). The result is bytes
			// instead of a Document.
			return this.ConvertHtml(htmlString, null);
		}

		/// <summary>
		/// Converts to PDF the provided HTML string and returns the PDF bytes   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings   
		/// </summary>
		/// <param name="htmlString">The HTML string to be converted to PDF</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images, css and links</param>
		/// <returns>A byte array that is a collection of elements. Each element is of type System.Byte representing the PDF document bytes</returns>
		public byte[] GetPdfBytesFromHtmlString(string htmlString, string baseUrl)
		{
			return this.ConvertHtml(htmlString, baseUrl);
		}

		/// <summary>
		/// Converts to PDF the provided HTML string and returns the PDF bytes   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings   
		/// </summary>
		/// <param name="htmlString">The HTML string to be converted to PDF</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images and css</param>
		/// <param name="internalLinksBaseUrl">The absolute base URL to be used for resolving relative URLs for internal links</param>
		/// <returns>A byte array that is a collection of elements. Each element is of type System.Byte representing the PDF document bytes</returns>
		public byte[] GetPdfBytesFromHtmlString(string htmlString, string baseUrl, string internalLinksBaseUrl)
		{
			// Same split as the Document-returning overload: resource URLs use baseUrl and
			// internal links use internalLinksBaseUrl.
			return this.ConvertHtml(htmlString, baseUrl, internalLinksBaseUrl);
		}

		/// <summary>
		/// Converts to PDF the provided HTML from the character stream and returns the PDF bytes   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlStream">The Stream to be converted to PDF</param>
		/// <param name="textEncoding">The Encoding used to decode the characters in the HTML stream</param>
		/// <returns>A byte array that is a collection of elements. Each element is of type System.Byte representing the PDF document bytes</returns>
		public byte[] GetPdfBytesFromHtmlStream(Stream htmlStream, Encoding textEncoding)
		{
			// Same null base URL as the other single-encoding stream overloads, so relative URLs
			// in the stream are handled the same way in all output forms.
			return this.ConvertHtmlStream(htmlStream, textEncoding, null);
		}

		/// <summary>
		/// Converts to PDF the provided HTML from the character stream and returns the PDF bytes   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlStream">The Stream to be converted to PDF</param>
		/// <param name="textEncoding">The Encoding used to decode the characters in the HTML stream</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images, css and links</param>
		/// <returns>A byte array that is a collection of elements. Each element is of type System.Byte representing the PDF document bytes</returns>
		public byte[] GetPdfBytesFromHtmlStream(Stream htmlStream, Encoding textEncoding, string baseUrl)
		{
			return this.ConvertHtmlStream(htmlStream, textEncoding, baseUrl);
		}

		/// <summary>
		/// Converts to PDF the provided HTML from the character stream and returns the PDF bytes   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlStream">The Stream to be converted to PDF</param>
		/// <param name="textEncoding">The Encoding used to decode the characters in the HTML stream</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images and css</param>
		/// <param name="internalLinksBaseUrl">The absolute base URL to be used for resolving relative URLs for internal links</param>
		/// <returns>A byte array that is a collection of elements. Each element is of type System.Byte representing the PDF document bytes</returns>
		public byte[] GetPdfBytesFromHtmlStream(Stream htmlStream, Encoding textEncoding, string baseUrl, string internalLinksBaseUrl)
		{
            return this.ConvertHtmlStream(htmlStream, textEncoding, baseUrl, internalLinksBaseUrl);
		}

		/// <summary>
		/// Converts to PDF the HTML document at the specified Url and writes the bytes to a output stream   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings
		/// </summary>
		/// <param name="url">The Url of the web page which will be converted</param>
		/// <param name="outPdfStream">The output Stream where to write the conversion PDF bytes</param>		
		public void SavePdfFromUrlToStream(string url, Stream outPdfStream)
		{
            // The PDF is written to outPdfStream instead of being returned, so the caller gets
            // nothing back and must read the stream it supplied.
            ConvertUrlToStream(url, outPdfStream);
		}

		/// <summary>
		/// Converts to PDF the HTML file from the specified path and writes the bytes to a output stream   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings
		/// </summary>
		/// <param name="htmlFilePath">The file path to the HTML document which will be converted</param>
		/// <param name="outPdfStream">The output Stream where to write the conversion PDF bytes</param>		
		public void SavePdfFromHtmlFileToStream(string htmlFilePath, Stream outPdfStream)
		{
            ConvertHtmlFileToStream(htmlFilePath, outPdfStream);
		}

		/// <summary>
		/// Converts to PDF the provided HTML string and writes the bytes to a output stream   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings   
		/// </summary>
		/// <param name="htmlString">The HTML string to be converted to PDF</param>
		/// <param name="outPdfStream">The output Stream where to write the conversion PDF bytes</param>	
		public void SavePdfFromHtmlStringToStream(string htmlString, Stream outPdfStream)
		{
			// Null base URL. The output stream goes last, in the same position it holds in the
			// public signature.
			this.ConvertHtmlToStream(htmlString, null, outPdfStream);	
		}

		/// <summary>
		/// Converts to PDF the provided HTML string and writes the bytes to a output stream   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings   
		/// </summary>
		/// <param name="htmlString">The HTML string to be converted to PDF</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images, css and links</param>
		/// <param name="outPdfStream">The output Stream where to write the conversion PDF bytes</param>	
		public void SavePdfFromHtmlStringToStream(string htmlString, string baseUrl, Stream outPdfStream)
		{
			this.ConvertHtmlToStream(htmlString, baseUrl, outPdfStream);
		}

		/// <summary>
		/// Converts to PDF the provided HTML string and writes the bytes to a output stream  
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings   
		/// </summary>
		/// <param name="htmlString">The HTML string to be converted to PDF</param>
        /// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images and css</param>
		/// <param name="internalLinksBaseUrl">The absolute base URL to be used for resolving relative URLs for internal links</param>
		/// <param name="outPdfStream">The output Stream where to write the conversion PDF bytes</param>	
		public void SavePdfFromHtmlStringToStream(string htmlString, string baseUrl, string internalLinksBaseUrl, Stream outPdfStream)
		{
			// Unlike the file-writing overloads, the output stream is last in both this signature
			// and the base call, so the arguments pass straight through in order.
			this.ConvertHtmlToStream(htmlString, baseUrl, internalLinksBaseUrl, outPdfStream);
		}

		/// <summary>
		/// Converts to PDF the provided HTML from the character stream and writes the bytes to a output stream   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlStream">The Stream to be converted to PDF</param>
		/// <param name="textEncoding">The Encoding used to decode the characters in the HTML stream</param>
		/// <param name="outPdfStream">The output Stream where to write the conversion PDF bytes</param>	
		public void SavePdfFromHtmlStreamToStream(Stream htmlStream, Encoding textEncoding, Stream outPdfStream)
		{
            // Null base URL. Both streams are passed through as given, and nothing here reads or
            // repositions them.
            ConvertHtmlStreamToStream(htmlStream, textEncoding, null, outPdfStream);
		}

		/// <summary>
		/// Converts to PDF the provided HTML from the character stream and writes the bytes to a output stream   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlStream">The Stream to be converted to PDF</param>
		/// <param name="textEncoding">The Encoding used to decode the characters in the HTML stream</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images, css and links</param>
		/// <param name="outPdfStream">The output Stream where to write the conversion PDF bytes</param>	
		public void SavePdfFromHtmlStreamToStream(Stream htmlStream, Encoding textEncoding, string baseUrl, Stream outPdfStream)
		{
            ConvertHtmlStreamToStream(htmlStream, textEncoding, baseUrl, outPdfStream);
		}

		/// <summary>
		/// Converts to PDF the provided HTML from the character stream and writes the bytes to a output stream   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlStream">The Stream to be converted to PDF</param>
		/// <param name="textEncoding">The Encoding used to decode the characters in the HTML stream</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images and css</param>
		/// <param name="internalLinksBaseUrl">The absolute base URL to be used for resolving relative URLs for internal links</param>
		/// <param name="outPdfStream">The output Stream where to write the conversion PDF bytes</param>	
		public void SavePdfFromHtmlStreamToStream(Stream htmlStream, Encoding textEncoding, string baseUrl, string internalLinksBaseUrl, Stream outPdfStream)
		{
            ConvertHtmlStreamToStream(htmlStream, textEncoding, baseUrl, internalLinksBaseUrl, outPdfStream);
		}

		/// <summary>
		/// Converts the HTML document at the specified Url to PDF and writes the PDF document to a physical file   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings
		/// </summary>
		/// <param name="url">The Url of the web page which will be converted</param>
		/// <param name="outFile">The path to the file where to write the generated PDF document</param>
		public void SavePdfFromUrlToFile(string url, string outFile)
		{
            // outFile is forwarded as given. Relative paths and existing files are handled by the
            // base method, not here.
            ConvertUrlToFile(url, outFile);
		}

		/// <summary>
		/// Converts to HTML file from the specified path to PDF and writes the PDF document to a physical file   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlFilePath">The file path to the HTML document which will be converted</param>
		/// <param name="outFile">The path to the file where to write the generated PDF document</param>
		public void SavePdfFromHtmlFileToFile(string htmlFilePath, string outFile)
		{
            ConvertHtmlFileToFile(htmlFilePath, outFile);
		}

		/// <summary>
		/// Converts the provided HTML string to PDF and writes the PDF document to a physical file   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings  
		/// </summary>
		/// <param name="htmlString">The HTML string to be converted to PDF</param>
		/// <param name="outFile">The path to the file where to write the generated PDF document</param>
		public void SavePdfFromHtmlStringToFile(string htmlString, string outFile)
		{
			// Null base URL, with outFile moved to the last position the base method expects.
			this.ConvertHtmlToFile(htmlString, null, outFile);	
		}

		/// <summary>
		/// Converts the provided HTML string to PDF and writes the PDF document to a physical file   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings  
		/// </summary>
		/// <param name="htmlString">The HTML string to be converted to PDF</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images, css and links</param>
		/// <param name="outFile">The path to the file where to write the generated PDF document</param>
		public void SavePdfFromHtmlStringToFile(string htmlString, string outFile, string baseUrl)
		{
			// The public signature takes outFile before baseUrl, but the base method takes baseUrl
			// before outFile, so the two are swapped when forwarded. Both are strings, so getting
			// the order wrong still compiles and passes the URL where the file path belongs.
			this.ConvertHtmlToFile(htmlString, baseUrl, outFile);
		}

		/// <summary>
		/// Converts the provided HTML string to PDF and writes the PDF document to a physical file   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings  
		/// </summary>
		/// <param name="htmlString">The HTML string to be converted to PDF</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images and css</param>
		/// <param name="internalLinksBaseUrl">The absolute base URL to be used for resolving relative URLs for internal links</param>
		/// <param name="outFile">The path to the file where to write the generated PDF document</param>
		public void SavePdfFromHtmlStringToFile(string htmlString, string outFile, string baseUrl, string internalLinksBaseUrl)
		{
            // As in the three-argument overload, outFile comes second in the public signature but
            // last in the base call. baseUrl and internalLinksBaseUrl keep their relative order,
            // and all four arguments are strings, so any reordering mistake compiles silently.
            ConvertHtmlToFile(htmlString, baseUrl, internalLinksBaseUrl, outFile);
		}

		/// <summary>
		/// Converts the provided HTML from the character stream to PDF and writes the PDF document to a physical file   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlStream">The Stream to be converted to PDF</param>
		/// <param name="textEncoding">The Encoding used to decode the characters in the HTML stream</param>
		/// <param name="outFile">The path to the file where to write the generated PDF document</param>
		public void SavePdfFromHtmlStreamToFile(Stream htmlStream, Encoding textEncoding, string outFile)
		{
            // Null base URL goes before outFile. This is the same ordering the overloads with a
            // base URL must reproduce by swapping their arguments.
            ConvertHtmlStreamToFile(htmlStream, textEncoding, null, outFile);
		}

		/// <summary>
		/// Converts the provided HTML from the character stream to PDF and writes the PDF document to a physical file   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlStream">The Stream to be converted to PDF</param>
		/// <param name="textEncoding">The Encoding used to decode the characters in the HTML stream</param>
		/// <param name="outFile">The path to the file where to write the generated PDF document</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images, css and links</param>
		public void SavePdfFromHtmlStreamToFile(Stream htmlStream, Encoding textEncoding, string outFile, string baseUrl)
		{
            // The public order is (stream, encoding, outFile, baseUrl), while the base call
            // expects baseUrl before outFile. Keep this swap if either signature changes.
            ConvertHtmlStreamToFile(htmlStream, textEncoding, baseUrl, outFile);
		}

		/// <summary>
		/// Converts the provided HTML from the character stream to PDF and writes the PDF document to a physical file   
		/// The HTML will be converted to a PDF using the HtmlToPdfConverter settings	
		/// </summary>
		/// <param name="htmlStream">The Stream to be converted to PDF</param>
		/// <param name="textEncoding">The Encoding used to decode the characters in the HTML stream</param>
		/// <param name="outFile">The path to the file where to write the generated PDF document</param>
		/// <param name="baseUrl">The absolute base URL to be used for resolving relative URLs for images and css</param>
		/// <param name="internalLinksBaseUrl">The absolute base URL to be used for resolving relative URLs for internal links</param>
		public void SavePdfFromHtmlStreamToFile(Stream htmlStream, Encoding textEncoding, string outFile, string baseUrl, string internalLinksBaseUrl)
		{
            // outFile moves from third position to last, and the two base URLs shift forward one
            // place each. This differs from SavePdfFromHtmlStreamToStream, whose output stream is
            // already last.
            ConvertHtmlStreamToFile(htmlStream, textEncoding, baseUrl, internalLinksBaseUrl, outFile);
		}
	}

	#region PdfDocumentException exception class

	/// <summary>
	/// The exception that is thrown when a PDF Document object has a problem.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class PdfDocumentException : System.Exception
	{
		#region Constructors
		
		/// <summary>
		/// Creates a PdfDocumentException exception with the specified message
		/// </summary>
		/// <param name="message">The exception message</param>
		public PdfDocumentException(string message) : this(message, null)
		{            
        }

		/// <summary>
		/// Creates a PdfDocumentException exception with the specified message and inner exception
		/// </summary>
		/// <param name="message">The exception message</param>
		/// <param name="innerException">The inner exception</param>
		public PdfDocumentException(string message, Exception innerException) : base(message, innerException)
		{
		}

        #endregion
    }
	#endregion    

	#region PdfDocumentInfo

	/// <summary>
	/// PdfDocumentInfo class contains the properties of a PDF Document Info.
	/// It is used to set document info properties into the generated PDF by the <see cref="EvoPdf.PdfConverter"/> class.
	/// </summary>    
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class PdfDocumentInfo
	{
        /// <summary>
        /// The author name
        /// </summary>
		private string authorName;

		/// <summary>
		/// Gets or sets the name of the author of the document. Default value:null 
		/// </summary>
		public string AuthorName 
		{
			get { return authorName; }
			// Any value is stored as given, including null or an empty string. Setting null
			// restores the default state.
			set { authorName = value; }
		}

		/// <summary>
		/// DateTime cannot be null, so DateTime.MinValue is the marker for a creation date that was
		/// never set. Assigning MinValue explicitly looks the same as never assigning it.
		/// </summary>
		private DateTime createdDate = DateTime.MinValue; // uninitialized

		/// <summary>
		/// Gets or sets the date the document was created. Default value:DateTime.MinValue      
		/// </summary>
		public DateTime CreatedDate 
		{
			// Returns MinValue until a date is assigned, so readers should test for that value
			// rather than assume a real date.
			get { return createdDate; }
			set { createdDate = value; }
		}

		/// <summary>
		/// The document keywords
		/// </summary>
		private string keywords;

		/// <summary>
		/// Gets or sets the keywords associated with the document. Default value:null     
		/// </summary>
		public string Keywords 
		{
			get { return keywords; }
			// Stored without validation or trimming. Any separator format for multiple keywords is
			// left to the caller.
			set { keywords = value; }
		}

		/// <summary>
		/// The document subject
		/// </summary>
		private string subject;

		/// <summary>
		/// Gets or sets the subject of the document. Default value:null     
		/// </summary>
		public string Subject 
		{
			get { return subject; }
			set { subject = value; }
		}

		/// <summary>
		/// The document title
		/// </summary>
		private string title;

		/// <summary>
		/// Gets or sets the title of the document. Default value:null
		/// </summary>
		public string Title 
		{
			get { return title; }
			// Stored as given, and null is the default when no title is set.
			set { title = value; }
		}
	}
	
	#endregion
}
