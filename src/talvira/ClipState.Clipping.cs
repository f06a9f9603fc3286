/*
 * Keeps the clip state of a GDI+ drawing surface and passes clips on to the shapes being rendered.
 * BeginFrame makes a 1x1 bitmap, a Graphics for it and an empty Region, and saves four option
 * values. EndFrame writes those values back and disposes of the three objects, so the clip methods
 * work only between the two calls. Each clip change updates clipRegion, clears isClipped and calls
 * ClearFlags. When centerWindow is set, ApplyClip and ResetItems act on slot shapes instead of
 * Renderer(), and they always also act on the cell and tile arrays.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using EvoPdf;

namespace talvira
{
	internal partial class ClipState : IGraphicsContext
	{
		public void SetClipRect(RectangleF A_0, CombineMode A_1)
		{
			CombineClip(A_0, A_1);
			ClearFlags();
		}

		public void SetClipRegion(Region A_0, CombineMode A_1)
		{
			CombineClip(A_0, A_1);
			ClearFlags();
		}

		public void IntersectClipRect(Rectangle A_0)
		{
			clipRegion.Exclude(A_0);
			isClipped = false;
			ClearFlags();
		}

		public void ExcludeClip(Region A_0)
		{
			clipRegion.Exclude(A_0);
			isClipped = false;
			ClearFlags();
		}

		public void IntersectClipRectF(RectangleF A_0)
		{
			clipRegion.Intersect(A_0);
			isClipped = false;
			ClearFlags();
		}

		public void IntersectClip(Region A_0)
		{
			clipRegion.Intersect(A_0);
			isClipped = false;
			ClearFlags();
		}

		public void TransformPoints2(CoordinateSpace A_0, CoordinateSpace A_1, PointF[] A_2)
		{
			// The point transform is marked through isDirty, not through the clip flags.
			isDirty = true;
			Canvas().TransformPoints(A_0, A_1, A_2);
		}

		public void TranslateClip(Point A_0)
		{
			Canvas().RenderingOrigin = A_0;
		}

		public void ShearTransform(float A_0, float A_1, MatrixOrder A_2)
		{
			Canvas().TranslateTransform(A_0, A_1, A_2);
			ResetFlags();
		}

		public void BeginFrame()
		{
			// The 1x1 bitmap only gives the Graphics a surface, so its transforms and clip can be
			// tracked.
			backImage = new Bitmap(1, 1);
			canvas = Graphics.FromImage(backImage);
			clipRegion = new Region();
			isClipped = false;
			// With centerWindow set, or when the options are not an IRenderOptions, savedState is
			// left as it was.
			if (centerWindow)
			{
				return;
			}
			IRenderOptions options = Renderer().GetOptions() as IRenderOptions;
			if (options == null)
			{
				return;
			}
			Vector4 current = options.Options2();
			savedState = new Vector4();
			savedState.X = current.X;
			savedState.W = current.W;
			savedState.Y = current.Y;
			savedState.Z = current.Z;
			// The four components are copied first so that EndFrame can write them back after
			// UniformValue is zeroed.
			options.Options2().UniformValue = 0f;
		}

		public void EndFrame()
		{
			if (!isDirty2)
			{
				// Segments are rendered only while isDirty2 is false.
				RenderSegments();
			}
			if (!centerWindow)
			{
				IRenderOptions options = Renderer().GetOptions() as IRenderOptions;
				if (options != null)
				{
					Vector4 current = options.Options2();
					current.X = savedState.X;
					current.W = savedState.W;
					current.Y = savedState.Y;
					current.Z = savedState.Z;
				}
			}
			// clipRegion is disposed only inside the canvas check, because BeginFrame creates the
			// two together. On a second call both fields are null, so disposal is skipped.
			if (canvas != null)
			{
				canvas.Dispose();
				canvas = null;
				clipRegion.Dispose();
				clipRegion = null;
				isClipped = false;
			}
			if (backImage != null)
			{
				backImage.Dispose();
				backImage = null;
			}
		}

		public void ReportError(Exception A_0)
		{
			// An error closes the frame, so the Graphics, Region and bitmap are still released.
			EndFrame();
		}

		private void ApplyClip(RectangleF A_0, IPdfWriterOptions A_1)
		{
			if (A_1 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			// The rectangle becomes a center, a corner radius and the straight extra length on
			// each axis. For example, (0,0,100,40) gives center (50,20), radius 20, extraX 30 and
			// extraY 0.
			float halfWidth = A_0.Width / 2f;
			float halfHeight = A_0.Height / 2f;
			float centerX = A_0.X + halfWidth;
			float centerY = A_0.Y + halfHeight;
			float radius = Math.Min(halfWidth, halfHeight);
			float extraX = halfWidth - radius;
			float extraY = halfHeight - radius;
			// The single renderer and the slot shapes exclude each other, but cells and tiles are
			// clipped in both cases.
			if (!centerWindow)
			{
				Renderer().ClipRoundedRect(centerX, centerY, radius, extraX, extraY, A_1, GetClipBounds());
			}
			else if (glyphRuns != null && glyphRuns.Length != 0)
			{
				Slot[] slots = glyphRuns;
				for (int i = 0; i < slots.Length; i++)
				{
					slots[i].Shape().ClipRoundedRect(centerX, centerY, radius, extraX, extraY, A_1, GetClipBounds());
				}
			}
			if (fillParts != null)
			{
				Cell[] cells = fillParts;
				for (int i = 0; i < cells.Length; i++)
				{
					cells[i].Shape().ClipRoundedRect(centerX, centerY, radius, extraX, extraY, A_1, GetClipBounds());
				}
			}
			if (capSegments != null)
			{
				Tile[] tiles = capSegments;
				for (int i = 0; i < tiles.Length; i++)
				{
					tiles[i].Shape().ClipRoundedRect(centerX, centerY, radius, extraX, extraY, A_1, GetClipBounds());
				}
			}
		}

		private void ApplyClip(GraphicsPath A_0, IPdfWriterOptions A_1)
		{
			if (A_0 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			if (A_1 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			// The path's fill mode is handed to the writer options before any shape gets the path.
			A_1.Handler(GetFillMode(A_0));
			PathPointType[] pointTypes = GetPathPointTypes(A_0);
			Matrix transform = Canvas().Transform;
			// Bounds are taken under the canvas's current transform, so they match the transformed
			// drawing.
			RectangleF bounds = A_0.GetBounds(transform);
			if (!centerWindow)
			{
				Renderer().ClipPath(A_0.PathPoints, pointTypes, A_1, bounds, GetClipBounds());
			}
			else if (glyphRuns != null && glyphRuns.Length != 0)
			{
				Slot[] slots = glyphRuns;
				for (int i = 0; i < slots.Length; i++)
				{
					slots[i].Shape().ClipPath(A_0.PathPoints, pointTypes, A_1, bounds, GetClipBounds());
				}
			}
			if (fillParts != null)
			{
				Cell[] cells = fillParts;
				for (int i = 0; i < cells.Length; i++)
				{
					cells[i].Shape().ClipPath(A_0.PathPoints, pointTypes, A_1, bounds, GetClipBounds());
				}
			}
			if (capSegments != null)
			{
				Tile[] tiles = capSegments;
				for (int i = 0; i < tiles.Length; i++)
				{
					tiles[i].Shape().ClipPath(A_0.PathPoints, pointTypes, A_1, bounds, GetClipBounds());
				}
			}
		}

		private void ResetItems()
		{
			if (!centerWindow)
			{
				Renderer().Reset();
				Renderer().Invalidate();
			}
			else
			{
				// Slots are read fresh from geometry.Catalog() here, not from glyphRuns, and each
				// shape is reset and then invalidated.
				Slot[] slots = geometry.Catalog().GetSlots();
				if (slots != null && slots.Length != 0)
				{
					for (int i = 0; i < slots.Length; i++)
					{
						Slot slot = slots[i];
						slot.Shape().Reset();
						slot.Shape().Invalidate();
					}
				}
			}
			// Cells and tiles also come from geometry, and a null array is skipped.
			Cell[] cells = geometry.Trailer().GetCells();
			if (cells != null)
			{
				for (int i = 0; i < cells.Length; i++)
				{
					Cell cell = cells[i];
					cell.Shape().Reset();
					cell.Shape().Invalidate();
				}
			}
			Tile[] tiles = geometry.Info().GetTiles();
			if (tiles != null)
			{
				for (int i = 0; i < tiles.Length; i++)
				{
					Tile tile = tiles[i];
					tile.Shape().Reset();
					tile.Shape().Invalidate();
				}
			}
		}
	}
}
