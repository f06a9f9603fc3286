/*
 * Fill and Miter are 0, and Stroke and Round are 1.
 */
namespace talvira
{
	internal enum LineJoinStyle2
	{
		Fill = 0,
		Stroke = 1,
		Miter = Fill, Round = Stroke, ᜁ = Stroke
	}
}
