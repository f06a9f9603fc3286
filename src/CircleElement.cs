namespace EvoPdf
{
    /// <summary>
    /// Page graphic element drawing a circle
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class CircleElement : EllipseElement
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CircleElement()
        {
            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">The x coordinate of the circle center</param>
        /// <param name="y">The y coordinate of the circle center</param>
        /// <param name="radius">The circle radius</param>
        public CircleElement(float x, float y, float radius)
            : base(x, y, radius, radius)
        {
        }

        /// <summary>
        /// Gets or sets the circle radius
        /// </summary>
        public float Radius
        {
            get
            {
                return XRadius;
            }
            set
            {
                XRadius = value;
                YRadius = value;
            }
        }
    }
}
