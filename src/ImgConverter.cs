using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Text;

namespace EvoPdf
{
	/// <summary>
	/// It is used to convert HTML in a image type
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ImgConverter : HtmlToImageConverter
	{
		/// <summary>
		/// Constructs a new Image Converter object.
		/// </summary>
		public ImgConverter()
			: base()
		{
		}

		/// <summary>
		/// Constructs a new Image Converter object. Overloaded constructor is used to set the 
		/// width of the html viewer.
		/// </summary>
		/// <param name="htmlViewerWidth">Html Viewer Width in pixels</param>
		public ImgConverter(int htmlViewerWidth)
			: base(htmlViewerWidth)
		{
		}

		/// <summary>
		/// Constructs a new Image Converter object. Overloaded constructor is used to set the 
		/// width and the height of the html viewer
		/// </summary>
		/// <param name="htmlViewerWidth">Html Viewer Width in pixels</param>
		/// <param name="htmlViewerHeight">Html Viewer Height in pixels</param>
		public ImgConverter(int htmlViewerWidth, int htmlViewerHeight)
			: base(htmlViewerWidth, htmlViewerHeight)
		{
		}

		/// <summary>
		/// Converts a web page to a image and returns the image in memory
		/// </summary>
		/// <param name="url">The URL of the input web page</param>
		/// <returns>Image object</returns>
		/// <seealso cref='GetImageBytesFromUrl'/>
		/// <seealso cref='SaveImageFromUrlToFile'/>
		public Image GetImageFromUrl(string url)
		{
			return ConvertUrlToImageObject(url);
		}

		public Image[] GetImageTilesFromUrl(string url)
		{
			// Returns several images in place of a single one; how many there are and how the page
			// is cut is decided by the base converter. Each System.Drawing.Image in the array is
			// IDisposable and holds GDI+ resources.
			return ConvertUrlToImageTiles(url);
		}

		/// <summary>
		/// Converts a HTML document to a image and returns the image in memory
		/// </summary>
		/// <param name="htmlString">The string that contain the HTML document</param>
		/// <returns>Image object</returns>
		/// <seealso cref='GetImageBytesFromHtmlString'/>
		/// <seealso cref='SaveImageFromHtmlStringToFile'/>
		public Image GetImageFromHtmlString(string htmlString)
		{			
			// Passing null as the base URL makes this the same call as the two-argument overload
			// given a null baseUrl.
			return ConvertHtmlToImageObject(htmlString, null);
		}

		/// <summary>
		/// Converts a HTML document to a image and returns the image in memory
		/// </summary>
		/// <param name="htmlString">The string that contain the HTML document</param>
		/// <param name="baseUrl">The URL of the  web page is needed to resolve images</param>
		/// <returns>Image object</returns>
		/// <seealso cref='GetImageBytesFromHtmlString'/>
		/// <seealso cref='SaveImageFromHtmlStringToFile'/>
		public Image GetImageFromHtmlString(string htmlString, string baseUrl)
		{
			return ConvertHtmlToImageObject(htmlString, baseUrl);
		}

		public Image[] GetImageTilesFromHtmlString(string htmlString)
		{
			// The cast fixes the type of null so overload resolution picks the base method whose
			// second parameter is a string; a bare null could be ambiguous with a same-arity
			// overload taking another reference type.
			return ConvertHtmlToImageTiles(htmlString, (string)null);
		}

		public Image[] GetImageTilesFromHtmlString(string htmlString, string baseUrl)
		{
			return ConvertHtmlToImageTiles(htmlString, baseUrl);
		}

		/// <summary>
		/// Converts a HTML document to image tiles and returns the tiles in memory. The internalLinksBaseUrl parameter
		/// is the URL of the location of the HTML page on the server. It is used to resolve internal links that
		/// are relative to the location of the HTML page. 
		/// </summary>
		/// <param name="htmlString">The string that contain the HTML document</param>
		/// <param name="baseUrl">The URL of the  web page is needed to resolve images</param>
		/// <param name="internalLinksBaseUrl">The URL of the location of the HTML page on the server. It is used to
		/// resolve internal links that are relative to the location of the HTML page </param>
		/// <returns>Image objects</returns>
		/// <seealso cref='GetImageBytesFromHtmlString'/>
		/// <seealso cref='SaveImageFromHtmlStringToFile'/>
		public Image[] GetImageTilesFromHtmlString(string htmlString, string baseUrl, string internalLinksBaseUrl)
		{
			// The internal links base URL travels separately from baseUrl, so the two may point to
			// different locations.
			return ConvertHtmlToImageTiles(htmlString, baseUrl, internalLinksBaseUrl);
		}

		/// <summary>
		/// Converts a web page to a image and returns the image as a byte array
		/// </summary>
		/// <param name="url">The URL of the input web page</param>
		/// <param name="format">Specifies the file format of the image, uses values from <see cref="ImageFormat"/> enumeration</param>
		/// <returns>Image as a byte array</returns>
		/// <seealso cref='GetImageFromUrl'/>
		/// <seealso cref='SaveImageFromUrlToFile'/>
		public byte[] GetImageBytesFromUrl(string url, ImageFormat format)
		{
			return ConvertUrl(url, format);
		}

		/// <summary>
		/// Converts a HTML file to a image and returns the image as a byte array
		/// </summary>
		/// <param name="htmlFilePath">A string that contains the path to the HTML file.</param>
		/// <param name="format">Specifies the file format of the image, uses values from <see cref="ImageFormat"/> enumeration</param>
		/// <returns>Image as a byte array</returns>
		/// <seealso cref='SaveImageFromHtmlFileToFile'/>
		public byte[] GetImageBytesFromHtmlFile(string htmlFilePath, ImageFormat format)
		{
			return ConvertHtmlFile(htmlFilePath, format);
		}

		/// <summary>
		/// Converts a HTML document to a image and returns the image as a byte array
		/// </summary>
		/// <param name="htmlString">The string that contain the HTML document</param>
		/// <param name="format">Specifies the file format of the image, uses values from <see cref="ImageFormat"/> enumeration</param>
		/// <returns>Image as a byte array</returns>
		/// <seealso cref='GetImageFromHtmlString'/>
		/// <seealso cref='SaveImageFromHtmlStringToFile'/>
		public byte[] GetImageBytesFromHtmlString(string htmlString, ImageFormat format)
		{
			// The base method takes the base URL before the format, the reverse of the public
			// overload below; null here means no base URL.
			return ConvertHtml(htmlString, null, format);
		}

		/// <summary>
		/// Converts a HTML document to a image and returns the image as a byte array
		/// </summary>
		/// <param name="htmlString">The string that contain the HTML document</param>
		/// <param name="baseUrl">The URL of the  web page is needed to resolve images</param>
		/// <param name="format">Specifies the file format of the image, uses values from <see cref="ImageFormat"/> enumeration</param>
		/// <returns>Image as a byte array</returns>
		/// <seealso cref='GetImageFromHtmlString'/>
		/// <seealso cref='SaveImageFromHtmlStringToFile'/>
		public byte[] GetImageBytesFromHtmlString(string htmlString, ImageFormat format, string baseUrl)
		{
			// The public order is (html, format, baseUrl) but the base call wants (html, baseUrl,
			// format). The two differ in type, so a swap fails to compile, but the argument
			// positions must follow the base signature.
			return ConvertHtml(htmlString, baseUrl, format);
		}

		/// <summary>
		/// Converts a HTML document to a image and returns the image as a byte array
		/// </summary>
		/// <param name="htmlStream">The stream that contains the HTML document</param>
		/// <param name="textEncoding">The encoding to be used when the HTML document is read as text</param>
		/// <param name="format">Specifies the file format of the image, uses values from <see cref="ImageFormat"/> enumeration</param>
		/// <returns>Image as a byte array</returns>
		/// <seealso cref='SaveImageFromHtmlStreamToFile'/>
		public byte[] GetImageBytesFromHtmlStream(Stream htmlStream, Encoding textEncoding, ImageFormat format)
		{
			// Null stands for no base URL. The stream and encoding are passed on untouched, so the
			// stream's position and whether it is closed afterwards are left to the base
			// converter.
			return ConvertHtmlStream(htmlStream, textEncoding, null, format);
		}

		/// <summary>
		/// Converts a HTML document to a image and returns the image as a byte array
		/// </summary>
		/// <param name="htmlStream">The stream that contains the HTML document</param>
		/// <param name="textEncoding">The encoding to be used when the HTML document is read as text</param>
		/// <param name="baseUrl">The URL of the  web page is needed to resolve images</param>
		/// <param name="format">Specifies the file format of the image, uses values from <see cref="ImageFormat"/> enumeration</param>
		/// <returns>Image as a byte array</returns>
		/// <seealso cref='SaveImageFromHtmlStreamToFile'/>
		public byte[] GetImageBytesFromHtmlStream(Stream htmlStream, Encoding textEncoding, ImageFormat format, string baseUrl)
		{
			// baseUrl is the last public parameter but the third argument to the base call.
			return ConvertHtmlStream(htmlStream, textEncoding, baseUrl, format);
		}

		/// <summary>
		/// Converts a web page to image and saves the image to a file
		/// </summary>
		/// <param name="url">The URL of the input HTML file</param>
		/// <param name="format">Specifies the file format of the image, uses values from <see cref="ImageFormat"/> enumeration</param>
		/// <param name="outFile">Path to output image file</param>
		/// <seealso cref='GetImageFromUrl'/>
		/// <seealso cref='GetImageBytesFromUrl'/>
		public void SaveImageFromUrlToFile(string url, ImageFormat format, string outFile)
		{
			ConvertUrlToFile(url, format, outFile);
		}

		/// <summary>
		/// Converts a HTML file to a image and saves the image to a file
		/// </summary>
		/// <param name="htmlFilePath">A string that contains the path to the HTML file.</param>
		/// <param name="format">Specifies the file format of the image, uses values from <see cref="ImageFormat"/> enumeration</param>
		/// <param name="outFile">A string that contains the file path where the generated image will be saved.
		/// </param>
		/// <seealso cref='GetImageBytesFromHtmlFile'/>
		public void SaveImageFromHtmlFileToFile(string htmlFilePath, ImageFormat format, string outFile)
		{
			ConvertHtmlFileToFile(htmlFilePath, format, outFile);
		}

		/// <summary>
		/// Converts a HTML document to a image and saves the image to a file
		/// </summary>
		/// <param name="htmlString">The string that contain the HTML document</param>
		/// <param name="format">Specifies the file format of the image, uses values from <see cref="ImageFormat"/> enumeration</param>
		/// <param name="outFile">A string that contains the file path where the generated image will be saved.</param>
		/// <seealso cref='GetImageFromHtmlString'/>
		/// <seealso cref='GetImageBytesFromHtmlString'/>
		public void SaveImageFromHtmlStringToFile(string htmlString, ImageFormat format, string outFile)
		{
			// Null means no base URL, as in the overload below.
			ConvertHtmlToFile(htmlString, null, format, outFile);
		}

		/// <summary>
		/// Converts a HTML document to a image and saves the image to a file
		/// </summary>
		/// <param name="htmlString">The string that contain the HTML document</param>
		/// <param name="baseUrl">The URL of the  web page is needed to resolve images</param>
		/// <param name="format">Specifies the file format of the image, uses values from <see cref="ImageFormat"/> enumeration</param>
		/// <param name="outFile">A string that contains the file path where the generated image will be saved.</param>
		/// <seealso cref='GetImageFromHtmlString'/>
		/// <seealso cref='GetImageBytesFromHtmlString'/>
		public void SaveImageFromHtmlStringToFile(string htmlString, ImageFormat format, string outFile, string baseUrl)
		{
			// The public order (format, outFile, baseUrl) differs from the base order (baseUrl,
			// format, outFile). outFile and baseUrl are both strings, so swapping them here would
			// still compile without any error.
			ConvertHtmlToFile(htmlString, baseUrl, format, outFile);
		}

		/// <summary>
		/// Converts a HTML document to a image and saves the image to a file
		/// </summary>
		/// <param name="htmlStream">The stream that contains the HTML document</param>
		/// <param name="textEncoding">The encoding to be used when the HTML document is read as text</param>
		/// <param name="format">Specifies the file format of the image, uses values from <see cref="ImageFormat"/> enumeration</param>
		/// <param name="outFile">A string that contains the file path where the generated image will be saved.</param>
		/// <seealso cref='GetImageBytesFromHtmlStream'/>
		public void SaveImageFromHtmlStreamToFile(Stream htmlStream, Encoding textEncoding, ImageFormat format, string outFile)
		{
			ConvertHtmlStreamToFile(htmlStream, textEncoding, null, format, outFile);
		}

		/// <summary>
		/// Converts a HTML document to a image and saves the image to a file
		/// </summary>
		/// <param name="htmlStream">The stream that contains the HTML document</param>
		/// <param name="textEncoding">The encoding to be used when the HTML document is read as text</param>
		/// <param name="baseUrl">The URL of the  web page is needed to resolve images</param>
		/// <param name="format">Specifies the file format of the image, uses values from <see cref="ImageFormat"/> enumeration</param>
		/// <param name="outFile">A string that contains the file path where the generated image will be saved.</param>
		/// <seealso cref='GetImageBytesFromHtmlStream'/>
		public void SaveImageFromHtmlStreamToFile(Stream htmlStream, Encoding textEncoding, ImageFormat format, string outFile, string baseUrl)
		{
			// Same ordering hazard as the string overload: outFile and baseUrl are both strings in
			// different positions in the public and base signatures, so a swap would compile.
			ConvertHtmlStreamToFile(htmlStream, textEncoding, baseUrl, format, outFile);
		}
	}
}
