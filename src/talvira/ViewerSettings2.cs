/*
 * Holds viewer, document and drawing options behind the IPdfWriterOptions interface. Each option
 * is a pair of same-named methods: one with no arguments that reads a private field, and one with
 * one argument that writes it. Many setters compare before assigning, but nothing else happens on
 * a change, so they behave like plain assignment. The exception is Renderer, which also pushes the
 * value into Brush. Catalog, Trailer, Info, Resources and Stream create their object on first
 * read. Every Transform* property and SetEngine* method works through the one TransformBuilder
 * held in engine, so calls build up state on that shared builder.
 */
using System;
using System.Collections;
using System.Drawing;
using EvoPdf;

namespace talvira
{
	/// <summary>
	/// Options are read and written through method overloads rather than properties. A call with no
	/// argument reads the value, and the same name with one argument sets it.
	/// </summary>
	internal class ViewerSettings2 : IPdfWriterOptions
	{
		public bool Visible()
		{
			return this.visible;
		}

		/// <summary>
		/// The inequality check adds no side effect, so the result is the same as assigning value
		/// directly.
		/// </summary>
		public void Visible(bool value)
		{
			if (this.visible != value)
			{
				this.visible = value;
			}
		}

		public bool ShowBorder()
		{
			return this.showBorder;
		}

		public void ShowBorder(bool value)
		{
			this.showBorder = value;
		}

		public bool ShowToolbar()
		{
			return this.showToolbar;
		}

		public void ShowToolbar(bool value)
		{
			this.showToolbar = value;
		}

		public bool ShowScrollbar()
		{
			return this.showScrollbar;
		}

		public void ShowScrollbar(bool value)
		{
			this.showScrollbar = value;
		}

		public bool ShowStatusBar()
		{
			return this.showStatusBar;
		}

		public void ShowStatusBar(bool value)
		{
			this.showStatusBar = value;
		}

		public bool FitWindow()
		{
			return this.fitWindow;
		}

		public void FitWindow(bool value)
		{
			this.fitWindow = value;
		}

		public bool CenterWindow()
		{
			return this.centerWindow;
		}

		public void CenterWindow(bool value)
		{
			this.centerWindow = value;
		}

		public bool DisplayTitle()
		{
			return this.displayTitle;
		}

		public void DisplayTitle(bool value)
		{
			this.displayTitle = value;
		}

		public bool HideMenubar()
		{
			return this.hideMenubar;
		}

		public void HideMenubar(bool value)
		{
			this.hideMenubar = value;
		}

		/// <summary>
		/// Starts null because the field has no initializer, whereas Metadata starts as an empty
		/// Hashtable. Callers must handle null here.
		/// </summary>
		public Hashtable NamedDestinations()
		{
			return this.namedDestinations;
		}

		/// <summary>
		/// Stores the caller's Hashtable reference itself. Later changes the caller makes to that
		/// table show up here.
		/// </summary>
		public void NamedDestinations(Hashtable value)
		{
			this.namedDestinations = value;
		}

		public Hashtable Metadata()
		{
			return this.metadata;
		}

		public void Metadata(Hashtable value)
		{
			this.metadata = value;
		}

		public DocumentAssembler Outlines()
		{
			return this.outlines;
		}

		public void Outlines(DocumentAssembler value)
		{
			this.outlines = value;
		}

		public PathData Actions()
		{
			return this.actions;
		}

		public void Actions(PathData value)
		{
			this.actions = value;
		}

		public PageEvents Pages()
		{
			return this.pages;
		}

		public void Pages(PageEvents value)
		{
			this.pages = value;
		}

		/// <summary>
		/// Creates the dictionary on first read. Calling Catalog(null) and then Catalog() gives a
		/// new empty CatalogDictionary rather than null. Trailer, Info and Resources follow the
		/// same pattern.
		/// </summary>
		public CatalogDictionary Catalog()
		{
			if (this.catalog == null)
			{
				this.catalog = new CatalogDictionary();
			}
			return this.catalog;
		}

		public void Catalog(CatalogDictionary value)
		{
			this.catalog = value;
		}

		public TrailerDictionary Trailer()
		{
			if (this.trailer == null)
			{
				this.trailer = new TrailerDictionary();
			}
			return this.trailer;
		}

		public void Trailer(TrailerDictionary value)
		{
			this.trailer = value;
		}

		public InfoDictionary Info()
		{
			if (this.info == null)
			{
				this.info = new InfoDictionary();
			}
			return this.info;
		}

		public void Info(InfoDictionary value)
		{
			this.info = value;
		}

