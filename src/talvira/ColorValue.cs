/*
 * Holds one color in RGB and CMYK form at once, plus an alpha byte and a set flag, and writes it
 * out as PDF color operator text. Each RGB byte setter recomputes the CMYK fields through
 * UpdateCmyk, and each CMYK setter recomputes the RGB bytes through UpdateRgb, so both forms stay
 * in step whichever side was written last. FormatAs and AppendTo pick RGB, CMYK or gray output
 * from the LineCapStyle2 value, using uppercase operators when the stroke flag is true and
 * lowercase otherwise. Formatted RGB and gray strings are kept in static caches shared by all
 * instances and guarded by locks.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Text;
using System.Collections;

namespace talvira
{
	internal struct ColorValue
	{
		private const float MaxComponent = 255f;

		private static object rgbCacheLock = new object();

		/// <summary>
		/// Keyed by the packed 24-bit RGB value, with 0x1000000 added for stroke entries so stroke
		/// and fill strings for one color never share a key.
		/// </summary>
		private static Hashtable rgbCache = new Hashtable();

		private static object grayCacheLock = new object();

		/// <summary>
		/// Gray strings are split into stroke and fill tables keyed by the float brightness, both
		/// guarded by grayCacheLock.
		/// </summary>
		private static Hashtable strokeGrayCache = new Hashtable();

		private static Hashtable fillGrayCache = new Hashtable();

		/// <summary>
		/// An all-zero struct whose isSet is false, so it reports IsUnset and formats as an empty
		/// string.
		/// </summary>
		private static ColorValue defaultValue = default(ColorValue);

		private byte red, green, blue;

		private float cyan, magenta, yellow, black, brightness;

		private byte alpha;

		private bool isSet;

		public static ColorValue DefaultValue {
			get {
				return defaultValue;
			}
		}

		public bool IsUnset {
			get {
				return !isSet;
			}
		}

		public byte Blue8 {
			get {
				return blue;
			}
			set {
				blue = value;
				UpdateCmyk(red, green, blue);
				isSet = true;
			}
		}

		public float Cyan {
			get {
				return cyan;
			}
			set {
				if (value < 0f) {
					cyan = 0f;
				}
				else if (value > 1.0f) {
					cyan = 1.0f;
				}
				else {
					cyan = value;
				}

				UpdateRgb(cyan, magenta, yellow, black);

				isSet = true;
			}
		}

		public byte Green8 {
			get {
				return green;
			}
			set {
				green = value;
				UpdateCmyk(red, green, blue);
				isSet = true;
			}
		}

		public float Black {
			get {
				return black;
			}
			set {
				if (value < 0f) {
					black = 0f;
				}
				else if (value > 1.0f) {
					black = 1.0f;
				}
				else {
					black = value;
				}

				UpdateRgb(cyan, magenta, yellow, black);

				isSet = true;
			}
		}

		public float Magenta {
			get {
				return magenta;
			}
			set {
				if (value < 0f) {
					magenta = 0f;
				}
				else if (value > 1.0f) {
					magenta = 1.0f;
				}
				else {
					magenta = value;
				}

				UpdateRgb(cyan, magenta, yellow, black);

				isSet = true;
			}
		}

		public byte Red8 {
			get {
				return red;
			}
			set {
				red = value;
				UpdateCmyk(red, green, blue);
				isSet = true;
			}
		}

		public float Brightness {
			get {
				// Averages the three bytes over 765 (3 × 255), so pure white gives 1 and (255, 0,
				// 0) gives 1/3; the stored brightness field is not read here.
				return (red + green + blue) / 765f;
			}
			set {
				if (value < 0f) {
					brightness = 0f;
				}
				else if (value > 1.0f) {
					brightness = 1.0f;
				}
				else {
					brightness = value;
				}

				// Each byte setter already calls UpdateCmyk, so the result is a gray with cyan,
				// magenta and yellow at 0 and black near 1 minus the level.
				Red8 = (byte)(brightness * 255f);
				Green8 = (byte)(brightness * 255f);
				Blue8 = (byte)(brightness * 255f);
				UpdateCmyk(red, green, blue);
				isSet = true;
			}
		}

		public float Yellow {
			get {
				return yellow;
			}
			set {
				if (value < 0f) {
					yellow = 0f;
				}
				else if (value > 1.0f) {
					yellow = 1.0f;
				}
				else {
					yellow = value;
				}

				UpdateRgb(cyan, magenta, yellow, black);

				isSet = true;
			}
		}

		internal byte Alpha8 {
			get {
				return alpha;
			}
			set {
				alpha = value;

				isSet = true;
			}
		}

		public ColorValue(ColorValue A_0)
		{
			// Fields are copied one by one, but isSet is rebuilt from alpha, so a copy of a set
			// color with alpha 0 comes out unset.
			red = A_0.Red8;
			cyan = A_0.Cyan;
			green = A_0.Green8;
			magenta = A_0.Magenta;
			blue = A_0.Blue8;
			yellow = A_0.Yellow;
			black = A_0.Black;
			brightness = A_0.brightness;

			alpha = A_0.alpha;
			isSet = (alpha != 0);
		}

		public ColorValue(Color A_0)
			: this(A_0.A, A_0.R, A_0.G, A_0.B)
		{
			// Alpha 0 has already cleared isSet in the chained constructor; this also clears it
			// for Color.Empty or any color whose four channels are all zero.
			if (A_0 == Color.Empty || ColorsEqual(A_0, Color.Empty)) {
				isSet = false;
			}
		}

		public ColorValue(float A_0)
		{
			// Clamps the gray level to 0..1; a level of 0.5 gives bytes of 127 (truncated from
			// 127.5) and black 0.5.
			if (A_0 < 0f) {
				A_0 = 0f;
			}
			if (A_0 > 1.0f) {
				A_0 = 1.0f;
			}
			red = (byte)(A_0 * 255f);
			green = (byte)(A_0 * 255f);
			blue = (byte)(A_0 * 255f);

			cyan = 0f;
			magenta = 0f;
			yellow = 0f;
			black = 1f - A_0;
			brightness = A_0;

			alpha = byte.MaxValue;
			isSet = true;
		}

		public ColorValue(byte A_0, byte A_1, byte A_2)
			: this(byte.MaxValue, A_0, A_1, A_2)
		{
		}

		public ColorValue(float A_0, float A_1, float A_2, float A_3)
		{
			// The CMYK inputs are stored without clamping; UpdateRgb then overwrites the zeroed
			// RGB bytes.
			red = 0;
			cyan = A_0;
			green = 0;
			magenta = A_1;
			blue = 0;
			yellow = A_2;
			black = A_3;
			brightness = 0f;
			alpha = byte.MaxValue;
			isSet = true;

			UpdateRgb(A_0, A_1, A_2, A_3);
		}

		internal ColorValue(byte A_0, byte A_1, byte A_2, byte A_3)
		{
			black = 0f;
			cyan = 0f;
			magenta = 0f;
			yellow = 0f;
			brightness = 0f;
			red = A_1;
			green = A_2;
			blue = A_3;
			alpha = A_0;
			// A fully transparent color counts as unset and is written as nothing.
			isSet = (alpha != 0);

			UpdateCmyk(A_1, A_2, A_3);
		}

		public int ToArgb2()
		{
			// Alpha is dropped, so the result is always opaque.
			return Color.FromArgb((int)Red8, (int)Green8, (int)Blue8).ToArgb();
		}

		public static ColorValue FromArgb(int A_0)
		{
			// Goes through Color, so an argument of 0 yields an unset value.
			return new ColorValue(Color.FromArgb(A_0));
		}

		public static ColorValue FromColor(Color A_0)
		{
			return new ColorValue(A_0);
		}

		public static Color ToColor(ColorValue A_0)
		{
			return Color.FromArgb((int)A_0.Alpha8, (int)A_0.Red8, (int)A_0.Green8, (int)A_0.Blue8);
		}

		public static bool operator ==(ColorValue A_0, ColorValue A_1)
		{
			return A_0.IsEqualTo(A_1);
		}

		public static bool operator !=(ColorValue A_0, ColorValue A_1)
		{
			return !(A_0 == A_1);
		}

		public override bool Equals(object obj)
		{
			if (obj is ColorValue) {
				return this.IsEqualTo((ColorValue)obj);
			}
			else {
				return base.Equals(obj);
			}
		}

		public bool IsEqualTo(ColorValue A_0)
		{
			bool _different = false;

			// Two unset values compare equal whatever their fields hold; otherwise all nine fields
			// must match exactly, including the stored brightness field, which only the float
			// constructor and the Brightness setter write.
			if (IsUnset && A_0.IsUnset) {
				_different = false;
			}
			else {
				_different |= black != A_0.black;
				_different |= cyan != A_0.cyan;
				_different |= magenta != A_0.magenta;
				_different |= yellow != A_0.yellow;
				_different |= brightness != A_0.brightness;
				_different |= red != A_0.red;
				_different |= green != A_0.green;
				_different |= blue != A_0.blue;
				_different |= alpha != A_0.alpha;
			}

			return !_different;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		private string FormatRgb(bool A_0)
		{
			int a = 10;
			string _result;

			byte r = this.Red8;
			byte g = this.Green8;
			byte b = this.Blue8;
			// Packs the bytes as 0xRRGGBB; for example (255, 128, 0) becomes 0xFF8000, or
			// 0x1FF8000 when the stroke flag is set.
			int by = (r << 16) + (g << 8) + b;

			if (A_0) {
				by += 0x1000000;
			}

			lock (rgbCacheLock) {
				object cached = rgbCache[by];
				if (cached != null) {
					_result = cached.ToString();
				}
				else {
					float x = r / 255f;
					float y = g / 255f;
					float z = b / 255f;

					// Gives text such as "1 0.502 0 RG " for (255, 128, 0), with at most three
					// decimals, invariant culture and a trailing space.
					_result = string.Format(CultureInfo.InvariantCulture, "{0:0.###} {1:0.###} {2:0.###} {3}{4}",
						x, y, z, A_0 ? "RG" : "rg", " ");
					rgbCache[by] = _result;
				}
			}

			return (_result);
		}

		private string FormatGray(bool A_0)
		{
			int a = 7;
			string _result;

			float x = this.Brightness;
			lock (grayCacheLock) {
				Hashtable cache = A_0 ? strokeGrayCache : fillGrayCache;
				object cached = cache[x];
				if (cached != null) {
					_result = cached.ToString();
				}
				else {
					// Uses the averaged Brightness, so a gray of (128, 128, 128) gives "0.502 g ".
					_result = string.Format(CultureInfo.InvariantCulture, "{0:0.###} {1}{2}",
						x, A_0 ? "G" : "g", " ");
					cache[x] = _result;
				}
			}
			return (_result);
		}

		private string FormatCmyk(bool A_0)
		{
			int a = 5;
			// Not cached, unlike the RGB and gray forms, because it is built from four floats.
			return string.Format(CultureInfo.InvariantCulture, "{0:0.###} {1:0.###} {2:0.###} {3:0.###} {4}{5}",
				cyan, magenta, yellow, black, A_0 ? "K" : "k", " ");
		}

		private void AppendRgb(StringBuilder A_0, bool A_1)
		{
			int a = 9;

			float b = this.Red8 / 255f;
			float c = this.Green8 / 255f;
			float x = this.Blue8 / 255f;

			A_0.Append(ConversionHelper.FormatNumber(b));
			A_0.Append(" ");

			A_0.Append(ConversionHelper.FormatNumber(c));
			A_0.Append(" ");

			A_0.Append(ConversionHelper.FormatNumber(x));
			A_0.Append(" ");

			// Unlike FormatRgb, the Append methods add no space after the operator.
			if (A_1) {
				A_0.Append("RG");

				return;
			}

			A_0.Append("rg");
		}

		private void AppendCmyk(StringBuilder A_0, bool A_1)
		{
			int a = 12;

			A_0.Append(ConversionHelper.FormatNumber(cyan));
			A_0.Append(" ");

			A_0.Append(ConversionHelper.FormatNumber(magenta));
			A_0.Append(" ");

			A_0.Append(ConversionHelper.FormatNumber(yellow));
			A_0.Append(" ");

			A_0.Append(ConversionHelper.FormatNumber(black));
			A_0.Append(" ");

			if (A_1) {
				A_0.Append("K");
				return;
			}

			A_0.Append("k");
		}

		private void AppendGray(StringBuilder A_0, bool A_1)
		{
			int a = 1;

			A_0.Append(ConversionHelper.FormatNumber(this.Brightness));
			A_0.Append(" ");

			if (A_1) {
				A_0.Append("G");
				return;
			}

			A_0.Append("g");
		}

		internal string FormatAs(LineCapStyle2 A_0, bool A_1)
		{
			// An unset color, or a LineCapStyle2 value other than the three handled, yields an
			// empty string.
			if (IsUnset) {
				return string.Empty;
			}

			if (A_0 == LineCapStyle2.Solid2) {
				return this.FormatRgb(A_1);
			}
			else if (A_0 == LineCapStyle2.Cmyk) {
				return this.FormatCmyk(A_1);
			}
			else if (A_0 == LineCapStyle2.Gray) {
				return this.FormatGray(A_1);
			}

			return string.Empty;
		}

		internal ElementList ToColorList()
		{
			ElementList _result = new ElementList();

			// Only the RGB fractions in 0..1 are listed; alpha and CMYK are left out.
			_result.AppendItem(new NumericElement(this.Red8 / 255f)); _result.AppendItem(new NumericElement(this.Green8 / 255f));
			_result.AppendItem(new NumericElement(this.Blue8 / 255f));

			return _result;
		}

		internal void AppendTo(StringBuilder A_0, LineCapStyle2 A_1, bool A_2)
		{
			// A null builder throws instead of being ignored.
			if (A_0 == null) {
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 15));
			}

			if (IsUnset) {
				A_0.Append(string.Empty);
			}
			else if (A_1 == LineCapStyle2.Solid2) {
				this.AppendRgb(A_0, A_2);
			}
			else if (A_1 == LineCapStyle2.Cmyk) {
				this.AppendCmyk(A_0, A_2);
			}
			else if (A_1 == LineCapStyle2.Gray) {
				this.AppendGray(A_0, A_2);
			}
		}

		private void UpdateCmyk(byte A_0, byte A_1, byte A_2)
		{
			float c = A_0 / 255f;
			float x = A_1 / 255f;
			float y = A_2 / 255f;

			// Black is the smallest of the three inverted fractions; for pure red (255, 0, 0) that
			// is min(0, 1, 1) = 0.
			float @as = ConversionHelper.MinOfThree(1f - c, 1f - x, 1f - y);

			// Divides what is left after black by 1 − black, giving red as cyan 0, magenta 1,
			// yellow 1; black 1 would divide by zero, so that case sets all three to 0.
			float by = @as == 1f ? 0f : (1f - c - @as) / (1f - @as);
			float @do = @as == 1f ? 0f : (1f - x - @as) / (1f - @as);
			float @if = @as == 1f ? 0f : (1f - y - @as) / (1f - @as);

			this.black = @as;
			this.cyan = by;
			this.magenta = @do;
			this.yellow = @if;
		}

		private void UpdateRgb(float A_0, float A_1, float A_2, float A_3)
		{
			// Each channel is ink plus black scaled into the remaining range, then inverted; cyan
			// 0 with black 0.5 gives 127.5, and red becomes (byte)127.5 = 127.
			float x = A_3 * 255f;

			float c = A_0 * (255f - x) + x;
			float y = A_1 * (255f - x) + x;
			float @as = A_2 * (255f - x) + x;

			// Math.Min keeps the subtraction from going below zero before the byte cast.
			this.red = (byte)(255f - Math.Min(255f, c));
			this.green = (byte)(255f - Math.Min(255f, y));
			this.blue = (byte)(255f - Math.Min(255f, @as));
		}

		private static bool ColorsEqual(Color A_0, Color A_1)
		{
			// ANDs four 0/1 flags, so the result is true only when alpha, red, green and blue all
			// match.
			return (1 & (A_0.A == A_1.A ? 1 : 0) & (A_0.R == A_1.R ? 1 : 0) & (A_0.G == A_1.G ? 1 : 0) & (A_0.B == A_1.B ? 1 : 0)) != 0;
		}
	}
}
