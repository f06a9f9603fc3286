/*
 * Declares shared contracts and plain data types, with no method bodies, so every behaviour comes
 * from the types that implement these interfaces. Element interfaces cover sizing, location and
 * bounds, and visual annotation properties. Graphics, collection, font, archive, cipher and
 * rendering interfaces follow, alongside small structs and enums. The interfaces connect through
 * their return types: IVisualElement.Layout gives an IBoxLayout whose members give IBoundedElement
 * values, and IDocumentCollection builds IAnnotationInfo nodes from an IPlacement or an
 * ISourceProvider. Ordering between calls shows only where one method returns a token that another
 * takes back, as with Save2 and Restore2 on IGraphicsContext.
 */
using System;
using System.Drawing;
namespace talvira
{
	internal interface IPlaceableElement
	{
		/// <summary>
		/// SpecialNameAttribute sets the specialname flag in the method's metadata. C# callers
		/// still invoke these members as ordinary methods with parentheses, for example
		/// element.Size(), not as properties.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.SizeF Size();

		[global::System.Runtime.CompilerServices.SpecialName]
		void set_BoundsSize(global::System.Drawing.SizeF size);

		[global::System.Runtime.CompilerServices.SpecialName]
		ElementCollection2 Anchor();

		[global::System.Runtime.CompilerServices.SpecialName]
		OutlineNode Offset();

		/// <summary>
		/// Style takes an OutlineNode, the type that Offset() returns, so a value read from one
		/// element has the right type to pass to another element's Style.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		void Style(OutlineNode outline);

		[global::System.Runtime.CompilerServices.SpecialName]
		float Left();

		[global::System.Runtime.CompilerServices.SpecialName]
		float Top();

		[global::System.Runtime.CompilerServices.SpecialName]
		float Right();

		[global::System.Runtime.CompilerServices.SpecialName]
		float Bottom();

		[global::System.Runtime.CompilerServices.SpecialName]
		Vector4 Outline();

		[global::System.Runtime.CompilerServices.SpecialName]
		IPdfGraphics Metadata();

		/// <summary>
		/// The return type is IPlaceableElement, so calls can be chained. Whether the result is the
		/// same instance or a different one is up to the implementation.
		/// </summary>
		IPlaceableElement WithVisibility(bool visible);
	}

	/// <summary>
	/// Size() and set_BoundsSize repeat IPlaceableElement's signatures exactly. A class
	/// implementing both interfaces satisfies each pair with a single public method, unless it uses
	/// explicit interface implementation to give them separate bodies.
	/// </summary>
	internal interface IBoundedElement
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		IPdfGraphics Metadata();

		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.SizeF Size();

		[global::System.Runtime.CompilerServices.SpecialName]
		void set_BoundsSize(global::System.Drawing.SizeF size);

		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.PointF Location();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetLocation(global::System.Drawing.PointF location);

