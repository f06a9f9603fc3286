/*
 * Turns drawing calls on this graphics context into calls on its render targets, plus pixel
 * helpers for images with alpha. DrawRectangle checks the pen, skips pens that draw nothing, then
 * calls Render and ApplyClip. Both image-drawing methods reduce their target to a location and
 * size, build options, call Render, and hand the image to the glyphRuns slots or to Renderer(),
 * then to every fillParts cell and capSegments tile. The helpers pick an indexed palette, undo
 * alpha premultiplication in place, and split alpha into an 8-bit gray mask.
 */
using System;

namespace talvira
{
	internal partial class ClipState : IGraphicsContext
	{
		public void DrawRectangle(System.Drawing.Pen pen, System.Drawing.RectangleF rect)
		{
			// A null pen throws; Render runs only after the transparency and sb() checks below, so
			// a pen that draws nothing causes no rendering call at all.
			if (pen == null)
			{
				throw new Exception("");
			}
			if (PdfGraphicsConverter.IsPenTransparent(this, pen))
			{
				return;
			}
			IPdfWriterOptions options = PdfGraphicsConverter.ConvertPen(this, pen);
			// Null options or a null container fall through to drawing; only a zero from sb() ends
			// the call early.
			if (options != null && options.Container() != null && options.Container().sb() == 0)
			{
				return;
			}
			this.Render();
			this.ApplyClip(rect, options);
		}

		public void DrawImageRegion(System.Drawing.Image image, System.Drawing.RectangleF destRect, System.Drawing.RectangleF srcRect, System.Drawing.GraphicsUnit srcUnit)
		{
			if (image == null)
			{
				throw new Exception("");
			}
			// srcRect and srcUnit are never read, so the whole image goes to each target at the
			// destination location and size.
			IPdfWriterOptions options = PdfGraphicsConverter.CreateGraphics(this);
			this.Render();
			// With centerWindow set, each glyphRuns slot gets the image and Renderer() is skipped;
			// a null or empty glyphRuns then draws nothing in this branch.
			if (this.centerWindow)
			{
				if (this.glyphRuns != null && this.glyphRuns.Length != 0)
				{
					Slot[] slots = this.glyphRuns;
					for (int i = 0; i < slots.Length; i++)
					{
						Slot slot = slots[i];
						slot.Shape().ᡔ(destRect.Location, image, destRect.Size, options, this.GetClipBounds());
					}
				}
			}
			else
			{
				this.Renderer().ᡔ(destRect.Location, image, destRect.Size, options, this.GetClipBounds());
			}
			// Cells and tiles get the same call whatever centerWindow is; a null array is skipped.
			if (this.fillParts != null)
			{
				Cell[] cells = this.fillParts;
				for (int i = 0; i < cells.Length; i++)
				{
					Cell cell = cells[i];
					cell.Shape().ᡔ(destRect.Location, image, destRect.Size, options, this.GetClipBounds());
				}
			}
			if (this.capSegments != null)
			{
				Tile[] tiles = this.capSegments;
				for (int i = 0; i < tiles.Length; i++)
				{
					Tile tile = tiles[i];
					tile.Shape().ᡔ(destRect.Location, image, destRect.Size, options, this.GetClipBounds());
				}
			}
		}

		public void DrawImageParallelogram(System.Drawing.Image image, System.Drawing.PointF[] points, System.Drawing.RectangleF srcRect, System.Drawing.GraphicsUnit srcUnit)
		{
			if (image == null)
			{
				throw new Exception("");
			}
			// Exactly three points are accepted; two or four both throw.
			if (points.Length < 3)
			{
				throw new Exception("");
			}
			if (points.Length > 3)
			{
				throw new Exception("");
			}
			// The parallelogram becomes an axis-aligned rectangle, dropping any skew. Points
			// (10,20), (110,20), (10,70) give x=10, y=20, width=100, height=50.
			float x = Math.Min(points[0].X, points[2].X);
			float y = points[0].Y;
			float width = points[1].X - points[0].X;
			float height = points[2].Y - points[0].Y;
			System.Drawing.RectangleF rectangle = new System.Drawing.RectangleF(x, y, width, height);
			IPdfWriterOptions options = PdfGraphicsConverter.CreateGraphics(this);
			this.Render();
			if (this.centerWindow)
			{
				if (this.glyphRuns != null && this.glyphRuns.Length != 0)
				{
					Slot[] slots = this.glyphRuns;
					for (int i = 0; i < slots.Length; i++)
					{
						Slot slot = slots[i];
						slot.Shape().ᡔ(rectangle.Location, image, rectangle.Size, options, this.GetClipBounds());
					}
				}
			}
			else
			{
				this.Renderer().ᡔ(rectangle.Location, image, rectangle.Size, options, this.GetClipBounds());
			}
			if (this.fillParts != null)
			{
				Cell[] cells = this.fillParts;
				for (int i = 0; i < cells.Length; i++)
				{
					Cell cell = cells[i];
					cell.Shape().ᡔ(rectangle.Location, image, rectangle.Size, options, this.GetClipBounds());
				}
			}
			if (this.capSegments != null)
			{
				Tile[] tiles = this.capSegments;
				for (int i = 0; i < tiles.Length; i++)
				{
					Tile tile = tiles[i];
					tile.Shape().ᡔ(rectangle.Location, image, rectangle.Size, options, this.GetClipBounds());
				}
			}
		}

