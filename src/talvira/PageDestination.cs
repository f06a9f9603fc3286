using System;
using System.Drawing;

namespace talvira
{
	/// <summary>
	/// Destination in a PDF document (where a bookmark or a link points to in a page)
	/// </summary>
	internal class PageDestination : ElementList, IPlacement
	{
		private DestinationFitType _type;
		private float _zoom;
		private System.Drawing.PointF _location;
		private IRenderOptions _page;

		#region Properties

		/// <summary>
		/// Gets the zoom factor for the destination
		/// </summary>
		public float Scale
		{
			get { return _zoom; }
		}

		/// <summary>
		/// Sets the zoom factor for the destination
		/// </summary>
		public void set_Zoom(float value)
		{
			_zoom = value;
		}

		/// <summary>
		/// Gets the page for the destination
		/// </summary>
		public IRenderOptions Anchor
		{
			get { return _page; }
		}

		/// <summary>
		/// Sets the page for the destination
		/// </summary>
		public void set_Page(IRenderOptions value)
		{
			_page = value;
		}

		/// <summary>
		/// Gets the fit type (where to navigate to in the destination page) for the destination
		/// </summary>
		public DestinationFitType Pivot
		{
			get { return _type; }
		}

		/// <summary>
		/// Sets the fit type for the destination
		/// </summary>
		public void set_Mode(DestinationFitType value)
		{
			_type = value;
		}

		/// <summary>
		/// Gets the fit type coordinates (left, top) for the destination
		/// </summary>
		public System.Drawing.PointF Position
		{
			get { return _location; }
		}

		/// <summary>
		/// Sets the fit type coordinates (left, top) for the destination
		/// </summary>
		public void set_Location(System.Drawing.PointF value)
		{
			_location = value;
		}
		#endregion

		/// <summary>
		/// The explicit IPlacement members map the interface getter methods and set-only properties
		/// onto this class's properties and set_ methods.
		/// </summary>
		System.Drawing.PointF IPlacement.Position() { return this.Position; }

		float IPlacement.Scale() { return this.Scale; }

		IRenderOptions IPlacement.Anchor() { return this.Anchor; }

		DestinationFitType IPlacement.Pivot() { return this.Pivot; }

		System.Drawing.PointF IPlacement.Location { set { this.set_Location(value); } }

		float IPlacement.Zoom { set { this.set_Zoom(value); } }

		IRenderOptions IPlacement.Page { set { this.set_Page(value); } }

		DestinationFitType IPlacement.Mode { set { this.set_Mode(value); } }

		public PageDestination(IRenderOptions page)
		{
			int errorID = 3;

			if (page == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("NullPageErr", errorID));
			}
			_page = page;
			// A negative coordinate means "not set". WritePageXYZ writes a ViewerPreferenceState
			// in its place instead of resolving it. Zero is a real coordinate.
			_location = new Point(-1, -1);
			// XYZ is the default, so a new destination writes left, top and zoom.
			_type = DestinationFitType.XYZ;
		}

		/// <summary>
		/// Builds the reference to the destination page
		/// </summary>
		protected internal Wrapper BuildPageTarget()
		{
			return new Wrapper(Anchor as LayoutContainer);
		}

		/// <summary>
		/// Builds the name of the fit type
		/// </summary>
		protected internal ViewerPreference BuildModeName()
		{
			// The name comes from the enum member name. FitBoundsHorizontal becomes "FitBH",
			// FitVertical becomes "FitV" and FitBounds becomes "FitB". Fit and XYZ stay as they
			// are.
			return new ViewerPreference(Pivot.ToString().Replace("Bounds", "B").Replace("Horizontal", "H").Replace("Vertical", "V"));
		}

