/*
 * Static helpers for building document content: scaling lengths between units through a factor
 * table, turning text into bytes, formatting and parsing numbers, converting colors and matrices
 * into lists of numeric elements, reading streams and images, and measuring the vertical extent of
 * paths made of lines and cubic curves. All shared state is static: the factor table, two labels
 * and a compiled regex. The static constructor sets it once, before any member runs. EncodeText
 * chooses between EncodeUnicode and ASCII by calling HasMultibyteChars. FindBezierExtremum uses
 * SolveQuadratic to find where each curve turns and EvaluateBezier to get the height at those
 * points.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace talvira
{
	/// <summary>
	/// Conversion and encoding helpers.
	/// </summary>
	internal class ConversionHelper
	{
		/// <summary>
		/// Holds one factor per unit, indexed by the unit enum's integer value; ScaleToPoints
		/// multiplies by it and ScaleFromPoints divides by it.
		/// </summary>
		private static float[] unitFactors;
		public static string PrimaryLabel;
		public static string SecondaryLabel;
		private static Regex re2;

		static ConversionHelper()
		{
			unitFactors = null;
			PrimaryLabel = EvoPdf.ViewerPreferences.DecryptString("", 16);
			SecondaryLabel = EvoPdf.ViewerPreferences.DecryptString("", 16);
			// Each match is a run holding one colon, ended by ';', by 'E' or 'e' (the pattern
			// ignores case) or by the end of the text; MatchGroups returns these runs.
			re2 = new Regex(@"([^:]*:[^:]*(;|E|$))", RegexOptions.IgnoreCase | RegexOptions.Compiled);
			// With dpi 96 the table holds 1.28, 0.32, 96, about 3.78, about 37.8, 1 and about
			// 1.333, in enum order, so reordering the enum silently changes every conversion.
			float dpi = 96f;
			// caution: the order of the values follows the unit enumeration
			unitFactors = new float[] { dpi / 75f, dpi / 300f, dpi, dpi / 25.4f, dpi / 2.54f, 1f, dpi / 72f };
		}

		public static FontInfo Resolve(FontInfo font)
		{
			if (font == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
			}
			return ResolveCore(font, false);
		}

		/// <summary>
		/// Returns the same instance it was given. The outlined flag on the inner font is only ever
		/// switched on, never off: a font already outlined stays outlined, and Resolve passes
		/// false, which leaves a non-outlined font as it is.
		/// </summary>
		public static FontInfo ResolveCore(FontInfo font, bool outlined)
		{
			if (font == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 9));
			}
			// The argument must be a SynchronizedFont wrapping a FontBase, because the as casts
			// yield null otherwise and the next call then throws NullReferenceException.
			FontBase innerFont = (font as SynchronizedFont).GetInnerFontLocked() as FontBase;
			if (!innerFont.IsOutlined())
			{
				innerFont.SetOutlined(outlined);
			}
			return font;
		}

		public static bool IsSpace(char ch)
		{
			return ch == ' ';
		}

		public static bool IsLineBreak(char ch)
		{
			return ch == '\r' || ch == '\n';
		}

		/// <summary>
		/// Writes the value in lowercase hex, zero-padded to five digits, with a trailing
		/// semicolon; 65 gives "41", the pad is "000", and the result is "00041;".
		/// </summary>
		public static string FormatHex(int killer)
		{
			string val = Convert.ToString(killer, 16);
			return "0000".Substring(0, 5 - val.Length) + val + ";";
		}

		public static float MinYOfFour(PointF point1, PointF point2, PointF point3, PointF point4)
		{
			float first = Math.Min(point1.Y, point2.Y);
			float second = Math.Min(point3.Y, point4.Y);
			return Math.Min(first, second);
		}

		public static float MinYOf(PointF[] points)
		{
			if (points == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
			}
			if (points.Length == 0)
			{
				// An empty array returns -1 rather than throwing, so callers get a value even with
				// no points.
				return -1f;
			}
			float min = points[0].Y;
			for (int i = 1; i < points.Length; i++)
			{
				if (points[i].Y < min)
				{
					min = points[i].Y;
				}
			}
			return min;
		}

		public static void WriteContent(Stream target, IImageItem source)
		{
			if (source == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 16));
			}
			if (target == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 16));
			}
			// An in-memory image is preferred and re-encoded as JPEG; only when there is no image
			// is the raw stream copied, and if both are null nothing is written.
			if (source.GetImage() != null)
			{
				SaveJpeg(target, source.GetImage());
				return;
			}
			if (source.GetStream() != null)
			{
				source.GetStream().WriteTo(target);
			}
		}

		public static void SaveJpeg(Stream imageStream, Image image)
		{
			if (image == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
			}
			if (imageStream == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
			}
			image.Save(imageStream, ImageFormat.Jpeg);
		}

		/// <summary>
		/// Copies the byte array to a string
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		public static string BytesToString(byte[] source)
		{
			if (source == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 2));
			}
			// Maps each byte to the char with the same code, 0 to 255, so ToByteArray reverses
			// this for such strings.
			char[] text = new char[source.Length];
			for (int i=0; i<source.Length; i++)
			{
				text[i] = (char)source[i];
			}
			return new string(text);
		}

		public static Image LoadImage(string imageFileName)
		{
			if (imageFileName == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
			}
			if (imageFileName.Length == 0)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
			}

			Image image = null;
			string fullPath = Path.GetFullPath(imageFileName);
			string directory = Path.GetDirectoryName(fullPath);
			// A missing file is not an error here: the method makes sure the folder exists and
			// returns null, so callers must handle a null image.
			if (!File.Exists(fullPath))
			{
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}

			}
			else
			{
				// check if the image is valid
				try
				{
					// Image.FromFile keeps the file locked while the returned image lives, so
					// callers should dispose it when done.
					image = Image.FromFile(fullPath);

				}
				catch (FileNotFoundException)
				{
					throw;
				}
				catch (Exception)
				{
					throw;
				}
			}
			return image;
		}

		public static byte[] ReadAllBytes(Stream stream)
		{
			if (stream == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
			}
			return ReadStreamBytes(stream, false);
		}

		/// <summary>
		/// Reads the stream content from its beginning, up to the current position
		/// or up to the end, and restores the position
		/// </summary>
		public static byte[] ReadStreamBytes(Stream stream, bool toEnd)
		{
			if (stream == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			// The position is saved and restored around the read, so the stream must be seekable
			// and the caller's position is unchanged afterwards.
			long position = stream.Position;
			// The byte count is the current position, or the whole length when the position is
			// zero, unless toEnd forces the length; for a 100-byte stream at position 40 this
			// reads 40 bytes, or 100 with toEnd.
			long count = stream.Position != 0L ? stream.Position : stream.Length;
			if (toEnd)
			{
				count = stream.Length;
			}
			byte[] buffer = new byte[count];
			stream.Position = 0L;
			stream.Read(buffer, 0, (int)count);
			stream.Position = position;
			return buffer;
		}

		public static ElementCollection2 FromColor(Color color)
		{
			// Scales each channel to the 0 to 1 range and drops alpha, so 255, 128, 0 becomes 1,
			// about 0.502, 0.
			float[] components = new float[3];
			components[0] = color.R / 255f;
			components[1] = color.G / 255f;
			components[2] = color.B / 255f;
			NumericElement[] elements = new NumericElement[3];
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i] = new NumericElement(components[i]);
			}
			return new ElementCollection2((ICollection)elements);
		}

		public static string FormatNumber(float number)
		{
			// Up to three decimals with a dot separator, trailing zeros dropped: 1.23456 gives
			// "1.235", and 2.0 gives "2".
			return number.ToString("0.###", CultureInfo.InvariantCulture);
		}

		public static int ParseInt(string number)
		{
			double result = 0.0;
			// NumberStyles.Integer accepts a sign and surrounding spaces but no decimal point, so
			// "12.5" or null fails and the method returns 0.
			double.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
			return (int)result;
		}

		public static double ToRadians(float angle)
		{
			return ((Math.PI/180.0)*angle);
		}

		public static double ToDegrees(float angle)
		{
			return ((180.0/Math.PI)*angle);
		}

		public static bool HasMultibyteChars(string text)
		{
			if (text == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));
			}
			// A UTF-8 byte count larger than the char count means at least one char is outside
			// ASCII; "é" counts 2 bytes for 1 char.
			return Encoding.UTF8.GetByteCount(text) != text.Length;
		}

		/// <summary>
		/// Copies a string to a byte array and adds BOM if requested
		/// </summary>
		/// <param name="text"></param>
		/// <param name="dobom"></param>
		/// <returns></returns>
		public static byte[] EncodeUnicode(string text, bool dobom)
		{
			int len = 0;
			int pos = 0;
			byte[] bytes = null;
			byte[] bomBytes = null;
			if (text == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
			}
			// Big-endian UTF-16 uses two bytes per char, so "AB" needs 4 bytes, plus 2 for the FE
			// FF preamble when dobom is set.
			len = Encoding.BigEndianUnicode.GetByteCount(text);
			if (dobom)
			{
				bomBytes = Encoding.BigEndianUnicode.GetPreamble();
				pos += bomBytes.Length;
			}
			len += pos;
			bytes = new byte[len];
			if (dobom)
			{
				bomBytes.CopyTo(bytes, 0);
			}
			// encode the string
			Encoding.BigEndianUnicode.GetBytes(text, 0, text.Length, bytes, pos);
			// return encoded string
			return bytes;
		}

		public static byte[] EncodeText(string text)
		{
			if (text == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));
			}
			// Non-ASCII text becomes big-endian UTF-16 with a byte-order mark; otherwise each char
			// becomes one ASCII byte.
			if (ConversionHelper.HasMultibyteChars(text))
				return ConversionHelper.EncodeUnicode(text, true);
			else
				return Encoding.ASCII.GetBytes(text);
		}

		public static float MinOfThree(float value1, float value2, float value3)
		{
			return Math.Min(value1, Math.Min(value2, value3));
		}

		/// <summary>
		/// Converts a length given in the specified unit
		/// </summary>
		public static float ScaleToPoints(float d, BlendMode un)
		{
			return d * unitFactors[(int)un];
		}

		/// <summary>
		/// Converts a length to the specified unit
		/// </summary>
		public static float ScaleFromPoints(float d, BlendMode un)
		{
			return d / unitFactors[(int)un];
		}

		/// <summary>
		/// Converts a length from one unit to another
		/// </summary>
		public static float ConvertUnits(float d, BlendMode un, BlendMode un2)
		{
			// Converts through the table value: 72 units at factor 96/72 give 96, and dividing by
			// a factor of 1 leaves 96.
			return ScaleFromPoints(ScaleToPoints(d, un), un2);
		}

		public static string PrefixWithTag(string name)
		{
			if (name == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
			}
			if (name.Length == 0)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));
			}
			// Prepends a slash, so "Font" becomes "/Font"; null or empty names throw.
			return "/" + name;
		}

		public static bool SolveQuadratic(float a, float b, float c, out float root1, out float root2)
		{
			root1 = 0f;
			root2 = 0f;
			// When a is zero the equation is linear and both outputs get the single root -c/b;
			// when b is also zero there is no root to report.
			if (a == 0f)
			{
				if (b == 0f)
				{
					return false;
				}
				root1 = -c / b;
				root2 = -c / b;
				return true;
			}
			float discriminant = b * b - 4f * a * c;
			// Written as a negation so a NaN discriminant is rejected as well as a negative one.
			if (!(discriminant >= 0f))
			{
				return false;
			}
			// For positive a, root1 is the smaller root; for negative a the order is reversed.
			root1 = (-b - (float)Math.Sqrt(discriminant)) / (2f * a);
			root2 = (-b + (float)Math.Sqrt(discriminant)) / (2f * a);
			return true;
		}

		/// <summary>
		/// Computes the vertical extent of a path made of lines and cubic curves
		/// </summary>
		public static float FindBezierExtremum(PointF startPoint, Triangle2[] segments, out float minY)
		{
			// The min and max both start at the start point's Y; firstValue and secondValue keep
			// their last value when a root falls outside 0 to 1, and any such value was already
			// folded into the bounds.
			float maxY = startPoint.Y;
			float lowY = startPoint.Y;
			float previousY = startPoint.Y;
			float firstValue = lowY;
			float secondValue = maxY;
			for (int i = 0; i < segments.Length; i++)
			{
				if (segments[i].Kind == PageBoxType.Curve)
				{
					float control1 = segments[i].A.Y;
					float control2 = segments[i].B.Y;
					float endY = segments[i].C.Y;
					// a, b and c are the coefficients of the curve's derivative in t, so the roots
					// are where the Y coordinate stops rising or falling.
					float a = 3f * (control1 - previousY) + 6f * (control1 - control2) - 3f * (control2 - endY);
					float b = -6f * (control1 - previousY) - 6f * (control1 - control2);
					float c = 3f * (control1 - previousY);
					float firstRoot;
					float secondRoot;
					bool solved = SolveQuadratic(a, b, c, out firstRoot, out secondRoot);
					// Only roots inside the curve's own parameter range 0 to 1 count as real
					// turning points.
					if (solved && !(firstRoot > 1f) && !(firstRoot < 0f))
					{
						firstValue = EvaluateBezier(previousY, control1, control2, endY, firstRoot);
					}
					if (solved && !(secondRoot > 1f) && !(secondRoot < 0f))
					{
						secondValue = EvaluateBezier(previousY, control1, control2, endY, secondRoot);
					}
					if (lowY > firstValue)
					{
						lowY = firstValue;
					}
					if (lowY > secondValue)
					{
						lowY = secondValue;
					}
					if (maxY < firstValue)
					{
						maxY = firstValue;
					}
					if (maxY < secondValue)
					{
						maxY = secondValue;
					}
				}
				// Every segment, line or curve, adds its end point's Y, and that Y becomes the
				// start of the next segment.
				if (lowY > segments[i].C.Y)
				{
					lowY = segments[i].C.Y;
				}
				if (maxY < segments[i].C.Y)
				{
					maxY = segments[i].C.Y;
				}
				previousY = segments[i].C.Y;
			}
			minY = lowY;
			return maxY - lowY;
		}

		public static float EvaluateBezier(float p0, float p1, float p2, float p3, float t)
		{
			float u = 1f - t;
			float t2 = t * t;
			float u2 = u * u;
			// Cubic Bernstein form; at t 0.5 with 0, 1, 1, 0 it gives 0.375 + 0.375 = 0.75.
			return u * u2 * p0 + 3f * t * u2 * p1 + 3f * t2 * u * p2 + t * t2 * p3;
		}

		public static string[] MatchGroups(string source)
		{
			int i = 0;
			int len = 0;
			ArrayList names = null;
			MatchCollection matches;

			if (source == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 11));
			}
			// For "a:b;c:d" this yields "a:b;" and "c:d", the terminator kept in the first item.
			matches = re2.Matches(source);
			names = new ArrayList();
			len = matches.Count;
			while (i < len)
			{
				Match nextmatch = matches[i];
				if (nextmatch.Groups.Count >= 2)
				{
					names.Add(nextmatch.Groups[1].Value);
				}
				i++;
			}
			return (string[])names.ToArray(typeof(string));
		}

		public static string EnumToString(Enum value)
		{
			return value.ToString();
		}

		public static ElementList ToMatrixData(Matrix matrix)
		{
			if (matrix == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
			}
			ElementList list = new ElementList();
			// A System.Drawing matrix exposes six values, the four scale and shear terms and then
			// the two offsets, and they are appended in that order.
			int count = matrix.Elements.Length;
			for (int i = 0; i < count; i++)
			{
				list.AppendItem(new NumericElement(matrix.Elements[i]));
			}
			return list;
		}

		/// <summary>
		/// Convert a 2-dimension rectangle to PointF array
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="leftInset"></param>
		/// <param name="topInset"></param>
		/// <param name="rightInset"></param>
		/// <param name="bottomInset"></param>
		/// <returns></returns>
		public static PointF[] GetOutlinePoints(RectangleF rect, float leftInset, float topInset, float rightInset, float bottomInset)
		{
			SizeF size = rect.Size;
			PointF locat = rect.Location;
			float left = locat.X;
			float right = left + size.Width;
			float leftTop = left + leftInset;
			float rightTop = right - rightInset;
			float top = locat.Y;
			float bottom = top + size.Height;
			float topBottom = top + topInset;
			float bottomTop = bottom - bottomInset;
			// The first four points are the outer corners, starting at top-left and going through
			// top-right and bottom-right to bottom-left; the last four are the inner rectangle in
			// the same order, so rect 0,0,100,50 with insets 10,5,10,5 gives an inner rectangle
			// from 10,5 to 90,45.
			PointF[] pointsForDrawing = new PointF[] { 
					new PointF(left, top), 
					new PointF(right, top), 
					new PointF(right, bottom),
					new PointF(left, bottom),
					new PointF(leftTop, topBottom),
					new PointF(rightTop, topBottom),
					new PointF(rightTop, bottomTop),
					new PointF(leftTop, bottomTop)
			};

			return pointsForDrawing;
		}

		public static float RoundCoordinate(float number)
		{
			// Rounds to three decimals, matching the precision FormatNumber prints.
			return (float)Math.Round((double)number, 3);
		}

		internal static double ToDouble(object value)
		{
			// A null value counts as zero rather than failing.
			if (value == null)
			{
				return 0d;
			}
			if (value is int)
			{
				return (int)value;
			}
			if (value is double)
			{
				return (double)value;
			}
			if (value is PdfNumber)
			{
				return (value as PdfNumber).Value();
			}
			if (value is NumericElement)
			{
				return (value as NumericElement).Value;
			}
			// Any other type, including boxed float or long, is rejected.
			throw new InvalidCastException(EvoPdf.ViewerPreferences.DecryptString("", 0));
		}

		public static object[] RequireArgs(params object[] args)
		{
			// A call with no arguments passes an empty array, not null, so only an explicit null
			// throws here.
			if (args == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
			}
			return args;
		}

		/// <summary>
		/// Copies a string to a byte array
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static byte[] ToByteArray(string text)
		{
			// Keeps only the low eight bits of each char, so non-Latin-1 text loses data; a null
			// string throws NullReferenceException here.
			int len = text.Length;
			ArrayList bytes = new ArrayList();
			for (int i = 0; i < len; i++)
			{
				char ch = text[i];
				bytes.Add((byte)ch);
			}
			return bytes.ToArray(typeof(byte)) as byte[];
		}
	}
}
