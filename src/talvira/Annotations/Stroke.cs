/*
 * Sample encodings that WaveFile picks from the WAVE format code.
 */
namespace talvira
{
	internal enum Stroke
	{
		Raw,
		Signed,
		muLaw,
		ALaw
	}
}
