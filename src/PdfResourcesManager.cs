/*
 * Maps message ids to fixed English texts, and an unknown id comes back unchanged as its own text;
 * some texts carry a {0} slot for string.Format.
 */
namespace EvoPdf
{
	internal static class PdfResourcesManager
	{
		internal static string GetString(string id)
		{
			switch (id)
			{
				case "RendererMissing":
					return "The renderer cannot be null";
				case "LinkNotAddedOnPage":
					return "The link can be added only on a PDF page";
				case "ErrorAddPageURL":
					return "Could not add the URL link to the page. {0}";
				case "NototeNotAddedOnPage":
					return "The note can be added only on a PDF page";
				case "ErrorAddPageNote":
					return "Could not add the text note to the page. {0}";
				default:
					return id;
			}
		}
	}
}
