/*
 * Abstract appearance settings: a resize style and three color values. Subclasses provide storage
 * through the four abstract properties, and every method below only forwards to one of them.
 */
namespace talvira
{
	internal abstract class AppearanceBase
	{
		public abstract ResizeMode Style { get; set; }

		public abstract ColorValue NormalState { get; set; }

		public abstract ColorValue HoverState { get; set; }

		public abstract ColorValue PressedState { get; set; }

		public ResizeMode GetBorderStyle() { return this.Style; }

		public void SetBorderStyle(ResizeMode value) { this.Style = value; }

		public ResizeMode GetMode() { return this.Style; }

		public ResizeMode ᦽ() { return this.Style; }

		/// <summary>
		/// Back color maps to NormalState, fore and text color to HoverState, and border color to
		/// PressedState, so setting the fore color also changes the text color.
		/// </summary>
		public ColorValue GetBackColor() { return this.NormalState; }

		public void SetBackColor(ColorValue value) { this.NormalState = value; }

		public ColorValue GetForeColor() { return this.HoverState; }

		public void SetForeColor(ColorValue value) { this.HoverState = value; }

		public ColorValue GetTextColor() { return this.HoverState; }

		public ColorValue ᧁ() { return this.HoverState; }

		public ColorValue GetBorderColor() { return this.PressedState; }

		public void SetBorderColor(ColorValue value) { this.PressedState = value; }
	}
}
