/*
 * Models a PDF push-button form field that carries a caption and an ActionSet used to measure and
 * draw it. The constructor adjusts the field flags and stores the caption, appearance and painter.
 * WriteTo registers the caption, draws either a marker or the content depending on the page mode,
 * and then draws the caption. DrawText centres the caption inside the field bounds.
 */
using System.Drawing;
using EvoPdf;

namespace talvira
{
	internal class TextAnnotation : PdfElement, IActionable, IFormControl
	{
		private ActionSet appearance;

		private string text;

		public string Text
		{
			get
			{
				// A null caption is turned into an empty string when read, so readers never get
				// null.
				if (this.text == null)
				{
					this.text = string.Empty;
				}
				return this.text;
			}
			set
			{
				if (value == null)
				{
					this.text = string.Empty;
				}
				else if (this.text != value)
				{
					this.text = value;
				}
			}
		}

		public ActionSet Appearance
		{
			get
			{
				return this.appearance;
			}
			set
			{
				if (!object.ReferenceEquals(this.appearance, value))
				{
					// The value goes through ConversionHelper.Resolve. The reference check skips
					// resolving again when the same instance is assigned.
					this.appearance = ConversionHelper.Resolve(value);
				}
			}
		}

		public string asy() { return this.Text; }

		public void ᦰ(string A_0) { this.Text = A_0; }

		public ActionSet ᦱ() { return this.Appearance; }

		public void ᦲ(ActionSet A_0) { this.Appearance = A_0; }

		public TextAnnotation(IRenderOptions A_0, RectangleF A_1, string A_2, ActionSet A_3, ElementFactory A_4) : base(A_0, A_1)
		{
			base.SetFlags(base.GetFlags() | FieldFlags.PushButton);
			// This mask is applied after the PushButton bit is set, so it decides which flag bits
			// stay set.
			base.SetFlags(base.GetFlags() & unchecked((FieldFlags)(-33603585)));
			this.Text = A_2;
			this.Appearance = A_3;
			this.Painter = A_4;
		}

		protected internal override string GetRootKey()
		{
			return "Btn";
		}

		protected override void WriteTo(Document2 A_0)
		{
			base.HasName(this.Text);
			this.GetInteger(this.Text);
			// A nonzero page mode draws a marker. Mode zero draws the full content instead.
			if ((int)this.GetPage().GetMode() != 0)
			{
				this.DrawMarker(this.GetDocument().Metadata());
			}
			else
			{
				this.DrawContent(this.GetDocument().Metadata(), true);
			}
			// The caption is drawn last, so it sits on top of the marker or content.
			this.DrawText(this.GetDocument().Metadata());
		}

		protected override void LayoutChildren(FormWidget A_0)
		{
			A_0.SetBounds(this.GetBounds());
		}

		private void DrawText(IPdfGraphics A_0)
		{
			RectangleF rectangleF = this.GetBounds();
			this.InflateBounds(ref rectangleF, 1f);
			SizeF sizeF = A_0.MeasureText(this.Text, this.Appearance);
			ViewerSettings2 style = new ViewerSettings2();
			ColorValue pageColor = this.GetPage().GetTextColor();
			ColorValue color;
			// Black is used when the page has no text colour set.
			if (!pageColor.IsUnset)
			{
				color = this.GetPage().GetTextColor();
			}
			else
			{
				color = ColorValue.FromColor(Color.Black);
			}
			style.Foreground(color);
			style.Theme(ColorMode.Rgb);
			// For example, a box 100 wide with text 40 wide gives an offset of 30. A negative
			// offset from text wider than the box is clamped to 0.
			float num = (rectangleF.Width - sizeF.Width) / 2f;
			float num2 = (rectangleF.Height - sizeF.Height) / 2f;
			num = this.ClampToZero(num);
			num2 = this.ClampToZero(num2);
			A_0.DrawTextAtInBounds(num + rectangleF.X, num2 + rectangleF.Y, this.Text, this.Appearance, style, rectangleF);
		}

		private float ClampToZero(float A_0)
		{
			if (A_0 < 0f)
			{
				return 0f;
			}
			return A_0;
		}
	}
}
