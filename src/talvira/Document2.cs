/*
 * Holds every part of a native PDF document and writes it to a stream. The constructor creates the
 * object table first, registers the catalog and the document info in it, and then builds the page
 * collection, preferences, security, fonts, images and templates around the catalog. Saving runs
 * through lp in this order: the watermark is stamped, the saving handlers run with the writer, the
 * header is written, the object table visits the writer, and the saved handlers run last. The
 * form, signatures, outlines and writer options are created on first request. Many public members
 * are aliases that forward to one short-named accessor, so each piece of state lives in a single
 * field.
 */
using System;
using System.Drawing;
using System.IO;

namespace talvira
{
	//the native PDF document: it owns every object of the file, its settings and its events, and writes the file
	internal partial class Document2
	{
		/// <summary>
		/// Every object that is written passes through this table. lm and AddObject add to it, and
		/// lp makes it visit the writer to emit them.
		/// </summary>
		private OutlineWriter objectTable;
		private PageCollection3 pages;
		private PreferencesDictionary2 catalog;
		private DocumentInfo documentInfo;
		private ViewerPreferencesBlock viewerPreferences;
		private SessionBinder openAction;
		private ViewState security;
		private FontCollection2 fonts;
		private ImageCollection images;
		private ElementFactory form;
		private OutlineItem outlines;
		private ViewerSettings3 signatures;
		private ElementGroup templates;
		private Vector4 margins = new Vector4();
		private ZoomMode2 standardSubset;
		private LineCapStyle2 colorSpace;
		private LineJoinStyle2 colorProfile;
		private CompressionType compression = CompressionType.Normal;
		private Visibility crossReferenceCompression;
		private bool jpegCompressionEnabled = true;
		private int jpegCompressionLevel = 10;
		private bool transparencyEnabled = true;
		private bool autoCloseAppendedDocs;
		private bool releaseContentAfterWrite;
		/// <summary>
		/// Set through lo and SetModified, and cleared only after lp finishes without an exception.
		/// </summary>
		private bool modified;
		private TextSpan currentObject;
		/// <summary>
		/// One counter backs ᜟ and all of its aliases. It only grows, so every generated name is
		/// unique within this document.
		/// </summary>
		private int nameCounter;
		private PdfNumber pageUserUnit = new PdfNumber();
		/// <summary>
		/// Created by the first call to WriterOptions and reused after that.
		/// </summary>
		private IPdfWriterOptions writerOptions;
		/// <summary>
		/// These handlers run before the header is written. A loaded document registers
		/// LoadAllObjects here, so every object is read before any output.
		/// </summary>
		private ContentEventHandler saving;
		/// <summary>
		/// These handlers run after the flush and before the writer is disposed. ᝆ registers the
		/// closing of appended documents here.
		/// </summary>
		private TextEventHandler saved;

		/// <summary>
		/// These defaults (Full subset, Rgb colour space, profile ᜁ) are the same values that the
		/// stream-loading constructor sets.
		/// </summary>
		public Document2() : this(ZoomMode2.Full, LineCapStyle2.Rgb, LineJoinStyle2.ᜁ)
		{
		}

		/// <summary>
		/// The object table must exist before the catalog and the info dictionary are passed to lm,
		/// which adds them to it. The catalog must exist before the viewer preferences, because
		/// they are built on it.
		/// </summary>
		public Document2(ZoomMode2 standardSubset, LineCapStyle2 colorSpace, LineJoinStyle2 colorProfile)
		{
			this.standardSubset = standardSubset;
			this.colorSpace = colorSpace;
			this.colorProfile = colorProfile;
			this.objectTable = new OutlineWriter(this);
			this.catalog = new PreferencesDictionary2(this);
			this.lm((IStreamState)this.catalog);
			this.pages = new PageCollection3(this);
			this.documentInfo = new DocumentInfo(this);
			this.lm((IStreamState)this.documentInfo);
			this.objectTable.Document = this.documentInfo;
			this.viewerPreferences = new ViewerPreferencesBlock(this.catalog);
			this.openAction = new SessionBinder(this);
			this.security = new ViewState(this);
			this.fonts = new FontCollection2(this);
			this.images = new ImageCollection(this);
			this.templates = new ElementGroup(this);
		}

		#region saving

