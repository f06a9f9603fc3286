/*
 * Decodes HTML character entities in text and turns null into an empty string.
 */
using System.Net;

namespace talvira
{
	internal static class FormTextHelper
	{
		internal static string ᜁ(string html)
		{
			if (html == null)
			{
				return string.Empty;
			}
			return WebUtility.HtmlDecode(html);
		}
	}
}
