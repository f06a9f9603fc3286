using System.Drawing;
using System.Runtime.InteropServices;

using talvira;

namespace EvoPdf
{
	/// <summary>
	/// Contains the settings for a template that can be added in a PDF document.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]	
	public class Template : ElementsRenderer
	{
		#region Private Fields

		internal ElementLayout Core;

		#endregion

		#region Event Delegates

		/// <summary>
		/// The event handler for event BeforeRenderInPdfPage that is defined in class Template. 
		/// This event is triggered just before the template is rendered in the PDF page and 
		/// is also passed an object of BeforeRenderInPdfPageParams
		/// </summary>
		public event BeforeRenderTemplateInPdfPageDelegate BeforeRenderInPdfPageEvent;

		/// <summary>
		/// Fire the BeforeRenderInPdfPageEvent event.		
		/// </summary>
		/// <param name="eventParams">The parameters that will be sent to this event</param>
		internal void RaiseBeforeRenderInPdfPage(BeforeRenderTemplateInPdfPageParams eventParams)
		{	
			// The event field is null while nothing is subscribed, and invoking a null delegate
			// would throw, so without handlers rendering just goes on.
			if (BeforeRenderInPdfPageEvent != null)
			{
				BeforeRenderInPdfPageEvent( eventParams );
			}
		}

		#endregion	

		#region Constructor and Destructor

		/// <summary>
		/// Private so that instances only come from Create, which always binds Core; every property
		/// dereferences Core and would throw on an unbound instance.
		/// </summary>
		private Template()
		{
		}

		internal static Template Create(Document doc, ElementLayout template)
		{
			Template elem = new Template();
			elem.document = doc;
			elem.Core = template;

			// The surface comes from the layout passed in, so elements added here draw into that
			// same template area.
			elem.surface = template.GetSurface();		
	
			// Registering the wrapper in the layout's ExtraItems keeps it referenced by the layout
			// for as long as the layout lives.
			template.ExtraItems.Add(elem);

			return elem;
		}
	
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the template width in points. This is calculated automatically by the 
		/// VisualElement objects that are added into the template.
		/// </summary>
		public float Width
		{
			// None of these properties hold state of their own; each reads and writes Core
			// directly, so changes made through Core show here too.
			get {return Core.GetWidth();}
			set {Core.SetWidth(value);}
		}

		/// <summary>
		/// Gets or sets the template height in points. This is calculated automatically by the 
		/// VisualElement objects that are added into the template.
		/// </summary>
		public float Height
		{
			get {return Core.GetHeight();}
			set 
			{ 
				Core.SetHeight(value); 
			}
		}

		/// <summary>
		/// Gets or sets the bounds of the template area on the page.
		/// </summary>
		public RectangleF Bounds
		{
			get {return Core.GetBounds();}
			set { Core.SetBounds(value);}
		}

		/// <summary>
		/// Gets or sets the docking mode for template. Template can be docked to top or bottom of the page
		/// </summary>
		public TemplateDocking Docking
		{
			// Values cross through EnumMapper in both directions, so the public enum and the
			// core's side value need not share numbering.
			get {return EnumMapper.ToTemplateDocking(Core.GetSide());}
			set { Core.SetSide(EnumMapper.ConvertTemplateDocking(value));}
		}

		/// <summary>
		/// Gets or sets the anchoring mode for template. Template can be fixed (anchored) or can move with the page flow
		/// </summary>
		public TemplateAnchoring Anchoring
		{
			get  { return EnumMapper.ToTemplateAnchoring(Core.GetAnchor()); }
			set { Core.SetAnchor(EnumMapper.ConvertTemplateAnchoring(value));}
		}
		
		/// <summary>
		/// Gets or sets if the template it will be rendered on odd pages
		/// </summary>
		public bool DrawOnOddPages
		{
			// The odd, even and first page flags live in the core's floating, resizable and
			// movable slots; keep these pairings when changing either side.
			get { return Core.GetFloating();}
			set  { Core.SetFloating(value);}
		}

		/// <summary>
		/// Gets or sets if the template it will be rendered on even pages
		/// </summary>
		public bool DrawOnEvenPages
		{
			get { return Core.GetResizable();}
			set  { Core.SetResizable(value);}
		}
		
		/// <summary>
		/// Gets or sets if the template will be drawn on first pages
		/// </summary>
		public bool DrawOnFirstPage
		{
			get  {return Core.GetMovable();}
			set { Core.SetMovable(value);}
		}

		/// <summary>
		/// The starting zero based index to use when displaying the pages numbers using <NUMBER>
		/// </summary>
		public int PageNumberingStartIndex
		{
			// Both numbering values are stored in the core's X and Y offset slots as plain ints.
			get {return Core.GetOffsetX();}
			set { Core.SetOffsetX(value);}
		}

		/// <summary>
		/// The number to add to the total page counter when displaying the total number of pages 
		/// using <PAGE_COUNT>
		/// </summary>
		public int PageNumberingPageCountIncrement
		{
			get {return Core.GetOffsetY();}
			set { Core.SetOffsetY(value);}
		}
		
		/// <summary>
		/// Gets or sets if the generated PDF template should be added after the projected content
		/// </summary>
		public bool BringToFront
		{
			// BringToFront and SendToBackground are separate core flags; setting one does not
			// clear the other.
			get {return Core.GetVisible();}
			set {Core.SetVisible(value);}
		}

		/// <summary>
		/// Gets or sets if the generated PDF template should be added before the projected content
		/// </summary>
		public bool SendToBackground
		{
			get {return Core.GetHidden();}
			set {Core.SetHidden(value);}
		}

		#endregion

		#region Public Methods	

		/// <summary>
		/// Adds a Visual element to template area. 
		/// Be careful that the visual elements are not rendered outside the document margins.
		/// </summary>
		/// <param name="pageElement">The visual element to be added to page.</param>
		/// <returns>An obect that contains information about the element rendering in the 
		///		template area.
		/// </returns>
		public override AddElementResult AddElement(PageElement pageElement)
		{
			// The element renders itself into this template, so the result and placement depend on
			// the element type.
			return pageElement.Render(this);
		}
		#endregion
	}
}
