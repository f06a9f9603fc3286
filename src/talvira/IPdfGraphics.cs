/*
 * Extends IGraphicsContext2 with many overloads for text, polyline, path, line, rectangle,
 * ellipse, image, quad and layout work, plus get and set pairs for render mode, zoom mode, bounds,
 * visibility and lock state. The overloads come in families that differ in their trailing
 * arguments (none, an IPdfWriterOptions, a RectangleF named ap, or both) and in whether position
 * and size arrive as floats or as PointF and SizeF. Text builders return string, placement calls
 * return IImageItem and plain drawing returns void. Callers choose an overload by argument types,
 * so editing one signature can silently move existing calls to a different member.
 */
namespace talvira
{
	/// <summary>
	/// Any implementing class must also supply every IGraphicsContext2 member, because this
	/// interface inherits them.
	/// </summary>
	internal interface IPdfGraphics : IGraphicsContext2
	{
		/// <summary>
		/// Render mode is typed as BlendMode, so Center, Pixel and Mode5 all pass the same value,
		/// 5.
		/// </summary>
		BlendMode GetRenderMode();

		void SetRenderMode(BlendMode mode);

		/// <summary>
		/// FillRule2 is a different type from the FillRule enum, so passing a FillRule does not
		/// compile without an explicit cast.
		/// </summary>
		FillRule2 GetZoomMode();

		void SetZoomMode(FillRule2 mode);

		System.Drawing.RectangleF GetBounds();

		void SetBounds(System.Drawing.RectangleF bounds);

		/// <summary>
		/// Unlike GetBounds, page bounds have no matching setter in this interface.
		/// </summary>
		System.Drawing.RectangleF GetPageBounds();

		bool GetIsVisible();

		void SetIsVisible(bool visible);

		bool GetIsLocked();

		void SetIsLocked(bool locked);

		/// <summary>
		/// Takes the area as left, top, width and height floats and returns a string; the variants
		/// that follow add an IPdfWriterOptions, a clip rectangle ap, or both.
		/// </summary>
		string BuildString(float left, float top, float width, float height, string s, ActionSet font);

		string BuildStringRect(float left, float top, float width, float height,
			string s, ActionSet font, IPdfWriterOptions borderType);

		/// <summary>
		/// Same as BuildString, but the area is given as a PointF plus a SizeF.
		/// </summary>
		string BuildStringAtPoint(System.Drawing.PointF topLeft, System.Drawing.SizeF dim, string s, ActionSet font);

		string BuildStringAtPointRect(System.Drawing.PointF topLeft, System.Drawing.SizeF dim,
			string s, ActionSet font, IPdfWriterOptions shapeType);

		/// <summary>
		/// The RectangleF form; LayoutTextWithContext adds the IPdfWriterOptions argument.
		/// </summary>
		string LayoutTextInRect(System.Drawing.RectangleF rect, string s, ActionSet font);

		string LayoutTextWithContext(System.Drawing.RectangleF rect, string s, ActionSet font,
			IPdfWriterOptions shapeType);

		string BuildStringWithRect(float left, float top, float width, float height,
			string s, ActionSet font, System.Drawing.RectangleF ap);

		/// <summary>
		/// The options argument comes before ap here, but LayoutTextInArea puts ap first, so
		/// positional calls must follow each signature's order.
		/// </summary>
		string BuildStringWithSizeRect(float left, float top, float width, float height,
			string s, ActionSet font, IPdfWriterOptions shapeType, System.Drawing.RectangleF ap);

		string BuildStringAtPointClipped(System.Drawing.PointF topLeft, System.Drawing.SizeF dim,
			string s, ActionSet font, System.Drawing.RectangleF ap);

		string LayoutTextInArea(System.Drawing.PointF topLeft, System.Drawing.SizeF dim, string s,
			ActionSet font, System.Drawing.RectangleF ap,
			IPdfWriterOptions shapeType);

		string LayoutTextClipped(System.Drawing.RectangleF rect, string s, ActionSet font,
			System.Drawing.RectangleF ap);

		/// <summary>
		/// Takes left, top and width but no height float, so the vertical extent is not passed in.
		/// </summary>
		string BuildStringWithHeight(float left, float top, float width, string s,
			ActionSet font, IPdfWriterOptions shapeType, System.Drawing.RectangleF ap);

		/// <summary>
		/// Like BuildStringWithHeight, but the position is a PointF, and it takes no ap rectangle.
		/// </summary>
		string LayoutTextAtPoint(System.Drawing.PointF topLeft, float width, string s,
			ActionSet font, IPdfWriterOptions shapeType);

