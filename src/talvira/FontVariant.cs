/*
 * The only member, Default, is 2, so default(FontVariant) is an unnamed 0 rather than Default.
 */
namespace talvira
{
	internal enum FontVariant
	{
		Default = 2
	}
}
