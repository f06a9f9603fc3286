namespace EvoPdf
{
	/// <summary>
	/// Directions of a gradient
	/// </summary>
	
	public enum GradientDirection
	{
		/// <summary>
		/// Horizontal - the color changes areas along the horizontal direction
		/// </summary>
		Horizontal = 0,
		/// <summary>
		/// Vertical - the color changes areas along the vertical direction
		/// </summary>
		Vertical = 1,
		/// <summary>
		/// ForwardDiagonal - the color changes areas along the forward diagonal direction
		/// </summary>
		ForwardDiagonal = 2,
		/// <summary>
		/// BackwardDiagonal - the color changes areas along the backward diagonal direction
		/// </summary>
		BackwardDiagonal = 3
	}
}
