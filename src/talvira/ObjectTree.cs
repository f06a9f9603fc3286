/*
 * Builds an in-memory tree of form fields from a root dictionary and writes changes back when the
 * document changes. The constructor resolves the root's "Fields" array and flattens it with
 * CollectFields, adds each stored field to the page-tree collection, wraps the "DR" dictionary in
 * an OutlineNode, registers OnDocumentChanged and loads a PageDocument when "XFA" is present.
 * GetBuffer gives each page node one extra content buffer appended to its "Contents". Calling the
 * overridden GetPageTree sets NeedAppearances and the marked flag, and CompleteDocument uses the
 * marked and finalized flags to decide how the catalog is written.
 */
using System;
using System.Collections;
using System.Text;
using EvoPdf;

namespace talvira
{
   [System.Reflection.DefaultMember("Item")]
   internal class ObjectTree : ElementFactory
   {
	   private PdfObjectWriter writer;
	   /// <summary>
	   /// Set by MarkResources or FinalizeElements; CompleteDocument checks it only when
	   /// isFinalized is false.
	   /// </summary>
	   private bool isMarked;
	   /// <summary>
	   /// Set only by FinalizeElements, and it takes precedence over isMarked in CompleteDocument.
	   /// </summary>
	   private bool isFinalized;
	   private OutlineNode rootNode;
	   /// <summary>
	   /// Created on first GetBuffer call and keyed by node, so each node gets at most one buffer.
	   /// </summary>
	   private Hashtable buffers;
	   /// <summary>
	   /// Stays null unless the root dictionary has an "XFA" entry, and every XFA step checks for
	   /// that.
	   /// </summary>
	   private PageDocument nameTree;
	   /// <summary>
	   /// Keyed by the integers 0 to count-1 in the order CollectFields stores fields.
	   /// </summary>
	   private Hashtable fields = new Hashtable();

	   public ObjectTree(Document2 document, PdfObjectWriter writer, ElementDictionary root) : base(document, document.lz())
	   {
		   if (writer == null)
		   {
			   throw new Exception(ViewerPreferences.DecryptString("Inexistent structure", 0));
		   }
		   if (root == null)
		   {
			   throw new Exception(ViewerPreferences.DecryptString("Invalid structure type", 0));
		   }
		   this.Resources = root;
		   this.writer = writer;
		   IStreamState kidsEntry = root.iv("Fields");
		   // If "Fields" does not resolve to an array, kids is null and CollectFields returns 0 at
		   // once.
		   ElementList kids = writer.Resolve(kidsEntry) as ElementList;

		   this.AddPageResources();
		   int index = 0;
		   int count = this.CollectFields(kids);
		   for (; index < count; index++)
		   {
			   PdfFormField2 field = this.fields[index] as PdfFormField2;
			   (base.GetPageTree() as NamedElementCollection).AddElement(field);
		   }

		   ElementDictionary rootEntry = writer.Resolve(this.Resources.iv("DR")) as ElementDictionary;
		   if (rootEntry != null)
		   {
			   this.Root = new OutlineNode(rootEntry, writer);
			   writer.LinkNodes(rootEntry, this.Root);
		   }
		   this.WriteCatalog(document);
		   if (this.Resources.iv("XFA") != null)
		   {
			   this.nameTree = new PageDocument(this.writer, this.Resources.iv("XFA"));
		   }
	   }

	   private void AddPageResources()
	   {
		   this.StoreElements();
	   }

	   /// <summary>
	   /// Returns the cached buffer on repeat calls. Otherwise it appends node and buffer to the
	   /// writer and makes "Contents" an array ending in the new buffer. For example, a direct
	   /// single stream becomes [Wrapper(stream), Wrapper(buffer)], and a missing entry becomes
	   /// [Wrapper(buffer)].
	   /// </summary>
	   internal ContentBuffer GetBuffer(ElementDictionary node)
	   {
		   if (this.buffers == null)
		   {
			   this.buffers = new Hashtable();
		   }
		   ContentBuffer buffer = this.buffers[node] as ContentBuffer;
		   if (buffer != null)
		   {
			   return buffer;
		   }
		   this.writer.AppendNode(node);
		   buffer = new ContentBuffer();
		   this.buffers[node] = buffer;
		   this.writer.AppendNode(buffer);
		   IStreamState entry = node.iv("Contents");
		   ElementList list;
		   if (entry is Wrapper)
		   {
			   IStreamState resolved = this.writer.Resolve(entry);
			   if (resolved is ElementList)
			   {
				   list = resolved as ElementList;
			   }
			   else if (resolved is ContentBuffer)
			   {
				   list = new ElementList();
				   list.AppendItem(entry);
				   node.Put("Contents", list);
			   }
			   else
			   {
				   // A reference that resolves to neither an array nor a stream throws.
				   throw new Exception(ViewerPreferences.DecryptString("Invalid structure element", 2));
			   }
		   }
		   else
		   {
			   IStreamState resolved = this.writer.Resolve(entry);
			   list = resolved as ElementList;
			   if (list == null)
			   {
				   list = new ElementList();
				   if (resolved != null)
				   {
					   list.AppendItem(new Wrapper(resolved));
				   }
				   node.Put("Contents", list);
			   }
		   }
		   list.AppendItem(new Wrapper(buffer));
		   return buffer;
	   }

