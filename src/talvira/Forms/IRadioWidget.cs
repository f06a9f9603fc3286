/*
 * One radio button of a group: its name, export value, checked state and bounds.
 */
using System.Drawing;

namespace talvira
{
	internal interface IRadioWidget
	{
		string GetName();

		string ExportValue();

		bool IsChecked();

		RectangleF GetBoundingRectangle();

		void SetBoundingRectangle(RectangleF value);
	}
}
