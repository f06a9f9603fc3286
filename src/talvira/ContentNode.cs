/*
 * Shading dictionary of kind 2 that adds Coords, Function and Extend entries from values set
 * beforehand. Function wraps the AnnotationBase destination, and Extend comes from the fallback
 * list that MarkModified returns.
 */
using EvoPdf;

namespace talvira
{
	internal class ContentNode: ObjectNode
	{
		private static readonly int kind;

		private ElementList element;

		private AnnotationBase destination;

		private ElementList fallback;

		public AnnotationBase GetDestination()
		{
			return destination;
		}

		public void SetDestination(AnnotationBase value)
		{
			if (destination != value)
			{
				destination = value;
			}
		}

		public ElementList GetElement()
		{
			return element;
		}

		public void SetElement(ElementList value)
		{
			if (element != value)
			{
				element = value;
			}
		}

		public ElementList MarkModified()
		{
			return fallback;
		}

		public void SetFallback(ElementList value)
		{
			if (fallback != value)
			{
				fallback = value;
			}
		}

		protected override int GetKind()
		{
			return kind;
		}

		protected override void AddObjectChild()
		{
			base.AddObjectChild();
			if (!ContainsName("Coords"))
			{
				Add("Coords", GetElement());
			}
			if (!ContainsName("Function"))
			{
				Add("Function", new Wrapper(GetDestination()));
			}
			if (!ContainsName("Extend"))
			{
				Add("Extend", MarkModified());
			}
		}

		/// <summary>
		/// Runs before any instance exists, so the base constructor's GetKind call already sees 2
		/// when it writes ShadingType.
		/// </summary>
		static ContentNode()
		{
			kind = 2;
		}
	}
}
