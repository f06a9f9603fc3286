using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using talvira;

namespace EvoPdf
{
	/// <summary>
	/// Options for the pdf document page footer
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PdfFooterOptions
	{
		/// <summary>
		/// Color.Empty is the value that means no background, so the footer keeps no background
		/// until a color is set.
		/// </summary>
		private Color footerBackColor = Color.Empty;
		private float footerHeight = 40f;

		/// <summary>
		/// Gets or sets the background coor for the page footer
		/// If this property is set to Color.Empty value, the background of the footer will not be drawn
		/// </summary>
		public Color FooterBackColor
		{
			get
			{
				return this.footerBackColor;
			}
			set
			{
				this.footerBackColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the height of the pdf page footer
		/// </summary>
		public float FooterHeight
		{
			get
			{
				return this.footerHeight;
			}
			set
			{
				this.footerHeight = value;
			}
		}

		/// <summary>
		/// Elements stay in the order they were added. They are held untyped, so the list itself
		/// accepts any object.
		/// </summary>
		internal ArrayList elements = new ArrayList();
		/// <summary>
		/// Both numbering values start at 0 until they are set.
		/// </summary>
		private int pageNumberingStartIndex;
		private int pageNumberingPageCountIncrement;

		/// <summary>
		/// Gets or sets the starting index for the page numbering starting at 0
		/// </summary>
		public int PageNumberingStartIndex
		{
			get
			{
				return this.pageNumberingStartIndex;
			}
			set
			{
				this.pageNumberingStartIndex = value;
			}
		}

		/// <summary>
		/// Gets or sets the page count increment. 
		/// If PageNumberingStartIndex is set to 1, and this property will be set to 1 the page numbering will start from 2.
		/// </summary>
		public int PageNumberingPageCountIncrement
		{
			get
			{
				return this.pageNumberingPageCountIncrement;
			}
			set
			{
				this.pageNumberingPageCountIncrement = value;
			}
		}

		/// <summary>
		/// Add an element displayed on each pdf document page footer
		/// </summary>
		/// <param name="pdfElement">The element added</param>
		public void AddElement(PageElement pdfElement)
		{
			// There is no null or duplicate check, so every call appends, and an element added
			// twice appears twice.
			this.elements.Add(pdfElement);

		}
	}
}
