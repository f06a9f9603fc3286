namespace EvoPdf
{
    /// <summary>
    /// Different styles for drawing lines
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class LineStyle
    {
        private LineCapStyle lineCapStyle = LineCapStyle.Default;
        private LineJoinStyle lineJoinStyle = LineJoinStyle.Default;
        private float lineWidth = 1;
        private LineDashStyle lineDashStyle = LineDashStyle.Default;

        /// <summary>
        /// Constructs a default LineStyle instance
        /// </summary>
        public LineStyle()
        {
        }

        /// <summary>
        /// Constructs a LineStyle instance specifying the line width
        /// </summary>
        public LineStyle(float lineWidth)
        {
            this.lineWidth = lineWidth;
        }

        /// <summary>
        /// Constructs a LineStyle instance specifying the line pattern
        /// </summary>
        public LineStyle(LineDashStyle lineDashStyle)
        {
            this.lineDashStyle = lineDashStyle;
        }

        /// <summary>
        /// Constructs a LineStyle instance specifying the line width and line pattern
        /// </summary>
        public LineStyle(float lineWidth, LineDashStyle lineDashStyle)
        {
            this.lineWidth = lineWidth;
            this.lineDashStyle = lineDashStyle;
        }

        /// <summary>
        /// Constructs a LineStyle instance specifying the line width, the line cap style and the line join style
        /// </summary>
        public LineStyle(float lineWidth, LineCapStyle lineCapStyle, LineJoinStyle lineJoinStyle)
        {
            this.lineWidth = lineWidth;
            this.lineCapStyle = lineCapStyle;
            this.lineJoinStyle = lineJoinStyle;
        }

        /// <summary>
        /// Gets or sets the width of the line
        /// </summary>
        public float LineWidth
        {
            get { return lineWidth; }
            set { lineWidth = value; }
        }

        /// <summary>
        /// Gets or sets the endpoint adornments for the dashes, dots, and figures
        /// </summary>
        public LineCapStyle LineCapStyle
        {
            get { return lineCapStyle; }
            set { lineCapStyle = value; }
        }

        /// <summary>
        /// Gets or sets the joint adornments for the figure
        /// </summary>
        public LineJoinStyle LineJoinStyle
        {
            get { return lineJoinStyle; }
            set { lineJoinStyle = value; }
        }

        /// <summary>
        /// Gets or sets the pattern of the line
        /// </summary>
        public LineDashStyle LineDashStyle
        {
            get { return lineDashStyle; }
            set { lineDashStyle = value; }
        }
    }
}
