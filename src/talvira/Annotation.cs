/*
 * Turns a page dictionary read through a PdfObjectWriter into a layout container that can be drawn
 * as a single block. The constructor resolves the page's resources and MediaBox, looking them up
 * the Parent chain when the page lacks them. It also turns Contents into a list and records each
 * content stream it finds. Only after those lookups does it replace the Parent entry with the
 * owning document's layer. CreateDrawable joins the content streams into one BoxElement.
 * RenderElement writes only the elements that IsChanged reports as new or newly created in the
 * writer, and most layout members are fixed stubs.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;

namespace talvira
{
	internal class Annotation : LayoutContainer
	{
		private PdfObjectWriter writer;
		/// <summary>
		/// Holds wrappers of the content streams found at load time; IsChanged treats any element
		/// not found here as new.
		/// </summary>
		private ArrayList annotations = new ArrayList();

		public Annotation(Document2 document, PdfObjectWriter writer, ElementDictionary dictionary, int generation) : base(document, dictionary)
		{
			if (writer == null)
			{
				throw new Exception("PdfDocument must be specified");
			}
			Splittable = true;
			this.writer = writer;
			// The Parent entry is still the one from the source file here; FindInherited reads it
			// too, so every inherited lookup has to finish before the entry is overwritten at the
			// end of the constructor.
			Parent = writer.ResolveNodeDepth(GetItem("Parent"), false, generation);
			LoadStyle();
			IStreamState box = GetItem("MediaBox");
			if (box == null)
			{
				box = FindInherited("MediaBox");
			}
			// A TextSpan value is resolved through the writer so GetRectangle can receive a list;
			// an ElementList is used as it is.
			if (box != null && !(box is ElementList) && box is TextSpan)
			{
				box = writer.ResolveNode(box, false);
			}
			// Any exception falls back to A4, including the one from a null list when no usable
			// MediaBox was found.
			try
			{
				Dimensions = new BoundedElement(GetRectangle(box as ElementList));
			}
			catch
			{
				Dimensions = new BoundedElement(PageSizes.A4);
			}
			// Orientation is derived from the size just set, so it must follow the Dimensions
			// assignment.
			LayoutMode = GetOrientation();
			base.Items(writer.ResolveNode(GetItem("Annots"), false) as ElementList);
			IStreamState entry = GetItem("Contents");
			if (entry != null)
			{
				box = writer.ResolveNode(entry, false);
				// A single stream is wrapped into a one-item list so Contents is always stored as
				// a list.
				if (!(box is ElementList))
				{
					ElementList list = new ElementList();
					list.AppendItem(new Wrapper(box));
					box = list;
				}
				Put("Contents", box);
				// If resolving a stream fails, the loop stops silently and the streams collected
				// so far are kept.
				try
				{
					foreach (IStreamState item in box as ElementList)
					{
						IStreamState resolved = writer.Resolve(item);
						annotations.Add(new Wrapper(resolved));
					}
				}
				catch
				{
				}
			}
			else
			{
				// A page without Contents gets an empty list, so later enumeration of Contents
				// never sees a missing entry.
				box = new ElementList();
				Put("Contents", box);
			}
			Frame = Size();
			// Re-parents the page to the document's owner layer; this must stay last because it
			// replaces the Parent entry that FindInherited walks.
			SetItem("Parent", new Wrapper(document.lu().GetOwnerLayer()));
		}
		public override OutlineNode Offset()
		{
			UpdateStyle();
			return base.Offset();
		}
		public override void Style(OutlineNode A_0)
		{
			base.Style(A_0);
			UpdateStyle();
		}
		/// <summary>
		/// This container has no left, right, top or bottom blocks; the getters return null and the
		/// setters ignore their argument.
		/// </summary>
		public override ElementLayout LeftBlock()
		{
			return null;
		}
		public override void LeftBlock(ElementLayout A_0)
		{
		}
		public override ElementLayout RightBlock()
		{
			return null;
		}
		public override void RightBlock(ElementLayout A_0)
		{
		}
		public override ElementLayout TopBlock()
		{
			return null;
		}
		public override void TopBlock(ElementLayout A_0)
		{
		}
		public override ElementLayout BottomBlock()
		{
			return null;
		}
		public override void BottomBlock(ElementLayout A_0)
		{
		}
		/// <summary>
		/// These flags are fixed at true and their setters do nothing.
		/// </summary>
		public override bool IsCollapsed()
		{
			return true;
		}
		public override void IsCollapsed(bool A_0)
		{
		}
		public override bool IsLocked()
		{
			return true;
		}
		public override void IsLocked(bool A_0)
		{
		}
		public override bool IsReadOnly()
		{
			return true;
		}
		public override void IsReadOnly(bool A_0)
		{
		}
		public override bool IsCached()
		{
			return true;
		}
		public override void IsCached(bool A_0)
		{
		}
		/// <summary>
		/// Builds a BoxElement of the page size using a clone of the page resources, and
		/// concatenates the data of every content stream into it. Each buffer gets a trailing "\n"
		/// so the last operator of one stream and the first of the next do not run together. A
		/// fresh Guid name is set each time, so repeated calls give distinct drawables.
		/// </summary>
		public override IBoundedElement CreateDrawable()
		{
			BoxElement box = new BoxElement(Document(), Size());
			((IPlaceableElement)box).Style(Offset().Clone() as OutlineNode);
			ElementList contents = base.MarkModified();
			MemoryStream memoryStream = new MemoryStream();
			IEnumerator enumerator = contents.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					IStreamState item = (IStreamState)enumerator.Current;
					ContentBuffer buffer = writer.Resolve(item) as ContentBuffer;
					buffer.WriteEntries();
					buffer.WriteText("\n");
					byte[] array = buffer.GetData();
					memoryStream.Write(array, 0, array.Length);
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			byte[] data = memoryStream.ToArray();
			box.SetData(data);
			box.HasName(Guid.NewGuid().ToString());
			return box;
		}
		/// <summary>
		/// Registers the page with the writer before handing out graphics, so whatever is drawn
		/// through them is written with the page.
		/// </summary>
		public override IPdfGraphics Metadata()
		{
			writer.AppendNode(this);
			return base.Metadata();
		}
		protected override void RenderElement(IStreamState A_0, ObjectStreamWriter A_1)
		{
			if (IsChanged(A_0))
			{
				base.RenderElement(A_0, A_1);
			}
		}
		protected override void EnsureSectionLayout()
		{
		}
		/// <summary>
		/// Normalises the four box numbers so the order of the corners does not matter. For
		/// example, [612 792 0 0] gives x = min(612,0) = 0, y = 0, width = |0-612| = 612 and height
		/// = 792.
		/// </summary>
		private RectangleF GetRectangle(ElementList list)
		{
			object obj = writer.Resolve(list.ItemAt(0));
			double num = ToNumber(obj);
			obj = writer.Resolve(list.ItemAt(1));
			double num2 = ToNumber(obj);
			obj = writer.Resolve(list.ItemAt(2));
			double num3 = ToNumber(obj);
			obj = writer.Resolve(list.ItemAt(3));
			double num4 = ToNumber(obj);
			return new RectangleF(Math.Min((float)num, (float)num3), Math.Min((float)num2, (float)num4), Math.Abs((float)(num3 - num)), Math.Abs((float)(num4 - num2)));
		}
		private double ToNumber(object value)
		{
			return ConversionHelper.ToDouble(value);
		}
		private ToggleState GetOrientation()
		{
			// Only a height strictly greater than the width gives Off. For example, 612x792 gives
			// Off, while a square page and a wider page give On.
			if (!(Size().Height > Size().Width))
			{
				return ToggleState.On;
			}
			return ToggleState.Off;
		}
		private bool IsChanged(IStreamState element)
		{
			// Membership is checked on the element as passed, before unwrapping; FindOrCreateEntry
			// is called in every case, so the element always ends up registered with the writer.
			bool isNew = !annotations.Contains(element);
			bool created = false;
			if (element is Wrapper)
			{
				element = (element as Wrapper).Unwrap();
			}
			writer.FindOrCreateEntry(element, out created);
			return isNew | created;
		}
		/// <summary>
		/// Walks up the Parent chain and returns the resolved value from the nearest ancestor that
		/// has the name. It returns null when the chain ends, and the visited list stops it with
		/// null when an ancestor repeats.
		/// </summary>
		private IStreamState FindInherited(string name)
		{
			IStreamState result = null;
			bool found = false;
			ElementDictionary current = this;
			ArrayList visited = new ArrayList();
			visited.Add(current);
			while (!found)
			{
				result = current.GetItem("Parent");
				if (result == null)
				{
					break;
				}
				current = writer.ResolveNode(result, false) as ElementDictionary;
				if (current != null && visited.Contains(current))
				{
					result = null;
					break;
				}
				visited.Add(current);
				if (current.ContainsName(name))
				{
					found = true;
					result = writer.Resolve(current.GetItem(name));
				}
			}
			return result;
		}
		/// <summary>
		/// Reloads the resources from the writer. When the Resources entry is a TextSpan or
		/// Wrapper, the resource node is registered on its own; otherwise the page itself is
		/// registered, because its resources are stored inline.
		/// </summary>
		private void UpdateStyle()
		{
			if (writer != null && base.Offset() != null)
			{
				base.Offset().LoadFrom(writer);
			}
			if (GetItem("Resources") is TextSpan || GetItem("Resources") is Wrapper)
			{
				writer.ResolveNode(GetItem("Resources"), false);
				writer.AppendNode(base.Offset());
				return;
			}
			writer.AppendNode(this);
		}
		/// <summary>
		/// Uses the page's own Resources, then inherited ones, then an empty node. When the entry
		/// was a TextSpan or Wrapper, the original dictionary is linked to the new node, and the
		/// node is stored wrapped so it stays a separate object; otherwise it is stored inline.
		/// </summary>
		private void LoadStyle()
		{
			IStreamState entry = GetItem("Resources");
			ElementDictionary dictionary = writer.ResolveNode(entry, false) as ElementDictionary;
			OutlineNode node = null;
			if (dictionary != null)
			{
				node = new OutlineNode(dictionary, writer);
			}
			else
			{
				entry = FindInherited("Resources");
				if (entry != null)
				{
					dictionary = writer.ResolveNode(entry, false) as ElementDictionary;
					node = new OutlineNode(dictionary, writer);
				}
			}
			if (node == null)
			{
				node = new OutlineNode();
			}
			base.Style(node);
			if (entry is Wrapper || entry is TextSpan)
			{
				writer.LinkNodes(dictionary, node);
				SetItem("Resources", new Wrapper(node));
				return;
			}
			SetItem("Resources", node);
		}
	}
}
