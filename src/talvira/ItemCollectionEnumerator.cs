/*
 * Enumerates a PageCollection3 through ListEnumerator, and Current2 returns the base Current cast
 * to IRenderOptions.
 */
using System.Collections;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
namespace talvira;
internal class ItemCollectionEnumerator : ListEnumerator, IPageEnumerator, IEnumerator
{
	[SpecialName]
	public IRenderOptions Current2()
	{
		return (IRenderOptions)((IEnumerator)this).Current;
	}

	public ItemCollectionEnumerator(PageCollection3 A_0)
		: base(A_0)
	{
	}
}
