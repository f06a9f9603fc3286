// Part of the stand-in for the HTML rendering engine nHtmlToPdf.exe: a failure that the stand-in answers
// with the protocol's error header {0x12345678, Code, State}. ProcessLauncher turns the code into its
// error message (code 8 adds the state message).
using System;

namespace nHtmlToPdf
{
	internal class RenderException : Exception
	{
		public const int BadRequest = 1;			//the request could not be read
		public const int BrowserNotStarted = 2;		//chromium could not be started
		public const int BrowserLost = 3;			//the connection to chromium was lost
		public const int NavigationFailed = 8;		//the page could not be loaded; State tells why
		public const int NavigationTimeout = 9;		//the page did not load within the navigation timeout
		public const int RenderingFailed = 10;		//the page could not be measured or captured
		public const int ElementNotFound = 12;		//the rendered element selector matched nothing

		public const int StateNameNotResolved = 101;
		public const int StateConnectionFailed = 102;
		public const int StateConnectionTimedOut = 103;
		public const int StateCertificate = 104;
		public const int StateFileNotFound = 105;
		public const int StateNetworkOther = 199;

		public readonly int Code;
		public readonly int State;

		public RenderException(int code, int state, string message) : base(message)
		{
			this.Code = code;
			this.State = state;
		}
	}
}
