using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Threading;

using talvira;

namespace EvoPdf
{
	/// <summary>
	/// Contains a PDF image element that can be added to PDF pages. 
	///	The PDF image element can be placed on PDF pages using {x, y} layout pair.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ImageElement : PageGraphicElement
	{
		#region Protected Variables
		float m_xLocation;
		float m_yLocation;
		/// <summary>
		/// Zero or negative width or height means the size is derived from the image at render
		/// time.
		/// </summary>
		float m_destWidth = -1;
		float m_destHeight = -1;
		Image m_imageObj = null;
		bool m_paginate = true;
		bool m_keepAspectRatio = true;
		bool m_insertNewPagesMode;
		bool m_renderTransparentImage = true;
		bool m_renderMultiFrame = true;
		bool m_enlargeEnabled = true;
		IImageItem m_pdfImageInfo;
		PrepareRenderPdfPageDelegate m_prepareRenderPdfPageHandler = null;
		BeforeRenderPdfPageDelegate m_beforeRenderPdfPageHandler;
		AfterRenderPdfPageDelegate m_afterRenderPdfPageHandler;

		///<summary>
		///Occurs before a PDF document page is rendered 
		///</summary>
		public event PrepareRenderPdfPageDelegate PrepareRenderPdfPageEvent
		{
			add
			{
				PrepareRenderPdfPageDelegate oldPrepareRenderPdfPageEvent;
				PrepareRenderPdfPageDelegate newPrepareRenderPdfPageEvent;

				do
				{
					// Lock-free add: the handler is read, combined, and stored only if no other
					// thread changed it in between; otherwise the loop retries with the new value.
					oldPrepareRenderPdfPageEvent = this.m_prepareRenderPdfPageHandler;
					newPrepareRenderPdfPageEvent = (PrepareRenderPdfPageDelegate)Delegate.Combine(oldPrepareRenderPdfPageEvent, value);
				} while (Interlocked.CompareExchange(ref this.m_prepareRenderPdfPageHandler, newPrepareRenderPdfPageEvent, oldPrepareRenderPdfPageEvent) != oldPrepareRenderPdfPageEvent);
			}
			remove
			{
				PrepareRenderPdfPageDelegate oldPrepareRenderPdfPageEvent;
				PrepareRenderPdfPageDelegate newPrepareRenderPdfPageEvent;
				do
				{
					oldPrepareRenderPdfPageEvent = this.m_prepareRenderPdfPageHandler;
					// Removing the last handler leaves null, which the forwarding handlers check
					// before invoking.
					newPrepareRenderPdfPageEvent = (PrepareRenderPdfPageDelegate)Delegate.Remove(oldPrepareRenderPdfPageEvent, value);
				} while (Interlocked.CompareExchange(ref this.m_prepareRenderPdfPageHandler, newPrepareRenderPdfPageEvent, oldPrepareRenderPdfPageEvent) != oldPrepareRenderPdfPageEvent);
			}
		}
		///<summary>
		///Occurs before a PDF document page is rendered 
		///</summary>
		public event BeforeRenderPdfPageDelegate BeforeRenderPdfPageEvent
		{
			add
			{
				BeforeRenderPdfPageDelegate oldBeforeRenderPdfPageEvent;
				BeforeRenderPdfPageDelegate newBeforeRenderPdfPageEvent;

				do
				{
					oldBeforeRenderPdfPageEvent = this.m_beforeRenderPdfPageHandler;
					newBeforeRenderPdfPageEvent = (BeforeRenderPdfPageDelegate)Delegate.Combine(oldBeforeRenderPdfPageEvent, value);
				} while (Interlocked.CompareExchange(ref this.m_beforeRenderPdfPageHandler, newBeforeRenderPdfPageEvent, oldBeforeRenderPdfPageEvent) != oldBeforeRenderPdfPageEvent);
			}
			remove
			{
				BeforeRenderPdfPageDelegate oldBeforeRenderPdfPageEvent;
				BeforeRenderPdfPageDelegate newBeforeRenderPdfPageEvent;
				do
				{
					oldBeforeRenderPdfPageEvent = this.m_beforeRenderPdfPageHandler;
					newBeforeRenderPdfPageEvent = (BeforeRenderPdfPageDelegate)Delegate.Remove(oldBeforeRenderPdfPageEvent, value);
				} while (Interlocked.CompareExchange(ref this.m_beforeRenderPdfPageHandler, newBeforeRenderPdfPageEvent, oldBeforeRenderPdfPageEvent) != oldBeforeRenderPdfPageEvent);
			}
		}
		///<summary>
		///Occurs after a PDF document page is rendered 
		///</summary>
		public event AfterRenderPdfPageDelegate AfterRenderPdfPageEvent
		{
			add
			{
				AfterRenderPdfPageDelegate oldAfterRenderPdfPageEvent;
				AfterRenderPdfPageDelegate newAfterRenderPdfPageEvent;

				do
				{
					oldAfterRenderPdfPageEvent = this.m_afterRenderPdfPageHandler;
					newAfterRenderPdfPageEvent = (AfterRenderPdfPageDelegate)Delegate.Combine(oldAfterRenderPdfPageEvent, value);
				} while (Interlocked.CompareExchange(ref this.m_afterRenderPdfPageHandler, newAfterRenderPdfPageEvent, oldAfterRenderPdfPageEvent) != oldAfterRenderPdfPageEvent);
			}
			remove
			{
				AfterRenderPdfPageDelegate oldAfterRenderPdfPageEvent;
				AfterRenderPdfPageDelegate newAfterRenderPdfPageEvent;
				do
				{
					oldAfterRenderPdfPageEvent = this.m_afterRenderPdfPageHandler;
					newAfterRenderPdfPageEvent = (AfterRenderPdfPageDelegate)Delegate.Remove(oldAfterRenderPdfPageEvent, value);
				} while (Interlocked.CompareExchange(ref this.m_afterRenderPdfPageHandler, newAfterRenderPdfPageEvent, oldAfterRenderPdfPageEvent) != oldAfterRenderPdfPageEvent);
			}
		}
		#endregion


		#region Private Methods and Properties

		/// <summary>
		/// Gets or sets a value indicating whether the image element is enlarged.
		/// </summary>
		public bool EnlargeEnabled
		{
			get { return m_enlargeEnabled; }
			set { m_enlargeEnabled = value; }
		}

		/// <summary>
		/// Gets an instance of a System.Drawing.Image class. The instance should be the population layout of the image object.
		/// </summary>
		public Image ImageObj
		{
			get { return m_imageObj; }
		}

		/// <summary>
		/// Gets the total numer of frames in the image element
		/// </summary>
		private int ImageFrameCount
		{
			get { return m_pdfImageInfo.GetFrameIndex(); }
		}

		/// <summary>
		/// Renders an image element on a PDF page
		/// </summary>
		/// <param name="renderer">PDF page or ElementsRenderer</param>
		/// <returns></returns>
		internal override AddElementResult Render(ElementsRenderer renderer)
		{
			int i = 3;

			// The parameterless constructor leaves the image null, so Render fails until an image
			// is set.
			if (m_imageObj == null)
			{
				throw new HtmlConvertException("The image element has no image to render.");
			}

			IPdfGraphics graphics = renderer.surface;
			IPdfWriterOptions options = Graphics;
			options.Pages(new PageEvents());
			options.Actions(new PathData());
			// InsertNewPagesMode is copied to the options on every render, so changes made between
			// renders take effect.
			options.Actions().InsertNewPages = InsertNewPagesMode;
			base.ApplyGraphicsState(graphics);
			options.Secured(true);
			options.Encrypted(true);
			// Compressed follows Paginate by default; the transform and clip checks below may turn
			// it off.
			options.Compressed(m_paginate);
			options.Visible(true);
			options.Theme(talvira.ColorMode.Rgb);

			// These overrides must run after the defaults above. Rotated, translated or scaled
			// elements turn Compressed off even when Paginate is on.
			if (Rotated || Translated || Scaled)
			{
				options.Compressed(false);
				options.Linearized(true);
			}

			RectangleF clipRect = ClipRectangle;
			// A non-empty clip rectangle also turns Encrypted and Compressed off, whatever was set
			// before.
			if (!clipRect.IsEmpty)
			{
				options.Encrypted(false);
				options.Compressed(false);
			}

			float renderWidth = m_destWidth;
			float renderHeight = m_destHeight;
			PointF newPoint = new PointF(m_xLocation, m_yLocation);
			int lastRenderedPageIndex = -1;
			RectangleF lastRenderedBounds = RectangleF.Empty;

			// Only a PdfPage renderer can move to further pages, so other renderers, or
			// RenderMultiFrame off, draw a single frame.
			if (ImageFrameCount > 1 && m_renderMultiFrame && renderer is PdfPage)
			{
				PdfPage currentPage = renderer as PdfPage;
				int pageIndex = currentPage.Index;
				int frameCount = ImageFrameCount;

				for (int frameIndex = 0; frameIndex < frameCount; frameIndex++)
				{
					m_pdfImageInfo.SetFrameIndex(frameIndex);
					// Size in the units used for layout: the value divided by its scale, times 72.
					// For example, 300 with a scale of 150 gives 300 / 150 * 72 = 144.
					float frameWidth = m_pdfImageInfo.GetWidth() / m_pdfImageInfo.GetScaleX() * 72f;
					float frameHeight = m_pdfImageInfo.GetHeight() / m_pdfImageInfo.GetScaleY() * 72f;

					// A positive DestWidth is used as given and is only shrunk to the natural
					// width when enlarging is off. Zero or negative means automatic width.
					if (m_destWidth > 0)
					{
						if (!m_enlargeEnabled && frameWidth < renderWidth)
						{
							renderWidth = frameWidth;
						}
					}
					else
					{
						if (Rotated || Translated || Scaled)
						{
							renderWidth = frameWidth;
						}
						else
						{
							// Automatic width fills the client area right of x, but never beyond
							// the natural width. For example, client width 500, x 100 and natural
							// width 600 give 400.
							RectangleF clientRect = renderer.ClientRectangle;
							renderWidth = clientRect.Width - m_xLocation;
							if (frameWidth < renderWidth)
							{
								renderWidth = frameWidth;
							}
						}

						// Clamped to 1 so the size passed to layout is never zero or negative when
						// x is at or past the client width.
						if (renderWidth <= 0)
						{
							renderWidth = 1;
						}
					}

					if (m_destHeight > 0)
					{
						if (!m_enlargeEnabled && frameHeight < renderHeight)
						{
							renderHeight = frameHeight;
						}

						// With both limits set, the box is fitted without distortion. For example,
						// 400x300 into 200x200 gives a ratio of max(2, 1.5) = 2 and a size of
						// 200x150. 100x50 into 300x300 with enlarging on gives a ratio of min(3,
						// 6) = 3 and a size of 300x150.
						if (m_keepAspectRatio)
						{
							if (frameWidth > renderWidth && frameHeight > renderHeight)
							{
								float ratio = Math.Max(frameWidth / renderWidth, frameHeight / renderHeight);
								renderWidth = frameWidth / ratio;
								renderHeight = frameHeight / ratio;
							}
							else if (frameWidth > renderWidth)
							{
								renderHeight = frameHeight / (frameWidth / renderWidth);
							}
							else if (frameHeight > renderHeight)
							{
								renderWidth = frameWidth / (frameHeight / renderHeight);
							}
							else if (m_enlargeEnabled && frameWidth > 0 && frameHeight > 0)
							{
								float ratio = Math.Min(renderWidth / frameWidth, renderHeight / frameHeight);
								renderWidth = frameWidth * ratio;
								renderHeight = frameHeight * ratio;
							}
						}
					}
					else
					{
						// Without a height limit the height follows the width at the natural
						// ratio. For example, width 200 with a natural size of 400x300 gives 150.
						renderHeight = renderWidth * frameHeight / frameWidth;
						if (renderHeight <= 0)
						{
							renderHeight = 1;
						}
					}

					SizeF rectSize = new SizeF(renderWidth, renderHeight);
					PageRenderHandler item = new PageRenderHandler(this, renderer.ParentDocument);

					if (currentPage != null)
					{
						// Handlers are attached only for the duration of one layout call and
						// removed in finally. This way a failing layout never leaves this
						// element's forwarders on the options.
						options.Pages().AddOpening(new ConversionCallbackOne(item.HandlePrepareRenderPdfPage));
						options.Pages().AddClicked(new ClickedHandler(item.HandleBeforeRenderPdfPage));
						options.Pages().AddResized(new ConversionCallbackThree(item.HandleAfterRenderPdfPage));
					}

					try
					{
						graphics.LayoutLine(newPoint, m_pdfImageInfo, rectSize, -1f, -1f, options, ClipRectangle);
					}
					catch (Exception exc)
					{
						throw new PdfDocumentException(String.Format("Could not render a frame of the image on the page. {0}", exc.Message));
					}
					finally
					{
						if (currentPage != null)
						{
							// Removal uses new delegate instances. Delegates compare equal by
							// target and method, so these match the ones added above.
							options.Pages().RemoveOpening(new ConversionCallbackOne(item.HandlePrepareRenderPdfPage));
							options.Pages().RemoveClicked(new ClickedHandler(item.HandleBeforeRenderPdfPage));
							options.Pages().RemoveResized(new ConversionCallbackThree(item.HandleAfterRenderPdfPage));
						}
					}

					// The value of MaxWidth() is used as the index of the last page the layout
					// reached, both here and when the result page is looked up.
					lastRenderedPageIndex = options.MaxWidth();
					lastRenderedBounds = options.Bounds();
					// Every frame after the first starts at the top of the page after the one the
					// previous frame ended on.
					newPoint.Y = 0f;
					pageIndex = lastRenderedPageIndex + 1;

					// No page is added after the last frame, so the document gets no trailing
					// empty page.
					if (frameIndex < frameCount - 1)
					{
						if (pageIndex >= currentPage.Document.Pages.Count)
						{
							currentPage = currentPage.Document.AddPage(currentPage.Margins);
						}
						else
						{
							currentPage = currentPage.Document.Pages[pageIndex];
						}

						// The surface must follow the page, otherwise the next frame would be laid
						// out on the previous page.
						graphics = currentPage.surface;
					}
				}
			}
			else
			{
				PdfPage renderPage = renderer as PdfPage;
				options.Signed(true);
				float imageWidth = m_pdfImageInfo.GetWidth() / m_pdfImageInfo.GetScaleX() * 72f;
				float imageHeight = m_pdfImageInfo.GetHeight() / m_pdfImageInfo.GetScaleY() * 72f;

				if (m_destWidth > 0)
				{
					if (!m_enlargeEnabled && imageWidth < renderWidth)
					{
						renderWidth = imageWidth;
					}
				}
				else
				{
					if (Rotated || Translated || Scaled)
					{
						renderWidth = imageWidth;
					}
					else
					{
						RectangleF clientRect = renderer.ClientRectangle;
						renderWidth = clientRect.Width - m_xLocation;
						if (imageWidth < renderWidth)
						{
							renderWidth = imageWidth;
						}
					}

					if (renderWidth <= 0)
					{
						renderWidth = 1;
					}
				}

				if (m_destHeight > 0)
				{
					if (!m_enlargeEnabled && imageHeight < renderHeight)
					{
						renderHeight = imageHeight;
					}

					if (m_keepAspectRatio)
					{
						if (imageWidth > renderWidth && imageHeight > renderHeight)
						{
							float ratio = Math.Max(imageWidth / renderWidth, imageHeight / renderHeight);
							renderWidth = imageWidth / ratio;
							renderHeight = imageHeight / ratio;
						}
						else if (imageWidth > renderWidth)
						{
							renderHeight = imageHeight / (imageWidth / renderWidth);
						}
						else if (imageHeight > renderHeight)
						{
							renderWidth = imageWidth / (imageHeight / renderHeight);
						}
						else if (m_enlargeEnabled && imageWidth > 0 && imageHeight > 0)
						{
							float ratio = Math.Min(renderWidth / imageWidth, renderHeight / imageHeight);
							renderWidth = imageWidth * ratio;
							renderHeight = imageHeight * ratio;
						}
					}
				}
				else
				{
					renderHeight = renderWidth * imageHeight / imageWidth;
					if (renderHeight <= 0)
					{
						renderHeight = 1;
					}
				}

				SizeF rectSize = new SizeF(renderWidth, renderHeight);

				bool hasAlpha = m_imageObj != null ? Image.IsAlphaPixelFormat(m_imageObj.PixelFormat) : false;
				// No mask is drawn when the document zoom mode is PdfA or PdfX, even for an image
				// with alpha.
				bool transparencyDisallowed = renderer.ParentDocument.NativeDocument.GetZoomMode() == ZoomMode2.PdfA
					|| renderer.ParentDocument.NativeDocument.GetZoomMode() == ZoomMode2.PdfX;
				// The mask path is taken only when RenderTransparentImage is on and the pixel
				// format has an alpha channel.
				bool drawWithoutMask = !m_renderTransparentImage || !hasAlpha;

				PageRenderHandler item = new PageRenderHandler(this, renderer.ParentDocument);

				if (renderPage != null)
				{
					options.Pages().AddOpening(new ConversionCallbackOne(item.HandlePrepareRenderPdfPage));
					options.Pages().AddClicked(new ClickedHandler(item.HandleBeforeRenderPdfPage));
					options.Pages().AddResized(new ConversionCallbackThree(item.HandleAfterRenderPdfPage));
				}

				try
				{
					if (drawWithoutMask || transparencyDisallowed)
					{
						graphics.LayoutLine(newPoint, m_pdfImageInfo, rectSize, -1f, -1f, options, ClipRectangle);
					}
					else
					{
						Image maskImage = CreateAlphaMask(m_imageObj);
						// A null mask means every pixel is opaque, so the image is laid out as an
						// ordinary one.
						if (maskImage == null)
						{
							graphics.LayoutLine(newPoint, m_pdfImageInfo, rectSize, -1f, -1f, options, ClipRectangle);
						}
						else
						{
							graphics.LayoutImageClipped(newPoint, rectSize, m_imageObj, maskImage, options, ClipRectangle);
						}
					}
				}
				catch (Exception exc)
				{
					throw new PdfDocumentException(String.Format("Could not render the image on the page. {0}", exc.Message));
				}
				finally
				{
					if (renderPage != null)
					{
						options.Pages().RemoveOpening(new ConversionCallbackOne(item.HandlePrepareRenderPdfPage));
						options.Pages().RemoveClicked(new ClickedHandler(item.HandleBeforeRenderPdfPage));
						options.Pages().RemoveResized(new ConversionCallbackThree(item.HandleAfterRenderPdfPage));
					}
				}

				lastRenderedPageIndex = options.MaxWidth();
				lastRenderedBounds = options.Bounds();
			}

			PdfPage lastRenderedPage = null;
			// The returned page is null for renderers that are not a PdfPage or when no page index
			// was reported.
			if (renderer is PdfPage && lastRenderedPageIndex >= 0)
			{
				lastRenderedPage = renderer.ParentDocument.Pages[lastRenderedPageIndex];
			}

			return new AddElementResult(lastRenderedPageIndex, lastRenderedPage, lastRenderedBounds);
		}

		/// <summary>
		/// Builds an 8 bit grayscale mask from the alpha channel of a 32 bit image.
		/// Fully transparent pixels of the source image are made white.
		/// </summary>
		/// <param name="img">
		/// Source image
		/// </param>
		/// <returns>The mask, or null when the image has no transparency</returns>		
		private Image CreateAlphaMask(Image img)
		{
			Bitmap orig = img as Bitmap;
			int width = img.Width;
			int height = img.Height;
			Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
			ColorPalette pal = GetPalette(256);

			// Entry n is the grey level n, so a mask byte equal to the alpha value maps 0 to black
			// and 255 to white.
			for (uint colorNo = 0; colorNo < 256; colorNo++)
			{
				pal.Entries[(int)colorNo] = Color.FromArgb(255, (int)colorNo, (int)colorNo, (int)colorNo);
			}

			// The palette has to be assigned back for the grey entries to take effect on the
			// bitmap.
			bmp.Palette = pal;

			// The source is locked ReadWrite because the second pass writes into it. This changes
			// the pixels of the image passed in, which is m_imageObj itself.
			BitmapData sourceData = orig.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, img.PixelFormat);
			BitmapData maskData = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, bmp.PixelFormat);
			IntPtr maskScan = maskData.Scan0;
			IntPtr sourceScan = sourceData.Scan0;
			// Mask rows are padded to the stride, so each new row starts at maskRow * maskStride,
			// not at the running byte count. For example, a 10 pixel wide 8 bit mask has a stride
			// of 12, so after 10 bytes the offset jumps to 12.
			int sourceStride = sourceData.Stride;
			int maskStride = maskData.Stride;
			int maskOffset = 0;
			int maskRow = 0;
			int written = 0;
			bool hasTransparency = false;
			bool hasFullyTransparent = false;

