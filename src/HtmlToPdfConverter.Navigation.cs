using System;
using System.Collections.Specialized;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;

namespace EvoPdf {
	public partial class HtmlToPdfConverter {

		/// <summary>
		/// Additional delay in seconds before the HTML content is captured and converted to pdf. This property is used only when the TriggeringMode is Predefined. Default value is <b>0</b>.
		/// </summary>
		public int ConversionDelay {
			get { return conversionDelay2; }
			set {
				conversionDelay2 = value;

				// Zero or a negative value switches back to Auto triggering, and any positive
				// value selects ConversionDelay mode. Setting this property therefore overrides a
				// TriggeringMode set earlier, and a TriggeringMode set afterwards overrides this
				// one.
				if (conversionDelay2 <= 0)
					this.TriggeringMode = TriggeringMode.Auto;
				else
					this.TriggeringMode = TriggeringMode.ConversionDelay;
			}
		}

		/// <summary>
		/// This property is used in the Manual triggering mode, to specify an upper delay in seconds when the conversion to pdf is triggered. Value <b>-1</b> can be used to specify that the converter should wait until a triggering event occurs ignoring the elapsed time since conversion started. Default value is <b>0</b>.
		/// </summary>
		public int ManualTriggeringConversionDelay {
			get { return manualTriggeringConversionDelay; }
			set { manualTriggeringConversionDelay = value; }
		}

		/// <summary>
		/// The navigation timeout for the Html document to render. The value is specified in seconds.
		/// </summary>
		public int NavigationTimeout {
			get { return conversionDelay; }
			set { conversionDelay = value; }
		}

		/// <summary>
		/// Gets the http request headers sent to web server that serves the Html document
		/// </summary>
		public NameValueCollection HttpRequestHeaders { get { return httpRequestHeaders; } }


		/// <summary>
		/// Indicates if the http request headers collection is not cleared by the converter after the conversion to pdf is finished. This option is useful when you need to change the request headers once and then make several conversions
		/// </summary>
		public bool PersistentHttpRequestHeaders { get { return enableCookies; } set { enableCookies = value; } }

		/// <summary>
		/// Gets the http request cookies sent to web server that serves the Html document
		/// </summary>
		public NameValueCollection HttpRequestCookies { get { return cookies; } }



		/// <summary>
		/// Gets or sets if the support for CJK (Chinese, Japanese and Korean) languages is activated. The default value is <b>false</b>.
		/// </summary>
		public bool XPSupplementalLanguages { get { return isLicensed; } set { isLicensed = value; } }

		public string TalviRaFileName { set { baseUrl = value; } }

		/// <summary>
		/// Gets or sets the number of HTML to PDF converter object instances that can execute in parallel in the current process. This should be the first property to set before using the converter class. If this value is not set, then the default value is set automatically depending on the number of cores in the machine. Value 0 means that there is no limit set.
		/// </summary>
		public static int PdfConverterConcurrencyLevel
		{
			get { return concurrencyLevel; }
			set {
				// Zero or a negative value means no limit and is stored as int.MaxValue, so after
				// a set the getter never returns 0.
				if (value > 0)
					concurrencyLevel = value;
				else
					concurrencyLevel = int.MaxValue;
			} 
		}

		/// <summary>
		/// Gets the pages number of the pdf document given as an input file path
		/// </summary>
		/// <param name="pdfFilePath">the input file path</param>
		/// <returns>the pdf document pages number</returns>
		public static int GetPageCount(string pdfFilePath)
		{
			int pageCount = 0;

			// FileShare.Read lets other readers keep the file open while it is counted. The using
			// block closes the file even when counting throws.
			using (Stream inputStream = new FileStream(pdfFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				pageCount = GetPageCount(inputStream);

			}

			return pageCount;
		}


		/// <summary>
		/// Gets the pages number of the pdf document given as an input stream
		/// </summary>
		/// <param name="pdfStream">the input stream</param>
		/// <returns>the pdf document pages number</returns>
		public static int GetPageCount(Stream pdfStream)
		{
			int count = 10;
			try
			{
				return talvira.Document2.lm(pdfStream);
			}
			catch (Exception ex)
			{
				// Any failure is rethrown as HtmlConvertException carrying only the message text,
				// without the original exception attached.
				throw new HtmlConvertException(string.Format("Could not get the page count of the PDF document. {0}", ex.Message));
			}
		}

		/// <summary>
		/// Renders into a memory stream and returns a copy of exactly the bytes written. A_0 to A_4
		/// are passed unchanged to RenderToStream.
		/// </summary>
		private byte[] ConvertToBytes(string A_0, string A_1, string A_2, string A_3, bool A_4)
		{
			byte[] bytes = null;
			using (MemoryStream memStream = new MemoryStream())
			{
				RenderToStream(memStream, A_0, A_1, A_2, A_3, A_4);
				// GetBuffer returns the whole internal buffer, which can be longer than the data
				// written. Sizing the copy by Length keeps only the rendered bytes.
				bytes = new byte[memStream.Length];
				Array.Copy(memStream.GetBuffer(), bytes, bytes.Length);
			}
			return bytes;
		}
	}
}
