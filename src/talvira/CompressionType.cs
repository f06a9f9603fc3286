/*
 * Compression levels: None 0, Normal 5, Best 9; NoCompression equals None.
 */
namespace talvira
{
	internal enum CompressionType
	{
		None = 0,
		Normal = 5,
		Best = 9,
		NoCompression = None
	}
}