	   internal PageDocument NameTree
	   {
		   get
		   {
			   return this.nameTree;
		   }
	   }

	   internal bool ContainsEntry(Wrapper entry)
	   {
		   // Calls the overriding GetPageTree, so a lookup also marks the resources; items that
		   // are not wrappers are wrapped before the comparison.
		   foreach (IStreamState item in (GetPageTree() as NamedElementCollection).GetTypedEnumerator())
		   {
			   Wrapper wrapper;
			   if (item is Wrapper)
			   {
				   wrapper = item as Wrapper;
			   }
			   else
			   {
				   wrapper = new Wrapper(item);
			   }
			   if (wrapper == entry)
			   {
				   return true;
			   }
		   }
		   return false;
	   }

	   internal void AttachChild(PdfFormField2 field)
	   {
		   // Fields not found in the page tree are ignored.
		   if (!this.ContainsEntry(new Wrapper(field)))
		   {
			   return;
		   }
		   this.GetDocument().lm(field);
		   if (this.NameTree != null)
		   {
			   this.NameTree.Editor.ᜁ();
		   }
	   }

	   public override OutlineNode GetRoot()
	   {
		   if (this.rootNode == null)
		   {
			   ElementDictionary node = this.writer.Resolve(this.Resources.iv("DR")) as ElementDictionary;
			   this.rootNode = new OutlineNode(node);
		   }
		   return this.rootNode;
	   }

	   protected override void InitializeResources()
	   {
	   }

	   /// <summary>
	   /// Makes every page-tree element read-only and sets both flags, so CompleteDocument takes
	   /// its finalized branch.
	   /// </summary>
	   public override void FinalizeElements()
	   {
		   int index = 0;
		   int count = this.GetPageTree().Count;
		   for (; index < count; index++)
		   {
			   this.GetPageTree().GetAt(index).IsReadOnly = true;
		   }
		   this.isFinalized = true;
		   this.isMarked = true;
	   }

	   public override IElementCollection GetPageTree()
	   {
		   // Each call through this override sets NeedAppearances to true.
		   this.MarkResources();
		   return base.GetPageTree();
	   }

	   internal void WriteCatalog(Document2 document)
	   {
		   document.lm(new ContentEventHandler(this.OnDocumentChanged));
	   }

	   /// <summary>
	   /// Depth-first walk without recursion that returns the number of stored fields. A Combo
	   /// field is not stored. Its parent frame is pushed with its index already advanced, and its
	   /// kids become a new frame that inherits the field's name, number and string objects. For
	   /// example, [A, B(Combo: C, D), E] stores A, C, D and E as 0 to 3 and returns 4.
	   /// </summary>
	   private int CollectFields(ElementList kids)
	   {
		   Stack stack = new Stack();
		   int count = 0;
		   bool running = true;
		   TraversalFrame frame = new TraversalFrame(kids, 0);
		   // A "DA" entry resolved as a TextString becomes the label passed to every top-level
		   // field.
		   IStreamState entry = this.Resources.iv("DA");
		   if (entry != null)
		   {
			   frame.Label = this.writer.Resolve(entry) as TextString;
		   }
		   while (running)
		   {
			   if (frame.Items != null && frame.Index < frame.Items.Count)
			   {
				   entry = frame.Items.ᜊ(frame.Index);
				   ElementDictionary node = this.writer.Resolve(entry) as ElementDictionary;
				   PdfFormField2 field = new PdfFormField2(this, this.writer, node, frame.Value, frame.Offset, frame.Label);
				   if (field.FieldType != Alignment2.Combo)
				   {
					   this.fields[count++] = field;
					   this.writer.LinkNodes(node, field);
					   frame.Index++;
					   continue;
				   }
				   frame.Index++;
				   stack.Push(frame);
				   frame = new TraversalFrame(field.LoadKids(), 0, field.GetNameObject(), field.GetNumberObject(), field.GetStringObject());
			   }
			   if (stack.Count == 0)
			   {
				   running = false;
			   }
			   else if (frame.Items.Count == frame.Index)
			   {
				   frame = (TraversalFrame)stack.Pop();
			   }
		   }
		   return count;
	   }

