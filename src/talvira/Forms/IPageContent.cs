/*
 * Marker interface: a choice control adding no members beyond IChoiceOptions.
 */
namespace talvira
{
	internal interface IPageContent : IChoiceOptions
	{
	}
}
