/*
 * Walks a NodeList using the base enumerator's stepping and returns each element typed as
 * IAnnotationInfo.
 */
using System.Collections;
using System.Collections.Generic;

namespace talvira
{
	internal class ItemEnumerator : ListEnumerator, ICursor, System.Collections.IEnumerator
	{
		[System.Runtime.CompilerServices.SpecialName]
		public IAnnotationInfo CurrentItem()
		{
			return (IAnnotationInfo)Current;
		}

		public ItemEnumerator(NodeList A_0) : base(A_0)
		{
		}
	}
}
