/*
 * A plain holder of public fields with no behaviour or validation. Each field starts at its type's
 * default (null, 0 or false) until a caller sets it.
 */
namespace talvira
{
	internal class Panel
	{
		public string Title;

		public string Subtitle;

		public int Priority;

		public bool Locked;

		public float OffsetX;

		public bool IsExpanded;

		public int RowCount;

		public bool Focused;

		public bool Dirty;

		public float Angle;

		public float OffsetY;

		public float MinWidth;

		public float Spacing;

		public float Opacity;

		public float MaxWidth;

		public int SelectedIndex;

		public BoundingBox Bounds;

		public float Zoom;

		public int[] ColumnWidths;

		public bool Enabled;
	}
}