		/// <summary>
		/// FileMode.Create truncates any existing file. The using block closes the stream even when
		/// writing throws.
		/// </summary>
		public void lp(string path)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			{
				this.lp(stream);
			}
		}

		public void lp(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			// The watermark is stamped before the writer is created, so it is included among the
			// objects written below.
			this.StampWatermark();
			ObjectStreamWriter writer = new ObjectStreamWriter(stream);
			try
			{
				writer.SetRoot(this);
				if (this.saving != null)
				{
					// Handlers run after SetRoot and before the header, so they can still read or
					// add objects before anything is emitted.
					this.saving(this, new DocumentChangedArgs(writer));
				}
				// For example, when FileVersion returns 5 the header is %PDF-1.5.
				writer.WriteString("%PDF-1." + this.FileVersion() + "\n");
				writer.WriteBytes(new byte[] { 0x25, 0xE2, 0xE3, 0xCF, 0xD3, 0x0A });
				// Object streams are turned on only when cross-reference compression is ᜁ, the
				// same case that raises FileVersion to 5.
				this.objectTable.IsReady = this.crossReferenceCompression == Visibility.ᜁ;
				this.objectTable.Visit(writer);
				writer.Flush();
				if (this.saved != null)
				{
					this.saved(this, new DocumentArgs(writer));
				}
			}
			finally
			{
				// The writer is disposed even on failure. In that case the next line is never
				// reached, so modified keeps its value.
				writer.Dispose();
			}
			this.modified = false;
		}

		//PDF/X-1a is based on PDF 1.3, object streams need 1.5, AES encryption 1.6 and AES-256 1.7
		private int FileVersion()
		{
			// Worked example: a PdfX document starts at 3 and rises to 5 with ᜁ compression. AES
			// with a Center key size gives 7. AES with any other key size on a Full document gives
			// max(4, 6) = 6.
			int version = this.standardSubset == ZoomMode2.PdfX ? 3 : 4;
			if (this.crossReferenceCompression == Visibility.ᜁ)
			{
				version = 5;
			}
			// This step can only raise the version, never lower it.
			if (this.security.HasNode() && this.security.EncryptionAlgorithm() == RenderMode.Aes)
			{
				version = this.security.KeySize() == ScaleMode.Center ? 7 : Math.Max(version, 6);
			}
			return version;
		}

		/// <summary>
		/// Adds to the saving event raised in lp. Calling ln with the same handler removes it.
		/// </summary>
		public void lm(ContentEventHandler handler)
		{
			this.saving = (ContentEventHandler)Delegate.Combine(this.saving, handler);
		}

		public void ln(ContentEventHandler handler)
		{
			this.saving = (ContentEventHandler)Delegate.Remove(this.saving, handler);
		}

		public void AddSavedHandler(TextEventHandler handler)
		{
			this.saved = (TextEventHandler)Delegate.Combine(this.saved, handler);
		}

		#endregion

		#region objects

		public OutlineWriter mb()
		{
			return this.objectTable;
		}

		public OutlineWriter GetObjectCache()
		{
			return this.mb();
		}

		public OutlineWriter Writer()
		{
			return this.mb();
		}

		public void lm(IStreamState item)
		{
			this.objectTable.AddItem(item);
		}

		public void AddObject(IStreamState item)
		{
			this.lm(item);
		}

		//the object being written: strings and streams are encrypted with its number
		public void AddObject(TextSpan span)
		{
			this.currentObject = span;
		}

		public TextSpan ma()
		{
			return this.currentObject;
		}

		public TextSpan Reference
		{
			get { return this.currentObject; }
		}

		public IStreamState ResolveObject(IStreamState item, bool deep)
		{
			return this.objectTable.ObjectWriter().ResolveNode(item, deep);
		}

		public void lo(bool value)
		{
			this.modified = value;
		}

		public void SetModified(bool value)
		{
			this.lo(value);
		}

		public bool md()
		{
			return this.releaseContentAfterWrite;
		}

		public bool DisposeAfterWrite()
		{
			return this.md();
		}

		//the pages of a loaded document are read when they are first asked for
		public void ᜨ()
		{
			PageCollection2 loaded = this.pages as PageCollection2;
			if (loaded != null)
			{
				loaded.LoadPages();
			}
		}

