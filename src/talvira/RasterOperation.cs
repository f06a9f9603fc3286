/*
 * Named raster operation codes, each stored as its full numeric value.
 */
namespace talvira
{
	internal enum RasterOperation
	{
		SourceAnd = 0x008800C6,
		DestinationCopy = 0x00AA0029,
		SourceCopy = 0x00CC0020,
		SourcePaint = 0x00EE0086,
		PatternCopy = 0x00F00021
	}
}
