using System;
using System.Collections;
using System.Drawing;
using EvoPdf;

namespace talvira
{
	internal class ViewerSettings2 : IPdfWriterOptions
	{
		public bool Visible
		{
			get
			{
				return this.visible;
			}
			set
			{
				if (this.visible != value)
				{
					this.visible = value;
				}
			}
		}

		public bool ShowBorder
		{
			get
			{
				return this.showBorder;
			}
			set
			{
				this.showBorder = value;
			}
		}

		public bool ShowToolbar
		{
			get
			{
				return this.showToolbar;
			}
			set
			{
				this.showToolbar = value;
			}
		}

		public bool ShowScrollbar
		{
			get
			{
				return this.showScrollbar;
			}
			set
			{
				this.showScrollbar = value;
			}
		}

		public bool ShowStatusBar
		{
			get
			{
				return this.showStatusBar;
			}
			set
			{
				this.showStatusBar = value;
			}
		}

		public bool FitWindow
		{
			get
			{
				return this.fitWindow;
			}
			set
			{
				this.fitWindow = value;
			}
		}

		public bool CenterWindow
		{
			get
			{
				return this.centerWindow;
			}
			set
			{
				this.centerWindow = value;
			}
		}

		public bool DisplayTitle
		{
			get
			{
				return this.displayTitle;
			}
			set
			{
				this.displayTitle = value;
			}
		}

		public bool HideMenubar
		{
			get
			{
				return this.hideMenubar;
			}
			set
			{
				this.hideMenubar = value;
			}
		}

		public Hashtable NamedDestinations
		{
			get
			{
				return this.namedDestinations;
			}
			set
			{
				this.namedDestinations = value;
			}
		}

		public Hashtable Metadata
		{
			get
			{
				return this.metadata;
			}
			set
			{
				this.metadata = value;
			}
		}

		public DocumentAssembler Outlines
		{
			get
			{
				return this.outlines;
			}
			set
			{
				this.outlines = value;
			}
		}

		public PathData Actions
		{
			get
			{
				return this.actions;
			}
			set
			{
				this.actions = value;
			}
		}

		public PageEvents Pages
		{
			get
			{
				return this.pages;
			}
			set
			{
				this.pages = value;
			}
		}

		public CatalogDictionary Catalog
		{
			get
			{
				if (this.catalog == null)
				{
					this.catalog = new CatalogDictionary();
				}
				return this.catalog;
			}
			set
			{
				this.catalog = value;
			}
		}

		public TrailerDictionary Trailer
		{
			get
			{
				if (this.trailer == null)
				{
					this.trailer = new TrailerDictionary();
				}
				return this.trailer;
			}
			set
			{
				this.trailer = value;
			}
		}

		public InfoDictionary Info
		{
			get
			{
				if (this.info == null)
				{
					this.info = new InfoDictionary();
				}
				return this.info;
			}
			set
			{
				this.info = value;
			}
		}

		public ShapeCollection Resources
		{
			get
			{
				if (this.resources == null)
				{
					this.resources = new ShapeCollection();
				}
				return this.resources;
			}
			set
			{
				this.resources = value;
			}
		}

		public int Rotation
		{
			get
			{
				return this.rotation;
			}
			set
			{
				this.rotation = value;
			}
		}

		public int MaxWidth
		{
			get
			{
				return this.maxWidth;
			}
			set
			{
				this.maxWidth = value;
			}
		}

		public RectangleF Bounds
		{
			get
			{
				return this.bounds;
			}
			set
			{
				this.bounds = value;
			}
		}

		public bool Compressed
		{
			get
			{
				return this.compressed;
			}
			set
			{
				this.compressed = value;
			}
		}

		public bool Linearized
		{
			get
			{
				return this.linearized;
			}
			set
			{
				this.linearized = value;
			}
		}

		public bool Encrypted
		{
			get
			{
				return this.encrypted;
			}
			set
			{
				this.encrypted = value;
			}
		}

		public bool Signed
		{
			get
			{
				return this.signed;
			}
			set
			{
				this.signed = value;
			}
		}

		public bool Locked
		{
			get
			{
				return this.locked;
			}
			set
			{
				this.locked = value;
			}
		}

		public float Scale
		{
			get
			{
				return this.scale;
			}
			set
			{
				this.scale = value;
			}
		}

