/*
 * Contract for list-style form controls: their items, a font ActionSet, and boolean flags for
 * multi-select, sorting, spell checking and committing on selection change.
 */
namespace talvira
{
	internal interface IChoiceOptions : IFormControl
	{
		string[] GetListItems();

		void SetListItems(string[] value);

		ActionSet GetFont();

		void SetFont(ActionSet value);

		bool GetAllowMultiSelect();

		void SetAllowMultiSelect(bool value);

		bool GetSortItems();

		void SetSortItems(bool value);

		bool GetSpellChecking();

		void SetSpellChecking(bool value);

		bool GetCommitOnSelectionChanged();

		void SetCommitOnSelectionChanged(bool value);
	}
}
