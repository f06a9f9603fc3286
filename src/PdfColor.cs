using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace EvoPdf
{
	/// <summary>
	/// Methods and properties for working with color
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
    public class PdfColor
    {
		/// <summary>
		/// Every color wraps one ColorValue. All component properties read and write it directly.
		/// </summary>
		internal talvira.ColorValue Native;

		/// <summary>
		/// Empty is a single shared instance, and its setters write its Native like any other
		/// instance's.
		/// </summary>
		private static PdfColor emptyColor;

        /// <summary>
        /// Initializes a new instance of the <see cref="EvoPdf.PdfColor"/> class based
        /// on a system color
        /// </summary>
        /// <param name="color">System color</param>
        public PdfColor(Color color)
		{
			try
			{
				// Any failure in the native constructor is rethrown with only its message kept.
				Native = new talvira.ColorValue(color);
			}
			catch (Exception o2)
			{
				throw new PdfDocumentException(string.Format("Could not create the PDF color from the system color. {0}", o2.Message));
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EvoPdf.PdfColor"/> class based
		/// on a gray level
		/// </summary>
		/// <param name="gray">Gray level</param>
		public PdfColor(float gray)
		{
			try
			{
				Native = new talvira.ColorValue(gray);
			}
			catch (Exception o2)
			{
				throw new PdfDocumentException(string.Format("Could not create the PDF color from the gray level. {0}", o2.Message));
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EvoPdf.PdfColor"/>
		/// class based on a RGB color
		/// </summary>
		/// <param name="red">Red level (value between 0 and 255)</param>
		/// <param name="green">Green level (value between 0 and 255)</param>
		/// <param name="blue">Blue level (value between 0 and 255)</param>
		public PdfColor(byte red, byte green, byte blue)
		{
			try
			{
				// The byte parameters keep each RGB level within 0 to 255 by type.
				Native = new talvira.ColorValue(red, green, blue);
			}
			catch (Exception o2)
			{
				throw new PdfDocumentException(string.Format("Could not create the PDF color from the RGB levels. {0}", o2.Message));
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EvoPdf.PdfColor"/>
		/// class based on a CMYK color
		/// </summary>
		/// <param name="cyan">Cyan level (value between 0 and 1)</param>
		/// <param name="magenta">Magenta level (value between 0 and 1)</param>
		/// <param name="yellow">Yellow level (value between 0 and 1)</param>
		/// <param name="key">Black level (value between 0 and 1)</param>
		public PdfColor(float cyan, float magenta, float yellow, float key)
		{
			try
			{
				// No range check is made here; the values are passed to ColorValue as given.
				Native = new talvira.ColorValue(cyan, magenta, yellow, key);
			}
			catch (Exception o2)
			{
				throw new PdfDocumentException(string.Format("Could not create the PDF color from the CMYK levels. {0}", o2.Message));
			}
		}

		static PdfColor()
		{
			// Empty is built once, by converting ColorValue.DefaultValue to a System.Drawing.Color
			// and back.
			emptyColor = new PdfColor(talvira.ColorValue.ToColor(talvira.ColorValue.DefaultValue));
		}

		/// <summary>
		/// A color with no values.
		/// None of the properties like Alpha, Red, Gray, CMYK etc. and none of the methods
		/// applied to this instance have any effect
		/// </summary>
		public static PdfColor Empty => emptyColor;

        /// <summary>
        /// Gets or sets the red component of the color
        /// </summary>
        public byte Red
		{
			get
			{
				return Native.Red8;
			}
			set
			{
				Native.Red8 = value;
			}
		}

		/// <summary>
		/// Gets or sets the blue component of the color
		/// </summary>
		public byte Blue
		{
			get
			{
				return Native.Blue8;
			}
			set
			{
				Native.Blue8 = value;
			}
		}

		/// <summary>
		/// Gets or sets the green component of the color
		/// </summary>
		public byte Green
		{
			get
			{
				return Native.Green8;
			}
			set
			{
				Native.Green8 = value;
			}
		}

		/// <summary>
		/// Gets or sets the gray level (if the color is converted in gray)
		/// </summary>
		public float Gray
		{
			get
			{
				return Native.Brightness;
			}
			set
			{
				Native.Brightness = value;
			}
		}

		/// <summary>
		/// Gets or sets the cyanic component of the color
		/// </summary>
		public float Cyan
		{
			get
			{
				return Native.Cyan;
			}
			set
			{
				Native.Cyan = value;
			}
		}

		/// <summary>
		/// Gets or sets the magenta component of the color
		/// </summary>
		public float Magenta
		{
			get
			{
				return Native.Magenta;
			}
			set
			{
				Native.Magenta = value;
			}
		}

		/// <summary>
		/// Gets or sets the yellow component of the color
		/// </summary>
		public float Yellow
		{
			get
			{
				return Native.Yellow;
			}
			set
			{
				Native.Yellow = value;
			}
		}

		/// <summary>
		/// Gets or sets the black component of the color
		/// </summary>
		public float Key
		{
			get
			{
				return Native.Black;
			}
			set
			{
				Native.Black = value;
			}
		}

		/// <summary>
		/// Converts a .NET color to a PdfColor
		/// </summary>
		/// <param name="color">.NET color</param>
		/// <returns>Returns a PdfColor</returns>
		public static implicit operator PdfColor(Color color)
		{
			// Each implicit conversion allocates a new PdfColor.
			return new PdfColor(color);
		}

		/// <summary>
		/// Converts this instanfe of PdfColor in a .NET color
		/// </summary>
		/// <param name="color">The instance of PdfColor that is converted</param>
		/// <returns>Returns a .NET Color</returns>
		public static implicit operator Color(PdfColor color)
		{
			Color toReturn;
			try
			{
				// A null PdfColor throws when Native is read inside the try, so it surfaces as
				// PdfDocumentException.
				toReturn = talvira.ColorValue.ToColor(color.Native);
			}
			catch (Exception o2)
			{
				throw new PdfDocumentException(string.Format("Could not convert the PDF color to a system color. {0}", o2.Message));
			}

			return toReturn;
		}
	}
}
