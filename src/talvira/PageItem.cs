/*
 * Builds a PDF tiling pattern: a content stream whose dictionary carries the pattern entries, laid
 * out from a bounding rectangle and an optional transform. ApplyTo puts every dictionary entry and
 * then hands the writer to the base ContentBuffer. Drawing goes through the graphics object from
 * Metadata, and nested elements come from the base class children. The resources node, the
 * graphics writer and the name are set up on first use or at construction.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal class PageItem : ContentBuffer, IPlaceableElement, IAnnotationHolder, ISizedElement
	{
		private RectangleF bounds;
		private OutlineNode offset;
		private TransformBuilder transform;
		private string itemName;
		private IPdfGraphics graphics;
		private Document2 document;
		private bool visible = true;
		private ZoomMode mode = ZoomMode.Default;

		/// <summary>
		/// Rejects a null document, since the document supplies both the item name and the graphics
		/// writer.
		/// </summary>
		public PageItem(Document2 document, RectangleF bounds)
		{
			if (document == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
			}

			this.document = document;
			this.HasName = this.document.NextItemName();
			this.bounds = bounds;
		}

		public SizeF Size()
		{
			return this.bounds.Size;
		}

		public void set_BoundsSize(SizeF value)
		{
			if (this.bounds.Size != value)
			{
				this.bounds.Size = value;
			}
		}

		public PointF Origin()
		{
			return this.bounds.Location;
		}

		public void set_BoundsLocation(PointF value)
		{
			if (this.bounds.Location != value)
			{
				this.bounds.Location = value;
			}
		}

		public RectangleF Bounds()
		{
			return this.bounds;
		}

		public void set_Bounds(RectangleF value)
		{
			if (this.bounds != value)
			{
				this.bounds = value;
			}
		}

		/// <summary>
		/// Creates the node on first read, so WriteOffset always has a non-null value to store
		/// under Resources.
		/// </summary>
		OutlineNode IPlaceableElement.Offset()
		{
			if (this.offset == null)
			{
				this.offset = new OutlineNode();
			}

			return this.offset;
		}

		void IPlaceableElement.Style(OutlineNode value)
		{
			if (this.offset != value)
			{
				this.offset = value;
			}
		}

		public float Left()
		{
			return 0f;
		}

		public float Top()
		{
			return 0f;
		}

		public float Right()
		{
			return 0f;
		}

		public float Bottom()
		{
			return 0f;
		}

		public Vector4 Outline()
		{
			return Vector4.Zero();
		}

		public TransformBuilder Settings
		{
			get
			{
				return this.transform;
			}
		}

		public string ItemName
		{
			get
			{
				return this.itemName;
			}
		}

		public string HasName
		{
			set
			{
				if (this.itemName != value)
				{
					this.itemName = value;
				}
			}
		}

		public bool Visible
		{
			get
			{
				return this.visible;
			}
		}

		public ZoomMode Mode()
		{
			return this.mode;
		}

		public void Mode(ZoomMode value)
		{
			if (this.mode != value)
			{
				this.mode = value;
			}
		}

		/// <summary>
		/// Creates the content stream writer on the first call and returns that same instance
		/// afterwards, so all drawing for this item goes to one writer.
		/// </summary>
		public IPdfGraphics Metadata()
		{
			if (this.graphics == null)
			{
				this.graphics = new ContentStreamWriter(this.document, (IPlaceableElement)this);
			}

			return this.graphics;
		}

		public ElementCollection2 Anchor()
		{
			return base.GetChildren();
		}

		private IPlaceableElement Placeable
		{
			get
			{
				return this;
			}
		}

		IPlaceableElement IPlaceableElement.WithVisibility(bool visible)
		{
			return this;
		}

		/// <summary>
		/// Every dictionary entry is put before the base call, so the entries already exist when
		/// the base class uses the writer.
		/// </summary>
		public override void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 15));
			}

			this.WriteDictionary();
			this.WriteTransform();
			base.ApplyTo(writer);
		}

		private void WriteDictionary()
		{
			this.WriteType();
			this.WriteVersion();
			this.WriteVisibility();
			this.WriteMode();
			this.WriteBounds();
			this.WriteWidth();
			this.WriteHeight();
			this.WriteOffset();
		}

		private void WriteOffset()
		{
			((ElementDictionary)this).Put("Resources", (IStreamState)this.Placeable.Offset());
		}

		private void WriteTransform()
		{
			this.WriteMatrix();
		}

		private void WriteType()
		{
			ViewerPreference type = new ViewerPreference("Pattern");
			((ElementDictionary)this).Put("Type", (IStreamState)type);
		}

		private void WriteVersion()
		{
			PdfNumber version = new PdfNumber(1L);
			((ElementDictionary)this).Put("PatternType", (IStreamState)version);
		}

		/// <summary>
		/// Follows the PDF PaintType codes: 1 when Visible is true, otherwise 2.
		/// </summary>
		private void WriteVisibility()
		{
			long flags = this.Visible ? 1L : 2L;
			PdfNumber number = new PdfNumber(flags);
			((ElementDictionary)this).Put("PaintType", (IStreamState)number);
		}

		/// <summary>
		/// Writes the enum's underlying integer as TilingType, so the ZoomMode values must match
		/// the PDF tiling type numbers.
		/// </summary>
		private void WriteMode()
		{
			PdfNumber number = new PdfNumber((long)(int)this.Mode());
			((ElementDictionary)this).Put("TilingType", (IStreamState)number);
		}

		/// <summary>
		/// The BBox covers exactly the stored bounds, origin and size alike.
		/// </summary>
		private void WriteBounds()
		{
			BoundedElement element = new BoundedElement(new RectangleF(this.Origin(), this.Size()));
			((ElementDictionary)this).Put("BBox", (IStreamState)element);
		}

		/// <summary>
		/// The cast truncates toward zero, so a width of 12.7 gives an XStep of 12. The tile
		/// spacing therefore ignores the origin and the fractional part of the size.
		/// </summary>
		private void WriteWidth()
		{
			SizeF size = this.Size();
			PdfNumber width = new PdfNumber((long)size.Width);
			((ElementDictionary)this).Put("XStep", (IStreamState)width);
		}

		private void WriteHeight()
		{
			SizeF size = this.Size();
			PdfNumber height = new PdfNumber((long)size.Height);
			((ElementDictionary)this).Put("YStep", (IStreamState)height);
		}

		/// <summary>
		/// Matrix is left out when no transform is set, and the PDF default identity matrix then
		/// applies.
		/// </summary>
		private void WriteMatrix()
		{
			if (this.Settings != null)
			{
				((ElementDictionary)this).Put("Matrix", (IStreamState)ConversionHelper.ToMatrixData(this.Settings.Transform()));
			}
		}
	}
}
