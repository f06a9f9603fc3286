/*
 * A page annotation whose content is the given destination. Parent reports its type as Link.
 */
using System.Drawing;

namespace talvira
{
	internal class GoToLinkAnnotation : PageElement2, IVisualElement
	{
		public GoToLinkAnnotation(RectangleF bounds, IRenderOptions page, IPlacement destination) : base(page, bounds)
		{
			this.AddContent(destination);
		}

		public override AnnotationType Parent()
		{
			return AnnotationType.Link;
		}
	}
}
