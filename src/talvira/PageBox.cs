/*
 * Wraps a box element that the given document creates from the starting bounds, and forwards reads
 * and writes of location, size, bounds and metadata to it. Each setter compares with the inner box
 * first and writes only on a change. The zoom mode is held here alone and starts at the default.
 */
using System;
using System.Drawing;
namespace talvira
{
	internal class PageBox : IAnnotationHolder, ISizedElement
	{
		public ZoomMode Mode()
		{
			return this.mode;
		}

		public void Mode(ZoomMode value)
		{
			if (this.mode != value)
			{
				this.mode = value;
			}
		}

		public PointF Origin()
		{
			return this.GetInner().Location();
		}

		public void set_BoundsLocation(PointF value)
		{
			BoxElement box = this.GetInner();
			if (box.Location() != value)
			{
				box.SetLocation(value);
			}
		}

		public SizeF Size()
		{
			return this.GetInner().Size();
		}

		public void set_BoundsSize(SizeF value)
		{
			BoxElement box = this.GetInner();
			if (box.Size() != value)
			{
				box.set_BoundsSize(value);
			}
		}

		public RectangleF Bounds()
		{
			return this.GetInner().Bounds();
		}

		public void set_Bounds(RectangleF value)
		{
			BoxElement box = this.GetInner();
			if (box.Bounds() != value)
			{
				box.SetBounds(value);
			}
		}

		internal BoxElement GetInner()
		{
			return this.inner;
		}

		public IPdfGraphics Metadata()
		{
			return this.GetInner().Metadata();
		}

		/// <summary>
		/// A null document throws before any field is set, since the inner box can only be made by
		/// the document.
		/// </summary>
		public PageBox(Document2 document, RectangleF bounds)
		{
			if (document == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("JDٍ֚姎\u06a1꫉\ud8c9\ud9c3칅툠\u0e87덗ჸʩ㽹䔂䥁\u1a51ę೥ꥴ攸␒芜\u06d7맗", 18));
			}
			this.document = document;
			this.inner = (document.CreateBox(bounds) as BoxElement);
		}

		private Document2 document;

		private BoxElement inner;

		private ZoomMode mode = ZoomMode.Default;
	}
}