		/// <summary>
		/// The void text family starts here: float coordinates, then an options argument, then
		/// options plus ap.
		/// </summary>
		void DrawTextAt(float left, float top, string s, ActionSet font);

		void DrawTextAtWithState(float left, float top, string s, ActionSet font,
			IPdfWriterOptions shapeType);

		void DrawTextAtInBounds(float left, float top, string s, ActionSet font,
			IPdfWriterOptions shapeType,
			System.Drawing.RectangleF ap);

		void WriteTextAt(System.Drawing.PointF topLeft, string s, ActionSet font);

		/// <summary>
		/// Shares its name with the IImageItem DrawText further down; the type of the third
		/// argument, ActionSet or SizeF, decides which one runs.
		/// </summary>
		void DrawText(System.Drawing.PointF topLeft, string s,
			ActionSet font, IPdfWriterOptions shapeType);

		/// <summary>
		/// Polyline overloads take only a PointF array, optionally with options; the inherited
		/// DrawPolylineInBounds adds ap.
		/// </summary>
		void DrawPolyline(System.Drawing.PointF[] polyline);

		void DrawPolylineWithState(System.Drawing.PointF[] polyline, IPdfWriterOptions type);

		/// <summary>
		/// The Triangle2 array families take either float left and top or a PointF, each with
		/// variants adding options, ap or both.
		/// </summary>
		void DrawPathAt(float left, float top, Triangle2[] shapes);

		void DrawShape(float left, float top, Triangle2[] shapes, IPdfWriterOptions type);

		void DrawShapeClipped(float left, float top, Triangle2[] shapes,
			System.Drawing.RectangleF ap);