		/// <summary>
		/// The counter is incremented before formatting, so the first name is R1 and the next is
		/// R2. InvariantCulture keeps the digits free of locale formatting.
		/// </summary>
		public string ᜟ()
		{
			this.nameCounter++;
			return "R" + this.nameCounter.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public string NextItemName()
		{
			return this.ᜟ();
		}

		public string GetUniqueName()
		{
			return this.ᜟ();
		}

		public string CreateResourceName()
		{
			return this.ᜟ();
		}

		public string NextFontName()
		{
			return this.ᜟ();
		}

		public string CreateName()
		{
			return this.ᜟ();
		}

		/// <summary>
		/// Returns a new object on every call, without the document's colour space. ᜭ adds that.
		/// </summary>
		public static IPdfWriterOptions ᜬ()
		{
			return new ViewerSettings2();
		}

		//new drawing options in the document's colour space
		public IPdfWriterOptions ᜭ()
		{
			IPdfWriterOptions options = Document2.ᜬ();
			options.Font(this.colorSpace);
			return options;
		}

		public IPdfWriterOptions CreateWriterOptions()
		{
			return this.ᜭ();
		}

		public IPdfWriterOptions Source2()
		{
			return this.ᜭ();
		}

		//the options of the HTML conversion, kept for the whole document
		public IPdfWriterOptions WriterOptions()
		{
			// Because the object is cached, changes made to the returned options persist for later
			// calls. ᜭ and its aliases return a fresh object each time instead.
			if (this.writerOptions == null)
			{
				this.writerOptions = this.ᜭ();
			}
			return this.writerOptions;
		}

		#endregion

		#region pages

		public PageCollection3 lu()
		{
			return this.pages;
		}

		public PageCollection3 Pages()
		{
			return this.lu();
		}

		public PageCollection3 GetPages()
		{
			return this.lu();
		}

		public PageCollection3 PageList()
		{
			return this.lu();
		}

		public PageCollection3 Objects()
		{
			return this.lu();
		}

		public IRenderOptions AddPage(int index, SizeF size, ToggleState orientation, Vector4 margins)
		{
			// Inserts at the given index. The overload without an index appends. Both delegate to
			// the page collection, which for a loaded document is the one built from the file's
			// page tree.
			return this.lu().InsertNewPage(index, size, orientation, margins);
		}

		public IRenderOptions AddPage(SizeF size, ToggleState orientation, Vector4 margins)
		{
			return this.lu().AddPage(size, orientation, margins);
		}

		#endregion

		#region parts

		public PreferencesDictionary2 lz()
		{
			return this.catalog;
		}

		public PreferencesDictionary2 GetPreferences()
		{
			return this.lz();
		}

		public PreferencesDictionary2 Catalog()
		{
			return this.lz();
		}

		public SessionBinder ᝊ()
		{
			return this.openAction;
		}

		public SessionBinder GetCatalog()
		{
			return this.ᝊ();
		}

		public DocumentInfo lx()
		{
			return this.documentInfo;
		}

		public DocumentInfo DocumentInfo()
		{
			return this.lx();
		}

		public ViewerPreferencesBlock ᝄ()
		{
			return this.viewerPreferences;
		}

		public ViewerPreferencesBlock ViewerSettings()
		{
			return this.ᝄ();
		}

		public ViewState ᝀ()
		{
			return this.security;
		}

		public ViewState ViewState
		{
			get { return this.security; }
		}

		public ViewState State
		{
			get { return this.security; }
		}

		public ViewState GetViewState()
		{
			return this.ᝀ();
		}

		public ViewState SecurityOptions()
		{
			return this.ᝀ();
		}

		public IFontCollection lv()
		{
			return this.fonts;
		}

		public IFontCollection GetFonts()
		{
			return this.lv();
		}

		public IFontCollection GetFontList()
		{
			return this.lv();
		}

		public ImageCollection lw()
		{
			return this.images;
		}

		//the AcroForm is added to the catalog when the document first needs it
		public ElementFactory ᝈ()
		{
			// For a document loaded with an AcroForm, the loading constructor has already set this
			// field, so no new object is made.
			if (this.form == null)
			{
				this.form = new ElementFactory(this, this.catalog);
			}
			return this.form;
		}

		public ElementFactory GetFactory()
		{
			return this.ᝈ();
		}

		public IDocumentSettings lq()
		{
			// Created once on first request and kept for later calls.
			if (this.signatures == null)
			{
				this.signatures = new ViewerSettings3(this);
			}
			return this.signatures;
		}

		//the outline root is added to the catalog with the first bookmark
		public IDocumentCollection lr()
		{
			if (this.outlines == null)
			{
				// An outline root already present in the catalog is reused; otherwise a new one is
				// made on the catalog. The root is cached, so later calls return the same Children
				// collection.
				this.outlines = ElementNode2.LoadRoot(this, this.catalog) ?? new OutlineItem(this.catalog);
			}
			return this.outlines.Children;
		}

		public IDocumentCollection GetBookmarks()
		{
			return this.lr();
		}

		//the header, footer and other templates drawn on the pages
		public ElementGroup Templates()
		{
			return this.templates;
		}

		public ElementGroup Template()
		{
			return this.Templates();
		}

		public ElementGroup GetLayouts()
		{
			return this.Templates();
		}

		public ElementGroup GetFooter()
		{
			return this.Templates();
		}

		#endregion

		#region settings

		public Vector4 ᝇ()
		{
			return this.margins;
		}

		public Vector4 GetMargins()
		{
			return this.ᝇ();
		}

		public void ln(Vector4 value)
		{
			// Null is refused, and the previous margins stay in place.
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			this.margins = value;
		}

		public void SetMargins(Vector4 value)
		{
			this.ln(value);
		}

		public CompressionType ᝁ()
		{
			return this.compression;
		}

		public CompressionType CompressionLevel()
		{
			return this.ᝁ();
		}

		public void ln(CompressionType value)
		{
			this.compression = value;
		}

		public void SetCompressionLevel(CompressionType value)
		{
			this.ln(value);
		}

		public Visibility ly()
		{
			return this.crossReferenceCompression;
		}

		public void ln(Visibility value)
		{
			this.crossReferenceCompression = value;
		}

		public void SetCrossReferenceCompression(Visibility value)
		{
			this.ln(value);
		}

		public bool ᝃ()
		{
			return this.jpegCompressionEnabled;
		}

		public bool JpegCompressionEnabled()
		{
			return this.ᝃ();
		}

		public void lp(bool value)
		{
			this.jpegCompressionEnabled = value;
		}

		public void SetJpegCompressionEnabled(bool value)
		{
			this.lp(value);
		}

		public int ᝂ()
		{
			return this.jpegCompressionLevel;
		}

		public int JpegCompressionLevel()
		{
			return this.ᝂ();
		}

		/// <summary>
		/// Any int is stored exactly as given.
		/// </summary>
		public void lm(int value)
		{
			this.jpegCompressionLevel = value;
		}

		public void SetJpegCompressionLevel(int value)
		{
			this.lm(value);
		}

		public bool ᜰ()
		{
			return this.transparencyEnabled;
		}

		public bool IsActive
		{
			get { return this.ᜰ(); }
		}

		public void lm(bool value)
		{
			this.transparencyEnabled = value;
		}

		public void SetTransparencyEnabled(bool value)
		{
			this.lm(value);
		}

		//the PDF standard subset (full, PDF/A, PDF/X)
		public ZoomMode2 ᜱ()
		{
			return this.standardSubset;
		}

		public ZoomMode2 Source
		{
			get { return this.ᜱ(); }
		}

		public ZoomMode2 GetZoomMode()
		{
			return this.ᜱ();
		}

		public ZoomMode2 ZoomMode()
		{
			return this.ᜱ();
		}

		public ZoomMode2 EmbedMode()
		{
			return this.ᜱ();
		}

		public ZoomMode2 GetMode()
		{
			return this.ᜱ();
		}

		//the colour space of the document
		public LineCapStyle2 Options
		{
			get { return this.colorSpace; }
		}

		public LineCapStyle2 GetLineCapStyle()
		{
			return this.colorSpace;
		}

		public LineCapStyle2 LineCap()
		{
			return this.colorSpace;
		}

		//the user unit written in every page when it is set
		public PdfNumber Settings()
		{
			return this.pageUserUnit;
		}

		/// <summary>
		/// When true, the saved handler registered by ᝆ closes every appended document after a save
		/// and then empties the list.
		/// </summary>
		public bool ᝅ()
		{
			return this.autoCloseAppendedDocs;
		}

		public void ᜟ(bool value)
		{
			this.autoCloseAppendedDocs = value;
		}

		#endregion
	}
}
