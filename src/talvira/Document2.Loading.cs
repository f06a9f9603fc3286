using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace talvira
{
	//the members of the native document that load an existing PDF file, count its pages and merge documents
	internal partial class Document2
	{
		private PdfReader reader;
		private Stream loadedStream;
		private bool ownsLoadedStream;
		private bool loading;
		private List<Document2> appendedDocuments;
		private ExternalPageAddedHandler pageImported;

		public Document2(Stream stream) : this(stream, string.Empty)
		{
		}

		public Document2(string path) : this(path, string.Empty)
		{
		}

		/// <summary>
		/// Ownership is set only after the loading constructor returns. Only a stream opened here
		/// is closed by ᜥ and ᜤ; a caller's stream stays open.
		/// </summary>
		public Document2(string path, string password) : this(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read), password)
		{
			this.ownsLoadedStream = true;
		}

		public Document2(Stream stream, string password)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			this.loading = true;
			this.standardSubset = ZoomMode2.Full;
			this.colorSpace = LineCapStyle2.Rgb;
			this.colorProfile = LineJoinStyle2.ᜁ;
			// The reader needs random access, so a stream that cannot seek is read into memory
			// first.
			this.loadedStream = Document2.Seekable(stream);
			this.reader = new PdfReader(this.loadedStream);
			// Security is applied before any object is resolved, because strings and streams must
			// be decrypted first. A wrong password throws before anything else is built.
			Document2.ApplySecurity(this.reader, password);
			PdfObjectWriter writer = new PdfObjectWriter();
			writer.SetReader(this.reader);
			this.objectTable = new OutlineWriter(this, writer);
			writer.SetCatalog(this);
			ElementDictionary root = writer.Resolve(this.reader.GetCatalog()) as ElementDictionary;
			if (root == null)
			{
				throw new Exception("The document catalog was not found");
			}
			this.catalog = new PreferencesDictionary2(this, root);
			writer.LinkNodes(root, this.catalog);
			this.lm((IStreamState)this.catalog);
			this.pages = new PageCollection2(this, writer, writer.Resolve(this.catalog.iv("Pages")) as ElementDictionary);
			ElementDictionary info = writer.Resolve(this.reader.GetTrailer().iv("Info")) as ElementDictionary;
			// A file without /Info gets a new, empty document info.
			this.documentInfo = info != null ? new DocumentInfo(this, writer, info) : new DocumentInfo(this);
			writer.LinkNodes(info, this.documentInfo);
			this.lm((IStreamState)this.documentInfo);
			this.objectTable.Document = this.documentInfo;
			ElementDictionary preferences = writer.Resolve(this.catalog.iv("ViewerPreferences")) as ElementDictionary;
			// A missing /ViewerPreferences gives a new block on the catalog.
			this.viewerPreferences = preferences != null ? new ViewerPreferencesBlock(this.catalog, preferences, writer) : new ViewerPreferencesBlock(this.catalog);
			writer.LinkNodes(preferences, this.viewerPreferences);
			this.openAction = new SessionBinder(this);
			this.security = new ViewState(this);
			this.fonts = new FontCollection2(this);
			this.images = new ImageCollection(this);
			this.templates = new ElementGroup(this);
			ElementDictionary form = writer.Resolve(this.catalog.iv("AcroForm")) as ElementDictionary;
			// The form is built only when the file has an AcroForm; otherwise ᝈ creates one on
			// demand.
			if (form != null)
			{
				this.form = new ObjectTree(this, writer, form);
			}
			// This handler makes every object of the file get read before this document is
			// written.
			this.lm(new ContentEventHandler(this.OnLoadedDocumentSaving));
			this.loading = false;
		}

		//the number of pages of a file, read from its page tree without loading the document
		public static int lm(Stream stream)
		{
			PdfReader reader = new PdfReader(Document2.Seekable(stream));
			try
			{
				// An encrypted file whose empty password is rejected is still counted. PDF
				// encryption covers only strings and streams, and /Count is a number.
				Document2.ApplySecurity(reader, string.Empty);
			}
			catch
			{
			}
			ElementDictionary root = reader.ResolveObject(reader.GetCatalog()) as ElementDictionary;
			ElementDictionary pages = reader.ResolveObject(root.iv("Pages")) as ElementDictionary;
			return (int)(reader.ResolveObject(pages.iv("Count")) as PdfNumber).Value();
		}

		private static Stream Seekable(Stream stream)
		{
			if (stream.CanSeek)
			{
				return stream;
			}
			MemoryStream copy = new MemoryStream();
			stream.CopyTo(copy);
			// The copy starts from the source's current position; rewinding lets the reader start
			// at byte 0.
			copy.Position = 0L;
			return copy;
		}

		//an encrypted file: the password (user or owner) gives the key that decrypts the strings and streams
		private static void ApplySecurity(PdfReader reader, string password)
		{
			IStreamState encrypt = reader.GetTrailer().iv("Encrypt");
			// Without /Encrypt the password is ignored.
			if (encrypt == null)
			{
				return;
			}
			PdfEncryptor security = new PdfEncryptor();
			security.ReadEncryptEntries(reader.ResolveObject(encrypt) as ElementDictionary);
			ElementList identifier = reader.ResolveObject(reader.GetTrailer().iv("ID")) as ElementList;
			// The first string of the trailer /ID goes into the key derivation. It is null when
			// /ID is missing or empty.
			TextString documentId = identifier != null && identifier.Count > 0 ? reader.ResolveObject(identifier[0]) as TextString : null;
			// A null password is treated as empty.
			if (!security.ApplyStringValue(password ?? string.Empty, documentId))
			{
				throw new Exception("The password is not valid");
			}
			// The security handler is set only after the password was accepted.
			reader.SetSecurity(security);
		}

		public bool IsLoading()
		{
			return this.loading;
		}

		//the reading side of the object table
		public PdfObjectWriter lo()
		{
			return this.objectTable.ObjectWriter();
		}

		//true for a document read from a file: its pages can be drawn on new pages with this document's header and footer
		public bool ln()
		{
			return this.reader != null;
		}

		//the documents whose pages were added to this one; they are kept open until this document is saved
		public List<Document2> ᝆ()
		{
			if (this.appendedDocuments == null)
			{
				this.appendedDocuments = new List<Document2>();
				// The saved handler is registered once, together with the list.
				this.AddSavedHandler(new TextEventHandler(this.OnAppendedDocumentsSaved));
			}
			return this.appendedDocuments;
		}

		private void OnAppendedDocumentsSaved(object sender, DocumentArgs args)
		{
			// Appended documents are closed only when ᝅ is set; otherwise they stay open and stay
			// in the list.
			if (!this.ᝅ())
			{
				return;
			}
			foreach (Document2 document in this.appendedDocuments)
			{
				document.ᜥ();
			}
			// The list is cleared so that a later save does not close the same documents again.
			this.appendedDocuments.Clear();
		}

		//after all the pages of a document were added: its form fields join the form of this document
		public void ln(Document2 source)
		{
			if (source == null || source.form == null)
			{
				return;
			}
			IElementCollection fields = source.form.GetPageTree();
			IElementCollection target = this.ᝈ().GetPageTree();
			for (int i = 0; i < fields.Count; i++)
			{
				target.AppendNode(fields.GetAt(i));
			}
		}

		public void lm(ExternalPageAddedHandler handler)
		{
			this.pageImported = (ExternalPageAddedHandler)Delegate.Combine(this.pageImported, handler);
		}

		public void ln(ExternalPageAddedHandler handler)
		{
			this.pageImported = (ExternalPageAddedHandler)Delegate.Remove(this.pageImported, handler);
		}

		//the pages from..to of the source become new pages of this document at index, each drawn as a form,
		//so that this document's header and footer are drawn on them (on the first one only if asked for)
		public void ln(int index, Document2 source, int from, int to, bool headerOnFirstPage, bool footerOnFirstPage)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			// The range is inclusive: from 2 to 4 adds 3 pages, and to < from adds none.
			for (int i = from; i <= to; i++)
			{
				IRenderOptions sourcePage = source.lu().GetPageAt(i);
				// For example, with index 5 and from 2, source page 2 becomes page 5 and page 3
				// becomes page 6.
				int position = index + i - from;
				IRenderOptions page = this.AddPage(position, sourcePage.Size(), sourcePage.Mode(), new Vector4());
				if (i == from)
				{
					// Only the first imported page gets these flags, set to the negation of the
					// two arguments.
					page.IsCollapsed(!headerOnFirstPage);
					page.IsLocked(!footerOnFirstPage);
				}
				page.Metadata().Draw(PointF.Empty, sourcePage.CreateDrawable());
				if (this.pageImported != null)
				{
					// Handlers run after the page is drawn and receive its position.
					this.pageImported(new Anchor(page, position));
				}
			}
		}

		//a named destination: PDF 1.1 names in the /Dests dictionary of the catalog, or strings in the /Dests name tree
		public ElementList FindDestination(ViewerPreference name)
		{
			ElementDictionary destinations = this.lo().Resolve(this.catalog.iv("Dests")) as ElementDictionary;
			return destinations == null ? null : this.DestinationArray(destinations[name]);
		}

		public ElementList FindDestination(TextString name)
		{
			ElementDictionary names = this.lo().Resolve(this.catalog.iv("Names")) as ElementDictionary;
			ElementDictionary tree = names == null ? null : this.lo().Resolve(names.iv("Dests")) as ElementDictionary;
			return this.DestinationArray(this.FindInNameTree(tree, name.Text, 0));
		}

		private IStreamState FindInNameTree(ElementDictionary node, string key, int depth)
		{
			// The depth limit stops a cyclic or very deep /Kids chain from recursing without end.
			if (node == null || depth > 32)
			{
				return null;
			}
			ElementList names = this.lo().Resolve(node.iv("Names")) as ElementList;
			// /Names holds key, value pairs; a last key without a value is skipped.
			for (int i = 0; names != null && i + 1 < names.Count; i += 2)
			{
				TextString entry = this.lo().Resolve(names[i]) as TextString;
				// This is a linear scan that ignores /Limits, so an unsorted tree is still
				// searched fully.
				if (entry != null && entry.Text == key)
				{
					return names[i + 1];
				}
			}
			ElementList kids = this.lo().Resolve(node.iv("Kids")) as ElementList;
			for (int i = 0; kids != null && i < kids.Count; i++)
			{
				IStreamState found = this.FindInNameTree(this.lo().Resolve(kids[i]) as ElementDictionary, key, depth + 1);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private ElementList DestinationArray(IStreamState value)
		{
			IStreamState destination = this.lo().Resolve(value);
			ElementDictionary dictionary = destination as ElementDictionary;
			if (dictionary != null)
			{
				// A dictionary destination holds its array under /D.
				destination = this.lo().Resolve(dictionary.iv("D"));
			}
			ElementList list = destination as ElementList;
			if (list != null)
			{
				list.RenderAt(this.lo(), 0);
			}
			return list;
		}

		//a loaded document is written without the file it was read from: every object it refers to is read first
		private void OnLoadedDocumentSaving(object sender, DocumentChangedArgs args)
		{
			this.LoadAllObjects();
		}

		private void LoadAllObjects()
		{
			if (this.reader == null)
			{
				return;
			}
			int pageCount = this.lu().Count;
			// Count is read again on each pass, so objects added while materializing are visited
			// too.
			for (int i = 0; i < this.mb().Count; i++)
			{
				this.lo().Materialize(this.mb().GetItem(i));
			}
		}

		//Close: the file of a loaded document is released
		public void ᜥ()
		{
			// Only a stream this document opened is closed.
			this.reader = null;
			if (this.loadedStream != null && this.ownsLoadedStream)
			{
				this.loadedStream.Close();
			}
			this.loadedStream = null;
		}

		//DetachStream: every object is read, then the stream is no longer used
		public void ᜤ()
		{
			// Every object must be read before the reader is dropped, because nothing can be read
			// after that.
			this.LoadAllObjects();
			this.reader = null;
			this.lo().SetReader(null);
			if (this.ownsLoadedStream && this.loadedStream != null)
			{
				this.loadedStream.Close();
			}
			this.loadedStream = null;
		}
	}
}
