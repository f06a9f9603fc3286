/*
 * Models a text-type annotation with an open flag and an icon. When written, it first stores these
 * as "Open" and "Name" entries and then lets the base class write the rest.
 */
using EvoPdf;
using talvira;
using System.Drawing;

namespace talvira
{
	internal class NoteAnnotation : PageElement2, IBorderProperties, IVisualElement
	{
		private bool isOpen;

		private AnnotationIcon icon;

		public override AnnotationType Parent()
		{
			return AnnotationType.Text;
		}

		public bool IsOpen
		{
			get
			{
				return isOpen;
			}
			set
			{
				if (isOpen == value)
				{
					return;
				}
				isOpen = value;
			}
		}

		public AnnotationIcon Icon
		{
			get
			{
				return icon;
			}
			set
			{
				if (icon == value)
				{
					return;
				}
				icon = value;
			}
		}

		public NoteAnnotation(RectangleF bounds, IRenderOptions options, string name) : base(options, bounds, name)
		{
			// Runs after the base constructor, so Icon starts as Note while IsOpen stays false.
			SetDefaults();
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new System.Exception(ViewerPreferences.DecryptString(" @ãúïïÈðÿÄþ", 5));
			}
			// The entries must be added before base.ApplyTo so that they are part of what the base
			// writes.
			AddEntries();
			base.ApplyTo(writer);
		}

		private void SetDefaults()
		{
			icon = AnnotationIcon.Note;
		}

		private void AddEntries()
		{
			ViewerState viewerState = new ViewerState(IsOpen);
			base.Add("Open", viewerState);
			AnnotationIcon iconKind = Icon;
			// Stores the icon by its enum member name; for example, AnnotationIcon.Note gives
			// "Note".
			ViewerPreference preference = new ViewerPreference(iconKind.ToString());
			base.Add("Name", preference);
		}
	}
}
