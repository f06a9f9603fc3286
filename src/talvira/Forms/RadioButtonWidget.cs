/*
 * One radio button of an option group, holding its export value, checked flag and frame.
 * DrawButton always draws the outline circle onto the host's graphics. If the group's CanResolve
 * is true, it also draws a dot there when the button is checked. Otherwise it writes a BC border
 * color, draws the dot into the appearance keyed by the export value whether the button is checked
 * or not, and sets AS to the export value or to Off.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal class RadioButtonWidget : FormWidget, IRadioWidget
	{
		private OptionList group;

		private string exportValue;

		private bool isChecked;

		public RadioButtonWidget(IRenderOptions page, OptionList group, RectangleF bounds, string exportValue) : base(page, group, bounds)
		{
			this.group = group;
			this.exportValue = exportValue;
		}

		public string ExportValue()
		{
			return this.exportValue;
		}

		public string GetName()
		{
			// The name is the export value, so buttons sharing an export value also share a name.
			return this.exportValue;
		}

		public bool IsChecked()
		{
			return this.isChecked;
		}

		public void SetIsChecked(bool value)
		{
			this.isChecked = value;
		}

		public RectangleF GetBoundingRectangle()
		{
			return this.Frame;
		}

		public void SetBoundingRectangle(RectangleF value)
		{
			this.Frame = value;
		}

		internal void DrawButton()
		{
			RectangleF bounds = this.Frame;
			// The circle fits the shorter side. A 20 by 12 frame gives an outline radius of 5.5
			// (12/2 - 0.5) and a dot radius of 3 (12/4).
			float side = Math.Min(bounds.Width, bounds.Height);
			AppearanceBase style = this.group.GetPage();
			IPdfGraphics page = (this.Host as LayoutContainer).Metadata();
			IPdfWriterOptions outline = new ViewerSettings2();
			outline.Background(style.GetBackColor());
			// An unset border color falls back to black, here and again for BC.
			outline.Foreground(style.GetBorderColor().IsUnset ? ColorValue.FromColor(Color.Black) : style.GetBorderColor());
			outline.Theme(ColorMode.ᜁ);
			outline.Spacing(1f);
			PointF center = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
			page.DrawCircleStyled(center, side / 2f - 0.5f, 0f, 0f, outline);
			if (this.group.CanResolve())
			{
				if (this.isChecked)
				{
					this.DrawDot(page, center, side, style);
				}
				return;
			}
			this.Keys().Put("BC", (style.GetBorderColor().IsUnset ? ColorValue.FromColor(Color.Black) : style.GetBorderColor()).ToColorList());
			IBoundedElement on = ((PageDictionary)this.Layout).Keys().HasKey(this.CreateName(this.exportValue));
			// In this branch the dot is centered at half the frame size, which puts it relative to
			// the frame's own origin rather than the page.
			this.DrawDot(on.Metadata(), new PointF(bounds.Width / 2f, bounds.Height / 2f), side, style);
			this.Put("AS", this.CreateName(this.isChecked ? this.exportValue : "Off"));
		}

		private void DrawDot(IPdfGraphics graphics, PointF center, float side, AppearanceBase style)
		{
			IPdfWriterOptions options = new ViewerSettings2();
			ColorValue color = style.GetForeColor().IsUnset ? ColorValue.FromColor(Color.Black) : style.GetForeColor();
			options.Foreground(color);
			options.Background(color);
			options.Theme(ColorMode.ᜁ);
			graphics.DrawCircleStyled(center, side / 4f, 0f, 0f, options);
		}
	}
}
