using System.Drawing;

namespace talvira
{
	//the public page size as the size the native document takes
	internal static class PageSizeConverter
	{
		/// <summary>
		/// Width and height are copied unchanged. No unit conversion happens here.
		/// </summary>
		public static SizeF ToSizeF(EvoPdf.PdfPageSize pageSize)
		{
			return new SizeF(pageSize.Width, pageSize.Height);
		}
	}
}
