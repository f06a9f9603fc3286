/*
 * Serializes a PDF document's queued objects and fills the dictionary that receives the Root,
 * Encrypt, ID and Info entries. Items are queued with AddItem, then Visit passes each one to
 * Process, which skips disposed resources, encryptors whose password check fails and any object
 * reference already written in the current pass. Each written item is either packed into a shared
 * object stream, which is queued once it holds 100 entries, or written directly as an indirect
 * object whose position is registered with the PdfObjectWriter. ContainsItem turns an item into
 * its object reference, applying substitutions made through Register, and queues references it
 * newly creates.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using EvoPdf;

namespace talvira
{
	internal class OutlineWriter : ElementCollection2, IDisposable
	{
		/// <summary>
		/// Comes from the object writer's EnsureCurrentNode, and Process, RegisterViewState,
		/// ApplyViewState and WriteDocumentInfo put their entries into it.
		/// </summary>
		private ElementDictionary rootDictionary;

		private IDocumentInfo documentInfo;

		private PdfObjectWriter objectWriter;

		private Document2 document;

		/// <summary>
		/// Maps an item to its replacement; Register or IndexOfItem creates it on first use.
		/// </summary>
		private Hashtable substitutions;

		/// <summary>
		/// References written in the current Visit pass; Visit sets it to null so each pass starts
		/// empty, and Process recreates it.
		/// </summary>
		private ArrayList writtenSpans;

		/// <summary>
		/// The object stream that is still collecting entries, or null when none is open.
		/// </summary>
		private ObjectWriter objectStream;

		internal IDocumentInfo Document
		{
			get
			{
				return this.documentInfo;
			}
			set
			{
				if (value == null)
				{
					throw new Exception(ViewerPreferences.DecryptString("", 16));
				}
				this.documentInfo = value;
			}
		}

		/// <summary>
		/// Mirrors the object writer's IsIndirect flag, which Process requires before it packs an
		/// item into an object stream.
		/// </summary>
		internal bool IsReady
		{
			get
			{
				return this.objectWriter.IsIndirect;
			}
			set
			{
				this.objectWriter.SetIndirect(value);
			}
		}

		private int objectCount = 1;

		public OutlineWriter(Document2 document)
		{
			if (document == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 13));
			}
			this.document = document;
			this.objectWriter = new PdfObjectWriter();
			this.rootDictionary = this.objectWriter.EnsureCurrentNode();
			this.objectWriter.SetCatalog(document);
		}

		/// <summary>
		/// Unlike the other constructor, this one uses the given writer as it is and does not call
		/// SetCatalog on it.
		/// </summary>
		public OutlineWriter(Document2 document, PdfObjectWriter writer)
		{
			if (document == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 16));
			}
			this.document = document;
			this.objectWriter = writer;
			this.rootDictionary = writer.EnsureCurrentNode();
		}

		/// <summary>
		/// Disposes each queued item that is an IScopedResource not yet disposed, then empties the
		/// collection.
		/// </summary>
		public void Dispose()
		{
			for (int i = 0; i < base.Count; i++)
			{
				IScopedResource resource = base.GetItem(i) as IScopedResource;
				if (resource != null && !resource.IsDisposed)
				{
					resource.Dispose();
				}
			}
			this.Clear();
		}

		public void Visit(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			this.writtenSpans = null;
			// Runs before the items so the encryption dictionary's reference is created and queued
			// along with them.
			this.RegisterViewState();
			ListEnumerator enumerator = base.GetTypedEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					IStreamState item = (IStreamState)enumerator.Current;
					this.Process(item, writer);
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
			// A stream holding fewer than 100 entries was never queued, so it is written here
			// after the loop.
			if (this.objectStream != null)
			{
				this.Process((IStreamState)this.objectStream, writer);
			}
			// Sets the ID entry again now that every object has been written.
			this.ApplyViewState();
			this.WriteDocumentInfo();
			this.objectWriter.WriteBody(writer);
		}

		public void Connect(IStreamState source, IStreamState target)
		{
			this.objectWriter.LinkNodes(source, target);
		}

		/// <summary>
		/// Page sources are stored as their AsFontBase result, and an item already present is not
		/// added twice.
		/// </summary>
		public override void AddItem(IStreamState item)
		{
			if (item == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 17));
			}
			if (item is IPageSource)
			{
				item = (item as IPageSource).AsFontBase();
			}
			if (!base.ContainsItem(item))
			{
				base.AddItem(item);
			}
		}

		internal void Process(IStreamState item, ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 7));
			}
			if (item == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 7));
			}
			if (item is IScopedResource && (item as IScopedResource).IsDisposed)
			{
				return;
			}
			if (item is PdfEncryptor && !(item as PdfEncryptor).IsPasswordValid())
			{
				return;
			}
			if (this.writtenSpans == null)
			{
				this.writtenSpans = new ArrayList();
			}
			// Besides returning the reference, this call queues the item when its reference is
			// new.
			TextSpan span = this.ContainsItem(item);
			if (this.writtenSpans.Contains(span))
			{
				return;
			}
			this.writtenSpans.Add(span);
			// The preferences dictionary becomes the Root entry, and it gets a new random ID only
			// when the document's Source is Standard or Extended.
			if (item is PreferencesDictionary2)
			{
				this.rootDictionary.Put("Root", (IStreamState)span);
				if (this.document.Source == ZoomMode2.Standard || this.document.Source == ZoomMode2.Extended)
				{
					this.rootDictionary.SetValue("ID", (IStreamState)this.FileIdentifier);
				}
			}
			this.document.AddObject(span);
			// An item is packed only when it is none of the four listed types, indirect mode is on
			// and its span Length, which is the second header number, is zero.
			if (!(item is ContentBuffer) && !(item is PdfEncryptor) && !(item is PreferencesDictionary2) && !(item is PdfPageWriter) && this.objectWriter.IsIndirect && span.Length == 0)
			{
				this.AddToObjectStream(item, span);
			}
			else
			{
				// The position is recorded before the header is written, so the registered entry
				// points at the start of the object.
				this.objectWriter.RegisterEntry(writer.Position(), span);
				this.WriteIndirectObject(item, span, writer);
				if ((object)item == this.objectStream)
				{
					this.objectStream = null;
				}
			}
			this.objectCount++;
			// A layout container paints its content after its own object has been written.
			if (item is LayoutContainer)
			{
				(item as LayoutContainer).Paint(writer);
			}
		}

		/// <summary>
		/// With 250 packable objects, the streams holding entries 1 to 100 and 101 to 200 are
		/// queued here, and Visit writes the one holding the last 50.
		/// </summary>
		private void AddToObjectStream(IStreamState item, TextSpan span)
		{
			if (this.objectStream == null)
			{
				this.objectStream = new ObjectWriter(this.document);
			}
			this.objectStream.GetEntryCount();
			this.objectWriter.RegisterEntryFor(this.objectStream, span);
			item.Source = this.document.Source;
			item.Options = this.document.Options;
			item.IsActive = this.document.IsActive;
			this.objectStream.WriteObject(item, span);
			if (this.objectStream.GetEntryCount() >= 100)
			{
				this.AddItem(this.objectStream);
				this.objectStream = null;
			}
		}

		/// <summary>
		/// For a span with Offset 12 and Length 0, this writes "12 0 obj", a newline, the item's
		/// body, then a newline, "endobj" and a newline.
		/// </summary>
		private void WriteIndirectObject(IStreamState item, TextSpan span, ObjectStreamWriter writer)
		{
			writer.WriteString(span.Offset.ToString(CultureInfo.InvariantCulture));
			writer.WriteString(" ");
			writer.WriteString(span.Length.ToString(CultureInfo.InvariantCulture));
			writer.WriteString(" ");
			writer.WriteString("obj");
			writer.WriteString("\n");
			item.Source = this.document.Source;
			item.Options = this.document.Options;
			item.IsActive = this.document.IsActive;
			item.ApplyTo(writer);
			writer.WriteString("\n");
			writer.WriteString("endobj");
			writer.WriteString("\n");
		}

		/// <summary>
		/// A Wrapper is unwrapped and its inner item replaced through the substitution map, and its
		/// Enabled flag stops the new reference from being queued. Items that belong to another
		/// document's layout container also get a reference without being queued.
		/// </summary>
		internal TextSpan ContainsItem(IStreamState item)
		{
			bool enabled = false;
			Wrapper wrapper = item as Wrapper;
			if (wrapper != null)
			{
				item = wrapper.Inner;
				item = this.IndexOfItem(item);
				enabled = wrapper.Enabled;
			}
			if (item is IPageSource)
			{
				item = (item as IPageSource).AsFontBase();
			}
			bool created;
			TextSpan span = this.objectWriter.FindOrCreateEntry(item, out created);
			if (created && !enabled && !(item is LayoutContainer && (item as LayoutContainer).Document() != this.document))
			{
				this.AddItem(item);
			}
			return span;
		}

		internal PdfObjectWriter ObjectWriter()
		{
			return this.objectWriter;
		}

		internal TextSpan ᜏ(IStreamState item)
		{
			return this.ContainsItem(item);
		}

		internal void WriteObject(IStreamState item, ObjectStreamWriter writer)
		{
			this.Process(item, writer);
		}

		internal void ᜎ(IStreamState key, IStreamState value)
		{
			this.Register(key, value);
		}

		internal void Replace(IStreamState key, IStreamState value)
		{
			this.Register(key, value);
		}

		/// <summary>
		/// Every ancestor of a layout container key is mapped to the same value: a key C with
		/// parent P and grandparent G gives three entries that all point to the value.
		/// </summary>
		internal void Register(IStreamState key, IStreamState value)
		{
			if (this.substitutions == null)
			{
				this.substitutions = new Hashtable();
			}
			this.substitutions[key] = value;
			LayoutContainer container = key as LayoutContainer;
			if (container == null)
			{
				return;
			}
			while (container.ParentContainer() != null)
			{
				container = container.ParentContainer();
				this.substitutions[container] = value;
			}
		}

		/// <summary>
		/// Returns the registered replacement, or the item itself when none is mapped.
		/// </summary>
		internal IStreamState IndexOfItem(IStreamState item)
		{
			if (this.substitutions == null)
			{
				this.substitutions = new Hashtable();
			}
			IStreamState result = this.substitutions[item] as IStreamState;
			if (result == null)
			{
				result = item;
			}
			return result;
		}

		private void RegisterViewState()
		{
			ViewState state = this.document.ViewState;
			if (state.HasNode())
			{
				TextSpan value = this.ContainsItem((IStreamState)state.Node());
				this.rootDictionary.Put("Encrypt", (IStreamState)value);
				this.rootDictionary.Put("ID", (IStreamState)state.Node().CreateFileIdArray());
			}
		}

		private void ApplyViewState()
		{
			ViewState state = this.document.ViewState;
			if (state.HasNode())
			{
				this.rootDictionary.Put("ID", (IStreamState)state.Node().CreateFileIdArray());
			}
		}

		/// <summary>
		/// Builds a new value on each read: an array of two strings, each made of 16 random bytes,
		/// both marked as not loaded.
		/// </summary>
		private ElementList FileIdentifier
		{
			get
			{
				using (RandomNumberGenerator random = RandomNumberGenerator.Create())
				{
					TextString first = new TextString(this.CreateRandomBytes(random));
					TextString second = new TextString(this.CreateRandomBytes(random));
					first.IsLoaded = false;
					second.IsLoaded = false;
					ElementList list = new ElementList();
					list.AppendItem(first);
					list.AppendItem(second);
					return list;
				}
			}
		}

		private byte[] CreateRandomBytes(RandomNumberGenerator random)
		{
			byte[] array = new byte[16];
			random.GetBytes(array);
			return array;
		}

		/// <summary>
		/// The Info entry is added only when a document info object has been set.
		/// </summary>
		private void WriteDocumentInfo()
		{
			if (this.Document != null)
			{
				TextSpan span = this.ContainsItem((IStreamState)(this.documentInfo as DocumentInfo));
				this.rootDictionary.Put("Info", (IStreamState)span);
			}
		}
	}
}
