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
			Add(ViewerPreferences.DecryptString(string.Empty, key), new Wrapper(parent));
		}

		// Methods

		internal ElementDictionary Keys()
		{
			return keys ?? (keys = new ElementDictionary());
		}

		public void Refresh()
		{
			Prepare();
		}

		public override AnnotationType Parent()
		{
			return AnnotationType.Widget;
		}

		protected override void Prepare()
		{
			int key = 1;
			WriteKeys();
			Add(ViewerPreferences.DecryptString(string.Empty, key), new Wrapper((object)Host() as IStreamState));
			base.Prepare();
		}

		private void Initialize()
		{
			int key = 3;
			Add(ViewerPreferences.DecryptString(string.Empty, key), CreateName(ViewerPreferences.DecryptString(string.Empty, key)));
			if (parentState != null)
			{
				Add(ViewerPreferences.DecryptString(string.Empty, key), new Wrapper(parentState));
			}
			SetStyle(Style() | StyleFlags.Option3);
		}

		private void WriteKeys()
		{
			int key = 18;
			SetEntry(CreateName(ViewerPreferences.DecryptString(string.Empty, key)), Keys());
		}
	}

	#endregion
}
