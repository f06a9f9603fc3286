namespace EvoPdf
{
	/// <summary>
	/// Describes how the the end points of a segment are drawn in a PDF document
	/// </summary>
	public enum LineCapStyle
	{
		/// <summary>
		/// Default value
		/// </summary>
		Default = -1,
		/// <summary>
		/// The stroke is squared off at the endpoint of the path. There is no projection beyond the end of the path.
		/// </summary>
		ButtCap = 0,
		/// <summary>
		/// A semicircular arc with a diameter equal to the line width is drawn around the endpoint and filled in.
		/// </summary>
		RoundCap = 1,
		/// <summary>
		/// The stroke continues beyond the endpoint of the path for a distance equal to half the line width and is squared off.
		/// </summary>
		ProjectingSquareCap = 2
	}
}
