using System.Runtime.InteropServices;

namespace EvoPdf
{
	/// <summary>
	/// This property is taken into account only if the PDF is added on the whole page. 
	/// It is useful to establish a specific behavior how the PDF document is displayed 
	/// when it is open in Adobe Acrobat.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ViewerPreferences
	{
		bool hideToolbar = false;
		bool hideMenuBar = false;
		bool hideWindowUI = false;
		bool fitWindow = false;
		bool centerWindow = false;
		bool displayDocTitle = false;
		ViewerFullScreenExitMode nonFullScreenPageMode;
		ViewerTextOrder direction;
		ViewerPageMode pageMode;
		ViewerPageLayout pageLayout = ViewerPageLayout.OneColumn;

		/// <summary>
		/// Specifies whether to hide the PDF document toolbar when the PDF document is open in Acrobat Viewer
		/// </summary>
		public bool HideToolbar
		{
			get { return hideToolbar; }
			set { hideToolbar = value; }
		}

		/// <summary>
		/// Specifies whether to hide the PDF document menubar when the PDF document is open in Acrobat Viewer
		/// </summary>
		public bool HideMenuBar
		{
			get { return hideMenuBar; }
			set { hideMenuBar = value; }
		}

		/// <summary>
		/// Specifies whether to hide the PDF document UI elements when the PDF document is open in Acrobat Viewer
		/// </summary>
		public bool HideWindowUI
		{
			get { return hideWindowUI; }
			set { hideWindowUI = value; }
		}

		/// <summary>
		/// Specifies whether to resize the PDF document to fit the Acrobat Viewer when the PDF document is open in Acrobat Viewer
		/// </summary>
		public bool FitWindow
		{
			get { return fitWindow; }
			set { fitWindow = value; }
		}

		/// <summary>
		/// Specifies whether to position the PDF document in the center of the Acrobat Viewer when the PDF document is open in Acrobat Viewer
		/// </summary>
		public bool CenterWindow
		{
			get { return centerWindow; }
			set { centerWindow = value; }
		}

		/// <summary>
		/// Specifies whether to display the PDF document title in the Acrobat Viewer
		/// </summary>
		public bool DisplayDocTitle
		{
			get { return displayDocTitle; }
			set { displayDocTitle = value; }
		}

		/// <summary>
		/// Specifies the behavior of the Acrobat Viewer when exiting full screen mode
		/// </summary>
		public ViewerFullScreenExitMode NonFullScreenPageMode
		{
			get { return nonFullScreenPageMode; }
			set { nonFullScreenPageMode = value; }
		}

		/// <summary>
		/// Specifies the predominant reading order for text
		/// </summary>
		public ViewerTextOrder Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		/// <summary>
		/// Specifies how to display the document when it is opened
		/// </summary>
		public ViewerPageMode PageMode
		{
			get { return pageMode; }
			set { pageMode = value; }
		}

		/// <summary>
		/// Specifies the page layout to be used when the document is opened
		/// </summary>
		public ViewerPageLayout PageLayout
		{
			get { return pageLayout; }
			set { pageLayout = value; }
		}

		/// <summary>
		/// Decodes an encoded string using the given seed
		/// </summary>
		/// <param name="encoded">The encoded string</param>
		/// <param name="seed">The seed of the key</param>
		/// <returns>The decoded string</returns>
		internal static string DecryptString(string encoded, int seed)
		{
			char[] chars = encoded.ToCharArray();
			int key = 1506550753 + seed + 44 + 50;

			for (int i = 0; i < chars.Length; i++)
			{
				int value = chars[i];
				byte low = (byte)((value & 255) ^ key++);
				byte high = (byte)((value >> 8) ^ key++);
				chars[i] = (char)(low << 8 | high);
			}

			return string.Intern(new string(chars));
		}
	}
}
