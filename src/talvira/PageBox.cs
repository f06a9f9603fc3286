using System;
using System.Drawing;
namespace talvira
{
	internal class PageBox : IAnnotationHolder, ISizedElement
	{
		public ZoomMode Mode
		{
			get
			{
				return this.mode;
			}
			set
			{
				if (this.mode != value)
				{
					this.mode = value;
				}
			}
		}

		public PointF Origin
		{
			get
			{
				return this.GetInner().Location;
			}
		}

		public PointF BoundsLocation
		{
			set
			{
				BoxElement box = this.GetInner();
				if (box.Location != value)
				{
					box.SetLocation(value);
				}
			}
		}

		public SizeF Size
		{
			get
			{
				return this.GetInner().Size;
			}
		}

		public SizeF BoundsSize
		{
			set
			{
				BoxElement box = this.GetInner();
				if (box.Size != value)
				{
					box.BoundsSize = value;
				}
			}
		}

		public RectangleF Bounds
		{
			get
			{
				return this.GetInner().Bounds;
			}
			set
			{
				BoxElement box = this.GetInner();
				if (box.Bounds != value)
				{
					box.SetBounds(value);
				}
			}
		}

		internal BoxElement GetInner()
		{
			return this.inner;
		}

		public IPdfGraphics Metadata
		{
			get
			{
				return this.GetInner().Metadata;
			}
		}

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
