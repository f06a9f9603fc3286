using System;
using System.Security;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

using EvoPdf;

namespace EvoPdf
{
	/// <summary>
	/// Class for converting web pages into SVG images
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]	
	public class SvgConverter : HtmlToSvgConverter
	{
		/// <summary>
		/// Constructor for class SvgConverter
		/// </summary>
		public SvgConverter()
		{
		
		}

		/// <summary>
		/// Convert the web page with the specified url to SVG document that will be returned in a 
		/// byte array
		/// </summary>
		/// <param name="url">The URL to the web document</param>
		/// <returns>Byte array that contains the SVG file content.</returns>
		public byte[] GetSvgFromUrl(string url)
		{
			// Conversion is done by the inherited HtmlToSvgConverter; this wrapper only gives the
			// COM-visible class a method of its own to call.
			return ConvertUrl(url);
		}

		/// <summary>
		/// Convert the HTML string to SVG document that will be returned in a byte array
		/// </summary>
		/// <param name="html">String that contains the html to be converted</param>
		/// <param name="baseUrl">
		/// This URL is used to resolve relative image and link URLs in the specified html</param>		
		/// <returns>Byte array that contains the SVG file content.</returns>
		public byte[] GetSvgFromHtmlString(string html, string baseUrl)
		{
			// baseUrl is passed through unchanged, so relative image and link URLs in the markup
			// resolve against it.
			return ConvertHtml(html, baseUrl);
		}
	}
}