		public float Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
			}
		}

		public bool Selectable
		{
			get
			{
				return this.selectable;
			}
			set
			{
				this.selectable = value;
			}
		}

		public bool Printable
		{
			get
			{
				return this.printable;
			}
			set
			{
				this.printable = value;
			}
		}

		public bool Editable
		{
			get
			{
				return this.editable;
			}
			set
			{
				this.editable = value;
			}
		}

		public int Margin
		{
			get
			{
				return this.margin;
			}
			set
			{
				this.margin = value;
			}
		}

		public int Padding
		{
			get
			{
				return this.padding;
			}
			set
			{
				this.padding = value;
			}
		}

		public bool Animated
		{
			get
			{
				return this.animated;
			}
			set
			{
				this.animated = value;
			}
		}

		public bool Highlighted
		{
			get
			{
				return this.highlighted;
			}
			set
			{
				this.highlighted = value;
			}
		}

		public float Opacity
		{
			get
			{
				return this.opacity;
			}
			set
			{
				this.opacity = value;
			}
		}

		public float Contrast
		{
			get
			{
				return this.contrast;
			}
			set
			{
				this.contrast = value;
			}
		}

		public bool Readable
		{
			get
			{
				return this.readable;
			}
			set
			{
				this.readable = value;
			}
		}

		public bool Writable
		{
			get
			{
				return this.writable;
			}
			set
			{
				this.writable = value;
			}
		}

		public static int DefaultIndex
		{
			get
			{
				return -1;
			}
		}

		public bool Dirty
		{
			get
			{
				return this.dirty;
			}
			set
			{
				this.dirty = value;
			}
		}

		public bool Ready
		{
			get
			{
				return this.ready;
			}
			set
			{
				if (this.ready != value)
				{
					this.ready = value;
				}
			}
		}

		public bool Closed
		{
			get
			{
				return this.closed;
			}
			set
			{
				if (this.closed != value)
				{
					this.closed = value;
				}
			}
		}

		public bool Secured
		{
			get
			{
				return this.secured;
			}
			set
			{
				if (this.secured != value)
				{
					this.secured = value;
				}
			}
		}

		public bool Focused
		{
			get
			{
				return this.focused;
			}
			set
			{
				if (this.focused != value)
				{
					this.focused = value;
				}
			}
		}

		public ColorMode Theme
		{
			get
			{
				return this.theme;
			}
			set
			{
				if (this.theme != value)
				{
					this.theme = value;
				}
			}
		}

		public IGradientBrush Renderer
		{
			get
			{
				return this.renderer;
			}
			set
			{
				if ((object)this.renderer != (object)value)
				{
					this.renderer = value as GradientFill;
					this.Brush = value;
				}
			}
		}

		public ISizedElement Brush
		{
			get
			{
				return this.brush;
			}
			set
			{
				if ((object)this.brush != (object)value)
				{
					this.brush = value;
				}
			}
		}

		public LineCapStyle2 Font
		{
			get
			{
				return this.font;
			}
			set
			{
				if (this.font != value)
				{
					this.font = value;
				}
			}
		}

		public bool Underlined
		{
			get
			{
				return this.underlined;
			}
			set
			{
				if (this.underlined != value)
				{
					this.underlined = value;
				}
			}
		}

		public Vector4 StartPoint
		{
			get
			{
				return this.startPoint;
			}
			set
			{
				if (Vector4.AreNotEqual(this.startPoint, value))
				{
					this.startPoint = value;
				}
			}
		}

		public Vector4 EndPoint
		{
			get
			{
				return this.endPoint;
			}
			set
			{
				if (Vector4.AreNotEqual(this.endPoint, value))
				{
					this.endPoint = value;
				}
			}
		}

		public LineCap2 Layout
		{
			get
			{
				return this.layout;
			}
			set
			{
				if (this.layout != value)
				{
					this.layout = value;
				}
			}
		}

		public TextRenderMode Style
		{
			get
			{
				return this.style;
			}
			set
			{
				if (this.style != value)
				{
					this.style = value;
				}
			}
		}

		public BlendMode2 Alignment
		{
			get
			{
				return this.alignment;
			}
			set
			{
				if (this.alignment != value)
				{
					this.alignment = value;
				}
			}
		}

		public ShadingType Direction
		{
			get
			{
				return this.direction;
			}
			set
			{
				if (this.direction != value)
				{
					this.direction = value;
				}
			}
		}

		public DashPattern Source
		{
			get
			{
				return this.source;
			}
			set
			{
				if ((object)this.source != (object)value)
				{
					this.source = value;
				}
			}
		}

		public TargetRef Target
		{
			get
			{
				return this.target;
			}
			set
			{
				if (this.target != value)
				{
					this.target = value;
				}
			}
		}

		public float Ratio
		{
			get
			{
				return this.ratio;
			}
			set
			{
				if (this.ratio != value)
				{
					this.ratio = value;
				}
			}
		}

		public float Offset
		{
			get
			{
				return this.offset;
			}
			set
			{
				if (this.offset != value)
				{
					this.offset = value;
				}
			}
		}

		public float Angle
		{
			get
			{
				return this.angle;
			}
			set
			{
				if (this.angle != value)
				{
					this.angle = value;
				}
			}
		}

		public float Height
		{
			get
			{
				return this.height;
			}
			set
			{
				if (this.height != value)
				{
					this.height = value;
				}
			}
		}

		public float Depth
		{
			get
			{
				return this.depth;
			}
			set
			{
				if (this.depth != value)
				{
					this.depth = value;
				}
			}
		}

		public int Count
		{
			get
			{
				return this.count;
			}
			set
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
		}

		public float Spacing
		{
			get
			{
				return this.spacing;
			}
			set
			{
				if (this.spacing != value)
				{
					this.spacing = value;
				}
			}
		}

		public ColorValue Background
		{
			get
			{
				return this.background;
			}
			set
			{
				this.background = value;
			}
		}

		public ColorBox Stream
		{
			get
			{
				if (this.stream == null)
				{
					this.stream = new ColorBox(ColorValue.ToColor(this.Foreground));
				}
				return this.stream;
			}
			set
			{
				if (value == null)
				{
					throw new Exception(ViewerPreferences.DecryptString("", 0));
				}
				this.stream = value;
			}
		}

		public ColorValue Foreground
		{
			get
			{
				return this.foreground;
			}
			set
			{
				this.foreground = value;
			}
		}

		public Vector4 Selection
		{
			get
			{
				return this.selection;
			}
		}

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

		public IImageSettings Container
		{
			get
			{
				return this.container;
			}
			set
			{
				if ((object)this.container != (object)value)
				{
					this.container = value;
				}
			}
		}

		public DashStyle2 Settings
		{
			get
			{
				return this.settings;
			}
			set
			{
				this.settings = value;
			}
		}

		public ImageScaling Handler
		{
			get
			{
				return this.handler;
			}
			set
			{
				if (value != this.handler)
				{
					this.handler = value;
				}
			}
		}

		public TransformBuilder Engine
		{
			get
			{
				return this.engine;
			}
		}

		public float Gap
		{
			get
			{
				return this.gap;
			}
			set
			{
				if (this.gap != value)
				{
					this.gap = value;
				}
			}
		}

		internal ViewerSettings2.OptionValue Option
		{
			get
			{
				return this.option;
			}
			set
			{
				this.option = value;
			}
		}

		public void SetEngineOffset(float A_0, float A_1)
		{
			this.engine.Translate(A_0, A_1);
		}

		public void SetEngineSize(SizeF A_0)
		{
			this.engine.Translate(A_0);
		}

		public void SetEnginePoint(float A_0, float A_1)
		{
			this.engine.Scale(A_0, A_1);
		}

		public void SetEngineBounds(SizeF A_0)
		{
			this.engine.Scale(A_0);
		}

		public void SetEngineScale(float A_0)
		{
			this.engine.Rotate(A_0);
		}

		public void SetEngineRect(float A_0, float A_1)
		{
			this.engine.Skew(A_0, A_1);
		}

		public void SetEngineDimensions(SizeF A_0)
		{
			this.engine.Skew(A_0);
		}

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

		private bool showBorder = true;

		private int margin = 50;

		private int padding = 50;

		private bool animated = true;

		private bool highlighted = true;

		private bool fitWindow = true;

		private bool displayTitle = true;

		private bool hideMenubar = true;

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

		private int count = -1;

		private ColorValue foreground = ColorValue.DefaultValue;

		private ColorValue background = ColorValue.DefaultValue;

		private Vector4 selection = Vector4.One();

		private float spacing = -1f;

		private float angle = -1f;

		private float offset = -1f;

		private float ratio = -1f;

		private ShadingType direction = ShadingType.None;

		private BlendMode2 alignment = BlendMode2.Normal;

		private Vector4 endPoint = Vector4.Zero();

		private Vector4 startPoint = Vector4.Zero();

		private TransformBuilder engine = new TransformBuilder();

		public struct OptionValue
		{
			public string Text
			{
				get
				{
					if (this.text != null)
					{
						return this.text;
					}
					return string.Empty;
				}
				set
				{
					if (value == null)
					{
						throw new Exception(ViewerPreferences.DecryptString("", 7));
					}
					this.text = value;
				}
			}

			public bool Flag
			{
				get
				{
					return this.flag;
				}
				set
				{
					this.flag = value;
				}
			}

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