		/// <summary>
		/// Prepare the destination for writing in the generated PDF document
		/// </summary>
		/// <param name="writer"></param>
		public override void ApplyTo(ObjectStreamWriter writer)
		{
			int errorID = 10;
			if (writer == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("NullPDFDoc", errorID));
			}
			// Clearing first keeps a second ApplyTo from appending another copy of the items.
			Clear();
			WriteDestination();
			base.ApplyTo(writer);
		}

		/// <summary>
		/// Creates a number holding a page coordinate
		/// </summary>
		protected internal PdfNumber CreatePageNumber(int value)
		{
			// The value is widened to long. Callers truncate fractional coordinates before
			// calling.
			return new PdfNumber((long)value);
		}

		private void WriteDestination()
		{
			switch (Pivot)
			{
				case DestinationFitType.Fit:
					WritePageFit();
					break;
				case DestinationFitType.FitHorizontal:
					WritePageFitH();
					break;
				case DestinationFitType.FitVertical:
					WritePageFitV();
					break;
				case DestinationFitType.XYZ:
					WritePageXYZ();
					break;
				case DestinationFitType.FitBounds:
					WritePageFitB();
					break;
				case DestinationFitType.FitBoundsHorizontal:
					WritePageFitBH();
					break;
				case DestinationFitType.FitBoundsVertical:
					WritePageFitBV();
					break;
				// An unknown fit type appends nothing and leaves the array empty.
				default:
					break;
			}
		}

		/// <summary>
		/// Write the XYZ page destination in the generated PDF document
		/// </summary>
		private void WritePageXYZ()
		{
			// Metadata() must return a ContentStreamWriter whenever a coordinate is non-negative,
			// because content is used without a null check.
			ContentStreamWriter content = Anchor.Metadata() as ContentStreamWriter;
			AppendItem(BuildPageTarget());
			AppendItem(BuildModeName());

			if (_location.X >= 0)
			{
				PointF point = content.ResolvePoint(Position.X, 0f);
				// Only the X of the resolved point is kept, truncated toward zero, so 72.9 becomes
				// 72.
				AppendItem(CreatePageNumber((int)point.X));
			}
			else
			{
				AppendItem(new ViewerPreferenceState());
			}

			if (_location.Y >= 0)
			{
				PointF point = content.ResolvePoint(0f, Position.Y);
				AppendItem(CreatePageNumber((int)point.Y));
			}
			else
			{
				AppendItem(new ViewerPreferenceState());
			}

			// The zoom is written unchanged. It stays 0 unless set_Zoom was called.
			AppendItem(new NumericElement(_zoom));
		}

		/// <summary>
		/// Write the fit page destination in the generated PDF document
		/// </summary>
		private void WritePageFit()
		{
			AppendItem(BuildPageTarget());
			AppendItem(BuildModeName());
		}

		/// <summary>
		/// Write the fit horizontally page destination in the generated PDF document
		/// </summary>
		private void WritePageFitH()
		{
			ContentStreamWriter content = Anchor.Metadata() as ContentStreamWriter;
			AppendItem(BuildPageTarget());
			AppendItem(BuildModeName());
			// Unlike XYZ, no placeholder is used here. A negative Y is resolved and written like
			// any other value.
			PointF point = content.ResolvePoint(0f, Position.Y);
			AppendItem(CreatePageNumber((int)point.Y));
		}

		/// <summary>
		/// Write the fit vertically page destination in the generated PDF document
		/// </summary>
		private void WritePageFitV()
		{
			ContentStreamWriter content = Anchor.Metadata() as ContentStreamWriter;
			AppendItem(BuildPageTarget());
			AppendItem(BuildModeName());
			PointF point = content.ResolvePoint(Position.X, 0f);
			AppendItem(CreatePageNumber((int)point.X));
		}

		/// <summary>
		/// Write the fit bounds horizontally page destination in the generated PDF document
		/// </summary>
		private void WritePageFitBH()
		{
			// The bounds variants write the same operands as their plain counterparts. Only the
			// name from BuildModeName differs.
			WritePageFitH();
		}

		/// <summary>
		/// Write the fit bounds vertically page destination in the generated PDF document
		/// </summary>
		private void WritePageFitBV()
		{
			WritePageFitV();
		}

		/// <summary>
		/// Write the fit bounds page destination in the generated PDF document
		/// </summary>
		private void WritePageFitB()
		{
			WritePageFit();
		}
	}
}