		public void DrawImageTinted(System.Drawing.Image image, System.Drawing.Brush brush, System.Drawing.RectangleF destRect, System.Drawing.RectangleF srcRect, uint color)
		{
			// The last three arguments are fixed to false, null and false.
			this.DrawImageAttributes(image, brush, destRect, srcRect, color, false, null, false);
		}

		/// <summary>
		/// Format is chosen by count: 2 or fewer gives 1bpp, 3 to 16 gives 4bpp, anything larger
		/// gives 8bpp. The palette comes from a 1x1 bitmap, because ColorPalette has no public
		/// constructor.
		/// </summary>
		private System.Drawing.Imaging.ColorPalette CreateGrayPalette(uint colorCount)
		{
			System.Drawing.Imaging.PixelFormat format;
			if (colorCount <= 2u)
			{
				format = System.Drawing.Imaging.PixelFormat.Format1bppIndexed;
			}
			else
			{
				if (colorCount <= 16u)
				{
					format = System.Drawing.Imaging.PixelFormat.Format4bppIndexed;
				}
				else
				{
					format = System.Drawing.Imaging.PixelFormat.Format8bppIndexed;
				}
			}
			System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1, 1, format);
			System.Drawing.Imaging.ColorPalette palette = bitmap.Palette;
			bitmap.Dispose();
			return palette;
		}

