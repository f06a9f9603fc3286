using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace talvira
{
	//the drawing objects of the document: shadings, patterns, forms, gradients, graphics states and image settings
	internal partial class Document2
	{
		//an axial shading dictionary
		public ObjectNode CreateObject(FontVariant type)
		{
			ContentNode shading = new ContentNode();
			this.lm(shading);
			return shading;
		}

		//a shading pattern dictionary
		public ActionNode CreateObject(EncodingVariant type)
		{
			PageViewerSettings pattern = new PageViewerSettings();
			this.lm(pattern);
			return pattern;
		}

		public static IGradientBrush ln(Color start, Color end, LinearGradientMode mode)
		{
			return new GradientFill(mode, start, end);
		}

		public IGradientBrush lm(Color start, Color end, LinearGradientMode mode)
		{
			return Document2.ln(start, end, mode);
		}

		//a tiling template (texture brush)
		public IAnnotationHolder lm(Size size)
		{
			return new PageBox(this, new RectangleF(PointF.Empty, size));
		}

		//a form XObject
		public IBoundedElement ln(SizeF size)
		{
			return this.CreateBox(new RectangleF(PointF.Empty, size));
		}

		public IBoundedElement CreateBox(RectangleF bounds)
		{
			BoxElement form = new BoxElement(this, bounds);
			this.lm(form);
			return form;
		}

		public IBoundedElement lm(RectangleF bounds)
		{
			return this.CreateBox(bounds);
		}

		public PageItem CreatePageItem(RectangleF bounds)
		{
			PageItem item = new PageItem(this, bounds);
			this.lm(item);
			return item;
		}

		//an ExtGState dictionary
		public IImageSettings CreateContainer()
		{
			return new DisplaySettings();
		}

		public IImageSettings ln(int opacity)
		{
			return new DisplaySettings(opacity);
		}

		public bool AllowsSoftMask()
		{
			return this.ᜰ();
		}

		//the resource name of a new image XObject
		public string ImageFilter()
		{
			return this.CreateResourceName();
		}

		//PDF/X asks for CMYK images
		public ZoomMode2 ColorConversion()
		{
			return this.ᜱ();
		}

		public LineCapStyle2 ImageColorType()
		{
			return this.GetLineCapStyle();
		}
	}
}
