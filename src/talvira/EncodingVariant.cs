/*
 * The only member, Default, is 2, so default(EncodingVariant) is an unnamed 0 rather than Default.
 */
namespace talvira
{
	internal enum EncodingVariant
	{
		Default = 2
	}
}
