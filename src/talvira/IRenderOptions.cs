/*
 * Exposes rendering options as method pairs: a parameterless call reads a value and a one-argument
 * overload with the same name writes it. ContentHeight, ContentWidth, Options2, Size, Metadata,
 * Document and CreateDrawable have no setter, while BoundsSize can only be set.
 */
using System.Drawing;

namespace talvira
{
	internal interface IRenderOptions
	{
		float ContentHeight();

		float ContentWidth();

		ElementLayout LeftBlock();
		void LeftBlock(ElementLayout value);

		ElementLayout RightBlock();
		void RightBlock(ElementLayout value);

		ElementLayout TopBlock();
		void TopBlock(ElementLayout value);

		ElementLayout BottomBlock();
		void BottomBlock(ElementLayout value);

		bool IsCollapsed();
		void IsCollapsed(bool value);

		bool IsLocked();
		void IsLocked(bool value);

		bool IsReadOnly();
		void IsReadOnly(bool value);

		bool IsCached();
		void IsCached(bool value);

		ToggleState Mode();
		void Mode(ToggleState value);

		Vector4 Options2();

		SizeF Size();

		SizeF BoundsSize { set; }

		IPdfGraphics Metadata();

		Document2 Document();

		IBoundedElement CreateDrawable();

		PageRotation IntegerValue();
		void IntegerValue(PageRotation value);
	}
}
