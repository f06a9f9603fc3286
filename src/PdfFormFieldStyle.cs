/*
 * Exposes a native appearance object's border style and colors as public PDF types, converting
 * them on each access. Border styles pass through talvira.EnumMapper in both directions. Each
 * color read builds a new PdfColor from the native value, and each write passes the color's Native
 * value down. The constructor is private, so instances come from FromNative, which always sets
 * NativeStyle to a non-null object.
 */
using System.Runtime.InteropServices;
using ColorValue = talvira.ColorValue;
namespace EvoPdf
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PdfFormFieldStyle
	{
		private PdfFormFieldStyle()
		{
		}

		internal static PdfFormFieldStyle FromNative(talvira.AppearanceBase style)
		{
			// A null native style is rejected here, so no property of a created style starts from
			// a null NativeStyle.
			if (style == null)
			{
				throw new PdfDocumentException("Could not get the form field style.");
			}
			return new PdfFormFieldStyle
			{
				NativeStyle = style
			};
		}

		public PdfBorderStyle BorderStyle
		{
			get
			{
				return talvira.EnumMapper.ToBorderStyle(this.NativeStyle.GetBorderStyle());
			}
			set
			{
				this.NativeStyle.SetBorderStyle(talvira.EnumMapper.ConvertBorderStyle(value));
			}
		}

		public PdfColor BackColor
		{
			get
			{
				return new PdfColor(ColorValue.ToColor(this.NativeStyle.GetBackColor()));
			}
			set
			{
				this.NativeStyle.SetBackColor(value.Native);
			}
		}

		public PdfColor ForeColor
		{
			get
			{
				return new PdfColor(ColorValue.ToColor(this.NativeStyle.GetForeColor()));
			}
			set
			{
				this.NativeStyle.SetForeColor(value.Native);
			}
		}

		public PdfColor BorderColor
		{
			get
			{
				return new PdfColor(ColorValue.ToColor(this.NativeStyle.GetBorderColor()));
			}
			set
			{
				this.NativeStyle.SetBorderColor(value.Native);
			}
		}

		internal talvira.AppearanceBase NativeStyle;
	}
}
