/*
 * A choice control that can also be switched between editable and not editable.
 */
namespace talvira
{
	internal interface IMultiSelectable : IChoiceOptions
	{
		bool IsEditable();

		void SetEditable(bool value);
	}
}
