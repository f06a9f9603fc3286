/*
 * Emits PDF path operators for clip rectangles, general paths and box borders. DrawBorders picks
 * one of two routes. If all four widths and colors match, it draws a single rectangle inset by
 * half the width. Otherwise it draws up to four filled quadrilaterals, each going through
 * AppendBezier into AppendPathSegments. AppendPathSegments writes clip, layout and color state
 * before the path's points, then finishes the path and flushes. Both path writers round each point
 * before transforming it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;

namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		/// <summary>
		/// Produces "x y w h re W n " with a trailing space so the next command can be appended
		/// directly: re adds the rectangle, W makes it the clipping path and n ends the path
		/// without painting it.
		/// </summary>
		protected internal ElementWrapper CreateRectangleCommand(float x, float y, float width, float height)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(ConversionHelper.FormatNumber(x));
			stringBuilder.Append(" ");
			stringBuilder.Append(ConversionHelper.FormatNumber(y));
			stringBuilder.Append(" ");
			stringBuilder.Append(ConversionHelper.FormatNumber(width));
			stringBuilder.Append(" ");
			stringBuilder.Append(ConversionHelper.FormatNumber(height));
			stringBuilder.Append(" ");
			stringBuilder.Append("re");
			stringBuilder.Append(" ");
			stringBuilder.Append("W");
			stringBuilder.Append(" ");
			stringBuilder.Append("n");
			stringBuilder.Append(" ");
			return new ElementWrapper(stringBuilder.ToString(), null, null);
		}

		/// <summary>
		/// Reads points and types in parallel by index, so types must be at least as long as
		/// points. Start moves relatively, Line writes a point and Bezier collects into arrayList
		/// through AddPathPoint.
		/// </summary>
		private void AppendPath(PointF[] points, PathPointType[] types)
		{
			if (points == null)
			{
				throw new Exception("Corrupted Path object included in fpspPagePropertiesLayer object");
			}
			if (types == null)
			{
				throw new Exception("Corrupted Path object included in fpspPagePropertiesLayer object");
			}
			PathPointType pathPointType = PathPointType.Start;
			ArrayList arrayList = new ArrayList();
			int num = 0;
			int num2 = points.Length;
			while (num < num2)
			{
				PointF pointF = points[num];
				pointF = this.RoundPoint(pointF);
				pointF = this.TransformPointF(pointF);
				pathPointType = types[num];
				if (pathPointType == PathPointType.Start)
				{
					this.WritePointRelative(pointF);
				}
				else if ((pathPointType & PathPointType.CloseSubpath) != 0)
				{
					// Strips the close flag to find the segment kind. For example,
					// Line|CloseSubpath (0x81) becomes Line (0x01). A type carrying other flag
					// bits, such as PathMarker, matches none of the branches and its point is
					// skipped.
					PathPointType baseType = pathPointType & ~PathPointType.CloseSubpath;
					if (baseType == PathPointType.Line)
					{
						this.WritePoint(pointF);
					}
					else if (baseType == PathPointType.Bezier)
					{
						this.AddPathPoint(pointF, arrayList);
					}
					// Empties the curve buffer at each subpath end so points from a finished
					// figure are not carried into the next one.
					arrayList.Clear();
					this.WriteSeparator2();
				}
				else if (pathPointType == PathPointType.Line)
				{
					this.WritePoint(pointF);
				}
				else if (pathPointType == PathPointType.Bezier)
				{
					this.AddPathPoint(pointF, arrayList);
				}
				num++;
			}
		}

		internal void DrawBorders(RectangleF rect, IPdfWriterOptions options)
		{
			Vector4 widths = options.StartPoint();
			ColorBox colors = options.Stream();
			bool flag = widths.IsUniform && colors.ColorsMatch();
			if (flag)
			{
				float width = widths.UniformValue;
				// A stroke is centred on its path, so insetting by half the width keeps the outer
				// edge on the original bounds. For example, width 4 on (0,0,100,50) gives
				// (2,2,96,46).
				rect.X += width / 2f;
				rect.Y += width / 2f;
				rect.Width -= width;
				rect.Height -= width;
				options.Spacing();
				IPdfWriterOptions borderOptions = this.CreateLayoutContext();
				borderOptions.Theme(options.Theme());
				borderOptions.Spacing(width);
				borderOptions.Foreground(ColorValue.FromColor(colors.FirstColor()));
				borderOptions.Background(ColorValue.DefaultValue);
				this.DrawRectangleBoxStyled(rect, borderOptions);
				return;
			}
			// Takes eight outline points from the rectangle and the widths in X, W, Y, Z order.
			// Each side is filled as a quadrilateral built from four of those points. Sides with
			// zero or negative width are skipped.
			PointF[] array = ConversionHelper.GetOutlinePoints(rect, widths.X, widths.W, widths.Y, widths.Z);
			IPdfWriterOptions sideOptions = this.CreateLayoutContext();
			// Fill-only state: the side color goes to Background, Foreground is reset and Spacing
			// is 0.
			sideOptions.Foreground(ColorValue.DefaultValue);
			sideOptions.Spacing(0f);
			if (widths.X > 0f)
			{
				// Side to color mapping: X uses the first color, W the fourth, Y the second and Z
				// the third.
				sideOptions.Background(ColorValue.FromColor(colors.FirstColor()));
				this.AppendBezier(sideOptions, array[3], array[0], array[4], array[7]);
			}
			if (widths.W > 0f)
			{
				sideOptions.Background(ColorValue.FromColor(colors.FourthColor()));
				this.AppendBezier(sideOptions, array[0], array[1], array[5], array[4]);
			}
			if (widths.Y > 0f)
			{
				sideOptions.Background(ColorValue.FromColor(colors.SecondColor()));
				this.AppendBezier(sideOptions, array[1], array[2], array[6], array[5]);
			}
			if (widths.Z > 0f)
			{
				sideOptions.Background(ColorValue.FromColor(colors.ThirdColor()));
				this.AppendBezier(sideOptions, array[2], array[6], array[7], array[3]);
			}
		}

		/// <summary>
		/// Passes the four points as one polygon with an empty clip rectangle. Points are written
		/// in the order given.
		/// </summary>
		public void AppendBezier(IPdfWriterOptions options, PointF point1, PointF point2, PointF point3, PointF point4)
		{
			if (options == null)
			{
				throw new Exception("Graphics state must not be null");
			}
			this.AppendPathSegments(new PointF[]
			{
				point1,
				point2,
				point3,
				point4
			}, options, RectangleF.Empty);
		}

		private void AppendPathSegments(PointF[] points, IPdfWriterOptions options, RectangleF clip)
		{
			if (points == null)
			{
				throw new Exception("Corrupted path specified in fpspPagePropertiesLayer object");
			}
			// When RenderPolygon handles the shape, nothing else is written for it.
			if (this.RenderPolygon(points, options, clip))
			{
				return;
			}
			// State must precede the path: clip, layout, fill color from Background, then stroke
			// color from Foreground.
			this.WriteRectangle(options, clip);
			this.WriteLayout(options, clip);
			this.WriteBody(options, options.Background());
			this.WriteContent(options, options.Foreground());
			// The first point is written as a relative move, so an empty array throws here. Every
			// later point is written with WritePoint.
			PointF pointF = points[0];
			pointF.X = this.RoundValue(pointF.X);
			pointF.Y = this.RoundValue(pointF.Y);
			pointF = this.TransformPointF(pointF);
			this.WritePointRelative(pointF);
			for (int i = 1; i < points.Length; i++)
			{
				PointF pointF2 = points[i];
				pointF2.X = this.RoundValue(pointF2.X);
				pointF2.Y = this.RoundValue(pointF2.Y);
				pointF2 = this.TransformPointF(pointF2);
				this.WritePoint(pointF2);
			}
			this.WriteSeparator2();
			this.WriteImageBlock(options);
			this.ProcessSegment(options);
			this.Flush();
		}

		private double MeasureGap(float width, ActionSet actions, IPdfWriterOptions options)
		{
			Vector4 sibling = GetNodeSibling(options);
			Vector4 owner = GetNodeOwner(options);
			width = this.RoundValue(width);
			// Example: width 100, sibling Z=2 and W=3, owner W=1 and Z=4 gives 90, assuming
			// RoundValue leaves whole numbers unchanged.
			return width - (this.RoundValue(sibling.Z) + this.RoundValue(sibling.W) + this.RoundValue(owner.W) + this.RoundValue(owner.Z));
		}

		/// <summary>
		/// Builds a closed polygon by repeating the first point at the end. Type 0 marks the start
		/// and type 1 marks each line. Three points become four points with types [0,1,1,1], and
		/// the result is the figure's bounding box.
		/// </summary>
		private RectangleF GetPathBounds(PointF[] points)
		{
			byte[] pointTypes = new byte[points.Length + 1];
			pointTypes[0] = 0;
			int i = 1;
			int count = pointTypes.Length;
			while (i < count)
			{
				pointTypes[i] = 1;
				i++;
			}
			PointF[] closedPoints = new PointF[points.Length + 1];
			points.CopyTo(closedPoints, 0);
			closedPoints[closedPoints.Length - 1] = closedPoints[0];
			GraphicsPath graphicsPath = new GraphicsPath(closedPoints, pointTypes);
			graphicsPath.CloseFigure();
			return graphicsPath.GetBounds();
		}

		internal void RaiseRender(ParameterBag parameters)
		{
			// Raises the event only when a handler is attached, passing this writer as the sender.
			if (this.activeSession != null)
			{
				this.activeSession(this, parameters);
			}
		}

		static ContentStreamWriter()
		{
			// The three-argument FromArgb yields opaque black.
			ContentStreamWriter.brushFactory = ColorValue.FromColor(Color.FromArgb(0, 0, 0));
		}

		/// <summary>
		/// Holds a node's origin, size, element and bounding rectangle together.
		/// </summary>
		internal class NodeLocation
		{
			public PointF Origin;

			public SizeF Size;

			public BoxElement Metadata;

			public RectangleF Bounds;
		}

		/// <summary>
		/// Same shape as NodeLocation, with different field names.
		/// </summary>
		internal class ChildLocation
		{
			public PointF Location;

			public SizeF Dimensions;

			public BoxElement Info;

			public RectangleF Frame;
		}

		/// <summary>
		/// Each Get/Set pair wraps a public field, so the accessor and direct field access are
		/// interchangeable. Index, Scale and Offset come from the constructor.
		/// </summary>
		private class FlowState
		{
			public FlowState(int index, double scale, double offset)
			{
				this.Index = index;
				this.Scale = scale;
				this.Offset = offset;
			}

			public bool GetClipping()
			{
				return this.IsClipped;
			}

			public void SetClipping(bool value)
			{
				this.IsClipped = value;
			}

			public bool GetFilling()
			{
				return this.IsFilled;
			}

			public void SetFilling(bool value)
			{
				this.IsFilled = value;
			}

			public double GetLineWidth()
			{
				return this.LineWidth;
			}

			public void SetLineWidth(double value)
			{
				this.LineWidth = value;
			}

			public double GetRotation()
			{
				return this.Rotation;
			}

			public void SetRotation(double value)
			{
				this.Rotation = value;
			}

			public int GetDepth()
			{
				return this.Depth;
			}

			public void SetDepth(int value)
			{
				this.Depth = value;
			}

			/// <summary>
			/// Each instance gets its own placement lists and resource table, so states never share
			/// these collections.
			/// </summary>
			public PlacementList Matrix = new PlacementList();

			public LinkedPlacementList Stroke = new LinkedPlacementList();

			public LinkedPlacementList Fill = new LinkedPlacementList();

			public int Index;

			public double Scale;

			public double Offset;

			public bool IsClipped;

			public bool IsFilled;

			public double LineWidth;

			public double Rotation;

			/// <summary>
			/// Starts at -1 until SetDepth assigns a value.
			/// </summary>
			public int Depth = -1;

			public Hashtable Resources = new Hashtable();
		}
	}
}