			for (int row = 0; row < height; row++)
			{
				int rowOffset = sourceStride * row;
				for (int col = 0; col < sourceData.Width; col++)
				{
					// Each source pixel is read as 4 bytes with alpha in the fourth, so the source
					// must be a Bitmap in a 32 bit alpha format. Other formats would be read at
					// the wrong offsets.
					byte alpha = Marshal.ReadByte(sourceScan, rowOffset + col * 4 + 3);
					if (alpha == 0)
					{
						hasFullyTransparent = true;
					}

					if (alpha < 255)
					{
						hasTransparency = true;
					}

					Marshal.WriteByte(maskScan, maskOffset, alpha);
					maskOffset++;
					written++;

					// Here written counts pixels, so every maskData.Width pixels complete one mask
					// row and the offset moves to the next padded row.
					if (written % maskData.Width == 0)
					{
						maskRow++;
						maskOffset = maskRow * maskStride;
					}
				}
			}

			// Only when some pixel is fully transparent are the colour bytes of those pixels set
			// to 255. Their alpha stays 0, and partly transparent pixels keep their colour.
			if (hasTransparency && hasFullyTransparent)
			{
				for (int row = 0; row < height; row++)
				{
					int rowOffset = sourceStride * row;
					for (int col = 0; col < sourceData.Width; col++)
					{
						if (Marshal.ReadByte(sourceScan, rowOffset + col * 4 + 3) == 0)
						{
							Marshal.WriteByte(sourceScan, rowOffset + col * 4, (byte)255);
							Marshal.WriteByte(sourceScan, rowOffset + col * 4 + 1, (byte)255);
							Marshal.WriteByte(sourceScan, rowOffset + col * 4 + 2, (byte)255);
						}
					}
				}
			}

