using System;
using System.Drawing;
using System.Collections;
using talvira;

namespace EvoPdf
{ 	
	/// <summary>
    /// Represents a path geometry composed of connected lines and curves
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class PathElement: PageGraphicElement
	{
		#region Private Fields
		
		/// <summary>
		/// Segments are kept in the order they are added; each one continues from the endpoint of
		/// the one before it.
		/// </summary>
		private ArrayList _elements = new ArrayList();
		
		private PointF _startPoint = PointF.Empty;
		
		/// <summary>
		/// The bounds start at the start point and only widen as segments are added. Move is the
		/// only place that shifts them.
		/// </summary>
		private float _minX;
		private float _minY;
		private float _maxX;
		private float _maxY;		
		
		private bool _closePath;
		
		#endregion
				
		#region Constructor
		
		/// <summary>
        /// Create a new path element
		/// </summary>
        /// <param name="startPoint">The start point of the path element</param>
		public PathElement(PointF startPoint)
		{
			_startPoint = startPoint;
			
			_minX = startPoint.X;
			_minY = startPoint.Y;
			
			_maxX = startPoint.X;
			_maxY = startPoint.Y;			
		}	
		
		#endregion
		
		
		#region Public Properties
		
		/// <summary>
		/// Gets or sets if the path is closed
		/// </summary>
		public bool ClosePath
		{
			get
			{
				return _closePath;
			}
			set
			{
				_closePath = value;
			}
		}
		
		#endregion
		
		#region Public Methods
		
		/// <summary>
        /// Add a curve segment. A new curve is added
        /// to the path starting in the last endpoint of the PathElement
        /// and with the endpoint equals with endPoint parameter
		/// </summary>
        /// <param name="startPoint">A System.Drawing.PointF the specifies the point on the curve with the
        /// value 0 of the parameter t.</param>
        /// <param name="directionPoint">A System.Drawing.PointF that specifies the direction that
        /// the curve leaves the startPoint.</param>
        /// <param name="endPoint">A System.Drawing.PointF the specifies the point on the curve with the
        /// value 1 of the parameter t.</param>
		public void AddBezierCurveSegment(PointF startPoint, PointF directionPoint, PointF endPoint)
        {
			// All three points widen the bounds, including the direction point. The box therefore
			// encloses the control polygon, which can be larger than the drawn curve.
			_elements.Add(new Triangle2(startPoint, directionPoint, endPoint));
				
			if(startPoint.Y < _minY)
				_minY = startPoint.Y;
			if(directionPoint.Y < _minY)
				_minY = directionPoint.Y;
			if(endPoint.Y < _minY)
				_minY = endPoint.Y;
			
			if(endPoint.X < _minX)
				_minX = endPoint.X;
			if(directionPoint.X < _minX)
				_minX = directionPoint.X;
			if(startPoint.X < _minX)
				_minX = startPoint.X;
			
			if(startPoint.X > _maxX)
				_maxX = startPoint.X;
			if(directionPoint.X > _maxX)
				_maxX = directionPoint.X;
			if(endPoint.X > _maxX)
				_maxX = endPoint.X;
			
			if(startPoint.Y > _maxY)
				_maxY = startPoint.Y;
			if(directionPoint.Y > _maxY)
				_maxY = directionPoint.Y;
			if(endPoint.Y > _maxY)
                _maxY = endPoint.Y;
        }

        /// <summary>
        /// Add a line segment. A new line is added
        /// to the path starting in the last endpoint of the PathElement
        /// and with the endpoint equals with endPoint parameter
        /// </summary>
        /// <param name="endPoint">A System.Drawing.PointF the endpoint of the line.</param>
        public void AddLineSegment(PointF endPoint)
        {
            // Only the endpoint is tracked, because the line's start is the previous endpoint,
            // which is already inside the bounds.
            _elements.Add(new Triangle2(endPoint));

            if (endPoint.X < _minX)
                _minX = endPoint.X;
            if (endPoint.X > _maxX)
                _maxX = endPoint.X;

            if (endPoint.Y < _minY)
                _minY = endPoint.Y;
            if (endPoint.Y > _maxY)
                _maxY = endPoint.Y;
        }

        /// <summary>
        /// Translate the PathElement
        /// </summary>
        /// <param name="x">The value to translate the PathElement on the x coordinate</param>
        /// <param name="y">The value to translate the PathElement on the y coordinate</param>
        public void Move(float x, float y)
        {
            // This places the bounding box's top-left corner at (x, y) rather than offsetting by
            // (x, y). With min (10,20), a point at (15,25) and Move(100,200), the point becomes
            // (105,205).
            _startPoint.X = x + _startPoint.X - _minX;
            _startPoint.Y = y + _startPoint.Y - _minY;
            
			for(int i = 0; i < _elements.Count; i++)
			{
				Triangle2 segment = (Triangle2)_elements[i];
				if(segment.Kind == PageBoxType.Line)
				{
					segment.C = new PointF(x + segment.C.X - _minX, y + segment.C.Y - _minY);
				}
				else if(segment.Kind == PageBoxType.Bezier)
				{
					segment.A = new PointF(x + segment.A.X - _minX, y + segment.A.Y - _minY);
					segment.B = new PointF(x + segment.B.X - _minX, y + segment.B.Y - _minY);
					segment.C = new PointF(x + segment.C.X - _minX, y + segment.C.Y - _minY);
				}
				// Storing the segment back keeps the update whether Triangle2 is a class or a
				// struct. For a struct, the cast out of the ArrayList yields a copy.
				_elements[i] = segment;
			}
			// The max values must be updated before min is overwritten, because both formulas need
			// the old min.
			_maxX = x + _maxX - _minX;
			_maxY = y + _maxY - _minY;
			
			_minX = x;
			_minY = y;
        }
		
		#endregion		
		
		#region PageGraphicElement members

		
		internal override AddElementResult Render(ElementsRenderer renderer)
		{
			PdfPage page = null;
			
			const int ERR_WRITING_PATHELEMENT = 11; 
			
            IPdfGraphics renderingContext = renderer.surface;
			IPdfWriterOptions p = Graphics;
			
			ApplyGraphicsState(renderingContext);
			p.Theme(ColorMode.Path);
			p.Dirty(ClosePath);
				
			int nextPageIndex = -1;
			RectangleF outputRectangle = RectangleF.Empty;
			
			try
			{
				// The renderer gets a typed array snapshot. A path with no segments passes an
				// empty array.
				Triangle2[] allElements = new Triangle2[_elements.Count];
				_elements.CopyTo(allElements);						
				renderingContext.DrawPathSegments(_startPoint, allElements, p, ClipRectangle);
			}
			catch(Exception ex)
			{
                // Only the inner exception's message is carried over.
                throw new PdfDocumentException(String.Format("Could not render the path on the page. {0}", ex.Message));
			}
			nextPageIndex = p.MaxWidth();
			outputRectangle = p.Bounds();
			
			page = renderer as PdfPage;
			if(page != null)
				nextPageIndex = page.Index;
			
			// The reported rectangle comes from the tracked bounds. For example, min (10,20) and
			// max (50,80) give x 10, y 20, width 40, height 60.
			outputRectangle = new RectangleF(_minX, _minY, _maxX - _minX, _maxY - _minY);
				
            PdfPage resultPage = null;
            // A result page is looked up only when rendering onto a PdfPage with a non-negative
            // index. Otherwise it stays null.
            if (renderer is PdfPage && nextPageIndex >= 0)
				resultPage = renderer.ParentDocument.Pages[nextPageIndex];

            return new AddElementResult(nextPageIndex, resultPage, outputRectangle);
		}
		
		#endregion
	}
}
