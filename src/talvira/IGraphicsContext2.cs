/*
 * Declares the core drawing calls, each of which takes an IPdfWriterOptions and a RectangleF named
 * ap as its last two arguments; IPdfGraphics inherits these and adds shorter overloads.
 */
using System.Drawing;

namespace talvira
{
	internal interface IGraphicsContext2
	{
		void DrawTextInBounds(PointF topLeft, string s, ActionSet font, IPdfWriterOptions type, RectangleF ap);

		/// <summary>
		/// Same arguments as DrawTextInBounds, except that it takes a RectangleF instead of a
		/// PointF and returns a string.
		/// </summary>
		string RenderText(RectangleF rect, string s, ActionSet font,
			IPdfWriterOptions type, RectangleF ap);

		void DrawPolylineInBounds(PointF[] polyline, IPdfWriterOptions type,
			RectangleF ap);

		void DrawPathSegments(PointF topLeft, Triangle2[] shapes, IPdfWriterOptions type, RectangleF ap);

		void DrawLineFull(PointF topLeft, PointF bottomRight, IPdfWriterOptions type, RectangleF ap);

		void DrawRectangleFull(RectangleF rect, IPdfWriterOptions type, RectangleF ap);

		void DrawDotFull(PointF center, float radius, IPdfWriterOptions type, RectangleF ap);

		void DrawCircleFull(PointF center, float rx, float ry, float rotationAngle,
			IPdfWriterOptions type, RectangleF ap);

		/// <summary>
		/// Both this and LayoutCore return an IImageItem, so their results can be passed back into
		/// image parameters.
		/// </summary>
		IImageItem DrawPdfImageCore(PointF topLeft, IImageItem image, SizeF dest, IPdfWriterOptions type, RectangleF ap);

		void DrawPathCore(PointF p1, PointF p2, PointF cp1, PointF cp2,
			IPdfWriterOptions type, RectangleF ap);

		IImageItem LayoutCore(PointF topLeft, SizeF dest, IImageItem down, IImageItem over,
			IPdfWriterOptions type, RectangleF ap);

		/// <summary>
		/// LayoutLines and LayoutLinesCentered have identical parameter lists, and each takes a
		/// start angle and a sweep angle within the rectangle.
		/// </summary>
		void LayoutLines(RectangleF rect, float startAngle, float sweepAngle,
			IPdfWriterOptions type, RectangleF ap);
		void LayoutLinesCentered(RectangleF rect, float startAngle, float sweepAngle,
			IPdfWriterOptions type, RectangleF ap);

		SizeF MeasureWatermark(IImageItem image, TextAlignment frame);

		SizeF DrawWatermark(string s, ActionSet font);

		void DrawLayout(PointF topLeft, SizeF dim, IBoundedElement fill, IPdfWriterOptions type,
			RectangleF ap);
	}
}