			// Both bitmaps are unlocked before returning, whichever result is returned, so neither
			// stays locked.
			bmp.UnlockBits(maskData);
			orig.UnlockBits(sourceData);

			if (hasTransparency)
			{
				return bmp;
			}

			// No pixel had alpha below 255, so the mask is unused. Callers treat null as "draw
			// without mask".
			bmp.Dispose();
			return null;
		}

		/// <summary>
		/// Gets an indexed palette large enough for the given number of colors
		/// </summary>
		private ColorPalette GetPalette(uint colorCount)
		{
			// Picks the smallest indexed format that holds colorCount entries. For example, 256 is
			// above 16 and gets 8 bit; 3 to 16 get 4 bit; 2 or fewer get 1 bit.
			PixelFormat format = PixelFormat.Format1bppIndexed;

			if (colorCount > 2)
			{
				format = PixelFormat.Format4bppIndexed;
			}

			if (colorCount > 16)
			{
				format = PixelFormat.Format8bppIndexed;
			}

			Bitmap tmpBmp = new Bitmap(1, 1, format);
			ColorPalette newPalette = tmpBmp.Palette;
			tmpBmp.Dispose();

			return newPalette;
		}

		/// <summary>
		/// Forwards page rendering notifications to the events of an image element
		/// </summary>
		private class PageRenderHandler
		{
			private Document document;
			private ImageElement element;

			public PageRenderHandler(ImageElement element, Document document)
			{
				this.element = element;
				this.document = document;
			}

			public void HandlePrepareRenderPdfPage(OpeningArgs args)
			{
				// The handler field is read at call time, so subscriptions made after the
				// forwarder was attached are still seen.
				if (element.m_prepareRenderPdfPageHandler == null)
				{
					return;
				}

				// A negative page index gives a null page in the parameters.
				PdfPage page = args.PageIndex >= 0 ? document.Pages[args.PageIndex] : null;
				PrepareRenderPdfPageParams parameters = new PrepareRenderPdfPageParams(page, args.PageIndex, args.IsLocked);
				element.m_prepareRenderPdfPageHandler.Invoke(parameters);
				// Setting CancelConversion in the handler is passed back to the layout through
				// args.Cancel.
				args.Cancel = parameters.CancelConversion;
			}

			public void HandleBeforeRenderPdfPage(ClickArgs args)
			{
				if (element.m_beforeRenderPdfPageHandler == null)
				{
					return;
				}

				// Column is used as the page index here; a negative value gives a null page.
				PdfPage page = args.Column >= 0 ? document.Pages[args.Column] : null;
				BeforeRenderPdfPageParams parameters = new BeforeRenderPdfPageParams(page, args.Column, args.Area, args.Row);
				element.m_beforeRenderPdfPageHandler.Invoke(parameters);
			}

			public void HandleAfterRenderPdfPage(ResizeArgs args)
			{
				if (element.m_afterRenderPdfPageHandler == null)
				{
					return;
				}

				// Width is used as the page index here; a negative value gives a null page.
				PdfPage page = args.Width >= 0 ? document.Pages[args.Width] : null;
				AfterRenderPdfPageParams parameters = new AfterRenderPdfPageParams(page, args.Width, args.Bounds, args.Height);
				element.m_afterRenderPdfPageHandler.Invoke(parameters);
			}
		}
		#endregion

		#region Public Methods and Properties

		/// <summary>
		///  Constructor
		/// </summary>
		public ImageElement()
		{
			m_xLocation = 0;
			m_yLocation = 0;
			m_destWidth = -1;
			m_destHeight = -1;
			m_imageObj = null;
		}


		/// <summary>
		/// Initilize an image element object. The size of the image will be kept.
		/// </summary>
		/// <param name="x">The x coordinate on the PDF document layout page.</param>
		/// <param name="y">The y coordinate on the PDF document layout page.</param>
		/// <param name="width">The width of the image is used to control the image object.</param>
		/// <param name="imageFile">The name of the image file that needs to be rendered to the PDF document.</param>
		public void InitPdfImage(float x, float y, float width, string imageFile)
		{
			int i = 7;

			m_xLocation = x;
			m_yLocation = y;
			m_destWidth = width;
			Image image = null;

			try
			{
				image = Image.FromFile(imageFile);
			}
			catch (Exception e)
			{
				throw new PdfDocumentException(String.Format("Could not load the image from the file (missing or not a valid image). {0}", e.Message));
			}

			try
			{
				m_imageObj = (Image)image.Clone();
			}
			catch (Exception e)
			{
				throw new PdfDocumentException(String.Format("Could not copy the image loaded from the file. {0}", e.Message));
			}
			finally
			{
				image.Dispose();
			}

			try
			{
				m_pdfImageInfo = DocumentFactory.FromImage(m_imageObj);
			}
			catch
			{
				throw new PdfDocumentException(String.Format("Could not create the PDF image from the image file."));
			}
		}


		/// <summary>
		/// Initilize an image element object using the width and height of an image.		 
		///	If a KeepAspectRatio property is set then the image’s aspect ratio is maintained.
		/// </summary>
		/// <param name="x">The x coordinate on the PDF document layout page.</param>
		/// <param name="y">The y coordinate on the PDF document layout page.</param>
		/// <param name="width">The width of the image is used to control the image object.</param>
		/// <param name="height">The height of the image is used to control the image object.</param>
		/// <param name="imageFile">The name of the image file that needs to be rendered to the PDF document.</param>
		public void InitPdfImage(float x, float y, float width, float height, string imageFile)
		{
			InitPdfImage(x, y, width, height, true, imageFile);
		}


		/// <summary>
		/// Initilize an image element object using the width and height of an image.		 
		///	If a KeepAspectRatio property is set then the image’s aspect ratio is maintained.
		/// </summary>
		/// <param name="x">The x coordinate on the PDF document layout page.</param>
		/// <param name="y">The y coordinate on the PDF document layout page.</param>
		/// <param name="width">The width of the image is used to control the image object.</param>
		/// <param name="height">The height of the image is used to control the image object.</param>
		/// <param name="keepAspectRatio">Indicate if the aspect ratio of the image will be kept.</param>
		/// <param name="imageFile">The name of the image file that needs to be rendered to the PDF document.</param>
		public void InitPdfImage(float x, float y, float width, float height, bool keepAspectRatio, string imageFile)
		{
			int i = 0;

			m_xLocation = x;
			m_yLocation = y;
			m_destWidth = width;
			m_destHeight = height;
			m_keepAspectRatio = keepAspectRatio;

			Image aIm = null;

			try
			{
				aIm = Image.FromFile(imageFile);
			}
			catch (Exception e)
			{
				throw new PdfDocumentException(String.Format("Could not load the image from the file (missing or not a valid image). {0}", e.Message));
			}

			try
			{
				m_imageObj = (Image)aIm.Clone();
			}
			catch (Exception e)
			{
				throw new PdfDocumentException(String.Format("Could not copy the image loaded from the file. {0}", e.Message));
			}
			finally
			{
				aIm.Dispose();
			}

			try
			{
				m_pdfImageInfo = DocumentFactory.FromImage(m_imageObj);
			}
			catch
			{
				throw new PdfDocumentException(String.Format("Could not create the PDF image from the image file."));
			}
		}

		/// <summary>
		/// Initilize an image element object with the size of the image.
		/// </summary>
		/// <param name="x">The x coordinate on the PDF document layout page.</param>
		/// <param name="y">The y coordinate on the PDF document layout page.</param>
		/// <param name="filePath">The name of the image file that needs to be rendered to the PDF document.</param>
		public ImageElement(float x, float y, string filePath) : this(x, y, -1, -1, filePath)
		{
		}

		/// <summary>
		/// Initilize an image element object.
		/// </summary>
		/// <param name="x">The x coordinate on the PDF document layout page.</param>
		/// <param name="y">The y coordinate on the PDF document layout page.</param>
		/// <param name="destWidth">The width of the image is used to control the image object.</param>
		/// <param name="filePath">The name of the image file that needs to be rendered to the PDF document.</param>
		public ImageElement(float x, float y, float destWidth, string filePath) : this(x, y, destWidth, -1, filePath)
		{
		}

		/// <summary>
		/// Initilize an image element object with the size of the image.
		/// </summary>
		/// <param name="x">The x coordinate on the PDF document layout page.</param>
		/// <param name="y">The y coordinate on the PDF document layout page.</param>
		/// <param name="imageObj">An instance of a System.Drawing.Image class.</param>
		public ImageElement(float x, float y, Image imageObj) : this(x, y, -1, -1, imageObj)
		{
		}

		/// <summary>
		///  Initilize an image element object.
		/// </summary>
		/// <param name="x">The x coordinate on the PDF document layout page.</param>
		/// <param name="y">The y coordinate on the PDF document layout page.</param>
		/// <param name="destWidth">The width of the image is used to control the image object.</param>		
		/// <param name="imageObj">An instance of a System.Drawing.Image class.</param>
		public ImageElement(float x, float y, float destWidth, Image imageObj) : this(x, y, destWidth, -1, imageObj)
		{
		}

		/// <summary>
		/// Initilize an image element object with the width and height of the image maintining its aspect ratio.
		/// </summary>
		/// <param name="x">The x coordinate on the PDF document layout page.</param>
		/// <param name="y">The y coordinate on the PDF document layout page.</param>
		/// <param name="destWidth">The width of the image is used to control the image object.</param>
		/// <param name="destHeight">The height of the image is used to control the image object.</param>
		/// <param name="filePath">The name of the image file that needs to be rendered to the PDF document.</param>
		public ImageElement(float x, float y, float destWidth, float destHeight, string filePath)
			: this(x, y, destWidth, destHeight, true, filePath)
		{
		}

		/// <summary>
		/// Initilize an image element object with the width and height of the image.
		/// </summary>
		/// <param name="x">The x coordinate on the PDF document layout page.</param>
		/// <param name="y">The y coordinate on the PDF document layout page.</param>
		/// <param name="destWidth">The width of the image is used to control the image object.</param>
		/// <param name="destHeight">The height of the image is used to control the image object.</param>
		/// <param name="keepAspectRatio">Indicate whether the aspect ratio of the image is preserved.</param>
		/// <param name="filePath">The name of the image file that needs to be rendered to the PDF document.</param>
		public ImageElement(float x, float y, float destWidth, float destHeight,
		  bool keepAspectRatio, string filePath)
		{
			int i = 10;
			m_xLocation = x;
			m_yLocation = y;
			m_destWidth = destWidth;
			m_destHeight = destHeight;
			m_keepAspectRatio = keepAspectRatio;

			Image aIm = null;

			try
			{
				aIm = Image.FromFile(filePath);
			}
			catch (Exception e)
			{
				throw new PdfDocumentException(String.Format("Could not load the image from the file (missing or not a valid image). {0}", e.Message));
			}

			try
			{
				m_imageObj = (Image)aIm.Clone();
			}
			catch (Exception e)
			{
				throw new PdfDocumentException(String.Format("Could not copy the image loaded from the file. {0}", e.Message));
			}
			finally
			{
				aIm.Dispose();
			}

			try
			{
				// A failure here leaves m_imageObj set but m_pdfImageInfo unset, and the exception
				// propagates to the caller.
				m_pdfImageInfo = DocumentFactory.FromImage(m_imageObj);
			}
			catch (Exception e)
			{
				throw new PdfDocumentException(String.Format("Could not create the PDF image from the image file. {0}", e.Message));
			}
		}

		/// <summary>
		/// Initilize an image element object with the width and height of the image.
		/// </summary>
		/// <param name="x">The x coordinate on the PDF document layout page.</param>
		/// <param name="y">The y coordinate on the PDF document layout page.</param>
		/// <param name="destWidth">The width of the image is used to control the image object.</param>
		/// <param name="destHeight">The height of the image is used to control the image object.</param>
		/// <param name="imageObj">An instance of a System.Drawing.Image class.</param>
		public ImageElement(float x, float y, float destWidth, float destHeight,
		   Image imageObj)
			: this(x, y, destWidth, destHeight, true, imageObj)
		{
		}

		/// <summary>
		/// Initilize an image element object with the width and height of the image.
		/// </summary>
		/// <param name="x">The x coordinate on the PDF document layout page.</param>
		/// <param name="y">The y coordinate on the PDF document layout page.</param>
		/// <param name="destWidth">The width of the image is used to control the image object.</param>
		/// <param name="destHeight">The height of the image is used to control the image object.</param>
		/// <param name="keepAspectRatio">Indicate whether the aspect ratio of the image is preserved.</param>
		/// <param name="imageObj">An instance of a System.Drawing.Image class.</param>
		public ImageElement(float x, float y, float destWidth, float destHeight,
		   bool keepAspectRatio, Image imageObj)
		{
			int i = 11;

			m_xLocation = x;
			m_yLocation = y;
			m_destWidth = destWidth;
			m_destHeight = destHeight;
			m_keepAspectRatio = keepAspectRatio;

			try
			{
				// The element keeps its own clone, so the caller's image object is not held by the
				// element.
				m_imageObj = (Image)imageObj.Clone();
			}
			catch (Exception e)
			{
				throw new PdfDocumentException(String.Format("Could not copy the image object. {0}", e.Message));
			}

			try
			{
				m_pdfImageInfo = DocumentFactory.FromImage(m_imageObj);
			}
			catch (Exception e)
			{
				throw new PdfDocumentException(String.Format("Could not create the PDF image from the image object. {0}", e.Message));
			}
		}


		/// <summary>
		/// Gets or sets the x coordinate of the image element on the PDF pages.
		/// </summary>
		public float XLocation
		{
			get { return m_xLocation; }
			set { m_xLocation = value; }
		}

		/// <summary>
		/// Gets or sets the y coordinate of the image element on the PDF pages.
		/// </summary>
		public float YLocation
		{
			get { return m_yLocation; }
			set { m_yLocation = value; }
		}

		/// <summary>
		/// Gets or sets the width of the image element on the PDF pages.
		/// </summary>
		public float DestWidth
		{
			get { return m_destWidth; }
			set { m_destWidth = value; }
		}

		/// <summary>
		/// Gets or sets the height of the image element on the PDF pages.
		/// </summary>
		public float DestHeight
		{
			get { return m_destHeight; }
			set { m_destHeight = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the image element is fragmented to span over several PDF pages.
		/// </summary>
		public bool Paginate
		{
			get { return m_paginate; }
			set { m_paginate = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the image element will be rendered to new PDF pages.
		/// </summary>
		public bool InsertNewPagesMode
		{
			get { return m_insertNewPagesMode; }
			set { m_insertNewPagesMode = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to render all the frames of an multiframe image. 
		/// E.g. a TIFF image can contain graphics on multiple frames. 
		///	If set to false, only the first frame will be rendered. If set to true and the image contains 
		///	 multiple frames then the image will be added on as many PDF pages as the image has frames.
		/// </summary>
		public bool RenderMultiFrame
		{
			get { return m_renderMultiFrame; }
			set { m_renderMultiFrame = value; }
		}

		/// <summary>
		/// Gets or sets a value that indicates whether a transparent image is to be rendered with or without transparency.
		/// </summary>
		public bool RenderTransparentImage
		{
			get { return m_renderTransparentImage; }
			set { m_renderTransparentImage = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the aspect ratio of the image object is preserved.
		/// </summary>
		public bool KeepAspectRatio
		{
			get { return m_keepAspectRatio; }
			set { m_keepAspectRatio = value; }
		}
		#endregion
	}
}
