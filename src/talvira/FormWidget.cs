/*
 * Represents a widget annotation element. The constructors set Subtype to Widget and add Option3
 * to Style, and the three-argument form also links a Parent. Prepare writes the MK dictionary from
 * Keys and a P reference to the host before the base preparation runs, and Refresh simply reruns
 * Prepare.
 */
using System.Drawing;
using EvoPdf;

namespace talvira
{
	#region Class FormWidget

	internal class FormWidget : PageElement2
	{
		private ElementDictionary keys;
		private IStreamState parentState;

		public FormWidget(Document2 document, RectangleF bounds)
			: base(document, bounds)
		{
			Initialize();
		}

		public FormWidget(IRenderOptions options, RectangleF bounds)
			: base(options, bounds)
		{
			Initialize();
		}

		public FormWidget(IRenderOptions options, IStreamState parent, RectangleF bounds)
			: this(options, bounds)
		{
			int key = 4;
			parentState = parent;
			// Initialize has already run through this(...) while parentState was still null, so
			// Parent is added here.
			Add("Parent", new Wrapper(parent));
		}

		// Methods

		internal ElementDictionary Keys()
		{
			// The dictionary is created on the first call, so later calls and every Prepare share
			// the same MK dictionary.
			return keys ?? (keys = new ElementDictionary());
		}

		public void Refresh()
		{
			Prepare();
		}

		internal IBoxLayout ᜈ() { return Layout; }

		internal StyleFlags ᜉ() { return Style; }

		internal void ᜊ(StyleFlags value) { Style = value; }

		internal RectangleF ᜀ() { return Frame; }

		internal RectangleF GetRectangle() { return Frame; }

		internal RectangleF Rect() { return Frame; }

		internal void ᜁ(RectangleF value) { Frame = value; }

		internal void SetBounds(RectangleF value) { Frame = value; }

		internal RectangleF ᜮ(RectangleF value) { return TransformBounds(value); }

		internal void pr() { Detach(); }

		public override AnnotationType Parent()
		{
			return AnnotationType.Widget;
		}

		protected override void Prepare()
		{
			int key = 1;
			WriteKeys();
			// Host is cast with as, so a host that is not an IStreamState passes null to the
			// Wrapper.
			Add("P", new Wrapper(Host as IStreamState));
			base.Prepare();
		}

		private void Initialize()
		{
			int key = 3;
			Add("Subtype", CreateName("Widget"));
			if (parentState != null)
			{
				Add("Parent", new Wrapper(parentState));
			}
			// The |= keeps any flags already set and adds Option3.
			Style |= StyleFlags.Option3;
		}

		private void WriteKeys()
		{
			int key = 18;
			SetEntry(CreateName("MK"), Keys());
		}
	}

	#endregion
}