		public ShapeCollection Resources()
		{
			if (this.resources == null)
			{
				this.resources = new ShapeCollection();
			}
			return this.resources;
		}

		public void Resources(ShapeCollection value)
		{
			this.resources = value;
		}

		public int Rotation()
		{
			return this.rotation;
		}

		/// <summary>
		/// No range check, so any int is stored, including negative or non-multiple-of-90 values.
		/// </summary>
		public void Rotation(int value)
		{
			this.rotation = value;
		}

		/// <summary>
		/// Starts at -1 from its field initializer. The setter accepts any int.
		/// </summary>
		public int MaxWidth()
		{
			return this.maxWidth;
		}

		public void MaxWidth(int value)
		{
			this.maxWidth = value;
		}

		public RectangleF Bounds()
		{
			return this.bounds;
		}

		public void Bounds(RectangleF value)
		{
			this.bounds = value;
		}

		public bool Compressed()
		{
			return this.compressed;
		}

		public void Compressed(bool value)
		{
			this.compressed = value;
		}

		public bool Linearized()
		{
			return this.linearized;
		}

		public void Linearized(bool value)
		{
			this.linearized = value;
		}

		public bool Encrypted()
		{
			return this.encrypted;
		}

		public void Encrypted(bool value)
		{
			this.encrypted = value;
		}

		public bool Signed()
		{
			return this.signed;
		}

		public void Signed(bool value)
		{
			this.signed = value;
		}

		public bool Locked()
		{
			return this.locked;
		}

		public void Locked(bool value)
		{
			this.locked = value;
		}

		public float Scale()
		{
			return this.scale;
		}

		public void Scale(float value)
		{
			this.scale = value;
		}

		public float Width()
		{
			return this.width;
		}

		public void Width(float value)
		{
			this.width = value;
		}

		public bool Selectable()
		{
			return this.selectable;
		}

		public void Selectable(bool value)
		{
			this.selectable = value;
		}

		public bool Printable()
		{
			return this.printable;
		}

		public void Printable(bool value)
		{
			this.printable = value;
		}

		public bool Editable()
		{
			return this.editable;
		}

		public void Editable(bool value)
		{
			this.editable = value;
		}

		public int Margin()
		{
			return this.margin;
		}

		public void Margin(int value)
		{
			this.margin = value;
		}

		public int Padding()
		{
			return this.padding;
		}

		public void Padding(int value)
		{
			this.padding = value;
		}

		public bool Animated()
		{
			return this.animated;
		}

		public void Animated(bool value)
		{
			this.animated = value;
		}

		public bool Highlighted()
		{
			return this.highlighted;
		}

		public void Highlighted(bool value)
		{
			this.highlighted = value;
		}

		public float Opacity()
		{
			return this.opacity;
		}

		public void Opacity(float value)
		{
			this.opacity = value;
		}

		public float Contrast()
		{
			return this.contrast;
		}

		public void Contrast(float value)
		{
			this.contrast = value;
		}

		public bool Readable()
		{
			return this.readable;
		}

		public void Readable(bool value)
		{
			this.readable = value;
		}

		public bool Writable()
		{
			return this.writable;
		}

		public void Writable(bool value)
		{
			this.writable = value;
		}

		/// <summary>
		/// Returns -1, the same value count starts at and the one value below zero that Count(int)
		/// accepts.
		/// </summary>
		public static int DefaultIndex()
		{
			return -1;
		}

		public bool Dirty()
		{
			return this.dirty;
		}

		public void Dirty(bool value)
		{
			this.dirty = value;
		}

		public bool Ready()
		{
			return this.ready;
		}

		public void Ready(bool value)
		{
			if (this.ready != value)
			{
				this.ready = value;
			}
		}

		public bool Closed()
		{
			return this.closed;
		}

		public void Closed(bool value)
		{
			if (this.closed != value)
			{
				this.closed = value;
			}
		}

		public bool Secured()
		{
			return this.secured;
		}

		public void Secured(bool value)
		{
			if (this.secured != value)
			{
				this.secured = value;
			}
		}

		public bool Focused()
		{
			return this.focused;
		}

		public void Focused(bool value)
		{
			if (this.focused != value)
			{
				this.focused = value;
			}
		}

		public ColorMode Theme()
		{
			return this.theme;
		}

		public void Theme(ColorMode value)
		{
			if (this.theme != value)
			{
				this.theme = value;
			}
		}

		public IGradientBrush Renderer()
		{
			return this.renderer;
		}

