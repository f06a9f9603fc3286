using System.Drawing;

namespace talvira
{
	internal interface IRenderOptions
	{
		float ContentHeight { get; }

		float ContentWidth { get; }

		ElementLayout LeftBlock { get; set; }

		ElementLayout RightBlock { get; set; }

		ElementLayout TopBlock { get; set; }

		ElementLayout BottomBlock { get; set; }

		bool IsCollapsed { get; set; }

		bool IsLocked { get; set; }

		bool IsReadOnly { get; set; }

		bool IsCached { get; set; }

		ToggleState Mode { get; set; }

		Vector4 Options2 { get; }

		SizeF Size { get; }

		SizeF BoundsSize { set; }

		IPdfGraphics Metadata { get; }

		Document2 Document { get; }

		IBoundedElement CreateDrawable();

		PageRotation IntegerValue { get; set; }
	}
}
