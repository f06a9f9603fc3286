namespace talvira
{
	//what the renderer produces: PDF pages (images and layout data), images, or an SVG document
	internal enum ConversionKind : byte
	{
		Pdf,
		Image,
		Svg
	}
}