		/// <summary>
		/// Compares by reference, so passing the current renderer again does nothing. Otherwise it
		/// stores value cast with as GradientFill, which gives null for any IGradientBrush that is
		/// not a GradientFill, and then always hands the original value to Brush. In that
		/// non-GradientFill case renderer stays null while brush holds the value, so a repeat call
		/// with the same object passes the check again.
		/// </summary>
		public void Renderer(IGradientBrush value)
		{
			if ((object)this.renderer != (object)value)
			{
				this.renderer = value as GradientFill;
				this.Brush(value);
			}
		}

		public ISizedElement Brush()
		{
			return this.brush;
		}

		/// <summary>
		/// Can also be set on its own, after which brush no longer matches what Renderer last
		/// forwarded.
		/// </summary>
		public void Brush(ISizedElement value)
		{
			if ((object)this.brush != (object)value)
			{
				this.brush = value;
			}
		}

		public LineCapStyle2 Font()
		{
			return this.font;
		}

		public void Font(LineCapStyle2 value)
		{
			if (this.font != value)
			{
				this.font = value;
			}
		}

		public bool Underlined()
		{
			return this.underlined;
		}

		public void Underlined(bool value)
		{
			if (this.underlined != value)
			{
				this.underlined = value;
			}
		}

		public Vector4 StartPoint()
		{
			return this.startPoint;
		}

		/// <summary>
		/// Vector4.AreNotEqual decides whether to assign. Both points start at Vector4.Zero().
		/// </summary>
		public void StartPoint(Vector4 value)
		{
			if (Vector4.AreNotEqual(this.startPoint, value))
			{
				this.startPoint = value;
			}
		}

		public Vector4 EndPoint()
		{
			return this.endPoint;
		}

		public void EndPoint(Vector4 value)
		{
			if (Vector4.AreNotEqual(this.endPoint, value))
			{
				this.endPoint = value;
			}
		}

		public LineCap2 Layout()
		{
			return this.layout;
		}

		public void Layout(LineCap2 value)
		{
			if (this.layout != value)
			{
				this.layout = value;
			}
		}

		public TextRenderMode Style()
		{
			return this.style;
		}

		public void Style(TextRenderMode value)
		{
			if (this.style != value)
			{
				this.style = value;
			}
		}

		public BlendMode2 Alignment()
		{
			return this.alignment;
		}

		public void Alignment(BlendMode2 value)
		{
			if (this.alignment != value)
			{
				this.alignment = value;
			}
		}

		public ShadingType Direction()
		{
			return this.direction;
		}

		public void Direction(ShadingType value)
		{
			if (this.direction != value)
			{
				this.direction = value;
			}
		}

		public DashPattern Source()
		{
			return this.source;
		}

		public void Source(DashPattern value)
		{
			if ((object)this.source != (object)value)
			{
				this.source = value;
			}
		}

		public TargetRef Target()
		{
			return this.target;
		}

		public void Target(TargetRef value)
		{
			if (this.target != value)
			{
				this.target = value;
			}
		}

		public float Ratio()
		{
			return this.ratio;
		}

		public void Ratio(float value)
		{
			if (this.ratio != value)
			{
				this.ratio = value;
			}
		}

		public float Offset()
		{
			return this.offset;
		}

		public void Offset(float value)
		{
			if (this.offset != value)
			{
				this.offset = value;
			}
		}

		public float Angle()
		{
			return this.angle;
		}

		public void Angle(float value)
		{
			if (this.angle != value)
			{
				this.angle = value;
			}
		}

		public float Height()
		{
			return this.height;
		}

		public void Height(float value)
		{
			if (this.height != value)
			{
				this.height = value;
			}
		}

		public float Depth()
		{
			return this.depth;
		}

		public void Depth(float value)
		{
			if (this.depth != value)
			{
				this.depth = value;
			}
		}

		public int Count()
		{
			return this.count;
		}

		/// <summary>
		/// Accepts 0 through 100 inclusive, plus -1. For example, 100 and -1 pass, while 101 or -2
		/// throw. The throw happens before assignment, so count keeps its old value on bad input.
		/// </summary>
		public void Count(int value)
		{
			if ((value < 0 || value > 100) && value != -1)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			if (this.count != value)
			{
				this.count = value;
			}
		}

		public float Spacing()
		{
			return this.spacing;
		}

		public void Spacing(float value)
		{
			if (this.spacing != value)
			{
				this.spacing = value;
			}
		}

		public ColorValue Background()
		{
			return this.background;
		}

		public void Background(ColorValue value)
		{
			this.background = value;
		}

