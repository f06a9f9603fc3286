using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using talvira;

namespace EvoPdf
{
	/// <summary>
	/// Pdf graphic element that is located on a page.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class PageGraphicElement : PageElement
	{ 
		//
		// Constructors 
		//
		internal PageGraphicElement()
		{
            this._lineStyle = new LineStyle();
			try
			{
				Graphics = Document2.ᜬ();
			}
			catch
			{
				throw new PdfDocumentException("Cannot initialize the Pdf Converter library");
			}
        }

        /// <summary>
        /// Translates the current graphic
        /// </summary>
        /// <param name="tx">Translate the current graphic horizontally by this value expressed in points</param>
        /// <param name="ty">Translate the current graphic vertically by this value expressed in points</param>
        public void Translate(float tx, float ty)
        {
            try
            {
                Graphics.SetEngineOffset(tx, ty);
            }
            catch
            {
                throw new PdfDocumentException("Cannot initialize the Pdf Converter library");
            }
            _translated = true;
        }

        /// <summary>
        /// The element will be translated with specified horizontal and vertical points
        /// </summary>
        public bool Translated
        {
            get {
                return _translated;
            }
        }

        /// <summary>
        /// Scales the current graphic
        /// </summary>
        /// <param name="sx">A float that specifies the horizontal scaling factor </param>
        /// <param name="sy">A float that specifies the vertical scaling factor </param>
        public void Scale(float sx, float sy)
        {
            try
            {
                Graphics.SetEnginePoint(sx, sy);
            }
            catch
            {
                throw new PdfDocumentException("Cannot initialize the Pdf Converter library");
            }
            _scaled = true;
        }

        /// <summary>
        /// The element will be scaled with specified Scale horizontal and vertical transformation
        /// </summary>
        public bool Scaled
        {
            get
            {
                return _scaled;
            }
        }

        /// <summary>
        /// Rotates the current graphic
        /// </summary>
        /// <param name="rotateAngle">A float that specifies the rotate angle</param>
        public void Rotate(float rotateAngle)
        {
            try
            {
                Graphics.SetEngineScale(rotateAngle);
            }
            catch
            {
                throw new PdfDocumentException("Cannot initialize the Pdf Converter library");
            }
            _rotated = true;
        }

        /// <summary>
        /// The element will be rotated to specified angle
        /// </summary>
        public bool Rotated
        {
            get
            {
                return _rotated;
            }
        }

        /// <summary>
        /// Skews the current graphic
        /// </summary>
        /// <param name="skewXAngle">A float that specifies the horizontal skew angle</param>
        /// <param name="skewYAngle">A float that specifies the vertical skew angle</param>
        public void Skew(float skewXAngle, float skewYAngle)
        {
            try
            {
                Graphics.SetEngineRect(skewXAngle, skewYAngle);
            }
            catch
            {
                throw new PdfDocumentException("Cannot initialize the Pdf Converter library");
            }
            _skewed = true;
        }

        /// <summary>
        /// The element will be skewed with specified horizontal and vertical skew angle
        /// </summary>
        public bool Skewed
        {
            get
            {
                return _skewed;
            }
        }

		/// <summary>
		/// Gets or sets the background color.
		/// </summary>
		public PdfColor BackColor 
		{
			get
			{
				return _backColor;
			}
			set
			{
				_backColor = value;
			}
		} 

		/// <summary>
		/// Gets or sets the fore color.
		/// </summary>
		public PdfColor ForeColor 
		{
			get
			{
				return _foreColor;
			}
			set
			{
				_foreColor = value;
			}
		} 

		/// <summary>
		/// Gets or sets the element opacity. Value between 0(transparent) and 100(Opaque).
		/// </summary>
		public int Opacity
		{
			get
			{
				return _opacity;
			}
			set	
			{
				_opacity = value;
			}
		}

		/// <summary>
		/// Gets or sets the blending used when inserting elements on Pdf Page.
		/// </summary>
		public Blending Blending
		{
			get
			{
				return _blending;
			}
			set	
			{
				_blending = value;
			}
		}

		/// <summary>
		/// LineStyle used to draw lines in element
		/// </summary>
		public LineStyle LineStyle
		{
			get
			{
				return _lineStyle;
			}
			set	
			{
				_lineStyle = value;
			}
		}

		/// <summary>
		/// Gets or sets the Gradient used to paint the element. 
		/// </summary>
		public GradientColor Gradient 
		{
			get
			{
				return _gradient;
			}
			set
			{
				_gradient = value;
			}
		} 

		/// <summary>
		/// Gets or sets the clip rectangle for the element.
		/// </summary>
		public RectangleF ClipRectangle
		{
			get
			{
				return _clipRectangle;
			}
			set	
			{
				_clipRectangle = value;
			}
		}

		/// <summary>
		/// Internal method that should only be used inside EvoPdf libraries 
		/// </summary>
		internal void ApplyGraphicsState(IPdfGraphics graphics)
		{
			Graphics.Background(this.BackColor.Native);
			Graphics.Foreground(this.ForeColor.Native);
			Graphics.Brush((this.Gradient == null) ? null : this.Gradient.NativeGradient);
			Graphics.Direction(EnumMapper.ConvertLineJoin(this.LineStyle.LineJoinStyle));
			Graphics.Alignment(EnumMapper.ConvertLineCap(this.LineStyle.LineCapStyle));
			Graphics.Spacing(this.LineStyle.LineWidth);
			if (this.LineStyle.LineDashStyle != LineDashStyle.Default)
				Graphics.Source(DashPattern.FromDashStyle(EnumMapper.ToDashStyle(this.LineStyle.LineDashStyle), this.LineStyle.LineWidth));
			Graphics.Container(graphics.CreateStyledRun(this._opacity, EnumMapper.ConvertBlending(_blending)));
		}

		//
		// Fields 
		//
		internal IPdfWriterOptions Graphics;
		private bool _translated = false;
		private bool _rotated = false;
		private bool _skewed = false;
		private bool _scaled = false;
		private System.Drawing.RectangleF _clipRectangle = System.Drawing.RectangleF.Empty;
		private int _opacity = 100;
		private Blending _blending;
		private GradientColor _gradient = null;
		private PdfColor _backColor = PdfColor.Empty;
		private PdfColor _foreColor = PdfColor.Empty;
		private LineStyle _lineStyle = null;
	}
}
