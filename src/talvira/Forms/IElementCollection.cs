/*
 * Enumerable collection of form controls: counted, read by index or name, grown by append or add,
 * shrunk by remove, and walked through a fetch cursor.
 */
using System.Collections;

namespace talvira
{
	internal interface IElementCollection : IEnumerable
	{
		int Count { get; }

		IFormControl GetAt(int index);

		void AppendNode(IFormControl control);

		IFetchCursor CreateEnumerator();

		void ᨢ(IFormControl control);

		IFormControl GetFieldAt(int index);

		IFormControl GetFieldByName(string name);

		void RemoveField(IFormControl control);

		void AddField(IFormControl control);
	}
}