		void DrawShapeWithBounds(float left, float top, Triangle2[] shapes, IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		void DrawPath(System.Drawing.PointF topLeft, Triangle2[] shapes);

		void DrawPathWithState(System.Drawing.PointF topLeft, Triangle2[] shapes,
			IPdfWriterOptions type);

		void DrawPathInBounds(System.Drawing.PointF topLeft, Triangle2[] shapes,
			System.Drawing.RectangleF ap);

		/// <summary>
		/// The endpoints come as four floats named left, top, right and bottom, whereas DrawLine
		/// takes two PointF values.
		/// </summary>
		void DrawLineCoords(float left, float top, float right, float bottom);

		void DrawLineCoordsStyled(float left, float top, float right, float bottom,
			IPdfWriterOptions type);

		void DrawLineCoordsFull(float left, float top, float right, float bottom,
			IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		void DrawLine(System.Drawing.PointF topLeft, System.Drawing.PointF bottomRight);

		void DrawLineStyled(System.Drawing.PointF topLeft, System.Drawing.PointF bottomRight,
			IPdfWriterOptions type);

		/// <summary>
		/// Uses the same four-float corner layout as DrawLineCoords, with right and bottom rather
		/// than a width and height.
		/// </summary>
		void DrawRectangleCoords(float left, float top, float right, float bottom);

		void DrawRectangleCoordsStyled(float left, float top, float right, float bottom,
			IPdfWriterOptions type);

		void DrawRectangleCoordsFull(float left, float top, float right, float bottom,
			IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		/// <summary>
		/// The sized form: a top-left PointF plus a SizeF.
		/// </summary>
		void DrawSizedRect(System.Drawing.PointF topLeft, System.Drawing.SizeF dim);

		void DrawSizedRectStyled(System.Drawing.PointF topLeft, System.Drawing.SizeF dim, IPdfWriterOptions type);

		void DrawSizedRectFull(System.Drawing.PointF topLeft, System.Drawing.SizeF dim, IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		/// <summary>
		/// The RectangleF form, which has no ap overload in this interface.
		/// </summary>
		void DrawRectangleBox(System.Drawing.RectangleF rect);

		void DrawRectangleBoxStyled(System.Drawing.RectangleF rect, IPdfWriterOptions type);

		/// <summary>
		/// Discs take a single radius, while the ellipse and circle families take separate
		/// horizontal and vertical radii plus a rotation angle.
		/// </summary>
		void DrawDiscCoords(float left, float top, float radius);

		void DrawDiscCoordsStyled(float left, float top, float radius, IPdfWriterOptions type);

		void DrawDiscCoordsFull(float left, float top, float radius, IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		void DrawDot(System.Drawing.PointF center, float radius);

		void DrawDotStyled(System.Drawing.PointF center, float radius,
			IPdfWriterOptions type);

		void DrawEllipseAt(float left, float top, float hRadius, float vRadius,
			float rotationAngle);

		void DrawEllipseStyled(float left, float top, float hRadius, float vRadius,
			float rotationAngle, IPdfWriterOptions type);

		void DrawEllipseFull(float left, float top, float hRadius, float vRadius,
			float rotationAngle, IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		/// <summary>
		/// Despite the single-center form, this takes two radii and a rotation, like DrawEllipseAt,
		/// with the center as a PointF.
		/// </summary>
		void DrawCircleAt(System.Drawing.PointF center, float hRadius, float vRadius,
			float rotationAngle);

		void DrawCircleStyled(System.Drawing.PointF center, float hRadius, float vRadius,
			float rotationAngle, IPdfWriterOptions type);

		/// <summary>
		/// Overloaded by the three-argument CreateText further down, which adds a url string.
		/// </summary>
		IImageItem CreateText(System.Drawing.PointF topLeft, string s);

		IImageItem DrawText(System.Drawing.PointF topLeft, string s, System.Drawing.SizeF dim);

		/// <summary>
		/// Shares its name with the void DrawTextInBounds inherited from IGraphicsContext2; this
		/// one takes a SizeF and returns an IImageItem, so the argument types pick the member.
		/// </summary>
		IImageItem DrawTextInBounds(System.Drawing.PointF topLeft, string s, System.Drawing.SizeF dim,
			System.Drawing.RectangleF rect);

		IImageItem DrawTextWithStyle(System.Drawing.PointF topLeft, string s, System.Drawing.SizeF dim,
			IPdfWriterOptions type);

		IImageItem DrawTextCore(System.Drawing.PointF topLeft, string s, System.Drawing.SizeF dim,
			IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		IImageItem DrawTextAtPoint(System.Drawing.PointF topLeft, string s, IPdfWriterOptions type);

		IImageItem DrawTextWithinBounds(System.Drawing.PointF topLeft, string s, IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		/// <summary>
		/// The System.Drawing.Image family: each variant returns an IImageItem and optionally adds
		/// a size, options, ap or combinations of them.
		/// </summary>
		IImageItem DrawImage(System.Drawing.PointF topLeft, System.Drawing.Image image);

		IImageItem DrawImageSized(System.Drawing.PointF topLeft, System.Drawing.Image image, System.Drawing.SizeF dim);

		IImageItem DrawImageAtPoint(System.Drawing.PointF topLeft, System.Drawing.Image image,
			IPdfWriterOptions type);

		IImageItem PlaceImage(System.Drawing.PointF topLeft, System.Drawing.Image image,
			IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		IImageItem DrawImageInBounds(System.Drawing.PointF topLeft, System.Drawing.Image image, System.Drawing.SizeF dim,
			System.Drawing.RectangleF ap);

		IImageItem DrawImageWithStyle(System.Drawing.PointF topLeft, System.Drawing.Image image, System.Drawing.SizeF dim,
			IPdfWriterOptions type);

		IImageItem DrawImageCore(System.Drawing.PointF topLeft, System.Drawing.Image image, System.Drawing.SizeF dim,
			IPdfWriterOptions type, System.Drawing.RectangleF ap);

		/// <summary>
		/// The IImageItem family, which accepts the results of earlier image calls or of WrapImage.
		/// </summary>
		IImageItem DrawPdfImage(System.Drawing.PointF topLeft, IImageItem image);

		IImageItem DrawPdfImageSized(System.Drawing.PointF topLeft, IImageItem image, System.Drawing.SizeF dim);

		IImageItem PlaceElementInArea(System.Drawing.PointF topLeft, IImageItem image, IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		IImageItem DrawPdfImageInBounds(System.Drawing.PointF topLeft, IImageItem image, System.Drawing.SizeF dim,
			System.Drawing.RectangleF rect);

		IImageItem DrawPdfImageWithStyle(System.Drawing.PointF topLeft, IImageItem image, System.Drawing.SizeF dim,
			IPdfWriterOptions type);

		IImageItem PlaceElement(System.Drawing.PointF topLeft, IImageItem image, IPdfWriterOptions type);

		/// <summary>
		/// Adds a float pair named maskColorMin and maskColorMax before options and ap; LayoutLine
		/// has the same shape but takes an IImageItem.
		/// </summary>
		IImageItem DrawImageScaled(System.Drawing.PointF topLeft, System.Drawing.Image image, System.Drawing.SizeF dim,
			float maskColorMin, float maskColorMax, IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		IImageItem LayoutLine(System.Drawing.PointF topLeft, IImageItem image, System.Drawing.SizeF dim,
			float maskColorMin, float maskColorMax, IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		/// <summary>
		/// Takes parallel arrays of frames and frame offsets plus a speed. Implementations must
		/// assign frameCount, displayedArea and frameAreas on every normal return, and callers must
		/// declare all three out variables.
		/// </summary>
		IImageItem PlaceImages(System.Drawing.PointF topLeft, System.Drawing.Image[] frames, System.Drawing.Size[] frameOffsets,
			float maskColorMin, float maskColorMax, float speed,
			IPdfWriterOptions type, System.Drawing.RectangleF ap, out int frameCount,
			out System.Drawing.RectangleF displayedArea, out System.Drawing.RectangleF[] frameAreas);


		/// <summary>
		/// Draws an IBoundedElement at a point, with variants adding options, ap or a SizeF.
		/// </summary>
		void Draw(System.Drawing.PointF topLeft, IBoundedElement fill);

		void DrawInContext(System.Drawing.PointF topLeft, IBoundedElement fill,
			IPdfWriterOptions type);

		void DrawInRect(System.Drawing.PointF topLeft, IBoundedElement fill,
			IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		void DrawAtSize(System.Drawing.PointF topLeft, System.Drawing.SizeF dim, IBoundedElement fill);

		void DrawAtSizeInContext(System.Drawing.PointF topLeft, System.Drawing.SizeF dim, IBoundedElement fill,
			IPdfWriterOptions type);

		/// <summary>
		/// The position parameter here is spelled topLef, so a call using named arguments must use
		/// that spelling.
		/// </summary>
		IImageItem CreateText(System.Drawing.PointF topLef, string s, string url);

		IImageItem CreateTextInContext(
			System.Drawing.PointF topLeft, string s, string url,
			IPdfWriterOptions type);

		IImageItem CreateTextSized(
			System.Drawing.PointF topLeft, System.Drawing.SizeF dim, string s, string url);

		IImageItem CreateTextFull(System.Drawing.PointF topLeft, System.Drawing.SizeF dim,
			string s,
			string url, IPdfWriterOptions type);

		/// <summary>
		/// Takes two images, image and td; the sized, options and ap variants follow, along with
		/// IImageItem counterparts.
		/// </summary>
		IImageItem CreateImage(
			System.Drawing.PointF topLeft, System.Drawing.Image image, System.Drawing.Image td);

		IImageItem CreateImageInContext(System.Drawing.PointF topLeft, System.Drawing.Image image,
			System.Drawing.Image td, IPdfWriterOptions type);

		IImageItem LayoutImageClipped(System.Drawing.PointF topLeft, System.Drawing.SizeF dim, System.Drawing.Image image,
			System.Drawing.Image td, IPdfWriterOptions type, System.Drawing.RectangleF ap);

		IImageItem CreateImageSized(
			System.Drawing.PointF topLeft, System.Drawing.SizeF dim, System.Drawing.Image image, System.Drawing.Image td);

		IImageItem CreateFromPlacements(
			System.Drawing.PointF topLeft, IImageItem image, IImageItem td);

		IImageItem LayoutItem(
			System.Drawing.PointF topLeft, System.Drawing.SizeF dim, IImageItem image, IImageItem td);

		IImageItem LayoutImage(
			System.Drawing.PointF topLeft, System.Drawing.SizeF dim, System.Drawing.Image image, System.Drawing.Image td,
			IPdfWriterOptions type);

		IImageItem LayoutItemWithOptions(
			System.Drawing.PointF topLeft, System.Drawing.SizeF dim, IImageItem image, IImageItem td,
			IPdfWriterOptions type);

		/// <summary>
		/// These two variants end with a showAlways flag after options and ap; one takes
		/// System.Drawing.Image and the other IImageItem.
		/// </summary>
		IImageItem RenderImageShape(
			System.Drawing.PointF topLeft, System.Drawing.SizeF dim, System.Drawing.Image image, System.Drawing.Image td,
			IPdfWriterOptions type, System.Drawing.RectangleF ap, bool showAlways);

		IImageItem RenderOutlinedShape(
			System.Drawing.PointF topLeft, System.Drawing.SizeF dim, IImageItem image, IImageItem td,
			IPdfWriterOptions type, System.Drawing.RectangleF ap, bool showAlways);


		/// <summary>
		/// Measures from a string, while MeasureImage measures from an Image; both take a
		/// TextAlignment and return a SizeF.
		/// </summary>
		System.Drawing.SizeF MeasureImageFile(string s, TextAlignment frame);

		System.Drawing.SizeF MeasureImage(System.Drawing.Image image, TextAlignment frame);

		/// <summary>
		/// Takes four points as eight floats; DrawQuad takes the same four points as PointF values
		/// named p1, p2, cp1 and cp2.
		/// </summary>
		void DrawQuadCoords(
			float x0, float y0, float x1, float y1, float x2, float y2,
			float x3, float y3);

		void DrawQuad(
			System.Drawing.PointF p1, System.Drawing.PointF p2, System.Drawing.PointF cp1, System.Drawing.PointF cp2);

		void DrawQuadWithStyle(
			System.Drawing.PointF p1, System.Drawing.PointF p2, System.Drawing.PointF cp1, System.Drawing.PointF cp2,
			IPdfWriterOptions type);

		void DrawQuadCoordsStyled(float x0, float y0, float x1, float y1,
			float x2, float y2, float x3, float y3, IPdfWriterOptions type);

		void DrawQuadCoordsClipped(float x0, float y0, float x1, float y1,
			float x2, float y2, float x3, float y3, IPdfWriterOptions type,
			System.Drawing.RectangleF ap);

		/// <summary>
		/// Takes six floats; DrawBounds and WriteBoxWithSink add options.
		/// </summary>
		void WriteBox(float x0, float y0, float x1, float y1,
			float x2, float y2);

		void DrawBounds(float x0, float y0, float x1, float y1,
			float x2, float y2, IPdfWriterOptions type);

		void WriteRect(System.Drawing.RectangleF rect, float left, float top);

		void WriteRectWithSink(System.Drawing.RectangleF rect, float left, float top,
			IPdfWriterOptions type);

		void WriteBoxWithSink(float x0, float y0, float x1, float y1,
			float x2, float y2, IPdfWriterOptions type);

		/// <summary>
		/// Same parameters as WriteBox; a separate name is required because C# cannot overload on
		/// identical parameter lists.
		/// </summary>
		void WriteBoxDefault(float x0, float y0, float x1, float y1,
			float x2, float y2);

		void WriteRectDefault(System.Drawing.RectangleF rect, float left, float top);

		/// <summary>
		/// Same parameters as WriteRectWithSink, which is why it needs its own name.
		/// </summary>
		void WriteRectSink(System.Drawing.RectangleF rect, float left, float top,
			IPdfWriterOptions type);


		/// <summary>
		/// Returns the IPdfWriterOptions type that the type and shapeType arguments throughout this
		/// interface expect.
		/// </summary>
		IPdfWriterOptions CreateLayoutContext();

		/// <summary>
		/// The run factories take an int color and, in the last form, an IStyle rather than an
		/// ActionSet.
		/// </summary>
		IImageSettings CreateRun();
		IImageSettings CreateIndexedRun(int color);
		IImageSettings CreateStyledRun(int color, IStyle font);

		/// <summary>
		/// Converts a System.Drawing.Image into the IImageItem accepted by the DrawPdfImage family.
		/// </summary>
		IImageItem WrapImage(System.Drawing.Image sourceImage);
		/// <summary>
		/// Both LayoutText forms return a ScoredItem and take float left and top positions.
		/// </summary>
		ScoredItem LayoutText(float left, float top, string s, ActionSet font,
			IPdfWriterOptions type);
		ScoredItem LayoutTextSimple(float left, float top, string s, ActionSet font);

		/// <summary>
		/// Line counting takes a width, while CountPages takes a float named left; each has a
		/// Simple form without options.
		/// </summary>
		int CountTextLines(float width, string s, ActionSet font, IPdfWriterOptions type);
		int CountTextLinesSimple(float width, string s, ActionSet font);
		int CountPages(float left, ActionSet font, IPdfWriterOptions type);
		int CountPagesSimple(float left, ActionSet font);
		float ComputeAvailableWidth(float left);
		float ComputeAvailableWidthInContext(float left,
			IPdfWriterOptions type);

		/// <summary>
		/// All three measurements return a SizeF; MeasureTextBlock adds a float dimension ahead of
		/// the options.
		/// </summary>
		System.Drawing.SizeF MeasureText(string s, ActionSet font);
		System.Drawing.SizeF MeasureWrappedText(string s, ActionSet font, IPdfWriterOptions type);
		System.Drawing.SizeF MeasureTextBlock(string s, ActionSet font,
			float dimension, IPdfWriterOptions type);

		/// <summary>
		/// Takes a float and two BlendMode values named fromUnit and toUnit; because those names
		/// share values, Pixel and Center pass the same argument.
		/// </summary>
		float ComputeSpacing(float left, BlendMode fromUnit, BlendMode toUnit);
	}
}
