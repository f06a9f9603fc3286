/*
 * Nineteen element kinds numbered in order, from Text at 0 through Footer at 18, with no gaps or
 * repeated values.
 */
namespace talvira
{
	internal enum GlyphCode
	{
		Text = 0,
		Image = 1,
		Form = 2,
		Link = 3,
		Annotation = 4,
		Field = 5,
		Signature = 6,
		Pattern = 7,
		Shape = 8,
		Line = 9,
		Path = 10,
		Group = 11,
		Layer = 12,
		Table = 13,
		Cell = 14,
		Row = 15,
		Column = 16,
		Header = 17,
		Footer = 18
	}
}
