using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace talvira
{
	//one page (or tile) rendered by the renderer: the image file, its size in pixels and its recorded coordinates
	internal class PageImage
	{
		private MemoryStream content;
		private int width;
		private int height;
		private ItemCursor cursor;
		private Image image;

		public PageImage(MemoryStream content, int width, int height, ItemCursor cursor)
		{
			this.content = content;
			this.width = width;
			this.height = height;
			this.cursor = cursor;
		}

		//decodes the content once; metafiles stay metafiles, other images become 32 bpp bitmaps that can be drawn on
		public Image GetImage()
		{
			if (this.image == null)
			{
				this.content.Position = 0L;
				Image decoded = Image.FromStream(this.content);
				if (decoded is Metafile)
				{
					this.image = decoded;
				}
				else
				{
					Bitmap bitmap = new Bitmap(decoded.Width, decoded.Height, Image.IsAlphaPixelFormat(decoded.PixelFormat) ? PixelFormat.Format32bppArgb : PixelFormat.Format32bppRgb);
					bitmap.SetResolution(decoded.HorizontalResolution, decoded.VerticalResolution);
					using (Graphics graphics = Graphics.FromImage(bitmap))
					{
						graphics.DrawImage(decoded, new Rectangle(0, 0, decoded.Width, decoded.Height));
					}
					decoded.Dispose();
					this.image = bitmap;
				}
			}
			return this.image;
		}

		public int GetWidth()
		{
			return this.width;
		}

		public int GetHeight()
		{
			return this.height;
		}

		public ItemCursor GetCursor()
		{
			return this.cursor;
		}

		public void Dispose()
		{
			if (this.image != null)
			{
				try
				{
					this.image.Dispose();
				}
				catch (ArgumentException)
				{
				}
				this.image = null;
			}
			if (this.content != null)
			{
				this.content.Dispose();
				this.content = null;
			}
		}
	}
}