		/// <summary>
		/// Works in place on 4-byte pixels, with blue, green and red at offsets 0 to 2 and alpha at
		/// 3. Rows start at stride multiples because rows may be padded. The alpha byte itself is
		/// never changed.
		/// </summary>
		private void UnpremultiplyAlpha(System.Drawing.Image image)
		{
			System.Drawing.Bitmap bitmap = image as System.Drawing.Bitmap;
			int width = image.Width;
			int height = image.Height;
			System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, image.PixelFormat);
			IntPtr scan = bitmapData.Scan0;
			int stride = bitmapData.Stride;
			for (int i = 0; i < height; i++)
			{
				int num = stride * i;
				for (int j = 0; j < bitmapData.Width; j++)
				{
					byte b = System.Runtime.InteropServices.Marshal.ReadByte(scan, num + j * 4 + 3);
					// Alpha 0 and 255 skip the division: 0 would divide by zero and 255 would
					// change nothing. For example, a channel of 64 with alpha 128 becomes
					// 64*255/128 = 127.
					if (b > 0 && b < 255)
					{
						byte b2 = System.Runtime.InteropServices.Marshal.ReadByte(scan, num + j * 4);
						byte b3 = System.Runtime.InteropServices.Marshal.ReadByte(scan, num + j * 4 + 1);
						byte b4 = System.Runtime.InteropServices.Marshal.ReadByte(scan, num + j * 4 + 2);
						System.Runtime.InteropServices.Marshal.WriteByte(scan, num + j * 4, (byte)(b2 * 255 / (int)b));
						System.Runtime.InteropServices.Marshal.WriteByte(scan, num + j * 4 + 1, (byte)(b3 * 255 / (int)b));
						System.Runtime.InteropServices.Marshal.WriteByte(scan, num + j * 4 + 2, (byte)(b4 * 255 / (int)b));
					}
					else
					{
						// Fully transparent pixels get white color channels. Opaque pixels are
						// left as they are.
						if (b == 0)
						{
							System.Runtime.InteropServices.Marshal.WriteByte(scan, num + j * 4, 255);
							System.Runtime.InteropServices.Marshal.WriteByte(scan, num + j * 4 + 1, 255);
							System.Runtime.InteropServices.Marshal.WriteByte(scan, num + j * 4 + 2, 255);
						}
					}
				}
			}
			bitmap.UnlockBits(bitmapData);
		}

		/// <summary>
		/// The source is unpremultiplied in place as a side effect, and each pixel's alpha is
		/// written into a new 8bpp bitmap. That bitmap's palette maps index n to gray n, so alpha
		/// reads as gray.
		/// </summary>
		private System.Drawing.Bitmap ConvertToIndexed8(System.Drawing.Image image)
		{
			System.Drawing.Bitmap bitmap = image as System.Drawing.Bitmap;
			int width = image.Width;
			int height = image.Height;
			System.Drawing.Bitmap bitmap2 = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
			System.Drawing.Imaging.ColorPalette palette = this.CreateGrayPalette(256u);
			// The palette Entries array is filled here and then assigned back, so the ramp only
			// takes effect on the new bitmap through the Palette setter.
			for (uint num = 0u; num < 256u; num += 1u)
			{
				palette.Entries[(int)num] = System.Drawing.Color.FromArgb(255, (int)num, (int)num, (int)num);
			}
			bitmap2.Palette = palette;
			System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, image.PixelFormat);
			System.Drawing.Imaging.BitmapData bitmapData2 = bitmap2.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap2.PixelFormat);
			IntPtr scan = bitmapData2.Scan0;
			IntPtr scan2 = bitmapData.Scan0;
			int stride = bitmapData.Stride;
			int stride2 = bitmapData2.Stride;
			// k is the byte offset into the mask, and written counts the pixels copied so far.
			// After each full row, maskRow advances and k jumps to the next row start, skipping
			// stride padding. With width 3 and stride2 4, the fourth pixel lands at offset 4.
			int k = 0;
			int maskRow = 0;
			int written = 0;
			bool flag = false;
			for (int i = 0; i < height; i++)
			{
				int num2 = stride * i;
				for (int j = 0; j < bitmapData.Width; j++)
				{
					byte b = System.Runtime.InteropServices.Marshal.ReadByte(scan2, num2 + j * 4 + 3);
					if (b > 0 && b < 255)
					{
						byte b2 = System.Runtime.InteropServices.Marshal.ReadByte(scan2, num2 + j * 4);
						byte b3 = System.Runtime.InteropServices.Marshal.ReadByte(scan2, num2 + j * 4 + 1);
						byte b4 = System.Runtime.InteropServices.Marshal.ReadByte(scan2, num2 + j * 4 + 2);
						System.Runtime.InteropServices.Marshal.WriteByte(scan2, num2 + j * 4, (byte)(b2 * 255 / (int)b));
						System.Runtime.InteropServices.Marshal.WriteByte(scan2, num2 + j * 4 + 1, (byte)(b3 * 255 / (int)b));
						System.Runtime.InteropServices.Marshal.WriteByte(scan2, num2 + j * 4 + 2, (byte)(b4 * 255 / (int)b));
					}
					else
					{
						if (b == 0)
						{
							System.Runtime.InteropServices.Marshal.WriteByte(scan2, num2 + j * 4, 255);
							System.Runtime.InteropServices.Marshal.WriteByte(scan2, num2 + j * 4 + 1, 255);
							System.Runtime.InteropServices.Marshal.WriteByte(scan2, num2 + j * 4 + 2, 255);
						}
					}
					// Any alpha below 255 marks the image as needing a mask.
					if (b < 255)
					{
						flag = true;
					}
					System.Runtime.InteropServices.Marshal.WriteByte(scan, k, b);
					k++;
					written++;
					if (written % bitmapData2.Width == 0)
					{
						maskRow++;
						k = maskRow * stride2;
					}
				}
			}
			bitmap2.UnlockBits(bitmapData2);
			bitmap.UnlockBits(bitmapData);
			// If every pixel is opaque, the mask is disposed and null is returned, so the caller
			// must handle null.
			if (!flag)
			{
				bitmap2.Dispose();
				return null;
			}
			return bitmap2;
		}
	}
}
