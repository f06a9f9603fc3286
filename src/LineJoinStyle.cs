namespace EvoPdf
{
	/// <summary>
	/// Describes the join style for a segment
	/// </summary>
	public enum LineJoinStyle
	{
		/// <summary>
		/// Default value
		/// </summary>
		Default = -1,
		/// <summary>
		/// The outer edges of the strokes for the two segments are extended until they meet at the corner
		/// </summary>
		MiterJoin = 0,
		/// <summary>
		/// An arc of a circle with a diameter equal to the line width is drawn around the point where the two segments meet
		/// </summary>
		RoundJoin = 1,
		/// <summary>
		/// The two segments are finished with butt caps and the resulting notch beyond the ends of the segments is filled with a triangle.
		/// </summary>
		BevelJoin = 2
	}
}
