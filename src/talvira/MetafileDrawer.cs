/*
 * Wraps a Metafile so its records can be played through a renderer chosen by the metafile's
 * format. Loading a picture first converts a plain WMF into an enhanced metafile through GDI, then
 * picks a PathRenderer or MetafileRenderer from the header type. The graphics context is held
 * locally until a renderer exists and is then forwarded to it. TryRender enumerates the metafile
 * on a scratch Graphics, feeds each record to the renderer's callback, and reports any failure to
 * the context.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;


namespace talvira
{
	internal class MetafileDrawer : IDisposable
	{
		private static readonly int IntSize;
		private static readonly int ShortSize;
		private static readonly int FloatSize;
		private Metafile picture;
		private GraphicsHandleBase renderer;
		private IGraphicsContext source;
		private bool disposed;
		private bool ownsPicture;
		private IPdfWriterOptions options;

		/// <summary>
		/// Once the renderer holds a context, that one wins over the locally stored field.
		/// </summary>
		public IGraphicsContext Source
		{
			get
			{
				if (this.Renderer != null && this.Renderer.Source != null)
				{
					return this.Renderer.Source;
				}
				return this.source;
			}
		}

		/// <summary>
		/// Before a renderer exists, the context is parked in the field; CreateRenderer pushes it
		/// on later.
		/// </summary>
		public void SetSource(IGraphicsContext A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
			}
			if (this.Renderer == null)
			{
				this.source = A_0;
				return;
			}
			this.Renderer.SetSource(A_0);
		}

		public Metafile Picture
		{
			get
			{
				return this.picture;
			}
		}

		public object Content
		{
			get
			{
				return this.Renderer.Content;
			}
		}

		private GraphicsHandleBase Renderer
		{
			get
			{
				return this.renderer;
			}
		}

		static MetafileDrawer()
		{
			MetafileDrawer.IntSize = Marshal.SizeOf(typeof(int));
			MetafileDrawer.ShortSize = Marshal.SizeOf(typeof(short));
			MetafileDrawer.FloatSize = Marshal.SizeOf(typeof(float));
		}

		public MetafileDrawer()
		{
		}

		public MetafileDrawer(IGraphicsContext A_0, Metafile A_1)
			: this(A_0, A_1, null)
		{
		}

		public MetafileDrawer(IGraphicsContext A_0, Metafile A_1, IPdfWriterOptions A_2)
			: this()
		{
			if (A_1 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
			}
			this.options = A_2;
			// The picture is loaded first so that the renderer exists and SetSource can forward to
			// it; options are stored before this because CreateRenderer passes them to
			// PathRenderer.
			this.LoadPicture(A_1);
			this.SetSource(A_0);
		}

		public void Dispose()
		{
			if (this.disposed)
			{
				return;
			}
			if (this.renderer != null)
			{
				this.renderer.Dispose();
				this.renderer = null;
			}
			// Only a metafile created by conversion is owned and freed here; a caller-supplied EMF
			// is left for the caller to dispose.
			if (this.ownsPicture && this.picture != null)
			{
				this.picture.Dispose();
				this.picture = null;
			}
			this.disposed = true;
		}

		public bool TryRender()
		{
			bool flag = true;
			// Only the rectangle's Location, which is (0,0), is passed on, so the records are
			// enumerated at the origin.
			RectangleF destRect = new RectangleF(0f, 0f, (float)this.Picture.Width, (float)this.Picture.Height);
			
			try
			{
				// The 1x1 bitmap exists only to supply a Graphics for enumeration; the records go
				// to the renderer's callback.
				using (Bitmap bitmap = new Bitmap(1, 1))
				{
					using (Graphics graphics = Graphics.FromImage(bitmap))
					{
						graphics.EnumerateMetafile(this.Picture, destRect.Location, this.Renderer.EnumerateCallback);
					}
				}
			}
			catch (System.Exception ex)
			{
				// Any exception during enumeration makes the method return false after it is
				// passed to the context.
				flag = false;
				this.Source.ReportError(ex);
			}

			return flag;
		}

		private void LoadPicture(Metafile A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
			}
			// Loading the same instance again returns early and keeps the current renderer.
			if (this.picture == A_0)
			{
				return;
			}
			MetafileHeader metafileHeader = A_0.GetMetafileHeader();
			if (metafileHeader.IsEmfOrEmfPlus())
			{
				this.picture = A_0;
			}
			else
			{
				this.picture = this.ConvertToEnhancedMetafile(A_0);
				if (this.picture == null)
				{
					throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
				}
				// The header is read again so that the renderer is chosen from the converted EMF's
				// type, not the original WMF's.
				metafileHeader = this.picture.GetMetafileHeader();
			}
			this.CreateRenderer(metafileHeader);
		}

		private void CreateRenderer(MetafileHeader A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 9));
			}
			MetafileType type = A_0.Type;
			// WMF and EMF get a PathRenderer tagged with that type, and both EMF+ kinds get a
			// MetafileRenderer; for any other type the renderer field keeps its previous value.
			switch (type)
			{
				case MetafileType.Wmf:
					this.renderer = new PathRenderer(MetafileType.Wmf, this.options);
					break;
				case MetafileType.Emf:
					this.renderer = new PathRenderer(MetafileType.Emf, this.options);
					break;
				case MetafileType.EmfPlusOnly:
				case MetafileType.EmfPlusDual:
					this.renderer = new MetafileRenderer();
					break;
			}
			if (this.Source != null)
			{
				this.Renderer.SetSource(this.Source);
			}
		}

		private Metafile ConvertToEnhancedMetafile(Metafile A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));
			}
			MetafileHeader metafileHeader = A_0.GetMetafileHeader();
			Metafile result = null;
			// An enhanced metafile is stored as the picture directly, and null is returned.
			if (metafileHeader.IsEmfOrEmfPlus())
			{
				this.picture = A_0;
				return result;
			}
			// The handle is taken from a clone, so the caller's metafile object is not touched.
			A_0 = (A_0.Clone() as Metafile);
			SizeF size = A_0.PhysicalDimension;
			IntPtr intPtr = A_0.GetHenhmetafile();
			// The first call, with a null buffer, returns the byte count needed; the second call
			// fills the buffer.
			int wmfSize = GdiNative.GetMetaFileBitsEx(intPtr, 0, null);
			if (wmfSize > 0)
			{
				byte[] pdwWmf0x108Buffer = new byte[wmfSize];
				if (GdiNative.GetMetaFileBitsEx(intPtr, wmfSize, pdwWmf0x108Buffer) > 0)
				{
					IntPtr intPtr2 = System.IntPtr.Zero;
					using (Bitmap bitmap = new Bitmap(1, 1))
					{
						float horizontalResolution = bitmap.HorizontalResolution;
						float verticalResolution = bitmap.VerticalResolution;
						using (Graphics graphics = Graphics.FromImage(bitmap))
						{
							WinMetafileBits pict = default(WinMetafileBits);
							pict.XExtent = (int)size.Width;
							pict.YExtent = (int)size.Height;
							pict.MappingMode = 8;
							IntPtr HDC = graphics.GetHdc();
							intPtr2 = GdiNative.SetWinMetaFileBits(wmfSize, pdwWmf0x108Buffer, HDC, ref pict);
							if (intPtr2 != System.IntPtr.Zero)
							{
								result = new Metafile(intPtr2, true);
								this.ownsPicture = true;
								// If the new metafile's resolution differs from the bitmap's, the
								// extents are scaled by the ratio and the conversion is redone;
								// for example, at 96 dpi against 120 dpi, a width of 1000 becomes
								// 800.
								if (result.HorizontalResolution != horizontalResolution || result.VerticalResolution != verticalResolution)
								{
									float scaleX = horizontalResolution / result.HorizontalResolution;
									float scaleY = verticalResolution / result.VerticalResolution;
									result.Dispose();
									pict.XExtent = (int)(size.Width * scaleX);
									pict.YExtent = (int)(size.Height * scaleY);
									pict.MappingMode = 8;
									intPtr2 = GdiNative.SetWinMetaFileBits(wmfSize, pdwWmf0x108Buffer, HDC, ref pict);
									result = new Metafile(intPtr2, true);
								}
							}
							graphics.ReleaseHdc(HDC);
						}
					}
				}
			}
			// The handle and the clone are freed on every path; result stays null if the bits
			// could not be read or converted.
			GdiNative.DeleteEnhMetaFile(intPtr);
			A_0.Dispose();
			return result;
		}
	}
}
