using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using talvira;

namespace EvoPdf
{
	/// <summary>
	/// Font resource used to create text elements added to pdf document
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PdfFont
	{
		/// <summary>
		/// Every member forwards to this native font, which is set only through FromNative.
		/// </summary>
		internal ActionSet NativeFont;

		/// <summary>
		/// Gets the name of the font family
		/// </summary>
		public String FontFamily
		{
			get
			{
				// The properties are not wrapped, so native failures surface unchanged, unlike the
				// methods below.
				return this.NativeFont.GetFamilyName();
			}
		}

		/// <summary>
		/// Gets the height, in world units, of the font 
		/// </summary>
		public float Height
		{
			get
			{
				return this.NativeFont.GetFontSize();
			}
		}

		/// <summary>
		/// Gets or sets the em-size of this PdfFont 
		/// </summary>
		public float Size
		{
			get
			{
				return this.NativeFont.Size;
			}
			set
			{
				this.NativeFont.Size = value;
			}
		}

		/// <summary>
		/// Gets the base font family (serif, sans serif, or monospace) of the current font
		/// </summary>
		public StdFontBaseFamily FontBaseFamily
		{
			get
			{
				return EnumMapper.ToStdFontFamily(this.NativeFont.Encoding);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the text rendered with the font has underline style applied
		/// </summary>
		public bool IsUnderline
		{
			get
			{
				return this.NativeFont.IsItalic;
			}
			set
			{
				this.NativeFont.IsItalic = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the text rendered with the font is struck out
		/// </summary>
		public bool IsStrikeout
		{
			get
			{
				return this.NativeFont.IsBold;
			}
			set
			{
				this.NativeFont.IsBold = value;
			}
		}

		/// <summary>
		/// The constructor is private so that instances come only from FromNative.
		/// </summary>
		private PdfFont()
		{
		}

		internal static PdfFont FromNative(ActionSet font)
		{
			// The font is not checked here. A null font fails later, on first use.
			return new PdfFont { NativeFont = font };
		}

		/// <summary>
		/// Returns the font width of a character in point units
		/// </summary>
		/// <param name="c">The character</param>
		public float GetCharWidth(char c)
		{
			try
			{
				return this.NativeFont.GetCharWidth(c);
			}
			catch (Exception e)
			{
				// The original exception type and stack are dropped; only the message is kept.
				throw new PdfDocumentException(String.Format("Error: {0}", e.Message));
			}
		}

		/// <summary>
		/// Returns the font width of a string in point units
		/// </summary>
		/// <param name="text">The text string</param>
		public float GetTextWidth(string text)
		{
			try
			{
				return this.NativeFont.GetStringWidth(text);
			}
			catch (Exception e)
			{
				throw new PdfDocumentException(String.Format("Error: {0}", e.Message));
			}
		}

		/// <summary>
		/// Returns the font width and height of a string in point units, using the horizontal and linegap specifications
		/// </summary>
		/// <param name="text">The text string</param>
		public SizeF GetTextSize(string text)
		{
			try
			{
				return this.NativeFont.MeasureStringSize(text);
			}
			catch (Exception e)
			{
				throw new PdfDocumentException(String.Format("Error: {0}", e.Message));
			}
		}

		/// <summary>
		/// Returns a system font object that matches the current PdfFont object
		/// </summary>
		public Font GetSystemFont()
		{
			try
			{
				return this.NativeFont.GetDrawingFont();
			}
			catch (Exception e)
			{
				throw new PdfDocumentException(String.Format("Error: {0}", e.Message));
			}
		}



		/// <summary>
		/// Clone this font including the underlying PDF font resource in the destination document
		/// </summary>
		/// <param name="document">The destination document</param>
		public PdfFont Clone(Document document)
		{
			try
			{
				// A font subset is created in the destination document. A null document throws
				// inside the try and is wrapped.
				return PdfFont.FromNative(this.NativeFont.CreateFontSubset(document.NativeDocument));
			}
			catch (Exception e)
			{
				throw new PdfDocumentException(String.Format("Error: {0}", e.Message));
			}
		}
	}

}
