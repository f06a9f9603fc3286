/*
 * Replays a mask-blit style record by reading a header structure from it, building the source
 * image and an optional mask from bitmap data found at offsets inside the record, and moving three
 * rectangles through TransformRectangle. The source rectangle is also mapped by the record's
 * matrix, and both bitmaps are cropped to their areas. The image is drawn unless a resource query
 * reports its bounds hidden. DrawShapes, DrawLines and DrawPaths are called with items before the
 * draw and with null after it, and both bitmaps are disposed at the end.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace talvira
{
	internal partial class PathRenderer : GraphicsHandleBase
	{
		private void PlayMaskBlt(IntPtr record)
		{
			PageInfo info = (PageInfo)ReadStructure(record, typeof(PageInfo));
			// The stored offset is reduced by two IntSize units before being added to the record
			// address; with IntSize 4, a stored 100 points 92 bytes past the record.
			int offset = info.ᜋ - 2 * GraphicsHandleBase.IntSize;
			IntPtr imageInfo = new IntPtr(record.ToInt64() + offset);
			int imageSize = info.ᜍ;
			uint imageBitsSize = info.ᜎ;
			Bitmap image = null;
			// The image is built only when both sizes are positive; otherwise it stays null and
			// the method returns after the rectangle transforms, drawing nothing.
			if (imageSize > 0 && imageBitsSize > 0u)
			{
				image = CreateBitmapFromDib(imageSize, imageBitsSize, record, imageInfo, info.ᜊ);
			}

			offset = info.yv - 2 * GraphicsHandleBase.IntSize;
			IntPtr maskInfo = new IntPtr(record.ToInt64() + offset);
			int maskSize = info.yx;
			uint maskBitsSize = info.yy;
			Bitmap mask = null;
			if (maskSize > 0 && maskBitsSize > 0u)
			{
				mask = CreateBitmapFromDibInfo(maskSize, maskBitsSize, record, maskInfo, info.ᜑ);
			}

			Rectangle destRect = new Rectangle(info.ᜁ, info.ᜂ, info.ᜃ, info.ᜄ);
			Rectangle srcRect = new Rectangle(info.ᜆ, info.ᜇ, info.ᜃ, info.ᜄ);
			Rectangle maskRect = new Rectangle(info.ᜏ, info.ᜐ, info.ᜃ, info.ᜄ);
			destRect = Rectangle.Truncate(TransformRectangle(destRect));
			maskRect = Rectangle.Truncate(TransformRectangle(maskRect));
			srcRect = Rectangle.Truncate(TransformRectangle(srcRect));
			Matrix transform = ToMatrix(info.ᜈ);
			// If the corner transform fails, srcRect keeps its earlier value, and the matrix is
			// disposed either way.
			try
			{
				Point[] corners = new Point[]
				{
					new Point(srcRect.Left, srcRect.Top),
					new Point(srcRect.Right, srcRect.Bottom)
				};
				transform.TransformPoints(corners);
				srcRect = new Rectangle(corners[0].X, corners[0].Y, corners[1].X - corners[0].X, corners[1].Y - corners[0].Y);
			}
			catch
			{
			}
			finally
			{
				transform.Dispose();
			}

			if (image == null)
			{
				return;
			}

			RectangleF bounds = destRect;
			// The image is cropped only when srcRect does not start at the origin and cover it
			// fully; for a 200x100 image, (0,0,200,100) skips cropping but (10,0,190,100) crops. A
			// failed crop keeps the uncropped image.
			if (srcRect.Left > 0 || srcRect.Top > 0 || srcRect.Width < image.Width || srcRect.Height < image.Height)
			{
				try
				{
					Bitmap cropped = CropBitmap(image, srcRect);
					image.Dispose();
					image = cropped;
				}
				catch
				{
				}
			}

			if (mask != null && (maskRect.Left > 0 || maskRect.Top > 0 || maskRect.Width < mask.Width || maskRect.Height < mask.Height))
			{
				try
				{
					Bitmap croppedMask;
					// On failure, the old mask is disposed and nulled before rethrowing, so the
					// outer catch continues the draw without any mask.
					try
					{
						croppedMask = ConvertToMonochrome(mask, maskRect);
					}
					catch
					{
						mask.Dispose();
						mask = null;
						throw;
					}
					mask.Dispose();
					mask = croppedMask;
				}
				catch
				{
				}
			}

			bool hidden = false;
			// The hidden test runs only when the first resource count is positive, and it adds
			// Rotation() to the Y coordinate.
			if (context.Resources().ᜁ() > 0)
			{
				hidden = context.Resources().ᜂ(bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
			}

			if (!hidden)
			{
				if (isAdvanced)
				{
					Slot[] slots = context.Catalog().ᜁ((double)(context.Rotation() + destRect.Y), context.Actions().PageIndex, (double)destRect.Height);
					DrawShapes(slots);
				}
				if (context.Trailer().ᜂ() > 0)
				{
					Cell[] cells = context.Trailer().ᜂ(context.Actions().PageIndex, (double)bounds.X, (double)(context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
					DrawLines(cells);
				}
				if (context.Info().ᜂ() > 0)
				{
					Tile[] tiles = context.Info().ᜂ(context.Actions().PageIndex, (double)bounds.X, (double)(context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
					DrawPaths(tiles);
				}
				// After the draw, each helper used above is called again with null, and DrawShapes
				// only under the same isAdvanced condition.
				base.GetGraphics().គ(image, GetCanvas().ᜢ(), (RectangleF)destRect, (RectangleF)srcRect, (uint)info.ᜅ, false, mask, true);
				if (isAdvanced)
				{
					DrawShapes(null);
				}
				DrawLines(null);
				DrawPaths(null);
			}

			image.Dispose();
			if (mask != null)
			{
				mask.Dispose();
			}
		}

		private Bitmap CropBitmap(Bitmap source, Rectangle area)
		{
			// Throws when the area falls outside the source. On any later failure, the new bitmap
			// is disposed before rethrowing, so the caller owns only a returned bitmap.
			if (area.Left < 0 || area.Top < 0 || area.Right > source.Width || area.Bottom > source.Height)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
			}
			Bitmap bitmap = new Bitmap(area.Width, area.Height, source.PixelFormat);
			try
			{
				bitmap.SetResolution(source.HorizontalResolution, source.VerticalResolution);
			}
			catch
			{
				bitmap.Dispose();
				throw;
			}
			Graphics graphics = null;
			try
			{
				// Graphics.FromImage throws for indexed pixel formats, so such sources surface as
				// an exception to the caller.
				graphics = Graphics.FromImage(bitmap);
				graphics.DrawImage(source, 0, 0, area, GraphicsUnit.Pixel);
			}
			catch
			{
				bitmap.Dispose();
				throw;
			}
			finally
			{
				if (graphics != null)
				{
					graphics.Dispose();
				}
			}
			return bitmap;
		}

		private Bitmap ConvertToMonochrome(Bitmap source, Rectangle area)
		{
			if (source == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
			}
			if (area.Left < 0 || area.Top < 0 || area.Right > source.Width || area.Bottom > source.Height)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
			}

			BitmapData sourceData = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadWrite, source.PixelFormat);
			long address = sourceData.Scan0.ToInt64();
			// With a negative stride, rows run backward in memory. For height 3 and stride -8, the
			// start moves back 16 bytes to the lowest address so one copy reads every row.
			if (sourceData.Stride < 0)
			{
				address += sourceData.Stride * (source.Height - 1);
			}
			IntPtr start = new IntPtr(address);
			int stride = sourceData.Stride;
			int rowLength = Math.Abs(sourceData.Stride);
			byte[] sourceBytes = new byte[source.Height * rowLength];
			try
			{
				Marshal.Copy(start, sourceBytes, 0, sourceBytes.Length);
			}
			finally
			{
				source.UnlockBits(sourceData);
			}

			// Reverses the copied rows so that row 0 in the buffer is the top row of the image.
			if (stride < 0)
			{
				byte[] flipped = new byte[sourceBytes.Length];
				for (int row = source.Height - 1; row >= 0; row--)
				{
					for (int col = 0; col < rowLength; col++)
					{
						flipped[(source.Height - row - 1) * rowLength + col] = sourceBytes[row * rowLength + col];
					}
				}
				sourceBytes = flipped;
			}

			Bitmap result = new Bitmap(area.Width, area.Height, source.PixelFormat);
			try
			{
				result.SetResolution(source.HorizontalResolution, source.VerticalResolution);
			}
			catch
			{
				result.Dispose();
				throw;
			}
			BitmapData resultData;
			try
			{
				resultData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.ReadWrite, result.PixelFormat);
			}
			catch
			{
				result.Dispose();
				throw;
			}
			int resultStride = resultData.Stride;
			byte[] resultBytes = new byte[result.Height * resultStride];
			try
			{
				Marshal.Copy(resultData.Scan0, resultBytes, 0, resultBytes.Length);
			}
			catch
			{
				result.Dispose();
				throw;
			}

			// Pixels are read as single bits, most significant first. With area.Left 3, col 6 and
			// row 0 at top 0, the bit index is 9, which gives byte 1 and mask 0x40. Set bits are
			// ORed into the new buffer, and clear bits leave it unchanged.
			for (int row = 0; row < area.Height; row++)
			{
				for (int col = 0; col < area.Width; col++)
				{
					int sourceBit = (row + area.Top) * rowLength * 8 + (col + area.Left);
					bool isSet = (sourceBytes[sourceBit / 8] & 128 >> sourceBit % 8) != 0;
					int targetBit = row * resultStride * 8 + col;
					if (isSet)
					{
						resultBytes[targetBit / 8] = (byte)(resultBytes[targetBit / 8] | 128 >> targetBit % 8);
					}
				}
			}

			try
			{
				Marshal.Copy(resultBytes, 0, resultData.Scan0, resultBytes.Length);
			}
			catch
			{
				result.Dispose();
				throw;
			}
			// Written bits reach the bitmap only through the copy above, which is done before
			// unlocking.
			result.UnlockBits(resultData);
			return result;
		}
	}
}
