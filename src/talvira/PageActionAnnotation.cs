/*
 * Builds a PDF text field widget. It stores a caption, a font and a maximum length, and on write
 * it emits the field dictionary and draws the caption into its rectangle. The constructor and the
 * set_ methods keep state in the font and index fields and in the base class flags.
 * InitializeItems adds the fixed entries. WriteTo needs a non-null caption and font; it settles
 * the font, writes the "DA" string and paints the text.
 */
using System;
using System.Drawing;
using System.Text;
using EvoPdf;

namespace talvira
{
	internal class PageActionAnnotation : PdfElement, IDisplayItem, IFormControl
	{
		public string Name()
		{
			return this.GetCaption();
		}

		/// <summary>
		/// Null is rejected before the value reaches GetInteger.
		/// </summary>
		public void set_Label(string A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("ุๅ๏๋เ๐ฯื", 14));
			}
			this.GetInteger(A_0);
		}

		public FontInfo Layout()
		{
			return this.font;
		}

		/// <summary>
		/// The font is resolved and stored only when a different instance is passed, so passing the
		/// same reference keeps the stored one.
		/// </summary>
		public void set_Page(FontInfo A_0)
		{
			if (this.font != A_0)
			{
				this.font = ConversionHelper.Resolve(A_0);
			}
		}

		/// <summary>
		/// Returns true when the Hidden bit is set; WriteTo uses this to choose inset layout over
		/// single-line drawing.
		/// </summary>
		public bool Visible()
		{
			return (this.GetFlags() & FieldFlags.Hidden) != 0;
		}

		public void set_IsHidden(bool A_0)
		{
			if (A_0)
			{
				this.SetFlags(this.GetFlags() | FieldFlags.Hidden);
				return;
			}
			this.SetFlags(this.GetFlags() & ~FieldFlags.Hidden);
		}

		/// <summary>
		/// Returns true when the Locked bit is set, which makes WriteTo mask the caption.
		/// </summary>
		public bool Enabled()
		{
			return (this.GetFlags() & FieldFlags.Locked) != 0;
		}

		public void set_IsLocked(bool A_0)
		{
			if (A_0)
			{
				this.SetFlags(this.GetFlags() | FieldFlags.Locked);
				return;
			}
			this.SetFlags(this.GetFlags() & ~FieldFlags.Locked);
		}

		public int Index()
		{
			return this.index;
		}

		/// <summary>
		/// A negative value throws only when it differs from the current index; zero leaves MaxLen
		/// out.
		/// </summary>
		public void set_PageIndex(int A_0)
		{
			if (this.index != A_0)
			{
				if (A_0 < 0)
				{
					throw new Exception(ViewerPreferences.DecryptString("ุๅ๏๋เ๐ฯื", 12));
				}
				this.index = A_0;
			}
		}

		public PageActionAnnotation(IRenderOptions A_0, RectangleF A_1, string A_2, FontInfo A_3, ElementFactory A_4) : base(A_0, A_1)
		{
			if (A_2 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("ุๅ๏๋เ๐ฯื", 14));
			}
			if (A_3 == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("ุๅ๏๋เ๐ฯื", 14));
			}
			this.GetInteger(A_2);
			this.set_Page(A_3);
			this.Painter = A_4;
		}

		protected internal override string GetRootKey()
		{
			return "Tx";
		}

		protected override void InitializeItems()
		{
			// A Q value of 0 means left-aligned text.
			base.InitializeItems();
			this.AddIndexEntry();
			this.Add("Q", new PdfNumber(0L));
		}

		protected override void WriteTo(Document2 A_0)
		{
			if (this.GetCaption() == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 9));
			}
			if (this.Layout() == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 9));
			}
			if (this.Painter != null)
			{
				// A glyph font that is not an EmbeddedFont goes to the painter as is. Otherwise
				// the painter's default font replaces it, keeping size, italic, bold, embedding
				// and vertical settings; with no default, nothing changes.
				if (!((this.Layout() as SynchronizedFont).GetGlyphFont() is EmbeddedFont))
				{
					this.Painter.ApplyFont(this.Layout());
				}
				else
				{
					FontBase fontBase = this.Painter.GetDefaultFont();
					if (fontBase != null)
					{
						SynchronizedFont synchronizedFont = new SynchronizedFont(fontBase);
						synchronizedFont.Size = this.Layout().Size;
						synchronizedFont.IsItalic = this.Layout().IsItalic;
						synchronizedFont.IsBold = this.Layout().IsBold;
						synchronizedFont.IsEmbedded = this.Layout().IsEmbedded;
						synchronizedFont.IsVertical = this.Layout().IsVertical;
						this.set_Page(synchronizedFont);
					}
				}
			}
			if (this.GetPage().ᦽ() != 0)
			{
				this.DrawMarker(this.GetDocument().Metadata());
			}
			else
			{
				this.DrawElement(this.GetDocument().Metadata());
			}
			// The DA string is the output for GetPage().ᧁ() followed by the font written by
			// WriteObjectContent.
			StringBuilder stringBuilder = new StringBuilder();
			ContentStreamWriter contentStreamWriter = this.GetDocument().Metadata() as ContentStreamWriter;
			IPdfWriterOptions options = contentStreamWriter.CreateLayoutContext();
			contentStreamWriter.WriteElement(options, this.GetPage().ᧁ(), stringBuilder);
			contentStreamWriter.WriteObjectContent(this.Layout(), stringBuilder);
			this.Add("DA", new TextString(stringBuilder.ToString()));
			if (this.CanResolve())
			{
				RectangleF area = this.GetOrCreateList().Rect();
				// With the Locked bit set, a caption "abc" is drawn as "***".
				string text = this.Enabled() ? new string('*', this.GetCaption().Length) : this.GetCaption();
				if (!this.GetPage().ᧁ().IsUnset)
				{
					options.Foreground(this.GetPage().ᧁ());
				}
				if (this.Visible())
				{
					// Shrinks the rectangle by 2 on every side before laying the text out in it.
					area.Inflate(-2f, -2f);
					contentStreamWriter.LayoutTextWithContext(area, text, this.Layout(), options);
				}
				else
				{
					contentStreamWriter.DrawTextAtWithState(area.X + 2f, area.Y + (area.Height - this.Layout().GetFontSize()) / 2f, text, this.Layout(), options);
				}
			}
		}

		/// <summary>
		/// MaxLen is written only for a nonzero index, so an index of 20 gives MaxLen 20.
		/// </summary>
		private void AddIndexEntry()
		{
			if (this.index != 0)
			{
				PdfNumber number = new PdfNumber((long)this.index);
				this.Add("MaxLen", number);
			}
		}

		private FontInfo font;

		private int index;
	}
}
