/*
 * Holds the page state for one content stream and turns drawing and measuring calls into work on
 * that page. Page and content geometry comes from the placeable context given at construction: the
 * content area is the page size less the margins the context reports. Image measuring takes a file
 * path, an Image or a wrapped image item, and each form hands off to the next before an alignment
 * value picks the sizing routine. The watermark routine scales and rotates gray text across the
 * content diagonal using options taken from the owning document. Change handlers are added and
 * removed without locks.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text;
using System.Threading;

namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		private RectangleF bounds;
        private IStreamState surface;
        private IPlaceableElement context;
        private BlendMode renderMode;
        private FillRule2 zoomMode;
        private object subscriber;
        private Document2 document;
        private bool visible;
        private bool locked;
        private static ColorValue brushFactory;
        private ConversionEventHandler activeSession;
        private StringBuilder pageText = new StringBuilder();
        private StringBuilder textBuffer = new StringBuilder();

        public RectangleF GetPageBounds()
		{
            // The origin sits at the left and top margins, so the rectangle covers only the
            // content area and not the whole page.
            return new RectangleF(new PointF(this.context.Left(), this.context.Top()), 
                new SizeF(GetContentWidth(), GetContentHeight()));
		}
		public RectangleF GetBounds()
		{
			return bounds;
		}
		public void SetBounds(RectangleF A_0)
		{
            if (bounds != A_0)
            {
                bounds = A_0;
            }
		}
		public FillRule2 GetZoomMode()
		{
            return zoomMode;
		}
		public void SetZoomMode(FillRule2 A_0)
		{
            if (zoomMode != A_0)
            {
                zoomMode = A_0;
            }
		}
		public BlendMode GetRenderMode()
		{
            return renderMode;
		}
		public void SetRenderMode(BlendMode A_0)
		{
            if (renderMode != A_0)
            {
                renderMode = A_0;
            }
		}
		public ElementCollection2 GetMetrics()
		{
            return this.context.Anchor();
		}
		protected float GetPageLeft()
		{
            return this.context.Left();
		}
		protected float GetPageTop()
		{
            return this.context.Top();
		}
		protected float GetPageRight()
		{
            return this.context.Bottom();
		}
		protected float GetPageHeight()
		{
            return this.context.Size().Height;
		}
		protected internal float GetContentHeight()
		{
            // For example, a page height of 800 with top 40 and bottom 60 gives a content height
            // of 700.
            return this.GetPageHeight() - (this.context.Top() + this.context.Bottom());
		}
		protected internal float GetContentWidth()
		{
            // For example, a page width of 600 with left and right margins of 50 each gives a
            // content width of 500.
            return this.GetPageWidth() - (this.context.Left() + this.context.Right());
		}
		protected float GetPageWidth()
		{
			return this.context.Size().Width;
		}
		public bool GetIsVisible()
		{
			return this.visible;
		}
		public void SetIsVisible(bool A_0)
		{
            visible = A_0;
		}
		public bool GetIsLocked()
		{
			return this.locked;
		}
		public void SetIsLocked(bool A_0)
		{
			this.locked = A_0;
		}
		protected IStreamState GetSurface()
		{
            return surface;
		}
		protected void SetSurface(IStreamState A_0)
		{
            if (surface != A_0)
            {
                surface = A_0;
            }
		}
		protected StringBuilder GetPageText()
		{
            return pageText;
		}
		protected StringBuilder GetLabelText()
		{
            return this.textBuffer;
		}
		private bool HasSubscriber()
		{
            return subscriber != null;
		}
		internal IPlaceableElement GetPageInfo()
		{
            return this.context;
		}
		internal void AddChanged(ConversionEventHandler A_0)
		{
			ConversionEventHandler A_1 = this.activeSession;
			ConversionEventHandler A_2;
			// Lock-free update: if another thread replaced the delegate between the read and the
			// swap, CompareExchange returns the newer value and the loop combines again with it.
			do
			{
				A_2 = A_1;
				ConversionEventHandler combined = (ConversionEventHandler)Delegate.Combine(A_2, A_0);
				A_1 = Interlocked.CompareExchange(ref this.activeSession, combined, A_2);
			}
			while ((object)A_1 != (object)A_2);
		}
		internal void RemoveChanged(ConversionEventHandler A_0)
		{
			ConversionEventHandler A_1 = this.activeSession;
			ConversionEventHandler A_2;
			// This uses the same retry loop as AddChanged, so a concurrent add or remove is never
			// lost.
			do
			{
				A_2 = A_1;
				ConversionEventHandler removed = (ConversionEventHandler)Delegate.Remove(A_2, A_0);
				A_1 = Interlocked.CompareExchange(ref this.activeSession, removed, A_2);
			}
			while ((object)A_1 != (object)A_2);
		}
		private ContentStreamWriter(Document2 A_0)
		{
			// The document is checked first, so when both arguments are null the public
			// constructor reports this error.
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 2));
			}
			this.document = A_0;
			this.renderMode = BlendMode.ᜆ;
		}
		internal ContentStreamWriter(Document2 A_0, IPlaceableElement A_1) : this(A_0)
		{
			if (A_1 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
			}
			this.context = A_1;
			this.SetZoomMode(FillRule2.ᜀ);
		}
		public SizeF MeasureImageFile(string A_0, TextAlignment A_1)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
			}
			if (A_0 == string.Empty)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
			}
			// The file's image is disposed on return. MeasureImage measures a clone, so the
			// disposal does not touch the copy it wraps.
			using (Image image = Image.FromFile(A_0))
				return this.MeasureImage(image, A_1);
		}
		public SizeF MeasureImage(Image A_0, TextAlignment A_1)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
			}
			IImageItem A_2 = ViewerFactory.Wrap(A_0.Clone() as Image);
			return this.MeasureWatermark(A_2, A_1);
		}
		public SizeF MeasureWatermark(IImageItem A_0, TextAlignment A_1)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
			}
			SizeF result = SizeF.Empty;
			// Only these three alignment values measure anything. Any other value returns
			// SizeF.Empty.
			switch (A_1)
			{
			case TextAlignment.ᜀ:
				result = this.MeasureBlock(A_0);
				break;
			case TextAlignment.ᜁ:
				result = this.CenterBlock(A_0);
				break;
			case TextAlignment.ᜂ:
				result = this.FillArea(A_0);
				break;
			}
			return result;
		}
		public SizeF DrawWatermark(string A_0, FontInfo A_1)
		{
            if (A_0 == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
            }
            else if (A_1 == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
            }

            PointF sdo = new PointF(0, 0);
            // This overwrites the caller's font size, so the FontInfo passed in is still 24 after
            // the call.
            A_1.Size = 24f;
            SizeF textSizeFs = this.MeasureWrappedText(A_0, A_1, null);
            float realRectW = this.GetContentWidth();
            float realRectH = this.GetContentHeight();
            float rectdiag = (float)
                Math.Sqrt(realRectW * realRectW + realRectH * realRectH);
            // The text is stretched horizontally until its width matches the diagonal of the
            // content area. For example, with content of 300 by 400 the diagonal is 500, and text
            // 250 wide gets a scale of 2.
            float scaleFactor = rectdiag / textSizeFs.Width;
            // This is the diagonal's angle from the horizontal. With 300 by 400 it is
            // acos(300/500), about 53.13 degrees.
            float angle = (float)ConversionHelper.ToDegrees(
                (float)Math.Acos(realRectW / rectdiag));


            IPdfWriterOptions graphics = this.document.ᜭ();
            graphics.Foreground(ColorValue.FromColor(System.Drawing.Color.Gray));
            graphics.SetEngineScale(angle);
            graphics.SetEnginePoint(scaleFactor, 1f);

            // The text is drawn at the origin, and the rotation and scale set on the options tilt
            // it along the diagonal.
            this.DrawText(sdo, A_0, A_1, graphics);

            // The result is the size of the content area, not the measured text size.
            return new SizeF(realRectW, realRectH);
		}
		public void DrawBounds(float A_0, float A_1, float A_2, float A_3, float A_4, float A_5, IPdfWriterOptions A_6)
		{
			// The first four values form the rectangle as x, y, width and height. The fifth and
			// sixth values and the options are passed through unchanged.
			this.WriteRectWithSink(new RectangleF(A_0, A_1, A_2, A_3), A_4, A_5, A_6);
		}
	}
}
