using System;

namespace EvoPdf
{
	/// <summary>
	/// HTML conversion exception
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class HtmlConvertException : Exception
	{
		
		#region Constructor

		/// <summary>
		/// HtmlConvertException Constructor.
		/// </summary>
		/// <param name="message">String that represents the message to associate with the exception</param>
		public HtmlConvertException(string message) : this(message, null)
		{
		}

		/// <summary>
		/// HtmlConvertException Constructor.
		/// </summary>
		/// <param name="message">String that represents the message to associate with the exception</param>
		/// <param name="innerException">Exception that represents the inner exception</param>
		public HtmlConvertException(string message, Exception innerException)
			: base(message, innerException)
		{

		}

		#endregion

	}
}
