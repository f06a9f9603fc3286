/*
 * Called with an Anchor for each page imported from another document.
 */
namespace talvira
{
	internal delegate void ExternalPageAddedHandler(Anchor anchor);
}
