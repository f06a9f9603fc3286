/*
 * Seven named values, numbered from zero in declaration order.
 */
namespace talvira
{
	internal enum AnnotationIcon
	{
		Note,
		Comment,
		Help,
		Insert,
		Key,
		NewParagraph,
		Paragraph
	}
}
