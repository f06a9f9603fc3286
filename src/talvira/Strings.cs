namespace talvira
{
	//messages of the HTML converters
	internal static class Strings
	{
		public const string HtmlConvertion_0_ErrorOccurred = "An error occurred during the HTML conversion: {0}";
	}
}
