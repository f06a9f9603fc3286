/*
 * Dictionary whose Panose entry holds the given string as a text string.
 */
namespace talvira
{
	internal class TextEntry : ElementDictionary
	{
		public TextEntry()
		{
		}

		public TextEntry(string panose)
		{
			this.GetInteger(panose);
		}

		public new void GetInteger(string panose)
		{
			this.Put("Panose", new TextString(panose, false));
		}
	}
}
