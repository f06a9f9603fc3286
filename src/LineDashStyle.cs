namespace EvoPdf
{
	/// <summary>
	/// Describes line patterns in a PDF document
	/// </summary>
	public enum LineDashStyle
	{
		/// <summary>
		/// Default value
		/// </summary>
		Default = -1,
		/// <summary>
		/// Specifies a solid line
		/// </summary>
		Solid = 0,
		/// <summary>
		/// Specifies a line consisting of dashes
		/// </summary>
		Dash = 1,
		/// <summary>
		/// Specifies a line consisting of dots
		/// </summary>
		Dot = 2,
		/// <summary>
		/// Specifies a line consisting of a repeating pattern of dash-dot
		/// </summary>
		DashDot = 3,
		/// <summary>
		///  Specifies a line consisting of a repeating pattern of dash-dot-dot
		/// </summary>
		DashDotDot = 4
	}
}
