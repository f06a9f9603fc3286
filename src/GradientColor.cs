namespace EvoPdf
{
	/// <summary>
	/// Thin wrapper over a native gradient brush. Every property reads and writes the native object
	/// directly, and no value is cached here.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class GradientColor
	{
		#region Constructors

		/// <summary>
		/// Constructor for GradientColor class.
		/// </summary>
		/// <param name="gradientDirection">Direction for gradient</param>
		/// <param name="start">Start color</param>
		/// <param name="end">End color</param>
		public GradientColor(GradientDirection gradientDirection, PdfColor start, PdfColor end)
		{
			// The native brush is created once, from both colours and the mapped direction. Later
			// property sets change that same brush.
			NativeGradient = talvira.Document2.ln(start, end, talvira.EnumMapper.ToLinearGradientMode(gradientDirection));
		}

		#endregion


		#region Public Properties

		/// <summary>
		/// Gets or sets gradient start color.
		/// </summary>
		public PdfColor StartColor
		{
			get
			{
				// The start colour is read back through ForeColor and the end colour through
				// BackColor, while the setters use the StartColor and EndColor setters.
				return (PdfColor)NativeGradient.ForeColor();
			}
			set
			{
				NativeGradient.set_StartColor(value);
			}
		}

		/// <summary>
		/// Gets or sets gradient end color.
		/// </summary>
		public PdfColor EndColor
		{
			get
			{
				return (PdfColor)NativeGradient.BackColor();
			}
			set
			{
				NativeGradient.set_EndColor(value);
			}
		}

		/// <summary>
		/// Gets or sets gradient direction.
		/// </summary>
		public GradientDirection GradientDirection
		{
			get
			{
				return talvira.EnumMapper.ToGradientDirection(NativeGradient.Direction());
			}
			set
			{
				NativeGradient.set_GradientMode(talvira.EnumMapper.ToLinearGradientMode(value));
			}
		}
		#endregion

		// Instance Fields
		internal talvira.IGradientBrush NativeGradient;
	}
}