		/// <summary>
		/// A RectangleF holds the PointF from Location and the SizeF from Size in one value, so
		/// these three getters describe overlapping data.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.RectangleF Bounds();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetBounds(global::System.Drawing.RectangleF bounds);
	}
	/// <summary>
	/// Members without explicit values count up from zero, so Level0 is 0 and Level4 is 4, and
	/// default(ElementLevel) is Level0.
	/// </summary>
	internal enum ElementLevel
	{
		Level0,
		Level1,
		Level2,
		Level3,
		Level4
	}

	internal interface IRenderableNode : IVisualElement
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		IPlacement Placement();
	}

	/// <summary>
	/// As a struct, ElementHandle is copied on assignment, so reassigning Value on a copy leaves
	/// the original's field unchanged.
	/// </summary>
	internal struct ElementHandle
	{        
		public ElementState Value;
	}

	internal struct ElementRecord
	{
		public int Id;

		public ElementOptions Options;
	}
	
	internal struct ElementPair
	{
		public string First;
		public ElementNode Second;
	}
	/// <summary>
	/// IntPtr is 4 bytes in a 32-bit process and 8 bytes in a 64-bit one, so the size of
	/// ElementSlot differs between the two.
	/// </summary>
	internal struct ElementSlot
	{        
		public global::System.IntPtr Offset;
		public bool IsActive;            
		public ElementNode Owner;            
	}

	/// <summary>
	/// After Level1 the values step by two instead of one: Level2 is 3 and Level5 is 9. Casting the
	/// integer 2 to LineWeight gives a value with no named member, and
	/// Enum.IsDefined(typeof(LineWeight), 2) returns false.
	/// </summary>
	internal enum LineWeight
	{
		Level0 = 0,
		Level1 = 1,
		Level2 = 3,
		Level3 = 5,
		Level4 = 7,
		Level5 = 9
	}

	/// <summary>
	/// Numbering starts at 1, so default(ToolMode), the value of an unset field, is 0 and matches
	/// neither Primary nor Secondary.
	/// </summary>
	internal enum ToolMode
	{
		Primary = 1,
		Secondary = 2,
	}
	
	internal enum AudioDevice
	{        
		Speaker,
		Mic
	}
	internal enum AttachmentKind
	{
		PushPin,
		Tag,
		Graph,
		Paperclip
	}
	
	/// <summary>
	/// Each option occupies its own bit, so options combine with |. For example, Option1 | Option3
	/// is 5, and all nine together make 511. Test for one option with (value &amp;
	/// StyleFlags.Option3) != 0. With [Flags], ToString on 5 gives "Option1, Option3".
	/// </summary>
	[global::System.Flags]    
	internal enum StyleFlags
	{        
		None = 0,
		Option1 = 1,
		Option2 = 2,
		Option3 = 4,
		Option4 = 8,
		Option5 = 16,
		Option6 = 32,
		Option7 = 64,
		Option8 = 128,
		Option9 = 256
	}
	internal enum ViewMode2
	{
		Mode0,
		Mode1,
		Mode2,
		Mode3,
		Mode4,
		Mode5
	}
	
	/// <summary>
	/// Ranks are 0 through 9 in order, and enum comparison uses the underlying integers, so Rank7
	/// &gt; Rank2 is true.
	/// </summary>
	internal enum Priority
	{
		Rank0,
		Rank1,
		Rank2,
		Rank3,
		Rank4,
		Rank5,
		Rank6,
		Rank7,
		Rank8,
		Rank9
	}

	/// <summary>
	/// Operation shapes follow System.Drawing.Graphics and use its GDI+ types (Pen, Brush, Region,
	/// Matrix, GraphicsState, GraphicsContainer), so the drawing and clipping semantics are
	/// whatever the implementing class gives them.
	/// </summary>
	internal interface IGraphicsContext
	{
		/// <summary>
		/// Only BeginContainer2 and BeginContainerRect produce the GraphicsContainer that
		/// EndContainer2 consumes, so a container can be ended only with a token obtained from one
		/// of them.
		/// </summary>
		global::System.Drawing.Drawing2D.GraphicsContainer BeginContainer2();
		global::System.Drawing.Drawing2D.GraphicsContainer BeginContainerRect(global::System.Drawing.RectangleF destination, global::System.Drawing.RectangleF source, global::System.Drawing.GraphicsUnit unit);
		void Clear2(global::System.Drawing.Color color);
		void DrawArc(global::System.Drawing.Pen pen, global::System.Drawing.RectangleF rect, float startAngle, float sweepAngle);
		void DrawBeziers(global::System.Drawing.Pen pen, global::System.Drawing.PointF[] points);
		void DrawClosedCurve(global::System.Drawing.Pen pen, global::System.Drawing.PointF[] points, float tension, global::System.Drawing.Drawing2D.FillMode fillMode);
		void DrawCurveSegment(global::System.Drawing.Pen pen, global::System.Drawing.PointF[] points, int offset, int segments, float tension);
		void DrawRectangle(global::System.Drawing.Pen pen, global::System.Drawing.RectangleF rect);
		void DrawImageRegion(global::System.Drawing.Image image, global::System.Drawing.RectangleF destination, global::System.Drawing.RectangleF source, global::System.Drawing.GraphicsUnit unit);
		void DrawImageParallelogram(global::System.Drawing.Image image, global::System.Drawing.PointF[] destination, global::System.Drawing.RectangleF source, global::System.Drawing.GraphicsUnit unit);
		void DrawImageTinted(global::System.Drawing.Image image, global::System.Drawing.Brush brush, global::System.Drawing.RectangleF destination, global::System.Drawing.RectangleF source, uint color);
		void DrawImageAttributes(global::System.Drawing.Image image, global::System.Drawing.Brush brush, global::System.Drawing.RectangleF destination, global::System.Drawing.RectangleF source, uint color, bool option, global::System.Drawing.Bitmap mask, bool invert);
		void DrawPolyline(global::System.Drawing.Pen pen, global::System.Drawing.PointF[] points);
		void DrawPath(global::System.Drawing.Pen pen, global::System.Drawing.Drawing2D.GraphicsPath path);
		void DrawEllipse(global::System.Drawing.Pen pen, global::System.Drawing.RectangleF rect, float startAngle, float sweepAngle);
		void DrawLines(global::System.Drawing.Pen pen, global::System.Drawing.PointF[] points);
		void DrawRectangles(global::System.Drawing.Pen pen, global::System.Drawing.RectangleF[] rects);
		void DrawString(string text, global::System.Drawing.Font font, global::System.Drawing.Brush brush, global::System.Drawing.RectangleF layout);
		void DrawFormattedString(string text, global::System.Drawing.Font font, global::System.Drawing.Brush brush, global::System.Drawing.RectangleF layout, global::System.Drawing.StringFormat format);
		void EndContainer2(global::System.Drawing.Drawing2D.GraphicsContainer container);
		void FillClosedCurve(global::System.Drawing.Brush brush, global::System.Drawing.PointF[] points, global::System.Drawing.Drawing2D.FillMode fillMode, float tension);
		void FillRectangle(global::System.Drawing.Brush brush, global::System.Drawing.RectangleF rect);
		void FillPath(global::System.Drawing.Brush brush, global::System.Drawing.Drawing2D.GraphicsPath path);
		void FillPie(global::System.Drawing.Brush brush, float x, float y, float width, float height, float startAngle, float sweepAngle);
		void FillPolygon(global::System.Drawing.Brush brush, global::System.Drawing.PointF[] points);
		void FillRectangles(global::System.Drawing.Brush brush, global::System.Drawing.RectangleF[] rects);
		void FillRegion(global::System.Drawing.Brush brush, global::System.Drawing.Region region);
		/// <summary>
		/// The MatrixOrder argument chooses Prepend or Append for the new matrix relative to the
		/// current transform. Matrix multiplication is not commutative, so rotate-then-translate
		/// and translate-then-rotate place points differently.
		/// </summary>
		void MultiplyTransform2(global::System.Drawing.Drawing2D.Matrix matrix, global::System.Drawing.Drawing2D.MatrixOrder order);
		void TranslateTransform2(float dx, float dy);
		void Flush();
		void ResetClip();
		/// <summary>
		/// Save2 is the only member that yields a GraphicsState, so any state passed here must come
		/// from an earlier Save2 call.
		/// </summary>
		void Restore2(global::System.Drawing.Drawing2D.GraphicsState state);
		void RotateTransform2(float angle, global::System.Drawing.Drawing2D.MatrixOrder order);
		global::System.Drawing.Drawing2D.GraphicsState Save2();
		void ScaleTransform2(float scaleX, float scaleY, global::System.Drawing.Drawing2D.MatrixOrder order);
		void SetClipPath(global::System.Drawing.Drawing2D.GraphicsPath path, global::System.Drawing.Drawing2D.CombineMode mode);
		void SetClipRect(global::System.Drawing.RectangleF rect, global::System.Drawing.Drawing2D.CombineMode mode);
		void SetClipRegion(global::System.Drawing.Region region, global::System.Drawing.Drawing2D.CombineMode mode);
		void IntersectClipRect(global::System.Drawing.Rectangle rect);
		void ExcludeClip(global::System.Drawing.Region region);
		void IntersectClipRectF(global::System.Drawing.RectangleF rect);
		void IntersectClip(global::System.Drawing.Region region);
		void TranslateClip(global::System.Drawing.Point offset);
		/// <summary>
		/// Transform() and Transform(Matrix) share a name and differ only by parameter, which is
		/// legal overloading. PageScale and PageUnit follow the same getter and setter pattern.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.Drawing2D.Matrix Transform();

		[global::System.Runtime.CompilerServices.SpecialName]
		void Transform(global::System.Drawing.Drawing2D.Matrix matrix);

		[global::System.Runtime.CompilerServices.SpecialName]
		float PageScale();

		[global::System.Runtime.CompilerServices.SpecialName]
		void PageScale(float scale);

		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.GraphicsUnit PageUnit();

		[global::System.Runtime.CompilerServices.SpecialName]
		void PageUnit(global::System.Drawing.GraphicsUnit unit);
		void ShearTransform(float shearX, float shearY, global::System.Drawing.Drawing2D.MatrixOrder order);
		/// <summary>
		/// The method returns void, so converted coordinates can come back only by the
		/// implementation writing into the points array it is given.
		/// </summary>
		void TransformPoints2(global::System.Drawing.Drawing2D.CoordinateSpace destination, global::System.Drawing.Drawing2D.CoordinateSpace source, global::System.Drawing.PointF[] points);
		void BeginFrame();
		void EndFrame();
		void ReportError(global::System.Exception error);
	}
	
	/// <summary>
	/// Each named value is its index times 256. For example, Zoom3 is 768, or 3 &lt;&lt; 8.
	/// Shifting right by eight recovers the index: 2304 &gt;&gt; 8 is 9 for Zoom9.
	/// </summary>
	internal enum ZoomLevel
	{
		Zoom0 = 0,
		Zoom1 = 256,
		Zoom2 = 512,
		Zoom3 = 768,
		Zoom4 = 1024,
		Zoom5 = 1280,
		Zoom6 = 1536,
		Zoom7 = 1792,
		Zoom8 = 2048,
		Zoom9 = 2304
	}
	
	internal enum ShapeKind
	{
		Shape0,
		Shape1,
		Shape2,
		Shape3,
		Shape4
	}
	
	/// <summary>
	/// The attribute names Item as the default member reported by Type.GetDefaultMembers. Lookups
	/// in this interface go through methods: by index through ItemAt and GetAt, and by name through
	/// ItemByName and GetByName.
	/// </summary>
	[global::System.Reflection.DefaultMember("Item")]
	internal interface ITextCollection : IFormControl
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		IRadioWidget ItemAt(int index);

		[global::System.Runtime.CompilerServices.SpecialName]
		IRadioWidget ItemByName(string name);

		[global::System.Runtime.CompilerServices.SpecialName]
		int EntryCount();
		IRadioWidget MeasureText(global::System.Drawing.RectangleF bounds, string text);
		IRadioWidget MeasureTextWithFormat(global::System.Drawing.RectangleF bounds, string text, IRenderOptions options);
		void RemoveAt(int index);
		void Remove(string name);
		void Add2(IRadioWidget item);

		IRadioWidget GetAt(int index);

		IRadioWidget GetByName(string name);
	}
	
	/// <summary>
	/// Getter and setter names do not match here (Visible and set_IsHidden, Enabled and
	/// set_IsLocked, Index and set_PageIndex). Nothing in the interface states that a setter
	/// changes the getter beside it. For example, it does not say that set_IsHidden(true) makes
	/// Visible() return false.
	/// </summary>
	internal interface IDisplayItem : IFormControl
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		string Name();

		[global::System.Runtime.CompilerServices.SpecialName]
		void set_Label(string value);
        
		[global::System.Runtime.CompilerServices.SpecialName]
		ActionSet Layout();
        
		[global::System.Runtime.CompilerServices.SpecialName]
		void set_Page(ActionSet value);
        
		[global::System.Runtime.CompilerServices.SpecialName]
		bool Visible();

		[global::System.Runtime.CompilerServices.SpecialName]
		void set_IsHidden(bool value);
        
		[global::System.Runtime.CompilerServices.SpecialName]
		bool Enabled();
        
		[global::System.Runtime.CompilerServices.SpecialName]
		void set_IsLocked(bool value);
        
		[global::System.Runtime.CompilerServices.SpecialName]
		int Index();

		[global::System.Runtime.CompilerServices.SpecialName]
		void set_PageIndex(int value);
	}
	
	/// <summary>
	/// C# structs default to sequential layout, so when marshaled each int is aligned to 4 bytes.
	/// Version is followed by 3 padding bytes, and Depth by 2. Marshal.SizeOf therefore gives 28,
	/// not the 23 bytes the fields add up to, and reordering fields changes that layout.
	/// </summary>
	internal struct ImageHeader
	{        
		public byte Version;
		public int Length;
		public byte Reserved;
		public byte Depth;
		public int Width;
		public int Height;
		public int OffsetX;
		public int OffsetY;
	}

	/// <summary>
	/// With sequential layout, Tag is followed by 3 padding bytes before Size, giving a marshaled
	/// size of 8. The struct therefore does not line up with a packed 5-byte record.
	/// </summary>
	internal struct ChunkHeader
	{
		public byte Tag;

		public int Size;
	}

	/// <summary>
	/// ItemIdentifier and ItemHandle each wrap one int but are distinct types, so the compiler
	/// rejects passing one where the other is expected.
	/// </summary>
	internal struct ItemIdentifier
	{
		public int Value;
	}

	internal struct ItemHandle
	{
		public int Value;
	}
	/// <summary>
	/// ClipRegionData and ClipRegionInfo have the same fields in the same order but are unrelated
	/// types. Converting between them needs a field-by-field copy, and Id is unsigned while the
	/// rest are signed.
	/// </summary>
	internal struct ClipRegionData
	{
		public uint Id;
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public int Depth;
    }
	internal struct ClipRegionInfo
	{
		public uint Id;
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public int Depth;
    
    }
    
	/// <summary>
	/// Point2, Size2 and Offset2 hold integers and are separate from the System.Drawing Point and
	/// Size types, with no conversions declared between them.
	/// </summary>
	internal struct Point2
    {
        public int X;
		public int Y;

    }
	internal struct Size2
    {
        public int Width;
		public int Height;

    }
	internal struct Offset2
	{
		public int Dx;
		public int Dy;
    }
	/// <summary>
	/// The twelve ints take 48 bytes. The trailing Charset byte brings the total to 49, and
	/// sequential layout pads that to 52 when marshaled.
	/// </summary>
	internal struct TextMetrics
	{
		public int Ascent;
		public int Descent;
		public int InternalLeading;
		public int ExternalLeading;
		public int EmHeight;
		public int AverageWidth;
		public int MaxWidth;
		public int Weight;
		public int Overhang;
		public int AspectX;
		public int AspectY;
		public int FirstChar;
		public byte Charset;
    }

	internal interface ISourceProvider
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		ActionType Source2();
	}
	/// <summary>
	/// Each setter carries a different name from the getter above it (Bounds and SetResources,
	/// Margin and SetAnnotations, Padding and SetContents). Check an implementation before assuming
	/// which getter a setter affects.
	/// </summary>
	internal interface IBoxLayout
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		IBoundedElement Bounds();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetResources(IBoundedElement value);

		[global::System.Runtime.CompilerServices.SpecialName]
		IBoundedElement Margin();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetAnnotations(IBoundedElement value);

		[global::System.Runtime.CompilerServices.SpecialName]
		IBoundedElement Padding();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetContents(IBoundedElement value);
	}
	/// <summary>
	/// Inheriting IVisualElement means any implementer must also supply every IVisualElement
	/// member, along with the AttachmentKind accessors declared here.
	/// </summary>
	internal interface IAttachable : IVisualElement
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		AttachmentKind Attachment();
		[global::System.Runtime.CompilerServices.SpecialName]
		void SetAttachment(AttachmentKind value);

		void ឯ(AttachmentKind value);
	}
	
	internal interface IVisualElement
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		AnnotationType Parent();

		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.RectangleF Frame();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetFrame(global::System.Drawing.RectangleF value);

		[global::System.Runtime.CompilerServices.SpecialName]
		string Caption();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetCaption(string value);

		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.Color Tint();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetTint(global::System.Drawing.Color value);

		[global::System.Runtime.CompilerServices.SpecialName]
		float Thickness();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetThickness(float value);
		[global::System.Runtime.CompilerServices.SpecialName]
		IBoxLayout Layout();

		/// <summary>
		/// Because StyleFlags is a flags enum, one element can carry several options at once. To
		/// add one option while keeping the others, combine it with the current value:
		/// element.SetStyle(element.Style() | StyleFlags.Option2).
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		StyleFlags Style();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetStyle(StyleFlags value);

		[global::System.Runtime.CompilerServices.SpecialName]
		ISourceProvider Provider();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetProvider(ISourceProvider value);

		void ᜅ(global::System.Drawing.Color value);

		void ᜃ(string value);
	}

	/// <summary>
	/// Count is a real get-only property, unlike the SpecialName methods. foreach works through the
	/// GetEnumerator pattern, but ICursor.Current is typed object, so the loop variable needs an
	/// explicit type, which inserts a cast. CurrentItem() returns IAnnotationInfo without a cast.
	/// </summary>
	[global::System.Reflection.DefaultMember("Item")]
	internal interface IDocumentCollection
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		IAnnotationInfo Root();

		[global::System.Runtime.CompilerServices.SpecialName]
		IAnnotationInfo ItemAt(int index);

		[global::System.Runtime.CompilerServices.SpecialName]
		IAnnotationInfo ItemByName(string name);

		IAnnotationInfo AddChild(string name, IPlacement placement);
		IAnnotationInfo AddStyled(string name, ISourceProvider provider);
		IAnnotationInfo AddNode(IAnnotationInfo node);
		void RemoveNode(IAnnotationInfo node);
		/// <summary>
		/// The Insert variants take a position, while AddChild, AddStyled and AddNode take none.
		/// The interface does not state how indexes are validated.
		/// </summary>
		IAnnotationInfo InsertNamed(int index, string name, IPlacement placement);
		IAnnotationInfo InsertStyled(int index, string name, ISourceProvider provider);
		IAnnotationInfo InsertNode(int index, IAnnotationInfo node);
		ICursor GetEnumerator();
		int Count {get;}

		IAnnotationInfo GetItem(int index);

		IAnnotationInfo Add(string name, IPlacement placement);

	}
	
	internal interface ICursor : global::System.Collections.IEnumerator
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		IAnnotationInfo CurrentItem();
	}
	
	/// <summary>
	/// Implementations are IDisposable, so a using statement releases them. ICloneable.Clone
	/// returns object, so a copy needs a cast back to IStreamBlob.
	/// </summary>
	internal interface IStreamBlob : global::System.ICloneable, global::System.IDisposable
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		int Length();

		[global::System.Runtime.CompilerServices.SpecialName]
		byte[] Data();

		[global::System.Runtime.CompilerServices.SpecialName]
		string Name();

		[global::System.Runtime.CompilerServices.SpecialName]
		string Title();

		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.DateTime CreatedAt();

		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.DateTime ModifiedAt();
	}
	
	/// <summary>
	/// Each IStreamBlob returned by Create, Open or OpenFile is itself IDisposable, separately from
	/// the archive.
	/// </summary>
	internal interface IArchive : global::System.IDisposable
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		CertificateCollection Content();

		IStreamBlob Create(byte[] data);

		IStreamBlob Open(string path);

		IStreamBlob OpenFile(string path);
	}
	
	internal interface ICipher
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		ImageQuality Cache();

		[global::System.Runtime.CompilerServices.SpecialName]
		string Signature();

		byte[] EncryptBytes(byte[] data);

		byte[] ComputeHash(string text);

		/// <summary>
		/// EncryptStream and DecryptStream return Streams, which are IDisposable in their own
		/// right, apart from the stream passed in.
		/// </summary>
		global::System.IO.Stream EncryptStream(global::System.IO.Stream stream);

		byte[] ComputeTextHash(string text);

		byte[] DecryptBytes(byte[] data);

		global::System.IO.Stream DecryptStream(global::System.IO.Stream stream);
	}
	
	internal interface IRenderer
	{
		void Render(PdfObjectWriter writer);
        
		void RenderAt(PdfObjectWriter writer, int index);
	}
	
	internal interface ITimeline
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		bool IsReady();

		void Advance(PdfEncryptor encryptor, long position);

		void Reset();
	}
	
	/// <summary>
	/// The getters are methods, and the setters are set-only properties (Location, Zoom, Page,
	/// Mode). A set-only property cannot be read, so compound assignment such as placement.Zoom *=
	/// 2 does not compile. Read through Scale() instead.
	/// </summary>
	internal interface IPlacement
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.PointF Position();

		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.PointF Location { set; }

		[global::System.Runtime.CompilerServices.SpecialName]
		float Scale();

		[global::System.Runtime.CompilerServices.SpecialName]
		float Zoom { set; }
		
		[global::System.Runtime.CompilerServices.SpecialName]
		IRenderOptions Anchor();

		[global::System.Runtime.CompilerServices.SpecialName]
		IRenderOptions Page { set; }
		
		[global::System.Runtime.CompilerServices.SpecialName]
		DestinationFitType Pivot();

		[global::System.Runtime.CompilerServices.SpecialName]
		DestinationFitType Mode { set; }
	}
	
	/// <summary>
	/// DrawCallback and LabelFormatter share their last four parameter types. They differ in the
	/// first parameter (PointF versus RectangleF) and in the return type (void versus string), so
	/// no single method can be assigned to both.
	/// </summary>
	internal delegate void DrawCallback(global::System.Drawing.PointF location, string text, ActionSet actions, IPdfWriterOptions options, global::System.Drawing.RectangleF bounds);
	internal delegate string LabelFormatter(global::System.Drawing.RectangleF area, string text, ActionSet actions, IPdfWriterOptions options, global::System.Drawing.RectangleF bounds);
	/// <summary>
	/// Fetch() returns the current item typed as IFormControl, while the inherited
	/// IEnumerator.Current returns it as object.
	/// </summary>
	internal interface IFetchCursor : global::System.Collections.IEnumerator
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		IFormControl Fetch();
	}

	/// <summary>
	/// Inheriting ICollection makes implementers supply Count, CopyTo, SyncRoot and IsSynchronized.
	/// foreach uses the non-generic IEnumerable.GetEnumerator, which yields objects. GetCursor
	/// returns an IFontCursor whose CurrentFont() gives ActionSet values directly.
	/// </summary>
	[global::System.Reflection.DefaultMember("Item")]
	internal interface IFontCollection : global::System.Collections.ICollection, global::System.Collections.IEnumerable
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		ActionSet FontByKey(FontKey key);

		[global::System.Runtime.CompilerServices.SpecialName]
		ActionSet FontAt(int index);

		ActionSet Add(global::System.Drawing.Font font);

		ActionSet AddFont(global::System.Drawing.Font font, bool embed);

		ActionSet AddFontWithOptions(global::System.Drawing.Font font, FontSpec spec, bool embed, bool subset);

		ActionSet AddFamily(string familyName);

		ActionSet AddFamilyStyled(string familyName, float size, global::System.Drawing.FontStyle style);

		ActionSet AddFromBytes(byte[] data);

		ActionSet AddFromBytesStyled(byte[] data, float size, global::System.Drawing.FontStyle style);

		ActionSet AddStandardFont(FontKey key);
		ActionSet AddCjkFont(StandardCJKFontName name);

		ActionSet Attach(ActionSet item);

		void AddRange(ActionSet[] items);

		bool Contains(ActionSet item);

		int IndexOf(ActionSet item);

		void RemoveItem(ActionSet item);

		void InsertAt(int index, ActionSet item);

		IFontCursor GetCursor();
	}
	
	internal interface IFontCursor : global::System.Collections.IEnumerator
	{		
		[global::System.Runtime.CompilerServices.SpecialName]
		ActionSet CurrentFont();
	}
	
	/// <summary>
	/// Adds placement accessors to ISourceProvider, so an IPlaceableSource can be passed anywhere
	/// an ISourceProvider is accepted, for example to IDocumentCollection.AddStyled.
	/// </summary>
	internal interface IPlaceableSource : ISourceProvider
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		IPlacement Placement();

		[global::System.Runtime.CompilerServices.SpecialName]
		void SetPlacement(IPlacement value);

		void ᝐ(IPlacement value);
	}
	
	/// <summary>
	/// Inheriting ISizedElement makes a gradient implementer supply the size, origin and bounds
	/// members as well as the colour and mode members declared here.
	/// </summary>
	internal interface IGradientBrush : ISizedElement
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.Color ForeColor();

		[global::System.Runtime.CompilerServices.SpecialName]
		void set_StartColor(global::System.Drawing.Color value);

		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.Color BackColor();

		[global::System.Runtime.CompilerServices.SpecialName]
		void set_EndColor(global::System.Drawing.Color value);

		[global::System.Runtime.CompilerServices.SpecialName]
		bool UseGamma();

		[global::System.Runtime.CompilerServices.SpecialName]
		void set_IsGeometryDirty(bool value);

		[global::System.Runtime.CompilerServices.SpecialName]
		bool Tiled();

		[global::System.Runtime.CompilerServices.SpecialName]
		void set_IsTransformDirty(bool value);

		/// <summary>
		/// LinearGradientMode is the System.Drawing enum with the values Horizontal, Vertical,
		/// ForwardDiagonal and BackwardDiagonal.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.Drawing2D.LinearGradientMode Direction();

		[global::System.Runtime.CompilerServices.SpecialName]
		void set_GradientMode(global::System.Drawing.Drawing2D.LinearGradientMode value);
	}
	
	/// <summary>
	/// Size() and set_BoundsSize match IPlaceableElement and IBoundedElement, and Bounds() matches
	/// IBoundedElement.Bounds, so one public method can serve several interfaces. set_Bounds and
	/// IBoundedElement.SetBounds have different names and need separate methods.
	/// </summary>
	internal interface ISizedElement
	{
		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.SizeF Size();
		[global::System.Runtime.CompilerServices.SpecialName]
		void set_BoundsSize(global::System.Drawing.SizeF size);
		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.PointF Origin();

		[global::System.Runtime.CompilerServices.SpecialName]
		void set_BoundsLocation(global::System.Drawing.PointF location);

		[global::System.Runtime.CompilerServices.SpecialName]
		global::System.Drawing.RectangleF Bounds();
        
		[global::System.Runtime.CompilerServices.SpecialName]
		void set_Bounds(global::System.Drawing.RectangleF bounds);
	}
}
