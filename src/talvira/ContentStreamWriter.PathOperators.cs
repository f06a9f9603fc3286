/*
 * Writes PDF content-stream operators as text, either straight to the stream through WriteText or
 * into the StringBuilder from GetLabelText through AppendText. AddPathPoint buffers points in a
 * caller-owned list and emits a cubic curve segment once three have gathered. WriteStrokePath and
 * WriteFillPath pick what to emit from which of two colors are set and whether the options carry a
 * brush. FinishSegment and WriteRectangle first call WrapInState, which saves or replaces the
 * options' DisplaySettings and emits a "gs" operator naming its label.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Text;
namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		private void WriteCurveTo(PointF control1, PointF control2, PointF end)
		{
			this.WriteCurveOperands(control1.X, control1.Y, control2.X, control2.Y, end.X, end.Y);
		}

		/// <summary>
		/// The list is shared across calls and holds at most two points between calls. For example,
		/// with two points already pending, a third triggers "x1 y1 x2 y2 x3 y3 c" (control1,
		/// control2, end), and the list is then emptied for the next segment.
		/// </summary>
		private void AddPathPoint(PointF point, ArrayList pending)
		{
			int key = 17;
			if (pending == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("®.ClientVersion {\r\n", key));
			}
			pending.Add(point);
			if (pending.Count >= 3)
			{
				PointF first = (PointF)pending[0];
				PointF second = (PointF)pending[1];
				PointF third = (PointF)pending[2];
				this.WriteCurveTo(first, second, third);
				// Clearing keeps the next curve from reusing these three points.
				pending.Clear();
			}
		}

		/// <summary>
		/// Writes the six operands space-separated and then the "c" operator, so the current point
		/// must already be set before this is called.
		/// </summary>
		private void WriteCurveOperands(float x1, float y1, float x2, float y2, float x3, float y3)
		{
			int key = 19;
			this.WriteText(talvira.ConversionHelper.FormatNumber(x1));
			this.WriteText(" ");
			this.WriteText(talvira.ConversionHelper.FormatNumber(y1));
			this.WriteText(" ");
			this.WriteText(talvira.ConversionHelper.FormatNumber(x2));
			this.WriteText(" ");
			this.WriteText(talvira.ConversionHelper.FormatNumber(y2));
			this.WriteText(" ");
			this.WriteText(talvira.ConversionHelper.FormatNumber(x3));
			this.WriteText(" ");
			this.WriteText(talvira.ConversionHelper.FormatNumber(y3));
			this.WriteText(" ");
			this.WriteText("c");
			this.WriteText("\n");
		}

		private void WriteOperator(TransformBuilder transform)
		{
			this.WriteOperatorTo(transform, this.GetLabelText());
		}

		/// <summary>
		/// Emits the "Tm" text-matrix operator, using the transform's string form as its six
		/// operands.
		/// </summary>
		internal void WriteOperatorTo(TransformBuilder transform, StringBuilder output)
		{
			int key = 5;
			this.AppendText(transform.ToString(), output);
			this.AppendText(" ", output);
			this.AppendText("Tm", output);
			this.AppendText("\n", output);
		}

		private void WritePoint(float x, float y)
		{
			this.WritePointTo(x, y, this.GetLabelText());
		}

		/// <summary>
		/// The "0.###" format with the invariant culture keeps at most three decimals and always
		/// uses a dot. For example, x = 12.34567 and y = 5 give "12.346 5 Td".
		/// </summary>
		private void WritePointTo(float x, float y, StringBuilder output)
		{
			int key = 6;
			this.AppendText(x.ToString("0.###", CultureInfo.InvariantCulture), output);
			this.AppendText(" ", output);
			this.AppendText(y.ToString("0.###", CultureInfo.InvariantCulture), output);
			this.AppendText(" ", output);
			this.AppendText("Td", output);
			this.AppendText("\n", output);
		}

		/// <summary>
		/// Emits "cm", which concatenates the transform onto the current transformation matrix
		/// rather than setting it.
		/// </summary>
		private void WriteValue(TransformBuilder transform)
		{
			int key = 4;
			this.WriteText(transform.ToString());
			this.WriteText(" ");
			this.WriteText("cm");
			this.WriteText("\n");
		}

		/// <summary>
		/// Null options make this a no-op. Otherwise the warning is reported only when the options
		/// are not focused.
		/// </summary>
		private void ProcessSegment(IPdfWriterOptions options)
		{
			if (options == null)
			{
				return;
			}
			if (!options.Focused())
			{
				this.ReportWarning();
			}
		}

		/// <summary>
		/// The order is diagnostics, state wrap, then anchor. WriteRectangle follows the same order
		/// but lays out the region between the last two steps.
		/// </summary>
		private void FinishSegment(IPdfWriterOptions options)
		{
			if (options == null)
			{
				return;
			}
			if (!options.Focused())
			{
				this.DumpDiagnostics();
				this.WrapInState(options);
				this.WriteAnchor(options);
			}
		}

		private void WriteRectangle(IPdfWriterOptions options, RectangleF bounds)
		{
			if (options == null)
			{
				return;
			}
			if (!options.Focused())
			{
				this.DumpDiagnostics();
				this.WrapInState(options);
				this.LayoutRegion(bounds, options);
				this.WriteAnchor(options);
			}
		}

		private void WrapInState(IPdfWriterOptions options)
		{
			int key = 19;
			if (options == null || options.Container() == null)
			{
				return;
			}
			DisplaySettings settings = options.Container() as DisplaySettings;
			// A fresh settings object is saved in place. An already-saved one whose Keys() returns
			// true is copied into a new instance, the original is restored, and the copy replaces
			// it as the container before being saved.
			if (!settings.HasSavedState)
			{
				settings.SaveState();
			}
			else if (settings.Keys())
			{
				settings = new DisplaySettings();
				DisplaySettings current = options.Container() as DisplaySettings;
				current.CopyTo(settings);
				current.RestoreState();
				options.Container(settings);
				settings.SaveState();
			}
			this.context.Offset().ᜮ(this.document, settings);
			// Writes the prefixed page label followed by "gs".
			this.WriteText(talvira.ConversionHelper.PrefixWithTag(settings.PageLabel));
			this.WriteText(" ");
			this.WriteText("gs");
			this.WriteText("\n");
		}

		/// <summary>
		/// The trailing space lets the caller append the operator directly, giving "x y width
		/// height re".
		/// </summary>
		private void WriteRectangleCoords(RectangleF rect)
		{
			int key = 18;
			this.WriteText(talvira.ConversionHelper.FormatNumber(rect.X));
			this.WriteText(" ");
			this.WriteText(talvira.ConversionHelper.FormatNumber(rect.Y));
			this.WriteText(" ");
			this.WriteText(talvira.ConversionHelper.FormatNumber(rect.Width));
			this.WriteText(" ");
			this.WriteText(talvira.ConversionHelper.FormatNumber(rect.Height));
			this.WriteText(" ");
		}

		private void WriteRectangleOperator(RectangleF rect)
		{
			int key = 11;
			this.WriteRectangleCoords(rect);
			this.WriteText("re");
			this.WriteText("\n");
		}

		private void WriteStrokePath(ColorValue first, ColorValue second, IPdfWriterOptions options)
		{
			this.WritePathPair(first, second, options);
		}

		private void WriteFillPath(ColorValue first, ColorValue second, IPdfWriterOptions options)
		{
			this.WriteSubpathPair(first, second, options);
		}

		/// <summary>
		/// Decision by case: both colors set with no brush writes content then body. A first color
		/// with a brush writes content only. A brush alone writes nothing. Otherwise whichever
		/// single color is set is written, and neither writes nothing.
		/// </summary>
		private void WritePathPair(ColorValue first, ColorValue second, IPdfWriterOptions options)
		{
			bool hasFirst = !first.IsUnset;
			bool hasSecond = !second.IsUnset;
			bool hasBrush = options != null && options.Brush() != null;
			if (hasFirst && hasSecond && !hasBrush)
			{
				this.WriteContent(options, first);
				this.WriteBody(options, second);
				return;
			}
			if (hasFirst && hasBrush)
			{
				this.WriteContent(options, first);
				return;
			}
			if (hasBrush)
			{
				return;
			}
			if (hasFirst)
			{
				this.WriteContent(options, first);
				return;
			}
			if (hasSecond)
			{
				this.WriteBody(options, second);
			}
		}

		/// <summary>
		/// Both colors set, or a first color with a brush, fills and strokes. A brush or a lone
		/// second color only fills. A lone first color, or no color, calls WriteSeparator.
		/// </summary>
		private void WriteSubpathPair(ColorValue first, ColorValue second, IPdfWriterOptions options)
		{
			bool hasFirst = !first.IsUnset;
			bool hasSecond = !second.IsUnset;
			bool hasBrush = options != null && options.Brush() != null;
			if ((hasFirst && hasSecond) || (hasFirst && hasBrush))
			{
				this.WriteTextBlock(options);
				return;
			}
			if (hasBrush)
			{
				this.WriteImageBlock(options);
				return;
			}
			if (hasFirst)
			{
				this.WriteSeparator();
				return;
			}
			if (hasSecond)
			{
				this.WriteImageBlock(options);
				return;
			}
			this.WriteSeparator();
		}

		/// <summary>
		/// A null handler or the default ImageScaling writes "B" (nonzero rule). ImageScaling.ᜁ
		/// writes "B*" (even-odd). Any other value writes nothing.
		/// </summary>
		private void WriteTextBlock(IPdfWriterOptions options)
		{
			int key = 18;
			if (options == null || options.Handler() == default(ImageScaling))
			{
				this.WriteText("B\n");
				return;
			}
			if (options.Handler() == ImageScaling.ᜁ)
			{
				this.WriteText("B*\n");
			}
		}

		/// <summary>
		/// Same selection as WriteTextBlock, but fills only, writing "f" or "f*".
		/// </summary>
		private void WriteImageBlock(IPdfWriterOptions options)
		{
			int key = 19;
			if (options == null || options.Handler() == default(ImageScaling))
			{
				this.WriteText("f\n");
				return;
			}
			if (options.Handler() == ImageScaling.ᜁ)
			{
				this.WriteText("f*\n");
			}
		}

		/// <summary>
		/// Emits "h", which closes the current subpath with a straight line back to its start.
		/// </summary>
		private void WriteSeparator2()
		{
			int key = 13;
			this.WriteText("h");
			this.WriteText("\n");
		}
	}
}
