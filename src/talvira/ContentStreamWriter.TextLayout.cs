/*
 * Places images in the content area, converts lengths between the current render mode's units and
 * points, reads writer options with fallbacks for null options, and measures how text wraps into
 * lines. LayoutLines insets the available width using the options' start and end vectors and
 * converts the values to points. It then passes them to LayoutWords, which walks the tokens
 * returned by ReadToken and counts lines while tracking the widest line. MeasureContentHeight
 * supplies the line height that LayoutWords uses to step between lines.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text.RegularExpressions;

namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		private SizeF MeasureBlock(IImageItem image)
		{
			bool isMissing = image == null;
			if (isMissing)
			{
				throw new Exception(string.Empty);
			}
			float x = 0f;
			float y = 0f;
			// Tiles the image row by row from the top-left. A row ends once x passes the content
			// width, so the last tile in a row may overrun the right edge. The loop stops when y
			// reaches the content height, and the method reports the full content size rather than
			// the area the tiles cover.
			while (y < this.GetContentHeight())
			{
				this.DrawPdfImage(new PointF(x, y), image);
				x += image.GetWidth();
				bool pastRight = x > this.GetContentWidth();
				if (pastRight)
				{
					x = 0f;
					y += image.GetHeight();
				}
			}
			return new SizeF(this.GetContentWidth(), this.GetContentHeight());
		}

		private SizeF CenterBlock(IImageItem image)
		{
			bool isMissing = image == null;
			if (isMissing)
			{
				throw new Exception(string.Empty);
			}
			// Centres the image at its natural size, for example a 50x40 image in a 200x100 area
			// lands at (75, 30). An image larger than the area gets negative offsets and is
			// cropped evenly on both sides.
			float x = (this.GetContentWidth() - (float)image.GetWidth()) / 2f;
			float y = (this.GetContentHeight() - (float)image.GetHeight()) / 2f;
			this.DrawPdfImageSized(new PointF(x, y), image, new SizeF((float)image.GetWidth(), (float)image.GetHeight()));
			return new SizeF((float)image.GetWidth(), (float)image.GetHeight());
		}

		private SizeF FillArea(IImageItem image)
		{
			bool isMissing = image == null;
			if (isMissing)
			{
				throw new Exception(string.Empty);
			}
			// Stretches the image to exactly the content size, ignoring its aspect ratio.
			SizeF sizeF = new SizeF(this.GetContentWidth(), this.GetContentHeight());
			this.DrawPdfImageSized(new PointF(0f, 0f), image, sizeF);
			return sizeF;
		}

		internal static string StripWhitespace(string value)
		{
			bool isMissing = value == null;
			if (isMissing)
			{
				throw new Exception(string.Empty);
			}
			// \p{Cc} matches control characters such as tab, CR and LF, while ordinary spaces are
			// kept.
			return Regex.Replace(value, "\\p{Cc}", string.Empty);
		}

		private PointF RoundPoint(PointF point)
		{
			point.X = this.RoundValue(point.X);
			point.Y = this.RoundValue(point.Y);
			return point;
		}

		private SizeF RoundSize(SizeF size)
		{
			size.Width = this.RoundValue(size.Width);
			size.Height = this.RoundValue(size.Height);
			return size;
		}

		private RectangleF RoundRectangle(RectangleF rectangle)
		{
			rectangle.X = this.RoundValue(rectangle.X);
			rectangle.Y = this.RoundValue(rectangle.Y);
			rectangle.Width = this.RoundValue(rectangle.Width);
			rectangle.Height = this.RoundValue(rectangle.Height);
			return rectangle;
		}

		private float RoundValue(float value)
		{
			// Converts from the current render mode's units into points, and is a no-op when the
			// mode is already Point; ClampToBounds below does the reverse conversion.
			bool isPoints = this.GetRenderMode() == BlendMode.Point;
			float result;
			if (isPoints)
			{
				result = value;
			}
			else
			{
				result = ConversionHelper.ConvertUnits(value, this.GetRenderMode(), BlendMode.Point);
			}
			return result;
		}

		private float ClampToBounds(float value)
		{
			bool isPoints = this.GetRenderMode() == BlendMode.Point;
			float result;
			if (isPoints)
			{
				result = value;
			}
			else
			{
				result = ConversionHelper.ConvertUnits(value, BlendMode.Point, this.GetRenderMode());
			}
			return result;
		}

		protected LineCap2 GetLengthValue(IPdfWriterOptions options)
		{
			bool hasOptions = options != null;
			LineCap2 result;
			if (hasOptions)
			{
				result = (LineCap2)options.Layout();
				// A default Layout value means none was set, so the method falls back to Triangle
				// when the options report Ready and Square otherwise.
				if (result == default(LineCap2))
				{
					bool ready = options.Ready();
					if (ready)
					{
						result = LineCap2.Triangle;
					}
					else
					{
						result = LineCap2.Square;
					}
				}
			}
			else
			{
				result = LineCap2.Square;
			}
			return result;
		}

		protected TextRenderMode GetExtentValue(IPdfWriterOptions options)
		{
			bool hasOptions = options != null;
			TextRenderMode result;
			if (hasOptions)
			{
				result = options.Style();
			}
			else
			{
				result = TextRenderMode.Fill;
			}
			return result;
		}

		protected Vector4 GetNodeOwner(IPdfWriterOptions options)
		{
			bool hasOptions = options != null;
			Vector4 result;
			if (hasOptions)
			{
				// A zero StartPoint yields a fresh Vector4.Zero() rather than the option's value,
				// so callers get the same result either way.
				bool isZero = Vector4.AreEqual(options.StartPoint(), Vector4.Zero());
				if (isZero)
				{
					result = Vector4.Zero();
				}
				else
				{
					result = options.StartPoint();
				}
			}
			else
			{
				result = Vector4.Zero();
			}
			return result;
		}

		private ColorBox GetDefaultRun(IPdfWriterOptions options)
		{
			bool isMissing = options == null;
			ColorBox result;
			if (isMissing)
			{
				result = ColorBox.CreateEmpty();
			}
			else
			{
				result = options.Stream();
			}
			return result;
		}

		protected Vector4 GetNodeSibling(IPdfWriterOptions options)
		{
			bool hasOptions = options != null;
			Vector4 result;
			if (hasOptions)
			{
				bool isZero = Vector4.AreEqual(options.EndPoint(), Vector4.Zero());
				if (isZero)
				{
					result = Vector4.Zero();
				}
				else
				{
					result = options.EndPoint();
				}
			}
			else
			{
				result = Vector4.Zero();
			}
			return result;
		}

		protected float MeasureContentHeight(ActionSet font, IPdfWriterOptions options)
		{
			bool isMissing = font == null;
			if (isMissing)
			{
				throw new Exception(string.Empty);
			}
			// The font size is converted from points to render-mode units so that a Ratio
			// override, which is taken in those units, can replace it. RoundValue then converts
			// whichever value wins back to points.
			float height = this.ClampToBounds(font.GetFontSize());
			bool hasRatio = options != null && options.Ratio() != ViewerSettings2.DefaultIndex();
			if (hasRatio)
			{
				height = options.Ratio();
			}
			return this.RoundValue(height);
		}

		private int LayoutLines(float width, string text, ActionSet font, IPdfWriterOptions options, out float maxWidth)
		{
			bool isMissing = text == null;
			if (isMissing)
			{
				throw new Exception(string.Empty);
			}
			bool fontMissing = font == null;
			if (fontMissing)
			{
				throw new Exception(string.Empty);
			}
			maxWidth = 0f;
			Vector4 sibling = this.GetNodeSibling(options);
			Vector4 owner = this.GetNodeOwner(options);
			float left = 0f;
			float top = 0f;
			bool hasOptions = options != null;
			if (hasOptions)
			{
				// Underlined text insets by the whole of the owner's X and Y components, and other
				// text by half of them; the sibling always counts in full. For example, with
				// sibling X=2, Y=3 and owner X=4, Y=6, underlined text starts 6 in and loses 15 of
				// width, while other text starts 4 in and loses 10.
				bool underlined = options.Underlined();
				if (underlined)
				{
					left += sibling.X + owner.X;
					top += sibling.W + owner.W;
					width -= sibling.X + sibling.Y + owner.X + owner.Y;
				}
				else
				{
					left += sibling.X + owner.X / 2f;
					top += sibling.W + owner.W / 2f;
					width -= sibling.X + sibling.Y + owner.Y / 2f + owner.X / 2f;
				}
			}
			left = this.RoundValue(left);
			top = this.RoundValue(top);
			width = this.RoundValue(width);
			return this.LayoutWords(left, top, width, text, font, options, out maxWidth);
		}

		private int LayoutWords(float left, float top, float width, string text, ActionSet font, IPdfWriterOptions options, out float maxWidth)
		{
			bool isMissing = text == null;
			if (isMissing)
			{
				throw new Exception(string.Empty);
			}
			bool fontMissing = font == null;
			if (fontMissing)
			{
				throw new Exception(string.Empty);
			}
			maxWidth = 0f;
			SynchronizedFont synchronizedFont = font as SynchronizedFont;
			float lineGap = synchronizedFont.GetLineGap();
			// The line gap is reserved on both sides. If nothing remains, zero lines are reported
			// and maxWidth stays 0.
			width -= 2f * lineGap;
			width = ConversionHelper.RoundCoordinate(width);
			bool noRoom = width <= 0f;
			if (noRoom)
			{
				return 0;
			}
			float lineHeight = this.MeasureContentHeight(font, options);
			// With null options or a closed layout, the first baseline sits one ascent below the
			// top; otherwise it sits one descent below.
			bool closed = options == null || options.Closed();
			PointF origin;
			if (closed)
			{
				origin = this.TransformPoint(left + lineGap, top + synchronizedFont.GetAscent());
			}
			else
			{
				origin = this.TransformPoint(left + lineGap, top + synchronizedFont.GetDescent());
			}
			int position = 0;
			// The space width is measured the same way as the tokens so that leading spaces can be
			// taken off a wrapped token's width.
			float spaceWidth = (float)font.GetCharWidth(' ');
			spaceWidth = this.MeasureTextWidth(" ", spaceWidth, font, options);
			float lineWidth = 0f;
			int lineCount = 0;
			top = origin.Y;
			while (position < text.Length)
			{
				TextStyle token = this.ReadToken(position, text, font, width, options);
				string word = text.Substring(position, token.Index);
				bool isBreak = token.Visible;
				// A break token ends the current line without adding width, and its skipped
				// characters (Level) are consumed along with the word.
				if (isBreak)
				{
					lineCount++;
					top = this.ComputeOffsetX(top, lineHeight);
					position += word.Length + token.Level;
					lineWidth = 0f;
				}
				else
				{
					bool wraps = ConversionHelper.RoundCoordinate(lineWidth + token.Size) > width;
					if (wraps)
					{
						lineCount++;
						lineWidth = 0f;
						top = this.ComputeOffsetX(top, lineHeight);
					}
					// Position advances by the untrimmed word length, so leading spaces removed
					// below are still consumed from the text.
					position += word.Length + token.Level;
					if (wraps)
					{
						int length = word.Length;
						word = word.TrimStart(" ".ToCharArray());
						int trimmed = length - word.Length;
						// For example, a token "  foo" of width 30 with a space width of 5 becomes
						// 20 wide after its two leading spaces are dropped at the start of a new
						// line.
						token.Size = token.Size - trimmed * spaceWidth;
					}
					lineWidth += token.Size;
					lineWidth = ConversionHelper.RoundCoordinate(lineWidth);
					maxWidth = Math.Max(maxWidth, lineWidth);
					// The last line is counted only when the text ends on a word. Text that ends
					// on a break token does not add an extra line, and empty text reports zero
					// lines.
					bool atEnd = position >= text.Length;
					if (atEnd)
					{
						lineCount++;
					}
				}
			}
			// The side gaps are added back so that maxWidth describes the whole block, which
			// includes empty text that has a positive width.
			maxWidth += 2f * lineGap;
			return lineCount;
		}
	}
}
