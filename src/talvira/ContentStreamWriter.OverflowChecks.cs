/*
 * Tests whether points, triangles, rectangles and extents reach below the content height, and
 * moves shapes up so their top sits at zero; it also draws image items and metafiles. Each
 * overflow check first passes a Y value through AdjustForScrollbar, then compares it with
 * GetContentHeight using a strict greater-than, so a value exactly at the limit does not count as
 * overflow. The shifting helpers subtract a minimum or extremum Y, so relative spacing is kept.
 * RenderElement writes an image to the content stream, and the two metafile methods each build a
 * new box element from the document.
 */
using System;
using System.Security.Cryptography;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;


namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		/// <summary>
		/// Only the top is adjusted. Each triangle's C.Y is added to it as a relative offset; no
		/// other vertex is checked. For example, a top of 700, a limit of 750 and C.Y 60 give 760,
		/// so the result is true. An empty array returns false unless the top alone exceeds the
		/// limit.
		/// </summary>
		private bool NeedsPageBreak(System.Drawing.PointF location, Triangle2[] triangles)
		{
			if (triangles == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ᜀ\v ᜁ\v ᜂ\u21f0 ᜃ⇯ᜄ⇯ᜅ\u26f1", 1));
			}
			location.Y = this.AdjustForScrollbar(location.Y);
			float top = location.Y;
			if (top > this.GetContentHeight())
			{
				return true;
			}
			bool flag = false;
			for (int i = 0, count = triangles.Length; i < count; i++)
			{
				if (top + triangles[i].C.Y > this.GetContentHeight())
				{
					flag = true;
					break;
				}
			}
			return flag;
		}

		/// <summary>
		/// Unlike NeedsPageBreak, these are absolute Y values and each one is adjusted on its own.
		/// The loop stops at the first point past the limit, and an empty array yields false.
		/// </summary>
		private bool HasOutOfBoundsPoints(System.Drawing.PointF[] points)
		{
			if (points == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ᜪ\ua534ᜫ\ua534ᜬ\ua52f ᜭ⇯ᜮ⇯ᜯ਼ᜮ\ua530ᜰ\ua531ᜬ\ua52fᜭ\ua52fᜱᜬ\ua52b", 5));
			}
			bool flag = false;
			for (int i = 0, count = points.Length; i < count; i++)
			{
				if (this.AdjustForScrollbar(points[i].Y) > this.GetContentHeight())
				{
					flag = true;
					break;
				}
			}
			return flag;
		}

		private bool ExceedsLimitPair(System.Drawing.PointF first, System.Drawing.PointF second)
		{
			float firstY = this.AdjustForScrollbar(first.Y);
			float secondY = this.AdjustForScrollbar(second.Y);
			if (firstY > this.GetContentHeight())
			{
				return true;
			}
			return secondY > this.GetContentHeight();
		}

		/// <summary>
		/// Tests the bottom edge, not the top: Y 700 with Height 60 gives 760 before adjustment.
		/// </summary>
		private bool RectangleExceedsBottom(System.Drawing.RectangleF rect)
		{
			return this.AdjustForScrollbar(rect.Y + rect.Height) > this.GetContentHeight();
		}

		private bool SumExceedsLimit(System.Drawing.PointF location, float first, float second)
		{
			return this.AdjustForScrollbar(location.Y + first + second) > this.GetContentHeight();
		}

		private bool HeightExceedsLimit(System.Drawing.PointF location, System.Drawing.SizeF size)
		{
			return this.AdjustForScrollbar(location.Y + size.Height) > this.GetContentHeight();
		}

		private bool AnyExceedsLimit(System.Drawing.PointF pt1, System.Drawing.PointF pt2, System.Drawing.PointF pt3, System.Drawing.PointF pt4)
		{
			float y1 = this.AdjustForScrollbar(pt1.Y);
			float y2 = this.AdjustForScrollbar(pt2.Y);
			float y3 = this.AdjustForScrollbar(pt3.Y);
			float y4 = this.AdjustForScrollbar(pt4.Y);
			if (y1 > this.GetContentHeight())
			{
				return true;
			}
			if (y2 > this.GetContentHeight())
			{
				return true;
			}
			if (y3 > this.GetContentHeight())
			{
				return true;
			}
			return y4 > this.GetContentHeight();
		}

		/// <summary>
		/// Both points change through ref. For example, Y values 40 and 25 become 15 and 0.
		/// </summary>
		private void NormalizeVerticalOffsets(ref System.Drawing.PointF pt1, ref System.Drawing.PointF pt2)
		{
			float offset = (float)Math.Min(pt1.Y, pt2.Y);
			pt1.Y -= offset;
			pt2.Y -= offset;
		}

		private System.Drawing.RectangleF ResetRectangleTop(System.Drawing.RectangleF rect)
		{
			rect.Y = 0f;
			return rect;
		}

		private void NormalizeVerticalOffsetsAll(ref System.Drawing.PointF pt1, ref System.Drawing.PointF pt2, ref System.Drawing.PointF pt3, ref System.Drawing.PointF pt4)
		{
			float offset = ConversionHelper.MinYOfFour(pt1, pt2, pt3, pt4);
			pt1.Y -= offset;
			pt2.Y -= offset;
			pt3.Y -= offset;
			pt4.Y -= offset;
		}

		private System.Drawing.PointF ResetPointYOrigin(System.Drawing.PointF location)
		{
			location.Y = 0f;
			return location;
		}

		/// <summary>
		/// Y becomes the content height minus the mean of the two extents: a height of 800 with 100
		/// and 60 gives 720.
		/// </summary>
		private System.Drawing.PointF CenterVertically(System.Drawing.PointF location, float first, float second)
		{
			location.Y = this.GetContentHeight() - (first + second) / 2f;
			return location;
		}

		/// <summary>
		/// Both the returned location and every item's C are lowered by the same offset from
		/// FindBezierExtremum. The items array is changed in place, so the caller sees the shifted
		/// values.
		/// </summary>
		private System.Drawing.PointF ApplyOffsetToItems(System.Drawing.PointF location, Triangle2[] items)
		{
			if (items == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ᜪ#ᜫ#ᜬ\a ᜭğᜮğᜫ\u1809ᜯğᜰğᜫ\u1809ᜱğᜮğᜭğᜬğᜰ", 6));
			}
			float offset;
			ConversionHelper.FindBezierExtremum(location, items, out offset);
			location.Y -= offset;
			for (int i = 0, count = items.Length; i < count; i++)
			{
				System.Drawing.PointF point = items[i].C;
				items[i].C = new System.Drawing.PointF(point.X, point.Y - offset);
			}
			return location;
		}

		/// <summary>
		/// The caller's array is rewritten in place, and the same reference is returned.
		/// </summary>
		private System.Drawing.PointF[] ShiftPointsUp(System.Drawing.PointF[] points)
		{
			if (points == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ᜎ\u09ec ᜏ\u09ec", 7));
			}
			float offset = ConversionHelper.MinYOf(points);
			for (int i = 0, count = points.Length; i < count; i++)
			{
				points[i].Y -= offset;
			}
			return points;
		}

		/// <summary>
		/// Returns null when RenderBox handles the item; otherwise it returns the encoded image
		/// that was written.
		/// </summary>
		private IImageItem RenderElement(System.Drawing.PointF location, IImageItem item, System.Drawing.SizeF size, IPdfWriterOptions options, System.Drawing.RectangleF parentRectangle)
		{
			if (item == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
			}
			if (this.RenderBox(location, item, size, options, parentRectangle))
			{
				return null;
			}
			ImageProxy proxy = item as ImageProxy;
			if (proxy.MarkModified() != null && !this.context.Offset().ᢁ().ContainsName(proxy.MarkModified()))
			{
				this.context.Offset().ᜮ(proxy);
			}
			if (ViewerPreference.AreEqual(proxy.GetSource().GetNameValue(), null))
			{
				proxy = this.document.lw().ᨽ(proxy) as ImageProxy;
			}
			EncodedImage image = proxy.GetSource();
			location = this.RoundPoint(location);
			size = this.RoundSize(size);
			if (image == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
			}
			image.SetBitsFromFormat(image.GetFormat());
			// This check runs before the fallback below, so SetColorType is applied only when the
			// caller supplied options.
			if (options != null)
			{
				image.SetColorType(options.Font());
			}
			IPdfWriterOptions effectiveOptions;
			if (options != null)
			{
				effectiveOptions = options;
			}
			else
			{
				effectiveOptions = this.CreateLayoutContext();
			}
			options = effectiveOptions;
			this.WriteRectangle(options, parentRectangle);
			// A zero or negative size falls back to the item's own width or height, converted
			// between the two BlendMode units.
			if (size.Width <= 0f)
			{
				size.Width = ConversionHelper.ConvertUnits((float)item.GetWidth(), BlendMode.ᜅ, BlendMode.ᜆ);
			}
			if (size.Height <= 0f)
			{
				size.Height = ConversionHelper.ConvertUnits((float)item.GetHeight(), BlendMode.ᜅ, BlendMode.ᜆ);
			}
			location = this.TransformPointF(location);
			// Subtracting the height after the point transform anchors the translate-then-scale
			// matrix at the image's lower edge.
			location.Y -= size.Height;
			TransformBuilder transform = new TransformBuilder();
			transform.Translate(location.X, location.Y);
			transform.Scale(size.Width, size.Height);
			this.WriteValue(transform);
			this.ValidateKind(image.GetNameValue());
			this.ProcessSegment(options);
			// The segment is flushed before the proxy is passed to the context again, so the
			// drawing commands come first.
			this.Flush();
			this.context.Offset().ᜮ(proxy);
			return image;
		}

		/// <summary>
		/// The drawer draws through a ClipState bound to the new box's metadata. Its Content is
		/// stored as the box's tag before the using block disposes the drawer. The result of
		/// TryRender is not checked.
		/// </summary>
		private BoxElement CreateRenderedPage(System.Drawing.Imaging.Metafile metafile, System.Drawing.SizeF size, IPdfWriterOptions options)
		{
			if (metafile == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ᜀ# ᜁ#", 9));
			}
			BoxElement page = (BoxElement)this.document.ln(size);
			using (MetafileDrawer drawer = new MetafileDrawer((IGraphicsContext)new ClipState(this.document, page.Metadata(), options), metafile, options))
			{
				drawer.TryRender();
				page.SetTag(drawer.Content);
			}
			return page;
		}

		private BoxElement CreateStyledRenderedPage(System.Drawing.Imaging.Metafile metafile, System.Drawing.SizeF size, IPdfWriterOptions options)
		{
			if (metafile == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ᜀ# ᜁ#", 9));
			}
			BoxElement page = (BoxElement)this.document.ln(size);
			page.Metadata().SetIsVisible(true);
			// Options is dereferenced here, so unlike CreateRenderedPage this method throws when
			// it is null. Visibility and lock state are set before drawing begins.
			page.Metadata().SetIsLocked(options.Signed());
			using (MetafileDrawer drawer = new MetafileDrawer((IGraphicsContext)new ClipState(this.document, page.Metadata(), options), metafile, options))
			{
				drawer.TryRender();
				page.SetTag(drawer.Content);
			}
			return page;
		}
	}
}
