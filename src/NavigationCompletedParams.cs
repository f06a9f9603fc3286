using System.Runtime.InteropServices;

namespace EvoPdf
{
	/// <summary>
	/// The parameters used in the NavigationCompleted event that is raised when
	/// a URL navigation is completed.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class NavigationCompletedParams
	{
		/// <summary>
		/// The constructor is internal, so only code in the same assembly can create instances, and
		/// no property has a setter, so the values are fixed after construction. Pixel and point
		/// sizes are stored as given; nothing here converts one to the other or checks that they
		/// agree.
		/// </summary>
		private int htmlContentWidthPx;
		private int htmlContentHeightPx;
		private float htmlContentWidthPt;
		private float htmlContentHeightPt;

		/// <summary>
		/// The parameters used in the NavigationCompleted event
		/// </summary>
		/// <param name="htmlContentWidthPx">The width of the HTML content 
		/// in pixels of the HTML content when the URL navigation is completed</param>
		/// <param name="htmlContentHeightPx">The height of the HTML content
		/// in pixels of the HTML content when the URL navigation is completed</param>
		/// <param name="htmlContentWidthPt">The width of the HTML content in points</param>
		/// <param name="htmlContentHeightPt">The height of the HTML content in points</param>
		internal NavigationCompletedParams(int htmlContentWidthPx,
			int htmlContentHeightPx, float htmlContentWidthPt,
			float htmlContentHeightPt)
        {
			this.htmlContentWidthPx = htmlContentWidthPx;
			this.htmlContentHeightPx = htmlContentHeightPx;
			this.htmlContentWidthPt = htmlContentWidthPt;
			this.htmlContentHeightPt = htmlContentHeightPt;
		}

		/// <summary>
		/// Gets the width of the HTML content in pixels
		/// </summary>
		public int HtmlContentWidthPx
		{
			get { return htmlContentWidthPx; }
		}

		/// <summary>
		/// Gets the height of the HTML content in pixels
		/// </summary>
		public int HtmlContentHeightPx
		{
			get { return htmlContentHeightPx; }
		}

		/// <summary>
		/// Gets the width of the HTML content in points
		/// </summary>
		public float HtmlContentWidthPt
		{
			get { return htmlContentWidthPt; }
		}

		/// <summary>
		/// Gets the height of the HTML content in points
		/// </summary>
		public float HtmlContentHeightPt
		{
			get { return htmlContentHeightPt; }
		}
	}
}
