/*
 * Implements the drawing interfaces as thin overloads that fill in defaults (empty size, null
 * options, empty clip) and forward to core methods of the class. Text strings go through
 * ViewerFactory.Load and images through ViewerFactory.Wrap of a clone, and both end in LayoutLine.
 * clipFrames counts SetTransform calls, which Reset closes with one Q operator each before
 * flushing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		/// <summary>
		/// The number of SetTransform frames not yet closed by Reset. Each frame is closed by
		/// exactly one "Q\n".
		/// </summary>
		private int clipFrames;

		public IImageItem DrawText(PointF topLeft, string s, SizeF dim)
		{
			return this.DrawTextCore(topLeft, s, dim, null, RectangleF.Empty);
		}

		public IImageItem DrawTextInBounds(PointF topLeft, string s, SizeF dim, RectangleF clip)
		{
			return this.DrawTextCore(topLeft, s, dim, null, clip);
		}

		public IImageItem DrawTextWithStyle(PointF topLeft, string s, SizeF dim, IPdfWriterOptions options)
		{
			return this.DrawTextCore(topLeft, s, dim, options, RectangleF.Empty);
		}

		/// <summary>
		/// Text is not drawn as glyphs here: the string is handed to ViewerFactory.Load and the
		/// returned item goes down the same path as an image.
		/// </summary>
		public IImageItem DrawTextCore(PointF topLeft, string s, SizeF dim, IPdfWriterOptions options, RectangleF clip)
		{
			return this.DrawPdfImageCore(topLeft, ViewerFactory.Load(s), dim, options, clip);
		}

		public IImageItem DrawTextAtPoint(PointF topLeft, string s, IPdfWriterOptions options)
		{
			return this.DrawTextCore(topLeft, s, SizeF.Empty, options, RectangleF.Empty);
		}

		public IImageItem DrawTextWithinBounds(PointF topLeft, string s, IPdfWriterOptions options, RectangleF clip)
		{
			return this.DrawTextCore(topLeft, s, SizeF.Empty, options, clip);
		}

		public IImageItem DrawImage(PointF topLeft, Image image)
		{
			return this.DrawImageCore(topLeft, image, SizeF.Empty, null, RectangleF.Empty);
		}

		public IImageItem DrawImageSized(PointF topLeft, Image image, SizeF dim)
		{
			return this.DrawImageCore(topLeft, image, dim, null, RectangleF.Empty);
		}

		public IImageItem DrawImageAtPoint(PointF topLeft, Image image, IPdfWriterOptions options)
		{
			return this.DrawImageCore(topLeft, image, SizeF.Empty, options, RectangleF.Empty);
		}

		public IImageItem DrawImageInBounds(PointF topLeft, Image image, SizeF dim, RectangleF clip)
		{
			return this.DrawImageCore(topLeft, image, dim, null, clip);
		}

		public IImageItem DrawImageWithStyle(PointF topLeft, Image image, SizeF dim, IPdfWriterOptions options)
		{
			return this.DrawImageCore(topLeft, image, dim, options, RectangleF.Empty);
		}

		public IImageItem DrawImage(PointF topLeft, Image image, SizeF dim, IPdfWriterOptions options)
		{
			return this.DrawImageCore(topLeft, image, dim, options, RectangleF.Empty);
		}

		/// <summary>
		/// The null check comes before cloning. The wrapped item is built from Image.Clone, so it
		/// is not the caller's Image instance.
		/// </summary>
		public IImageItem DrawImageCore(PointF topLeft, Image image, SizeF dim, IPdfWriterOptions options, RectangleF clip)
		{
			if (image == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
			}
			return this.DrawPdfImageCore(topLeft, ViewerFactory.Wrap(image.Clone() as Image), dim, options, clip);
		}

		/// <summary>
		/// Same arguments and result as DrawImageCore.
		/// </summary>
		public IImageItem ᡔ(PointF topLeft, Image image, SizeF dim, IPdfWriterOptions options, RectangleF clip)
		{
			return this.DrawImageCore(topLeft, image, dim, options, clip);
		}

		/// <summary>
		/// Differs from DrawImageCore only in passing the caller's height and width to LayoutLine.
		/// </summary>
		public IImageItem DrawImageScaled(PointF topLeft, Image image, SizeF dim, float height, float width, IPdfWriterOptions options, RectangleF clip)
		{
			if (image == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));
			}
			return this.LayoutLine(topLeft, ViewerFactory.Wrap(image.Clone() as Image), dim, height, width, options, clip);
		}

		public IImageItem DrawPdfImage(PointF topLeft, IImageItem image)
		{
			return this.DrawPdfImageCore(topLeft, image, SizeF.Empty, null, RectangleF.Empty);
		}

		public IImageItem DrawPdfImageSized(PointF topLeft, IImageItem image, SizeF dim)
		{
			return this.DrawPdfImageCore(topLeft, image, dim, null, RectangleF.Empty);
		}

		public IImageItem DrawPdfImageInBounds(PointF topLeft, IImageItem image, SizeF dim, RectangleF clip)
		{
			return this.DrawPdfImageCore(topLeft, image, dim, null, clip);
		}

		public IImageItem DrawPdfImageWithStyle(PointF topLeft, IImageItem image, SizeF dim, IPdfWriterOptions options)
		{
			return this.DrawPdfImageCore(topLeft, image, dim, options, RectangleF.Empty);
		}

		/// <summary>
		/// Passes -1 for the height and width that DrawImageScaled sets explicitly.
		/// </summary>
		public IImageItem DrawPdfImageCore(PointF topLeft, IImageItem image, SizeF dim, IPdfWriterOptions options, RectangleF clip)
		{
			return this.LayoutLine(topLeft, image, dim, -1f, -1f, options, clip);
		}

		public IImageItem DrawMaskedImage(PointF location, SizeF size, Image image, Image mask, IPdfWriterOptions options, RectangleF clip, bool invert)
		{
			return this.RenderImageShape(location, size, image, mask, options, clip, invert);
		}

		public IImageItem DrawIndexedImage(PointF location, SizeF size, Image image, Image mask, IPdfWriterOptions options)
		{
			return this.LayoutImage(location, size, image, mask, options);
		}

		/// <summary>
		/// FillRectangle and the method below both forward unchanged to DrawRectangleFull.
		/// </summary>
		public void FillRectangle(RectangleF rect, IPdfWriterOptions options, RectangleF clip)
		{
			this.DrawRectangleFull(rect, options, clip);
		}

		public void ᠹ(RectangleF rect, IPdfWriterOptions options, RectangleF clip)
		{
			this.DrawRectangleFull(rect, options, clip);
		}

		/// <summary>
		/// With a clip this goes to DrawPolylineInBounds; the overload without one goes to
		/// DrawPolylineWithState.
		/// </summary>
		public void FillPolygon(PointF[] points, IPdfWriterOptions options, RectangleF clip)
		{
			this.DrawPolylineInBounds(points, options, clip);
		}

		public void FillPolygon(PointF[] points, IPdfWriterOptions options)
		{
			this.DrawPolylineWithState(points, options);
		}

		public void DrawLine(PointF start, PointF end, IPdfWriterOptions options, RectangleF clip)
		{
			this.DrawLineFull(start, end, options, clip);
		}

		public void DrawLines(PointF[] points, IPdfWriterOptions options, RectangleF clip)
		{
			if (points == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 9));
			}
			// types[0] keeps the default PathPointType.Start (0) and every later point is a Line,
			// giving one open polyline. For example, three points give Start, Line, Line.
			PathPointType[] types = new PathPointType[points.Length];
			for (int i = 1; i < types.Length; i++)
			{
				types[i] = PathPointType.Line;
			}
			// The path bounds are computed from the points here, whereas ClipPath takes them from
			// the caller.
			this.DrawPath(points, types, options, this.GetPathBounds(points), clip);
		}

		public void DrawEllipse(RectangleF bounds, float startAngle, float sweepAngle, IPdfWriterOptions options, RectangleF clip)
		{
			this.LayoutLines(bounds, startAngle, sweepAngle, options, clip);
		}

		/// <summary>
		/// Same parameters as DrawEllipse but forwards to LayoutLinesCentered.
		/// </summary>
		public void nv(RectangleF bounds, float startAngle, float sweepAngle, IPdfWriterOptions options, RectangleF clip)
		{
			this.LayoutLinesCentered(bounds, startAngle, sweepAngle, options, clip);
		}

		public void DrawCircle(PointF center, float radius, float extraX, float extraY, IPdfWriterOptions options)
		{
			this.DrawCircleStyled(center, radius, extraX, extraY, options);
		}

		/// <summary>
		/// Forwards every argument unchanged to DrawEllipseFull.
		/// </summary>
		public void ClipRoundedRect(float x, float y, float radius, float extraX, float extraY, IPdfWriterOptions options, RectangleF clip)
		{
			this.DrawEllipseFull(x, y, radius, extraX, extraY, options, clip);
		}

		public void ClipPath(PointF[] points, PathPointType[] types, IPdfWriterOptions options, RectangleF bounds, RectangleF clip)
		{
			this.DrawPath(points, types, options, bounds, clip);
		}

		public void ᜅ(PointF[] points, PathPointType[] types, IPdfWriterOptions options)
		{
			this.RenderPath(points, types, options);
		}

		/// <summary>
		/// With no open frames nothing is written and nothing is flushed. After two SetTransform
		/// calls, for example, it writes "Q\nQ\n" and then flushes.
		/// </summary>
		public void Reset()
		{
			if (this.clipFrames == 0)
			{
				return;
			}
			while (this.clipFrames > 0)
			{
				this.WriteText("Q\n");
				this.clipFrames--;
			}
			this.Flush();
		}

		public void Invalidate()
		{
			// A flush happens only when label text or page text is pending or a surface exists.
			if (this.GetLabelText().Length != 0 || this.GetPageText().Length != 0 || this.GetSurface() != null)
			{
				this.Flush();
			}
		}

		public void ᜆ()
		{
			this.Reset();
		}

		public void ᜅ()
		{
			this.Invalidate();
		}

		/// <summary>
		/// Diagnostics are dumped first, and the frame is counted before its state is written.
		/// Every call needs a later Reset to close it.
		/// </summary>
		public void SetTransform(TransformBuilder transform)
		{
			this.DumpDiagnostics();
			this.clipFrames++;
			this.WriteState(transform);
		}

		/// <summary>
		/// This does not close SetTransform frames; they stay counted until Reset.
		/// </summary>
		public void ResetTransform()
		{
			this.Invalidate();
		}

		public IPdfWriterOptions CreateOptions()
		{
			return this.CreateLayoutContext();
		}

		public BlendMode ny()
		{
			return this.GetRenderMode();
		}

		public float ᢌ(float value, BlendMode from, BlendMode to)
		{
			return this.ComputeSpacing(value, from, to);
		}

		/// <summary>
		/// CurrentPage, CurrentElement and GetOptions all return the same GetPageInfo result.
		/// </summary>
		public IPlaceableElement CurrentPage()
		{
			return this.GetPageInfo();
		}

		public IPlaceableElement CurrentElement()
		{
			return this.GetPageInfo();
		}

		public IPlaceableElement GetOptions()
		{
			return this.GetPageInfo();
		}

		public SizeF MeasureText(string text, ActionSet font, IPdfWriterOptions options)
		{
			return this.MeasureWrappedText(text, font, options);
		}

		/// <summary>
		/// Same result as MeasureText.
		/// </summary>
		public SizeF pr(string text, ActionSet font, IPdfWriterOptions options)
		{
			return this.MeasureWrappedText(text, font, options);
		}

		public string nt(RectangleF bounds, string text, ActionSet font, IPdfWriterOptions options, RectangleF clip)
		{
			return this.RenderText(bounds, text, font, options, clip);
		}

		/// <summary>
		/// Measures a glyph run; the glyph array and the useGlyphs flag are passed through to
		/// MeasureGlyphRun unchanged.
		/// </summary>
		public SizeF ᜅ(string text, ushort[] glyphs, bool useGlyphs, ActionSet font, IPdfWriterOptions options)
		{
			return this.MeasureGlyphRun(text, glyphs, useGlyphs, font, options);
		}

		public string ᜅ(RectangleF bounds, string text, ushort[] glyphs, bool useGlyphs, ActionSet font, IPdfWriterOptions options, RectangleF clip, bool lastLine)
		{
			return this.LayoutPage(bounds, text, glyphs, useGlyphs, font, options, clip, lastLine);
		}
	}
}
