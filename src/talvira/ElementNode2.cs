/*
 * Builds a tree of outline items from the outline dictionaries of a parsed PDF, loading each level
 * only when it is first needed. LoadRoot wraps the catalog's Outlines dictionary in a root node
 * and puts that node into the catalog in place of the dictionary. The first read of Previous, Next
 * or Children on a node calls Run. Run walks the node's First/Next chain, fills in each child's
 * colour, style flags, destination and title, adds the children that have a title, and then loads
 * those children in turn. Every node reached from one root shares a single visited set, so a
 * dictionary seen twice ends its chain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace talvira
{
	internal class ElementNode2 : PreferenceEntry2
	{
		/// <summary>
		/// Used to resolve indirect references, to find named destinations through Catalog(), and
		/// to link dictionaries to their nodes.
		/// </summary>
		private PdfObjectWriter writer;

		/// <summary>
		/// Run sets this before it does any work, so each getter triggers loading at most once, and
		/// getter calls made during Run do not start it again.
		/// </summary>
		private bool loaded;

		/// <summary>
		/// Created by the root's Run and then handed to every child, so cycles are detected across
		/// the whole tree, not only within one sibling chain.
		/// </summary>
		private HashSet<ElementDictionary> visited;

		internal ElementNode2(ElementDictionary A_0, PdfObjectWriter A_1)
			: base(A_0)
		{
			int num = 8;
			// Every read method resolves its values through the writer, so a node cannot work
			// without one.
			if (A_1 == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\u0017\u0016ţᙘၐ缶켝\ueab3\uf6c1\ud5cd쟏ᅍᚐãᝒࡔᒖᩘ᭚暜되ࡠნাᩢↄ䵦啨\ued2a蕬螮韰怲ﭴỶ冸楺\ue09c\ue0fe笠", num));
			}
			this.writer = A_1;
		}

		/// <summary>
		/// Returns null when document.ln() is false, when Outlines does not resolve to a
		/// dictionary, or when the document has no pages. Otherwise the root is marked open, linked
		/// to its dictionary, and stored in the catalog's Outlines entry in place of the raw
		/// dictionary.
		/// </summary>
		internal static OutlineItem LoadRoot(Document2 document, PreferencesDictionary2 catalog)
		{
			if (!document.ln())
			{
				return null;
			}
			PdfObjectWriter writer = document.lo();
			ElementDictionary outlines = writer.Resolve(catalog.iv("Outlines")) as ElementDictionary;
			// the pages are read first: the destinations of the items refer to them
			if (outlines == null || document.lu().Count == 0)
			{
				return null;
			}
			ElementNode2 root = new ElementNode2(outlines, writer);
			root.set_IsOpen(true);
			writer.LinkNodes(outlines, root);
			catalog.Put("Outlines", new Wrapper(root));
			return root;
		}

		/// <summary>
		/// These getters load the node before they return, but the setters do not, so assigning a
		/// value does not stop a later load from running.
		/// </summary>
		protected internal override PreferenceEntry2 Previous
		{
			get
			{
				if (!this.loaded)
				{
					this.Run();
				}
				return base.Previous;
			}
			set
			{
				base.Previous = value;
			}
		}

		protected internal override PreferenceEntry2 Next
		{
			get
			{
				if (!this.loaded)
				{
					this.Run();
				}
				return base.Next;
			}
			set
			{
				base.Next = value;
			}
		}

		public override IDocumentCollection Children
		{
			get
			{
				if (!this.loaded)
				{
					this.Run();
				}
				return base.Children;
			}
			set
			{
				base.Children = value;
			}
		}

		/// <summary>
		/// A missing Title gives the empty string, not null, so such a child still passes the Name
		/// check in Run and is added.
		/// </summary>
		private string ReadTitle()
		{
			string key = "Title";
			string result = string.Empty;
			if (base.AsNode().ContainsName(key))
			{
				result = (this.writer.Resolve(base.AsNode().GetValue(key)) as TextString).Text;
			}
			return result;
		}

		/// <summary>
		/// C must resolve to an array of exactly three numbers, each either a NumericElement or a
		/// PdfNumber. Any other shape gives DefaultValue.
		/// </summary>
		private ColorValue ReadColor()
		{
			string key = "C";
			ColorValue color = ColorValue.DefaultValue;
			if (!base.AsNode().ContainsName(key))
			{
				return color;
			}
			ElementList components = this.writer.Resolve(base.AsNode().GetValue(key)) as ElementList;
			if (components == null || components.Count != 3)
			{
				return color;
			}
			float red = 0f;
			float green = 0f;
			float blue = 0f;

			NumericElement redNumeric = components.GetItem(0) as NumericElement;
			PdfNumber redNumber = components.GetItem(0) as PdfNumber;
			if (redNumeric != null)
			{
				red = (float)redNumeric.Value;
			}
			else if (redNumber != null)
			{
				red = redNumber.Value();
			}
			else
			{
				return color;
			}

			NumericElement greenNumeric = components.GetItem(1) as NumericElement;
			PdfNumber greenNumber = components.GetItem(1) as PdfNumber;
			if (greenNumeric != null)
			{
				green = (float)greenNumeric.Value;
			}
			else if (greenNumber != null)
			{
				green = greenNumber.Value();
			}
			else
			{
				return color;
			}

			NumericElement blueNumeric = components.GetItem(2) as NumericElement;
			PdfNumber blueNumber = components.GetItem(2) as PdfNumber;
			if (blueNumeric != null)
			{
				blue = (float)blueNumeric.Value;
			}
			else if (blueNumber != null)
			{
				blue = blueNumber.Value();
			}
			else
			{
				return color;
			}

			// Each component is scaled from the 0 to 1 range to a byte and truncated. For example,
			// [1, 0.5, 0] becomes (255, 127, 0), because 127.5 is cut down to 127.
			color = new ColorValue((byte)(red * 255f), (byte)(green * 255f), (byte)(blue * 255f));
			return color;
		}

		/// <summary>
		/// F is read as a number, truncated to an int and ORed onto None. For example, F = 3 gives
		/// the style value 3. A value of any other type gives None.
		/// </summary>
		private NativeBookmarkStyle ReadStyle()
		{
			string key = "F";
			NativeBookmarkStyle style = NativeBookmarkStyle.None;
			if (!base.AsNode().ContainsName(key))
			{
				return style;
			}
			int flags = 0;
			NumericElement numeric = this.writer.Resolve(base.AsNode().GetValue(key)) as NumericElement;
			PdfNumber number = this.writer.Resolve(base.AsNode().GetValue(key)) as PdfNumber;
			if (numeric != null)
			{
				flags = (int)numeric.Value;
			}
			else if (number != null)
			{
				flags = (int)number.Value();
			}
			else
			{
				return style;
			}
			style = (NativeBookmarkStyle)((int)style | flags);
			return style;
		}

		/// <summary>
		/// A Dest entry is used while Value is still unset; otherwise the D entry of the A action
		/// is used. A name or a string is looked up as a named destination, while an array is used
		/// directly. Item 0 must resolve to an Annotation, which becomes the destination page. Any
		/// failure along the way returns null.
		/// </summary>
		private PageDestination ReadDestination()
		{
			string destinationKey = "Dest";
			if (base.AsNode().ContainsName(destinationKey) && base.Value == null)
			{
				IStreamState destination = this.writer.Resolve(base.AsNode().GetValue(destinationKey));
				ElementList target = destination as ElementList;
				ViewerPreference targetName = destination as ViewerPreference;
				TextString targetText = destination as TextString;
				Document2 catalog = this.writer.Catalog();
				if (catalog != null)
				{
					if (ViewerPreference.AreNotEqual(targetName, null))
					{
						target = catalog.FindDestination(targetName);
					}
					else if (targetText != null)
					{
						target = catalog.FindDestination(targetText);
					}
				}
				if (target == null)
				{
					return null;
				}
				Wrapper pageReference = new Wrapper(this.writer.Resolve(target.GetItem(0)));
				if (Wrapper.Equality(pageReference, null) || pageReference.Target() == null)
				{
					return null;
				}
				Annotation page = pageReference.Target() as Annotation;
				if (page == null)
				{
					return null;
				}
				base.Value = new PageDestination(page);
				ViewerPreference fitType = target.GetItem(1) as ViewerPreference;
				// With a fit type other than XYZ, or none at all, the destination carries only the
				// page.
				if (!ViewerPreference.AreNotEqual(fitType, null) || !(fitType.Name == "XYZ"))
				{
					return base.Value as PageDestination;
				}

				NumericElement leftNumeric = target.GetItem(2) as NumericElement;
				NumericElement topNumeric = target.GetItem(3) as NumericElement;
				NumericElement zoomNumeric = target.GetItem(4) as NumericElement;
				PdfNumber leftNumber = target.GetItem(2) as PdfNumber;
				PdfNumber topNumber = target.GetItem(3) as PdfNumber;
				PdfNumber zoomNumber = target.GetItem(4) as PdfNumber;
				float top = 0f;
				float left = 0f;
				float zoom = 0f;
				if (topNumeric != null)
				{
					SizeF size = page.Size();
					// PDF measures y upward from the bottom of the page, so it is turned into a
					// distance from the top. On a page 792 high, a top of 700 becomes 92.
					top = (float)(size.Height - topNumeric.Value);
				}
				else if (topNumber != null)
				{
					SizeF size = page.Size();
					top = (float)((double)size.Height - (double)topNumber.Value());
				}
				if (leftNumeric != null)
				{
					left = (float)leftNumeric.Value;
				}
				else if (leftNumber != null)
				{
					left = leftNumber.Value();
				}
				// When left or top is missing, that coordinate stays 0, and a missing top is not
				// converted to the page height.
				base.Value.Location = new PointF(left, top);
				if (zoomNumeric != null)
				{
					zoom = (float)zoomNumeric.Value;
				}
				else if (zoomNumber != null)
				{
					zoom = zoomNumber.Value();
				}
				else
				{
					// Without a zoom, Zoom keeps the value given to it by the PageDestination
					// constructor.
					return base.Value as PageDestination;
				}
				base.Value.Zoom = zoom;
				return base.Value as PageDestination;
			}

			string actionKey = "A";
			// This path is reached when Dest is missing or Value was already set, and in both of
			// those cases an existing Value is returned unchanged.
			if (!base.AsNode().ContainsName(actionKey) || base.Value != null)
			{
				return base.Value as PageDestination;
			}
			// D is taken as it is, without calling Resolve, so only a direct array, name or string
			// is recognised here.
			IStreamState actionTarget = (this.writer.Resolve(base.AsNode().GetValue(actionKey)) as ElementDictionary).GetValue("D");
			ElementList actionDestination = actionTarget as ElementList;
			ViewerPreference actionName = actionTarget as ViewerPreference;
			TextString actionText = actionTarget as TextString;
			Document2 actionCatalog = this.writer.Catalog();
			if (actionCatalog != null)
			{
				if (ViewerPreference.AreNotEqual(actionName, null))
				{
					actionDestination = actionCatalog.FindDestination(actionName);
				}
				else if (actionText != null)
				{
					actionDestination = actionCatalog.FindDestination(actionText);
				}
			}
			if (actionDestination == null)
			{
				return null;
			}
			Wrapper actionPageReference = new Wrapper(this.writer.Resolve(actionDestination.GetItem(0)));
			if (Wrapper.Equality(actionPageReference, null) || actionPageReference.Target() == null)
			{
				return null;
			}
			Annotation actionPage = actionPageReference.Target() as Annotation;
			if (actionPage == null)
			{
				return null;
			}
			base.Value = new PageDestination(actionPage);
			ViewerPreference actionFitType = actionDestination.GetItem(1) as ViewerPreference;
			if (!ViewerPreference.AreNotEqual(actionFitType, null))
			{
				return base.Value as PageDestination;
			}

			// FitH sets only the top edge, converted from the page bottom as in the XYZ case, and
			// the left edge is fixed at 0.
			if (actionFitType.Name == "FitH")
			{
				NumericElement fitTopNumeric = actionDestination.GetItem(2) as NumericElement;
				PdfNumber fitTopNumber = actionDestination.GetItem(2) as PdfNumber;
				float fitTop = 0f;
				if (fitTopNumeric != null)
				{
					SizeF size = actionPage.Size();
					fitTop = (float)(size.Height - fitTopNumeric.Value);
				}
				else if (fitTopNumber != null)
				{
					SizeF size = actionPage.Size();
					fitTop = (float)((double)size.Height - (double)fitTopNumber.Value());
				}
				base.Value.Location = new PointF(0f, fitTop);
				return base.Value as PageDestination;
			}

			// Fit types other than FitH and XYZ yield a destination that carries only the page.
			if (!(actionFitType.Name == "XYZ"))
			{
				return base.Value as PageDestination;
			}

			NumericElement xyzLeftNumeric = actionDestination.GetItem(2) as NumericElement;
			NumericElement xyzTopNumeric = actionDestination.GetItem(3) as NumericElement;
			NumericElement xyzZoomNumeric = actionDestination.GetItem(4) as NumericElement;
			PdfNumber xyzLeftNumber = actionDestination.GetItem(2) as PdfNumber;
			PdfNumber xyzTopNumber = actionDestination.GetItem(3) as PdfNumber;
			PdfNumber xyzZoomNumber = actionDestination.GetItem(4) as PdfNumber;
			float xyzTop = 0f;
			float xyzLeft = 0f;
			float xyzZoom = 0f;
			if (xyzTopNumeric != null)
			{
				SizeF size = actionPage.Size();
				xyzTop = (float)(size.Height - xyzTopNumeric.Value);
			}
			else if (xyzTopNumber != null)
			{
				SizeF size = actionPage.Size();
				xyzTop = (float)((double)size.Height - (double)xyzTopNumber.Value());
			}
			if (xyzLeftNumeric != null)
			{
				xyzLeft = (float)xyzLeftNumeric.Value;
			}
			else if (xyzLeftNumber != null)
			{
				xyzLeft = xyzLeftNumber.Value();
			}
			base.Value.Location = new PointF(xyzLeft, xyzTop);
			if (xyzZoomNumeric != null)
			{
				xyzZoom = (float)xyzZoomNumeric.Value;
			}
			else if (xyzZoomNumber != null)
			{
				xyzZoom = xyzZoomNumber.Value();
			}
			else
			{
				return base.Value as PageDestination;
			}
			base.Value.Zoom = xyzZoom;
			return base.Value as PageDestination;
		}

		internal void Run()
		{
			this.loaded = true;
			// Only the root reaches this branch. Children receive their parent's set before their
			// own Run starts.
			if (this.visited == null)
			{
				this.visited = new HashSet<ElementDictionary>();
				this.visited.Add(base.AsNode());
			}
			ElementNode2 child = null;
			// If First cannot be read, the node is left marked as loaded and has no children.
			try
			{
				child = this.ReadFirst(this);
			}
			catch
			{
				return;
			}
			while (child != null)
			{
				// Add returns false for a dictionary that has already been seen. This stops a
				// cyclic or shared Next chain instead of looping forever.
				if (!this.visited.Add(child.AsNode()))
				{
					break;
				}
				child.visited = this.visited;
				child.Owner = this;
				// Each field is read in its own try, so one malformed entry leaves only that field
				// at its default and the others are still read.
				try
				{
					child.Reference = child.ReadColor();
				}
				catch
				{
				}
				try
				{
					child.Number = child.ReadStyle();
				}
				catch
				{
				}
				try
				{
					child.Value = child.ReadDestination();
				}
				catch
				{
				}
				try
				{
					child.Name = child.ReadTitle();
				}
				catch
				{
				}
				try
				{
					// A child whose title read threw can be dropped here, because its Name may
					// still be null.
					if (child.Name != null)
					{
						base.Children.AddNode(child);
					}
				}
				catch
				{
				}
				try
				{
					// ReadNext also links the next dictionary to its new node. If it fails, Run
					// returns before the second pass, and the children added so far load later
					// through their getters.
					child = child.ReadNext() as ElementNode2;
				}
				catch
				{
					return;
				}
			}
			// The second pass loads every added child right away. Because the visited set is
			// shared, a dictionary that appears under two parents is built only under the first
			// one. A failure in one child does not stop its siblings from loading.
			ICursor cursor = base.Children.GetEnumerator();
			try
			{
				while (cursor.MoveNext())
				{
					ElementNode2 item = (ElementNode2)cursor.CurrentItem();
					try
					{
						item.Run();
					}
					catch
					{
					}
				}
			}
			finally
			{
				// The cursor is disposed only if it implements IDisposable.
				IDisposable disposable = cursor as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Unlike ReadNext, this does not register the first child with LinkNodes.
		/// </summary>
		private ElementNode2 ReadFirst(ElementNode2 A_0)
		{
			string key = "First";
			ElementNode2 result = null;
			ElementDictionary node = A_0.AsNode();
			if (node.ContainsName(key))
			{
				result = new ElementNode2(this.writer.Resolve(node.GetValue(key)) as ElementDictionary, this.writer);
			}
			return result;
		}

		/// <summary>
		/// Returns null when there is no Next entry, which ends the sibling loop in Run.
		/// </summary>
		private PreferenceEntry2 ReadNext()
		{
			string key = "Next";
			PreferenceEntry2 result = null;
			if (base.AsNode().ContainsName(key))
			{
				ElementDictionary dictionary = this.writer.Resolve(base.AsNode().GetValue(key)) as ElementDictionary;
				result = new ElementNode2(dictionary, this.writer);
				this.writer.LinkNodes((IStreamState)dictionary, (IStreamState)result);
			}
			return result;
		}
	}
}
