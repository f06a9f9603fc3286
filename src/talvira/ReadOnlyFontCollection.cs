/*
 * Font list built over an image collection through the ListEnumerator base.
 */
namespace talvira
{
	internal class ReadOnlyFontCollection : ListEnumerator
	{
		public ReadOnlyFontCollection(ImageCollection collection) : base(collection)
		{
		}
	}

}