	   private void OnDocumentChanged(object sender, DocumentChangedArgs args)
	   {
		   IFontResource resource;
		   int index;

		   // Walks the elements from last to first, writing content only for font resources not
		   // yet initialized, and then completes the document.
		   for (index = base.GetPageTree().Count - 1; index >= 0; index--)
		   {
			   resource = base.GetPageTree().GetAt(index) as IFontResource;
			   if (resource == null)
			   {
				   continue;
			   }
			   if (resource.IsInitialized)
			   {
				   continue;
			   }
			   resource.WriteContent(sender as Document2);
		   }
		   this.CompleteDocument(sender as Document2);
	   }

	   /// <summary>
	   /// When finalized, the catalog drops "AcroForm" and is added to the item collection, which
	   /// then no longer holds Resources. When only marked, the method passes Resources if the
	   /// catalog's "AcroForm" is a Wrapper and the catalog otherwise. XFA output follows only when
	   /// a name tree exists and its editor check passes.
	   /// </summary>
	   private void CompleteDocument(Document2 document)
	   {
		   PreferencesDictionary2 catalog = document.lz();
		   if (this.isFinalized)
		   {
			   catalog.RemoveName("AcroForm");
			   this.AddToDocument(catalog);
			   document.mb().AddItem(catalog);
			   if (((ElementCollection2)document.mb()).ContainsItem(this.Resources))
			   {
				   document.mb().RemoveItem(this.Resources);
			   }
		   }
		   else if (this.isMarked)
		   {
			   if (catalog.iv("AcroForm") is Wrapper)
			   {
				   document.lm(this.Resources);
			   }
			   else
			   {
				   document.lm(catalog);
			   }
		   }

		   if (this.NameTree == null)
		   {
			   return;
		   }
		   if (!this.NameTree.Editor.ᜃ())
		   {
			   return;
		   }
		   if (this.NameTree.CurrentPage != null)
		   {
			   this.NameTree.CurrentPage.GetInteger(this.NameTree.Document.OuterXml);
			   return;
		   }
		   if (this.NameTree.ᜀ("datasets") == null)
		   {
			   // Without a "datasets" buffer there is nowhere to write the XFA data, so this
			   // throws.
			   throw new Exception(ViewerPreferences.DecryptString("", 14));
		   }
		   ContentBuffer buffer = this.NameTree.ᜀ("datasets");
		   // The editor's text is written into the datasets buffer as UTF-8.
		   buffer.LoadBytes(Encoding.UTF8.GetBytes(this.NameTree.Editor.ᜄ()));
		   document.lm(buffer);
	   }

	   private void AddToDocument(ElementDictionary node)
	   {
		   this.GetDocument().lm(node);
	   }

	   private void MarkResources()
	   {
		   this.Resources.Put("NeedAppearances", new ViewerState(true));
		   this.isMarked = true;
	   }

	   /// <summary>
	   /// One level of the CollectFields walk. As a struct, the copy pushed on the stack keeps its
	   /// own index, so the child frame does not disturb it.
	   /// </summary>
	   private struct TraversalFrame
	   {
		   public ElementList Items;
		   public int Index;
		   public ViewerPreference Value;
		   public PdfNumber Offset;
		   public TextString Label;

		   public TraversalFrame(ElementList items, int index, ViewerPreference value, PdfNumber offset, TextString label)
		   {
			   Items = items;
			   Index = index;
			   Value = value;
			   Offset = offset;
			   Label = label;
		   }

		   /// <summary>
		   /// Top-level frame values are a null value, a number of 0 and an empty label.
		   /// </summary>
		   public TraversalFrame(ElementList items, int index) : this(items, index, null, new PdfNumber(0L), new TextString(string.Empty))
		   {
		   }
	   }
   }
}
