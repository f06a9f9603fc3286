/*
 * Gives IGraphicsContext a second set of method names as extension methods. Each one forwards its
 * arguments unchanged to a single IGraphicsContext member and adds no logic of its own. Several
 * members can be reached under more than one name: DrawPath through ង and RenderPath, FillPath
 * through ឍ and FillGraphicsPath, FillRegion through ទ and RenderRegion, DrawArc through adg and
 * DrawArcOutline, TranslateTransform2 through ន and MoveTo, and BeginFrame, EndFrame, Save2 and
 * Restore2 through two names each. Changing what one name does therefore means changing the
 * interface member behind it, which affects every name that reaches it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace talvira
{
	// The names under which the metafile players (PathRenderer, MetafileRenderer) call IGraphicsContext.
	internal static class GraphicsContextAliases
	{
		/// <summary>
		/// The GraphicsContainer returned here is the value that ដ (EndContainer2) expects back to
		/// close the container.
		/// </summary>
		public static GraphicsContainer adc(this IGraphicsContext g) => g.BeginContainer2();
		/// <summary>
		/// ade is the rectangle form. Destination, source and unit pass to BeginContainerRect as
		/// given, with no check on either rectangle.
		/// </summary>
		public static GraphicsContainer ade(this IGraphicsContext g, RectangleF destination, RectangleF source, GraphicsUnit unit) => g.BeginContainerRect(destination, source, unit);
		public static void adf(this IGraphicsContext g, Color color) => g.Clear2(color);
		public static void adg(this IGraphicsContext g, Pen pen, RectangleF rect, float startAngle, float sweepAngle) => g.DrawArc(pen, rect, startAngle, sweepAngle);
		public static void adh(this IGraphicsContext g, Pen pen, PointF[] points) => g.DrawBeziers(pen, points);
		/// <summary>
		/// adi takes tension before fill mode, which is the reverse of ឋ's order. Arguments can't
		/// be copied positionally from one call to the other.
		/// </summary>
		public static void adi(this IGraphicsContext g, Pen pen, PointF[] points, float tension, FillMode fillMode) => g.DrawClosedCurve(pen, points, tension, fillMode);
		public static void adk(this IGraphicsContext g, Pen pen, RectangleF rect) => g.DrawRectangle(pen, rect);
		public static void adl(this IGraphicsContext g, Image image, RectangleF destination, RectangleF source, GraphicsUnit unit) => g.DrawImageRegion(image, destination, source, unit);
		public static void ក(this IGraphicsContext g, Image image, PointF[] destination, RectangleF source, GraphicsUnit unit) => g.DrawImageParallelogram(image, destination, source, unit);
		/// <summary>
		/// All eight arguments pass positionally. The raster operation, option flag, mask and
		/// invert flag reach DrawImageAttributes in this same order.
		/// </summary>
		public static void គ(this IGraphicsContext g, Image image, Brush brush, RectangleF destination, RectangleF source, uint rasterOperation, bool option, Bitmap mask, bool invert) => g.DrawImageAttributes(image, brush, destination, source, rasterOperation, option, mask, invert);
		public static void ឃ(this IGraphicsContext g, Pen pen, PointF[] points) => g.DrawPolyline(pen, points);
		public static void ង(this IGraphicsContext g, Pen pen, GraphicsPath path) => g.DrawPath(pen, path);
		/// <summary>
		/// ឆ has the same parameter shape as adg (a pen, a rectangle and two angles). The two
		/// differ only in the member they reach, DrawEllipse here and DrawArc there.
		/// </summary>
		public static void ឆ(this IGraphicsContext g, Pen pen, RectangleF rect, float startAngle, float sweepAngle) => g.DrawEllipse(pen, rect, startAngle, sweepAngle);
		public static void ជ(this IGraphicsContext g, Pen pen, RectangleF[] rects) => g.DrawRectangles(pen, rects);
		public static void ឈ(this IGraphicsContext g, string text, Font font, Brush brush, RectangleF layout) => g.DrawString(text, font, brush, layout);
		public static void ញ(this IGraphicsContext g, string text, Font font, Brush brush, RectangleF layout, StringFormat format) => g.DrawFormattedString(text, font, brush, layout, format);
		public static void ដ(this IGraphicsContext g, GraphicsContainer container) => g.EndContainer2(container);
		public static void ឋ(this IGraphicsContext g, Brush brush, PointF[] points, FillMode fillMode, float tension) => g.FillClosedCurve(brush, points, fillMode, tension);
		public static void ឌ(this IGraphicsContext g, Brush brush, RectangleF rect) => g.FillRectangle(brush, rect);
		public static void ឍ(this IGraphicsContext g, Brush brush, GraphicsPath path) => g.FillPath(brush, path);
		/// <summary>
		/// ណ takes the pie's box as four loose floats in x, y, width, height order, not as a
		/// RectangleF.
		/// </summary>
		public static void ណ(this IGraphicsContext g, Brush brush, float x, float y, float width, float height, float startAngle, float sweepAngle) => g.FillPie(brush, x, y, width, height, startAngle, sweepAngle);
		public static void ត(this IGraphicsContext g, Brush brush, PointF[] points) => g.FillPolygon(brush, points);
		public static void ថ(this IGraphicsContext g, Brush brush, RectangleF[] rects) => g.FillRectangles(brush, rects);
		public static void ទ(this IGraphicsContext g, Brush brush, Region region) => g.FillRegion(brush, region);
		public static void ធ(this IGraphicsContext g, Matrix matrix, MatrixOrder order) => g.MultiplyTransform2(matrix, order);
		/// <summary>
		/// ន passes no MatrixOrder, unlike ភ, យ and ឣ, so the order is left to TranslateTransform2
		/// itself.
		/// </summary>
		public static void ន(this IGraphicsContext g, float dx, float dy) => g.TranslateTransform2(dx, dy);
		public static void ប(this IGraphicsContext g) => g.Flush();
		public static void ផ(this IGraphicsContext g) => g.ResetClip();
		public static void ព(this IGraphicsContext g, GraphicsState state) => g.Restore2(state);
		public static void ភ(this IGraphicsContext g, float angle, MatrixOrder order) => g.RotateTransform2(angle, order);
		/// <summary>
		/// ម returns the state that ព later restores. Save and Restore below reach the same pair.
		/// </summary>
		public static GraphicsState ម(this IGraphicsContext g) => g.Save2();
		public static void យ(this IGraphicsContext g, float scaleX, float scaleY, MatrixOrder order) => g.ScaleTransform2(scaleX, scaleY, order);
		public static void រ(this IGraphicsContext g, GraphicsPath path, CombineMode mode) => g.SetClipPath(path, mode);
		public static void ល(this IGraphicsContext g, RectangleF rect, CombineMode mode) => g.SetClipRect(rect, mode);
		public static void វ(this IGraphicsContext g, Region region, CombineMode mode) => g.SetClipRegion(region, mode);
		public static void អ(this IGraphicsContext g, Point origin) => g.TranslateClip(origin);
		public static void ឣ(this IGraphicsContext g, float dx, float dy, MatrixOrder order) => g.ShearTransform(dx, dy, order);
		/// <summary>
		/// ឤ and ឥ bracket a frame. Initialize and Reset below reach the same two members.
		/// </summary>
		public static void ឤ(this IGraphicsContext g) => g.BeginFrame();
		public static void ឥ(this IGraphicsContext g) => g.EndFrame();
		public static void adn(this IGraphicsContext g, Matrix matrix) => g.Transform(matrix);
		public static void adp(this IGraphicsContext g, float scale) => g.PageScale(scale);
		public static void adr(this IGraphicsContext g, GraphicsUnit unit) => g.PageUnit(unit);

		/// <summary>
		/// From here down, the members repeat ones above under readable names. RenderPath and ង
		/// both reach DrawPath.
		/// </summary>
		public static void RenderPath(this IGraphicsContext g, Pen pen, GraphicsPath path) => g.DrawPath(pen, path);
		public static void FillGraphicsPath(this IGraphicsContext g, Brush brush, GraphicsPath path) => g.FillPath(brush, path);
		public static void RenderRegion(this IGraphicsContext g, Brush brush, Region region) => g.FillRegion(brush, region);
		public static void DrawArcOutline(this IGraphicsContext g, Pen pen, RectangleF rect, float startAngle, float sweepAngle) => g.DrawArc(pen, rect, startAngle, sweepAngle);
		/// <summary>
		/// SetClip takes an integer Rectangle and forwards to IntersectClipRect. IntersectClip
		/// takes a RectangleF and forwards to IntersectClipRectF. Neither takes a CombineMode the
		/// way ល does.
		/// </summary>
		public static void SetClip(this IGraphicsContext g, Rectangle rect) => g.IntersectClipRect(rect);
		public static void IntersectClip(this IGraphicsContext g, RectangleF rect) => g.IntersectClipRectF(rect);
		/// <summary>
		/// MoveTo changes the transform through TranslateTransform2, the same call as ន. It sets no
		/// current point.
		/// </summary>
		public static void MoveTo(this IGraphicsContext g, float dx, float dy) => g.TranslateTransform2(dx, dy);
		public static void Initialize(this IGraphicsContext g) => g.BeginFrame();
		public static void Reset(this IGraphicsContext g) => g.EndFrame();
		public static GraphicsState Save(this IGraphicsContext g) => g.Save2();
		public static void Restore(this IGraphicsContext g, GraphicsState state) => g.Restore2(state);
	}
}
