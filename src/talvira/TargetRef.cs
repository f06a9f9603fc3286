/*
 * Path painting modes. Default equals Fill, and CharCode aliases this enum globally.
 */
global using CharCode = talvira.TargetRef;
namespace talvira
{
	internal enum TargetRef
	{
		Fill,
		Stroke,
		FillStroke,
		Invisible,
		FillClip,
		StrokeClip,
		FillStrokeClip,
		Clip,
		Default = 0
	}
}
