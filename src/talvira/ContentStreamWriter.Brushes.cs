/*
 * Turns brushes into PDF content-stream fill operators. A gradient fill becomes a shading object
 * built from its two colours and an axis, wrapped in a pattern resource and selected with "cs" and
 * "scn". A page-box brush is laid out into its own annotation holder, which is then referenced by
 * name. A solid background is drawn as a rectangle, with the foreground colour swapped for the
 * background while it is written. Metafiles are handed to a MetafileDrawer, and small helpers test
 * the options' ColorMode.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using EvoPdf;

namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		/// <summary>
		/// Throws on a null metafile; the using block disposes the drawer even if TryRender throws.
		/// </summary>
		private void DrawMetafile(Metafile A_0, IPdfWriterOptions A_1)
		{
			if (A_0 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 4));
			}
			using (MetafileDrawer drawer = new MetafileDrawer(new ClipState(document, null, A_1), A_0, A_1))
			{
				drawer.TryRender();
			}
		}

		/// <summary>
		/// Builds and renders the drawer exactly as DrawMetafile does.
		/// </summary>
		private void DrawMetafileFallback(Metafile A_0, IPdfWriterOptions A_1)
		{
			if (A_0 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			using (MetafileDrawer drawer = new MetafileDrawer(new ClipState(document, null, A_1), A_0, A_1))
			{
				drawer.TryRender();
			}
		}

		private IPlaceableElement ResolvePage()
		{
			return this.ResolvePageContent(context);
		}

		private IPlaceableElement ResolvePageContent(IPlaceableElement A_0)
		{
			return this.EnsureContent(A_0, false);
		}

		/// <summary>
		/// Throws on null; otherwise returns the element produced by WithVisibility, which
		/// ResolvePage reaches with false for the current context.
		/// </summary>
		private IPlaceableElement EnsureContent(IPlaceableElement A_0, bool A_1)
		{
			if (A_0 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 1));
			}
			return A_0.WithVisibility(A_1);
		}

		/// <summary>
		/// Null options give false rather than throwing, as do the two checks that follow.
		/// </summary>
		private bool IsTextElement(IPdfWriterOptions A_0)
		{
			if (A_0 == null)
			{
				return false;
			}
			return A_0.Theme() == ColorMode.Text;
		}

		private bool IsImageElement(IPdfWriterOptions A_0)
		{
			if (A_0 == null)
			{
				return false;
			}
			return A_0.Theme() == ColorMode.Image;
		}

		private bool IsPathElement(IPdfWriterOptions A_0)
		{
			if (A_0 == null)
			{
				return false;
			}
			return A_0.Theme() == ColorMode.Path;
		}

		/// <summary>
		/// Packs both colours as RGB with alpha dropped; Red to Blue gives the bytes
		/// 255,0,0,0,0,255.
		/// </summary>
		private DisplayOptions CreateGradient(Color A_0, Color A_1)
		{
			DisplayOptions options = DisplayOptions.MarkModified();
			byte[] a = new byte[6] { A_0.R, A_0.G, A_0.B, A_1.R, A_1.G, A_1.B };
			options.WriteBytes(a);
			return options;
		}

		private ContentNode CreateGradientPattern(DisplayOptions A_0, IGradientBrush A_1, RectangleF A_2, IPdfWriterOptions A_3)
		{
			if (A_0 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 2));
			}
			// Builds a DeviceRGB node that holds the colour data, the axis coordinates, an empty
			// list and two brush flags.
			ContentNode node = document.CreateObject(FontVariant.Default) as ContentNode;
			node.SetReference(ColorSpace2.DeviceRGB);
			node.SetDestination((AnnotationBase)A_0);
			Point point = Point.Empty;
			Point point2 = Point.Empty;
			// Rectangle.Ceiling rounds each field up, so (0.2, 0.5, 10.1, 4) becomes (1, 1, 11,
			// 4).
			Rectangle bounds = Rectangle.Ceiling(A_2);
			// For Horizontal on (0, 0, 100, 40), the axis runs from (0, 20) to (100, 20); halves
			// use integer division. Any other mode leaves both points at the origin.
			switch (A_1.Direction())
			{
			case LinearGradientMode.Horizontal:
				point = new Point(bounds.X, bounds.Y + bounds.Height / 2);
				point2 = new Point(bounds.X + bounds.Width, bounds.Y + bounds.Height / 2);
				break;
			case LinearGradientMode.Vertical:
				point = new Point(bounds.X + bounds.Width / 2, bounds.Y);
				point2 = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height);
				break;
			case LinearGradientMode.ForwardDiagonal:
				point = new Point(bounds.X, bounds.Y);
				point2 = new Point(bounds.X + bounds.Width, bounds.Y + bounds.Height);
				break;
			case LinearGradientMode.BackwardDiagonal:
				point = new Point(bounds.X + bounds.Width, bounds.Y);
				point2 = new Point(bounds.X, bounds.Y + bounds.Height);
				break;
			}
			// When the options carry an engine, its transform is applied first and rounded up.
			// TransformPointRounded then maps both points in every case.
			ViewerSettings2 settings = A_3 as ViewerSettings2;
			if (settings != null && settings.Engine() != null)
			{
				PointF[] array = new PointF[2]
				{
					point,
					point2
				};
				TransformPoints(settings.Engine().Transform(), array);
				point = Point.Ceiling(array[0]);
				point2 = Point.Ceiling(array[1]);
			}
			point = TransformPointRounded(point);
			point2 = TransformPointRounded(point2);
			node.SetElement(new ElementList(new int[4] { point.X, point.Y, point2.X, point2.Y }));
			node.SetFallback(new ElementList());
			// The cast assumes the options' brush is a GradientFill; the Tiled flag is appended
			// before the UseGamma flag.
			GradientFill gradientFill = A_3.Brush() as GradientFill;
			node.MarkModified().AppendItem(new ViewerState(gradientFill.Tiled()));
			node.MarkModified().AppendItem(new ViewerState(gradientFill.UseGamma()));
			return node;
		}

		/// <summary>
		/// Registers the holder through context.Offset() so the current context's resources can
		/// reach it before its name is written.
		/// </summary>
		private ActionHolder AddPageObject(PageViewerSettings A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 16));
			}
			ActionHolder holder = new ActionHolder(A_0);
			holder.CopyFrom(document);
			EntryCollection entries = new EntryCollection();
			entries.AddEntry(holder);
			context.Offset().Add(entries);
			return holder;
		}

		/// <summary>
		/// Writes two lines: the pattern colour space with "cs", then the holder's name with "scn".
		/// </summary>
		private void WriteObjectInfo(ActionHolder A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 4));
			}
			ViewerPreference preference = new ViewerPreference("Pattern");
			WriteText(preference.ToString());
			WriteText(" ");
			WriteText("cs");
			WriteText("\n");
			WriteText(A_0.GetText().ToString());
			WriteText(" ");
			WriteText("scn");
			WriteText("\n");
		}

		private void WriteAnnotation(IAnnotationHolder A_0)
		{
			if (A_0 == null)
			{
				return;
			}
			// Assumes the holder is a PageItem, writes "/Pattern cs" and "/name scn", then
			// registers the item.
			PageItem pageItem = A_0 as PageItem;
			WriteText("/");
			WriteText("Pattern");
			WriteText(" ");
			WriteText("cs");
			WriteText("\n");
			WriteText("/");
			WriteText(pageItem.ItemName);
			WriteText(" ");
			WriteText("scn");
			WriteText("\n");
			context.Offset().Add(pageItem);
		}

		/// <summary>
		/// Order matters: colours, shading node, pattern settings, then resource registration, so
		/// the name written by WriteObjectInfo already exists.
		/// </summary>
		private void PaintShape(IPdfWriterOptions A_0, RectangleF A_1)
		{
			if (A_0 == null || A_0.Brush() == null)
			{
				return;
			}
			GradientFill gradientFill = A_0.Brush() as GradientFill;
			DisplayOptions colors = CreateGradient(gradientFill.ForeColor(), gradientFill.BackColor());
			ContentNode pattern = CreateGradientPattern(colors, (IGradientBrush)gradientFill, A_1, A_0);
			PageViewerSettings settings = document.CreateObject(EncodingVariant.Default) as PageViewerSettings;
			settings.SetTarget(pattern);
			ActionHolder holder = AddPageObject(settings);
			WriteObjectInfo(holder);
		}

		private void PaintElement(IPdfWriterOptions A_0, RectangleF A_1)
		{
			if (A_0 == null || A_0.Brush() == null)
			{
				return;
			}
			// A non-PageBox brush is painted only if it is a GradientFill, after its bounds are
			// set to the target; other brushes draw nothing.
			PageBox pageBox = A_0.Brush() as PageBox;
			GradientFill gradientFill = A_0.Brush() as GradientFill;
			if (pageBox == null)
			{
				if (gradientFill != null)
				{
					gradientFill.set_Bounds(A_1);
					PaintShape(A_0, A_1);
				}
				return;
			}
			// A PageBox that already has bounds imposes its size on the target; otherwise it takes
			// the target as its bounds.
			if (!pageBox.Bounds().IsEmpty)
			{
				A_1.Size = A_0.Brush().Size();
			}
			else
			{
				pageBox.set_Bounds(A_1);
			}
			IAnnotationHolder annotation = CreateLine(pageBox, A_1);
			PointF point = new PointF(A_1.Location.X, A_1.Location.Y);
			point = ToLocalPoint(point, A_1, pageBox);
			annotation.set_BoundsLocation(point);
			// Even-odd is in force only during ArrangeBlock, and the saved zoom mode is restored
			// afterwards.
			FillRule2 zoomMode = annotation.Metadata().GetZoomMode();
			annotation.Metadata().SetZoomMode(FillRule2.EvenOdd);
			// Moves the point down by the box height and gives the rectangle a negative height, so
			// it spans upward. With Y 10 and height 50, it runs from 60 back to 10.
			point.Y += pageBox.Size().Height;
			RectangleF empty = RectangleF.Empty;
			empty.Width = A_1.Size.Width;
			empty.Height = A_1.Size.Height * -1f;
			empty.Location = point;
			(annotation.Metadata() as ContentStreamWriter).ArrangeBlock(point, A_1.Size, (IBoundedElement)pageBox.GetInner(), this.CreateLayoutContext(), empty);
			annotation.Metadata().SetZoomMode(zoomMode);
			WriteAnnotation(annotation);
		}

		private void PaintClipped(RectangleF A_0, IPdfWriterOptions A_1)
		{
			if (A_1 == null)
			{
				return;
			}
			ColorValue background = A_1.Background();
			// An unset background draws nothing, while an empty rectangle throws.
			if (background.IsUnset)
			{
				return;
			}
			if (A_0 == RectangleF.Empty)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			A_0 = TransformRectangle(A_0);
			FinishSegment(A_1);
			WriteRectangleOperator(A_0);
			ColorValue rf = A_1.Foreground();
			// The swap makes WriteBody fill with the background colour. Restoring the saved
			// foreground afterwards keeps later drawing in the original colour.
			A_1.Foreground(A_1.Background());
			WriteSeparator2();
			WriteBody(A_1, A_1.Foreground());
			WriteImageBlock(A_1);
			A_1.Foreground(rf);
			ReportWarning();
			Flush();
		}
	}
}
