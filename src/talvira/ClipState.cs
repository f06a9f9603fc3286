/*
 * Wraps a System.Drawing Graphics canvas and sends each drawing call on to PDF output targets held
 * by the class. A draw method first checks its pen and points, then asks PdfGraphicsConverter
 * whether the pen is transparent and converts it to options. It then calls Render and sends the
 * same geometry either to the ContentStreamWriter renderer or, in center-window mode, to each
 * Slot's shape, and after that to each Cell and Tile shape. The curve helpers build a GraphicsPath
 * and pass it through DrawPath. Transform and page-scale changes go to the canvas and then call
 * ResetFlags.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using EvoPdf;

namespace talvira
{
	internal partial class ClipState : IGraphicsContext
	{
		private bool isDirty;
		/// <summary>
		/// Set only from the constructor's options. When either flag is true, the constructor
		/// accepts a null render source.
		/// </summary>
		private bool fitWindow;
		private bool centerWindow;
		private bool isClipped;
		private System.Drawing.Drawing2D.GraphicsPath clipPath;
		private System.Drawing.Region boundsRegion;
		/// <summary>
		/// Used in place of the renderer when centerWindow is set. If this is null or empty in that
		/// mode, the renderer branch draws nothing. fillParts and capSegments receive geometry in
		/// both modes whenever they are non-null.
		/// </summary>
		private Slot[] glyphRuns;
		private Cell[] fillParts;
		private Tile[] capSegments;
		private System.Drawing.Image backImage;
		private Document2 document;
		private IPdfGraphics renderSource;
		private IPdfWriterOptions geometry;
		private System.Drawing.Graphics canvas;
		private System.Drawing.Region clipRegion;
		private Vector4 savedState;

		public Document2 Document()
		{
			return this.document;
		}

		/// <summary>
		/// Yields null when the render source is not a ContentStreamWriter, because the cast uses
		/// as.
		/// </summary>
		public ContentStreamWriter Renderer()
		{
			return this.renderSource as ContentStreamWriter;
		}

		public System.Drawing.Graphics Canvas()
		{
			return this.canvas;
		}

		public void SetBorders(Slot[] value)
		{
			this.glyphRuns = value;
		}

		public void SetFills(Cell[] value)
		{
			this.fillParts = value;
		}

		public void SetPaths(Tile[] value)
		{
			this.capSegments = value;
		}

		/// <summary>
		/// Always returns an empty rectangle, which every draw call below passes along as its clip
		/// bounds.
		/// </summary>
		private System.Drawing.RectangleF GetClipBounds()
		{
			return RectangleF.Empty;
		}

		public System.Drawing.Drawing2D.Matrix Transform()
		{
			return this.Canvas().Transform;
		}

		public void Transform(System.Drawing.Drawing2D.Matrix value)
		{
			this.Canvas().Transform = value;
			this.ResetFlags();
		}

		public float PageScale()
		{
			return this.Canvas().PageScale;
		}

		/// <summary>
		/// When the scale is not 1, a pure scale matrix is installed for the ResetFlags call. For
		/// example, a scale of 2 becomes Scale(2,2). The finally block then restores the previous
		/// transform, even if ResetFlags throws.
		/// </summary>
		public void PageScale(float value)
		{
			this.Canvas().PageScale = value;
			if (this.Canvas().PageScale != 1f)
			{
				Matrix matrix = this.Transform();
				try
				{
					Matrix matrix1 = new Matrix();
					matrix1.Scale(this.Canvas().PageScale, this.Canvas().PageScale);
					this.Canvas().Transform = matrix1;
					this.ResetFlags();
				}
				finally
				{
					this.Canvas().Transform = matrix;
				}
			}
		}

		public System.Drawing.GraphicsUnit PageUnit()
		{
			return this.Canvas().PageUnit;
		}

		public void PageUnit(System.Drawing.GraphicsUnit value)
		{
			this.Canvas().PageUnit = value;
		}

		public ClipState(Document2 GraphicsInfo, IPdfGraphics Font)
		  : this(GraphicsInfo, Font, (IPdfWriterOptions) null)
		{
		}

		private bool isDirty2 = true;

		/// <summary>
		/// The options are read before the null checks because the flags they set decide whether
		/// Font may be null. GraphicsInfo must be non-null in every case.
		/// </summary>
		public ClipState(Document2 GraphicsInfo, IPdfGraphics Font, IPdfWriterOptions GraphicsSettings)
		{
			if (GraphicsSettings != null && GraphicsSettings.Actions() != null)
			{
				this.fitWindow = GraphicsSettings.Actions().TextOnly;
				this.centerWindow = GraphicsSettings.Actions().CenterWindow;
			}
			if (GraphicsInfo == null)
				throw new Exception(ViewerPreferences.DecryptString("\xE338\xE328\xE318\xE324\xE336\xE32B\xE324\xE32B\xE37A\xE33A\xE328\xE33C\xE324\xE32F\xE33E\xE335\xE335\xE378\xE326\xE358\xE335\xE32A", 6));
			if (!this.fitWindow && !this.centerWindow && Font == null)
				throw new Exception(ViewerPreferences.DecryptString("\xE32E\xE359\xE333\xE32E\xE37A\xE330\xE358\xE321\xE32F\xE324\xE330\xE321\xE332\xE322\xE32E\xE378\xE326\xE358\xE335\xE32A", 6));
			this.document = GraphicsInfo;
			this.renderSource = Font;
			this.geometry = GraphicsSettings;
		}

		/// <summary>
		/// Unlike BeginContainerRect, this also marks the state dirty after clearing items.
		/// </summary>
		public System.Drawing.Drawing2D.GraphicsContainer BeginContainer2()
		{
			this.ResetItems();
			this.isDirty = true;
			return this.Canvas().BeginContainer();
		}

		public System.Drawing.Drawing2D.GraphicsContainer BeginContainerRect(RectangleF dstrect, RectangleF srcrect, GraphicsUnit unit)
		{
			this.ResetItems();
			return this.Canvas().BeginContainer(dstrect, srcrect, unit);
		}

		/// <summary>
		/// Applies the stored clipRegion before clearing the canvas. It then fills the canvas clip
		/// bounds with the same colour through FillRectangles, so the clear also runs through this
		/// class's own fill path.
		/// </summary>
		public void Clear2(Color Color)
		{
			this.Canvas().Clip = this.clipRegion;
			this.Canvas().Clear(Color);
			using (Brush brush = new SolidBrush(Color))
			{
				RectangleF[] dstrects = new RectangleF[1]
				{
					this.Canvas().ClipBounds
				};
				this.FillRectangles(brush, dstrects);
			}
		}

		public void DrawArc(Pen Pen, RectangleF R, float OffsetX, float OffsetY)
		{
			if (Pen == null)
				throw new Exception(ViewerPreferences.DecryptString("", 13));
			// The offsets are negated before use. For example, an OffsetX of 5 is passed on as -5.
			OffsetX *= -1f;
			OffsetY *= -1f;
			if (PdfGraphicsConverter.IsPenTransparent(this, Pen))
				return;
			IPdfWriterOptions options = PdfGraphicsConverter.ConvertPen(this, Pen);
			// Options whose Container exists but holds zero items lead to no drawing at all.
			if (options != null && options.Container() != null && options.Container().Count() == 0)
				return;
			// Render runs once, before any target receives geometry.
			this.Render();
			if (!this.centerWindow)
			{
				this.Renderer().LayoutLines(R, OffsetX, OffsetY, options, this.GetClipBounds());
			}
			else if (this.glyphRuns != null && this.glyphRuns.Length != 0)
			{
				Slot[] slotArray = this.glyphRuns;
				for (int index = 0; index < slotArray.Length; ++index)
					slotArray[index].Shape().LayoutLines(R, OffsetX, OffsetY, options, this.GetClipBounds());
			}
			if (this.fillParts != null)
			{
				Cell[] cellArray = this.fillParts;
				for (int index = 0; index < cellArray.Length; ++index)
					cellArray[index].Shape().LayoutLines(R, OffsetX, OffsetY, options, this.GetClipBounds());
			}
			if (this.capSegments != null)
			{
				Tile[] tileArray = this.capSegments;
				for (int index = 0; index < tileArray.Length; ++index)
					tileArray[index].Shape().LayoutLines(R, OffsetX, OffsetY, options, this.GetClipBounds());
			}
		}

		public void DrawBeziers(Pen Pen, PointF[] Points)
		{
			if (Pen == null)
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			if (Points == null)
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			// One cubic segment needs a start point, two control points and an end point, so fewer
			// than four points is rejected.
			if (Points.Length < 4)
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			if (PdfGraphicsConverter.IsPenTransparent(this, Pen))
				return;
			IPdfWriterOptions options = PdfGraphicsConverter.ConvertPen(this, Pen);
			if (options != null && options.Container() != null && options.Container().Count() == 0)
				return;
			// After the first point, each segment uses three more points and starts where the
			// previous one ended. Seven points give segments 0-3 and 3-6. Five points give one
			// segment, and the last point is ignored.
			int segmentLength = 3;
			int pointIndex = 0;
			PointF start = Points[pointIndex];
			++pointIndex;
			this.Render();
			while (pointIndex + segmentLength <= Points.Length)
			{
				PointF control1 = Points[pointIndex];
				++pointIndex;
				PointF control2 = Points[pointIndex];
				++pointIndex;
				PointF end = Points[pointIndex];
				++pointIndex;
				if (!this.centerWindow)
				{
					this.Renderer().DrawPathCore(start, control1, control2, end, options, this.GetClipBounds());
				}
				else if (this.glyphRuns != null && this.glyphRuns.Length != 0)
				{
					Slot[] slotArray = this.glyphRuns;
					for (int index = 0; index < slotArray.Length; ++index)
						slotArray[index].Shape().DrawPathCore(start, control1, control2, end, options, this.GetClipBounds());
				}
				if (this.fillParts != null)
				{
					Cell[] cellArray = this.fillParts;
					for (int index = 0; index < cellArray.Length; ++index)
						cellArray[index].Shape().DrawPathCore(start, control1, control2, end, options, this.GetClipBounds());
				}
				if (this.capSegments != null)
				{
					Tile[] tileArray = this.capSegments;
					for (int index = 0; index < tileArray.Length; ++index)
						tileArray[index].Shape().DrawPathCore(start, control1, control2, end, options, this.GetClipBounds());
				}
				// The end point becomes the next segment's start, so consecutive segments join up.
				start = end;
			}
		}

		public void DrawClosedCurve(Pen Pen, PointF[] Points, float Tension, FillMode FillMode)
		{
			// The closed cardinal curve uses the caller's tension and fill mode. The path is
			// disposed once DrawPath returns.
			using (GraphicsPath path = new GraphicsPath(FillMode))
			{
				path.AddClosedCurve(Points, Tension);
				this.DrawPath(Pen, path);
			}
		}

		public void DrawCurveSegment(Pen Pen, PointF[] Points, int Offset, int NumberOfSegments, float Tension)
		{
			using (GraphicsPath path = new GraphicsPath())
			{
				// Only NumberOfSegments segments are added, starting at Points[Offset]. The other
				// points serve only to shape the curve's tangents.
				path.AddCurve(Points, Offset, NumberOfSegments, Tension);
				this.DrawPath(Pen, path);
			}
		}
	}
}