		/// <summary>
		/// Built on first read from the Foreground color at that moment. Changing Foreground later
		/// leaves an existing stream untouched, so the order of Foreground(...) and the first
		/// Stream() call matters.
		/// </summary>
		public ColorBox Stream()
		{
			if (this.stream == null)
			{
				this.stream = new ColorBox(ColorValue.ToColor(this.Foreground()));
			}
			return this.stream;
		}

		/// <summary>
		/// Null is rejected. Together with the lazy getter, this means stream is never null once it
		/// has been read or set.
		/// </summary>
		public void Stream(ColorBox value)
		{
			if (value == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			this.stream = value;
		}

		public ColorValue Foreground()
		{
			return this.foreground;
		}

		public void Foreground(ColorValue value)
		{
			this.foreground = value;
		}

		/// <summary>
		/// Read-only. The value comes from the field initializer, Vector4.One(), and this class
		/// never assigns it again.
		/// </summary>
		public Vector4 Selection()
		{
			return this.selection;
		}

		/// <summary>
		/// Each Transform* property reads the engine's current value on every call, with no
		/// caching. Changes made through SetEngine* or through the builder returned by Engine()
		/// show up at once.
		/// </summary>
		public float TransformOffsetX
		{
			get
			{
				return this.engine.OffsetX;
			}
		}

		public float TransformOffsetY
		{
			get
			{
				return this.engine.OffsetY;
			}
		}

		public float TransformScaleX
		{
			get
			{
				return this.engine.ScaleX;
			}
		}

		public float TransformScaleY
		{
			get
			{
				return this.engine.ScaleY;
			}
		}

		public float TransformRotation
		{
			get
			{
				return this.engine.Rotation;
			}
		}

		public float TransformSkewX
		{
			get
			{
				return this.engine.SkewX;
			}
		}

		public float TransformSkewY
		{
			get
			{
				return this.engine.SkewY;
			}
		}

		public IImageSettings Container()
		{
			return this.container;
		}

		/// <summary>
		/// Reference comparison only. Passing the same object again does nothing, and null is
		/// accepted.
		/// </summary>
		public void Container(IImageSettings value)
		{
			if ((object)this.container != (object)value)
			{
				this.container = value;
			}
		}

		public DashStyle2 Settings()
		{
			return this.settings;
		}

		public void Settings(DashStyle2 value)
		{
			this.settings = value;
		}

		public ImageScaling Handler()
		{
			return this.handler;
		}

		public void Handler(ImageScaling value)
		{
			if (value != this.handler)
			{
				this.handler = value;
			}
		}

		/// <summary>
		/// Returns the shared builder itself, so callers can change transform state without going
		/// through the SetEngine* methods.
		/// </summary>
		public TransformBuilder Engine()
		{
			return this.engine;
		}

		public float Gap()
		{
			return this.gap;
		}

		public void Gap(float value)
		{
			if (this.gap != value)
			{
				this.gap = value;
			}
		}

		/// <summary>
		/// OptionValue is a struct, so this returns a copy. Calling Text(...) or Flag(...) on the
		/// result does not change the stored option until it is passed back through Option(value).
		/// </summary>
		internal ViewerSettings2.OptionValue Option()
		{
			return this.option;
		}

		internal void Option(ViewerSettings2.OptionValue value)
		{
			this.option = value;
		}

		/// <summary>
		/// Passes both values to engine.Translate. The SizeF overload below does the same through
		/// Translate(SizeF).
		/// </summary>
		public void SetEngineOffset(float A_0, float A_1)
		{
			this.engine.Translate(A_0, A_1);
		}

		public void SetEngineSize(SizeF A_0)
		{
			this.engine.Translate(A_0);
		}

		/// <summary>
		/// Passes A_0 and A_1 to engine.Scale. SetEngineBounds uses the SizeF overload of Scale.
		/// </summary>
		public void SetEnginePoint(float A_0, float A_1)
		{
			this.engine.Scale(A_0, A_1);
		}

		public void SetEngineBounds(SizeF A_0)
		{
			this.engine.Scale(A_0);
		}

		/// <summary>
		/// Passes A_0 to engine.Rotate. No Scale call is made here.
		/// </summary>
		public void SetEngineScale(float A_0)
		{
			this.engine.Rotate(A_0);
		}

		/// <summary>
		/// Passes A_0 and A_1 to engine.Skew. SetEngineDimensions uses the SizeF overload of Skew.
		/// </summary>
		public void SetEngineRect(float A_0, float A_1)
		{
			this.engine.Skew(A_0, A_1);
		}

		public void SetEngineDimensions(SizeF A_0)
		{
			this.engine.Skew(A_0);
		}

		/// <summary>
		/// Fields without an initializer start at the type default (false, 0, 0f or null). Those
		/// further down set explicit starting values.
		/// </summary>
		private bool visible;

		private bool showToolbar;

		private bool showScrollbar;

		private bool showStatusBar;

		private bool centerWindow;

		private DocumentAssembler outlines;

		private PathData actions;

		private PageEvents pages;

		private CatalogDictionary catalog;

		private TrailerDictionary trailer;

		private InfoDictionary info;

		private ShapeCollection resources;

		private Hashtable namedDestinations;

		private int rotation;

		private bool linearized;

		private bool encrypted;

		private bool signed;

		private float width;

		private bool printable;

		private float opacity;

		private float contrast;

		private bool ready;

		private bool dirty;

		private ViewerSettings2.OptionValue option;

		private LineCapStyle2 font;

		private ImageScaling handler;

		private bool underlined;

		private LineCap2 layout;

		private TextRenderMode style;

		private float depth;

		private float height;

		private TargetRef target;

		private DashPattern source;

		private IImageSettings container;

		private DashStyle2 settings;

		private GradientFill renderer;

		private ColorMode theme;

		private bool focused;

		private bool secured;

		private ISizedElement brush;

		private float gap;

		private ColorBox stream;

		/// <summary>
		/// These flags start true, so a new instance has them enabled until a setter turns them
		/// off.
		/// </summary>
		private bool showBorder = true;

		/// <summary>
		/// margin and padding start at 50. Their setters store any int without a check.
		/// </summary>
		private int margin = 50;

		private int padding = 50;

		private bool animated = true;

		private bool highlighted = true;

		private bool fitWindow = true;

		private bool displayTitle = true;

		private bool hideMenubar = true;

		/// <summary>
		/// Created per instance, so Metadata() never returns null unless the setter is given null.
		/// </summary>
		private Hashtable metadata = new Hashtable();

		private int maxWidth = -1;

		private RectangleF bounds = RectangleF.Empty;

		private bool compressed = true;

		private bool locked = true;

		private float scale = 0.5f;

		private bool selectable = true;

		private bool editable = true;

		private bool readable = true;

		private bool writable = true;

		private bool closed = true;

		/// <summary>
		/// -1 matches DefaultIndex() and is the only negative value the Count setter lets through.
		/// </summary>
		private int count = -1;

		private ColorValue foreground = ColorValue.DefaultValue;

		private ColorValue background = ColorValue.DefaultValue;

		private Vector4 selection = Vector4.One();

		/// <summary>
		/// These four start at -1f. Their setters take any float, including NaN, for which the !=
		/// check is always true.
		/// </summary>
		private float spacing = -1f;

		private float angle = -1f;

		private float offset = -1f;

		private float ratio = -1f;

		/// <summary>
		/// direction and alignment start at the None and Default members of their types.
		/// </summary>
		private ShadingType direction = ShadingType.None;

		private BlendMode2 alignment = BlendMode2.Default;

		private Vector4 endPoint = Vector4.Zero();

		private Vector4 startPoint = Vector4.Zero();

		/// <summary>
		/// The only TransformBuilder this instance uses. It is created with the object and has no
		/// setter, so every transform call since construction adds to its state.
		/// </summary>
		private TransformBuilder engine = new TransformBuilder();

		/// <summary>
		/// A text and flag pair. default(OptionValue) has a null text, which Text() reports as
		/// string.Empty, while both the constructor and the Text setter reject null.
		/// </summary>
		public struct OptionValue
		{
			/// <summary>
			/// Returns string.Empty instead of null so callers can use the result directly. This
			/// covers the default struct value and an option field that was never set.
			/// </summary>
			public string Text()
			{
				if (this.text != null)
				{
					return this.text;
				}
				return string.Empty;
			}

			/// <summary>
			/// Throws on null and leaves text unchanged. Any non-null string, including an empty
			/// one, is stored.
			/// </summary>
			public void Text(string value)
			{
				if (value == null)
				{
					throw new Exception(ViewerPreferences.DecryptString("", 7));
				}
				this.text = value;
			}

			public bool Flag()
			{
				return this.flag;
			}

			public void Flag(bool value)
			{
				this.flag = value;
			}

			/// <summary>
			/// Rejects a null A_0 before assigning any field. Both fields must be set in the
			/// constructor because this is a struct constructor.
			/// </summary>
			public OptionValue(string A_0, bool A_1)
			{
				if (A_0 == null)
				{
					throw new Exception(ViewerPreferences.DecryptString("", 15));
				}
				this.text = A_0;
				this.flag = A_1;
			}

			private string text;

			private bool flag;
		}
	}
}
