using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using talvira;

namespace EvoPdf {
	/// <summary>
	/// Represents a PDF document that can be created from scratch or loaded from a file or stream
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Document {
		internal Document2 NativeDocument;
		internal bool IsReadOnly;
		private PageCollection pages;
		private FontCollection fonts;
		private TemplateCollection templates;
		private Margins margins;
		private Security security;
		private DocumentInformation documentInformation;
		private DocumentViewerPreferences viewerPreferences;
		private DocumentOpenAction openAction;
		private PdfForm form;
		private PdfDocumentTableOfContents tableOfContents;
		internal List<DocumentAssembler> Sections;
		private List<Document> appendedDocuments;

		/// <summary>
		/// This event is raised when a page from an external PDF document is added to this document.
		/// </summary>
		public event ExternalPdfPageAddedDelegate ExternalPdfPageAddedEvent;

		internal static Document CreateFromNative(Document2 nativeDocument) {
			const int key = 2;
			try {
				Document document = new Document(true) {
					NativeDocument = nativeDocument,
					IsReadOnly = true
				};
				document.Initialize(false);
				return document;
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not create the PDF document. {0}", ex.Message));
			}
		}

		public Document() {
			const int key = 6;
			try {
				NativeDocument = new Document2();
				Initialize(true);
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not create the PDF document. {0}", ex.Message));
			}
		}

		public Document(PdfStandardSubset pdfSubset) {
			const int key = 8;
			try {
				NativeDocument = new Document2(EnumMapper.ConvertStandardSubset(pdfSubset), EnumMapper.ConvertColorSpace(ColorSpace.RGB), LineJoinStyle2.ᜁ);
				Initialize(true);
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not create the PDF document. {0}", ex.Message));
			}
		}

		public Document(ColorSpace colorSpace) {
			const int key = 11;
			try {
				NativeDocument = new Document2(EnumMapper.ConvertStandardSubset(PdfStandardSubset.Full), EnumMapper.ConvertColorSpace(colorSpace), LineJoinStyle2.ᜁ);
				Initialize(true);
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not create the PDF document. {0}", ex.Message));
			}
		}

		public Document(ColorProfile colorProfile) {
			const int key = 16;
			try {
				NativeDocument = new Document2(EnumMapper.ConvertStandardSubset(PdfStandardSubset.Full), EnumMapper.ConvertColorSpace(ColorSpace.RGB), colorProfile == ColorProfile.DevicePDF ? default(LineJoinStyle2) : LineJoinStyle2.ᜁ);
				Initialize(true);
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not create the PDF document. {0}", ex.Message));
			}
		}

		public Document(PdfStandardSubset pdfSubset, ColorSpace colorSpace) {
			const int key = 6;
			try {
				NativeDocument = new Document2(EnumMapper.ConvertStandardSubset(pdfSubset), EnumMapper.ConvertColorSpace(colorSpace), LineJoinStyle2.ᜁ);
				Initialize(true);
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not create the PDF document. {0}", ex.Message));
			}
		}

		public Document(PdfStandardSubset pdfSubset, ColorSpace colorSpace, ColorProfile colorProfile) {
			const int key = 6;
			try {
				NativeDocument = new Document2(EnumMapper.ConvertStandardSubset(pdfSubset), EnumMapper.ConvertColorSpace(colorSpace), colorProfile == ColorProfile.DevicePDF ? default(LineJoinStyle2) : LineJoinStyle2.ᜁ);
				Initialize(true);
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not create the PDF document. {0}", ex.Message));
			}
		}

		private Document(bool skipInitialization) {
		}

		public Document(Stream pdfStream) {
			const int key = 4;
			if (pdfStream == null) {
				throw new PdfDocumentException("The PDF stream cannot be null.");
			}
			try {
				if (pdfStream.CanSeek) {
					pdfStream.Position = 0L;
				}
				NativeDocument = new Document2(pdfStream);
				Initialize(false);
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not load the PDF document from the stream. {0}", ex.Message));
			}
		}

		public Document(string pdfFilePath) {
			const int key = 17;
			if (pdfFilePath == null) {
				throw new PdfDocumentException("The PDF file path cannot be null.");
			}
			try {
				NativeDocument = new Document2(pdfFilePath);
				Initialize(false);
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not load the PDF document from the file. {0}", ex.Message));
			}
		}

		public Document(Stream pdfStream, string password) {
			const int key = 12;
			if (pdfStream == null) {
				throw new PdfDocumentException("The PDF stream cannot be null.");
			}
			if (password == null) {
				throw new PdfDocumentException("The password cannot be null.");
			}
			try {
				if (pdfStream.CanSeek) {
					pdfStream.Position = 0L;
				}
				NativeDocument = new Document2(pdfStream, password);
				Initialize(false);
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not load the PDF document from the stream. {0}", ex.Message));
			}
		}

		public Document(string pdfFilePath, string password) {
			const int key = 5;
			if (pdfFilePath == null) {
				throw new PdfDocumentException("The PDF file path cannot be null.");
			}
			if (password == null) {
				throw new PdfDocumentException("The password cannot be null.");
			}
			try {
				NativeDocument = new Document2(pdfFilePath, password);
				Initialize(false);
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not load the PDF document from the file. {0}", ex.Message));
			}
		}

		internal void Initialize(bool isNewDocument) {
			const int key = 10;
			margins = new Margins(NativeDocument.ᝇ());
			pages = new PageCollection(this);
			fonts = new FontCollection(this);
			templates = new TemplateCollection(this);
			security = new Security(this);
			documentInformation = new DocumentInformation(this);
			viewerPreferences = new DocumentViewerPreferences(this);
			openAction = new DocumentOpenAction(this);
			tableOfContents = new PdfDocumentTableOfContents();
			Sections = new List<DocumentAssembler>();
			appendedDocuments = new List<Document>();
			if (isNewDocument) {
				CompressCrossReference = false;
			}
			if (!IsReadOnly) {
				NativeDocument.ln(RecordFactory.Create(null));
				if (isNewDocument) {
					try {
						NativeDocument.lx().mo("EVO PDF Library");
					} catch {
					}
				}
			}
		}

		/// <summary>
		/// Get or set the license key
		/// </summary>
		public string LicenseKey
		{
			get
			{
				return NativeDocument.ᝌ().ᜅ();
			}
			set
			{
				NativeDocument.ᝌ().ᜃ(value);
			}
		}

		#region Public Methods
		/// <summary>
		/// Closes the current PDF document.
		/// </summary>
		public void Close() {
			const int key = 16;
			try {
				NativeDocument.ᜥ();
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not close the document. {0}", ex.Message));
			}
		}

		/// <summary>
		/// Detaches the stream the document was loaded from.
		/// </summary>
		public void DetachStream() {
			const int key = 19;
			try {
				NativeDocument.ᜤ();
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not detach the document from its stream. {0}", ex.Message));
			}
		}

		/// <summary>
		/// Saves the current document to a physical PDF file.
		/// </summary>
		/// <param name="pdfFilePath">The physical PDF file path</param>
		public void Save(string pdfFilePath) {
			const int key = 6;
			PrepareForSave();
			try {
				NativeDocument.lp(pdfFilePath);
			} catch (ThreadAbortException) {
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not save the document. {0}", ex.Message));
			} finally {
				CloseAppendedDocuments();
			}
		}

		/// <summary>
		/// Saves the current PDF into a stream.
		/// </summary>
		/// <param name="outStream">The stream where the document content will be saved</param>
		public void Save(Stream outStream) {
			const int key = 10;
			PrepareForSave();
			try {
				NativeDocument.lp(outStream);
			} catch (ThreadAbortException) {
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not save the document. {0}", ex.Message));
			} finally {
				CloseAppendedDocuments();
			}
		}

		/// <summary>
		/// Saves the current document to a memory buffer and returns the buffer
		/// </summary>
		/// <returns>The PDF content</returns>
		public byte[] Save() {
			const int key = 11;
			PrepareForSave();
			byte[] pdfBytes = null;
			MemoryStream memoryStream = new MemoryStream();
			try {
				NativeDocument.lp(memoryStream);
				pdfBytes = new byte[memoryStream.Length];
				Array.Copy(memoryStream.GetBuffer(), pdfBytes, pdfBytes.Length);
			} catch (ThreadAbortException) {
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not save the document. {0}", ex.Message));
			} finally {
				memoryStream.Close();
				memoryStream = null;
				CloseAppendedDocuments();
			}
			return pdfBytes;
		}

		private void PrepareForSave() {
			const int key = 3;
			try {
				BuildTableOfContents();
			} catch {
				throw new Exception("Could not prepare the document for saving. The document has no pages, or a start document or the table of contents could not be added.");
			}
		}

		private void CloseAppendedDocuments() {
			if (AutoCloseAppendedDocs) {
				return;
			}
			if (!TableOfContents.AutoCloseExternalDocs) {
				return;
			}
			foreach (Document document in appendedDocuments) {
				try {
					document.Close();
				} catch {
				}
			}
		}

		private void BuildTableOfContents() {
			const int key = 3;
			int tocPageCount = 0;
			int insertIndex = 0;
			IEnumerator entries = TableOfContents.entries.GetEnumerator();
			try {
				while (entries.MoveNext()) {
					ArrayList entry = (ArrayList)entries.Current;
					object source = entry[0];
					bool enableHeaderAndFooter = (bool)entry[1];
					bool drawHeaderOnFirstPage = (bool)entry[2];
					bool drawFooterOnFirstPage = (bool)entry[3];
					Document sourceDocument = null;
					if (source is Document) {
						sourceDocument = source as Document;
					} else if (source is string) {
						sourceDocument = new Document(source as string);
					} else if (source is Stream) {
						Stream sourceStream = source as Stream;
						if (sourceStream.CanSeek) {
							sourceStream.Position = 0L;
						}
						sourceDocument = new Document(sourceStream);
					}
					if (sourceDocument != null) {
						InsertDocument(insertIndex, sourceDocument, enableHeaderAndFooter, drawHeaderOnFirstPage, drawFooterOnFirstPage);
						insertIndex += sourceDocument.Pages.Count;
						appendedDocuments.Add(sourceDocument);
					}
				}
			} finally {
				IDisposable disposable = entries as IDisposable;
				if (disposable != null) {
					disposable.Dispose();
				}
			}

			PdfPage referencePage = Pages[insertIndex];
			PdfPageSize pageSize = new PdfPageSize(referencePage.PageSize.Width, referencePage.PageSize.Height);
			PdfPageOrientation pageOrientation = referencePage.Orientation;
			Margins pageMargins = referencePage.Margins;
			int viewerWidth = (int)(pageSize.Width * 96f / 72f);
			List<int> sectionIndices;
			List<ArrayList> entryIndices;
			string estimateHtml = BuildTocHtml(Sections, Pages.Count, insertIndex, 0, true, viewerWidth, out sectionIndices, out entryIndices);
			if (estimateHtml == null || estimateHtml.Length <= 0) {
				return;
			}

			int estimatedPageCount = 0;
			string tocHtml = estimateHtml;
			if (TableOfContents.PageNumbersEnabled && !TableOfContents.StartPageNumbersAfterTOC) {
				Document measureDocument = new Document();
				try {
					PdfPage measurePage = measureDocument.AddPage(pageSize, pageMargins, pageOrientation);
					if (TableOfContents.ShowHeader && Header != null) {
						measureDocument.AddHeaderTemplate(Header.Height);
					}
					if (TableOfContents.ShowFooter && Footer != null) {
						measureDocument.AddFooterTemplate(Footer.Height);
					}
					HtmlToPdfElement measureElement = new HtmlToPdfElement(estimateHtml, (string)null);
					measureElement.HtmlViewerWidth = Math.Max(TableOfContents.Width <= 0 ? viewerWidth : TableOfContents.Width, 600);
					measureElement.StretchToFit = true;
					measurePage.AddElement(measureElement);
					estimatedPageCount = measureDocument.Pages.Count;
				} finally {
					measureDocument.Close();
				}
				tocHtml = BuildTocHtml(Sections, Pages.Count, insertIndex, estimatedPageCount, false, viewerWidth, out sectionIndices, out entryIndices);
			}
			if (tocHtml == null || tocHtml.Length <= 0) {
				return;
			}

			PdfPage tocPage = InsertPage(insertIndex, pageSize, pageMargins, pageOrientation);
			HtmlToPdfElement tocElement = new HtmlToPdfElement(tocHtml, (string)null);
			tocElement.HtmlViewerWidth = Math.Max(TableOfContents.Width <= 0 ? viewerWidth : TableOfContents.Width, 600);
			tocElement.InsertNewPagesEnabled = true;
			tocElement.StretchToFit = true;
			tocElement.PrepareRenderPdfPageEvent += new PrepareRenderPdfPageDelegate(OnPrepareRenderTocPage);
			try {
				tocPage.AddElement(tocElement);
			} finally {
				tocElement.PrepareRenderPdfPageEvent -= new PrepareRenderPdfPageDelegate(OnPrepareRenderTocPage);
			}
			tocPageCount = tocElement.RenderedPagesRectangles.Length;

			if (TableOfContents.PageNumbersEnabled && tocPageCount < estimatedPageCount) {
				for (int i = tocPageCount; i < estimatedPageCount; i++) {
					InsertPage(insertIndex + tocPageCount, pageSize, pageMargins, pageOrientation);
					tocPageCount++;
				}
			}

			if (TableOfContents.StartPageNumbersAfterTOC) {
				for (int i = 0; i < Templates.Count; i++) {
					Templates[i].PageNumberingStartIndex += -insertIndex - tocPageCount;
					Templates[i].PageNumberingPageCountIncrement += -insertIndex - tocPageCount;
				}
			}

			for (int i = 0; i < sectionIndices.Count; i++) {
				int sectionIndex = sectionIndices[i];
				ArrayList sectionEntries = entryIndices[i];
				for (int j = 0; j < sectionEntries.Count; j++) {
					int entryIndex = (int)sectionEntries[j];
					HtmlElementMapping mapping = tocElement.HtmlElementsMappingOptions.HtmlElementsMappingResult.GetElementByMappingId(string.Format("evo_{0}_{1}", sectionIndex, entryIndex));
					if (mapping == null) {
						continue;
					}
					LayoutBox layoutBox = (LayoutBox)Sections[sectionIndex].NumberedEntries.GetByIndex(entryIndex);
					ExplicitDestination destination = new ExplicitDestination(Pages[insertIndex + layoutBox.Order() + tocPageCount], layoutBox.Anchor());
					for (int k = 0; k < mapping.PdfRectangles.Length; k++) {
						HtmlElementPdfRectangle pdfRectangle = mapping.PdfRectangles[k];
						InternalLinkElement link = new InternalLinkElement(pdfRectangle.Rectangle, destination);
						Pages[pdfRectangle.PageIndex].AddElement(link);
					}
				}
			}

			TableOfContents.StartPage = insertIndex;
			TableOfContents.PageTotal = tocPageCount;
		}

		private void OnPrepareRenderTocPage(PrepareRenderPdfPageParams renderParams) {
			renderParams.Page.ShowHeader = TableOfContents.ShowHeader && !TableOfContents.StartPageNumbersAfterTOC;
			renderParams.Page.ShowFooter = TableOfContents.ShowFooter && !TableOfContents.StartPageNumbersAfterTOC;
			Color backColor = TableOfContents.BackColor;
			if (backColor.IsEmpty) {
				return;
			}
			RectangleElement background = new RectangleElement(0f, 0f, renderParams.Page.ClientRectangle.Width, renderParams.Page.ClientRectangle.Height);
			background.BackColor = (PdfColor)TableOfContents.BackColor;
			renderParams.Page.AddElement(background);
		}

		private string BuildTocHtml(List<DocumentAssembler> sections, int pageCount, int insertIndex, int tocPageCount, bool estimatePageNumbers, int viewerWidth, out List<int> sectionIndices, out List<ArrayList> entryIndices) {
			const int key = 10;
			entryIndices = new List<ArrayList>();
			sectionIndices = new List<int>();
			bool hasEntries = false;
			foreach (DocumentAssembler section in sections) {
				if (section.NumberedEntries.Count > 0) {
					hasEntries = true;
					break;
				}
			}
			if (!hasEntries) {
				return string.Empty;
			}

			string globalStyle = "body { font-family: Arial, Helvetica, sans-serif; } td { padding: 3px 2px; vertical-align: bottom; }";
			if (TableOfContents.GlobalStyle != null && TableOfContents.GlobalStyle.Length > 0) {
				globalStyle = TableOfContents.GlobalStyle;
			}
			string headerFormat = "<html><head><style>{0}</style></head><body style=\"width: {1}px\">";
			int width = TableOfContents.Width <= 0 ? viewerWidth : TableOfContents.Width;
			string htmlHeader = string.Format(headerFormat, globalStyle, Math.Max(width, 600));
			string htmlFooter = "</table></body></html>";
			StringBuilder html = new StringBuilder(htmlHeader);
			html.AppendFormat("<table style=\"width: 100%; border-collapse: collapse\">", new object[0]);

			if (TableOfContents.Title != null && TableOfContents.Title.Length > 0) {
				string titleStyle = "font-size: 24px; font-weight: bold; text-align: center; padding-bottom: 12px";
				if (TableOfContents.TitleStyle != null && TableOfContents.TitleStyle.Length > 0) {
					titleStyle = TableOfContents.TitleStyle;
				}
				html.AppendFormat("<tr><td colspan=\"9\" style=\"{0}\">{1}</td></tr>", titleStyle, TableOfContents.Title);
			}

			Stack levels = new Stack();
			int sectionIndex = -1;
			foreach (DocumentAssembler section in sections) {
				if (TableOfContents.ResetLevelBeforeElement) {
					levels.Clear();
				}
				sectionIndex++;
				ArrayList sectionEntryIndices = new ArrayList();
				SortedList numberedEntries = section.NumberedEntries;
				if (numberedEntries.Count == 0) {
					continue;
				}
				int numberWidth = pageCount.ToString().Length + 1;
				for (int entryIndex = 0; entryIndex < numberedEntries.Count; entryIndex++) {
					LayoutBox layoutBox = (LayoutBox)numberedEntries.GetByIndex(entryIndex);
					if (layoutBox.Order() < 0) {
						continue;
					}
					while (levels.Count > 0 && layoutBox.Depth() <= (uint)levels.Peek()) {
						levels.Pop();
					}
					levels.Push(layoutBox.Depth());
					int level = levels.Count;
					string itemStyle = (string)TableOfContents.ItemStyles[level];
					string pageNumberStyle = (string)TableOfContents.PageNumberStyles[level];
					html.AppendFormat("<tr>", new object[0]);
					html.AppendFormat("<td style=\"width: 8px\"></td>", new object[0]);
					for (int i = 0; i < level - 1; i++) {
						html.AppendFormat("<td style=\"width: 24px\"></td>", new object[0]);
					}
					if (TableOfContents.PageNumbersEnabled) {
						string pageNumberText;
						if (estimatePageNumbers && !TableOfContents.StartPageNumbersAfterTOC) {
							pageNumberText = new string('9', numberWidth);
						} else {
							int pageNumber;
							if (TableOfContents.StartPageNumbersAfterTOC) {
								pageNumber = TableOfContents.PageNumberingStartIndex + layoutBox.Order() + 1;
							} else {
								pageNumber = TableOfContents.PageNumberingStartIndex + layoutBox.Order() + insertIndex + 1 + tocPageCount;
							}
							pageNumberText = pageNumber.ToString();
						}
						html.AppendFormat("<td colspan=\"{0}\" style=\"{1}\" data-mapping-enabled=\"true\" data-mapping-id=\"evo_{6}_{2}\">{3}</td><td style=\"text-align: right; white-space: nowrap; {4}\">{5}</td>", new object[] { 7 - level, itemStyle, entryIndex, layoutBox.Label(), pageNumberStyle, pageNumberText, sectionIndex });
					} else {
						html.AppendFormat("<td colspan=\"{0}\" style=\"{1}\" data-mapping-enabled=\"true\" data-mapping-id=\"evo_{4}_{2}\">{3}</td>", new object[] { 9 - level, itemStyle, entryIndex, layoutBox.Label(), sectionIndex });
					}
					html.AppendFormat("</tr>", new object[0]);
					html.AppendFormat("", new object[0]);
					html.AppendFormat("", new object[0]);
					sectionEntryIndices.Add(entryIndex);
				}
				if (sectionEntryIndices.Count > 0) {
					sectionIndices.Add(sectionIndex);
					entryIndices.Add(sectionEntryIndices);
				}
			}
			html.AppendLine(htmlFooter);
			return html.ToString();
		}

		#endregion Public Methods

		/// <summary>
		/// Get the document page collection
		/// </summary>
		public PageCollection Pages
		{
			get
			{
				return pages;
			}
		}

		/// <summary>
		/// Get the document font collection
		/// </summary>
		public FontCollection Fonts
		{
			get
			{
				return fonts;
			}
		}

		/// <summary>
		/// The document template collection
		/// </summary>
		public TemplateCollection Templates
		{
			get
			{
				return templates;
			}
		}

		/// <summary>
		/// Get or set the document margins. Cannot be set for a read-only document
		/// </summary>
		public Margins Margins
		{
			get
			{
				return margins;
			}
			set
			{
				const int key = 13;
				if (IsReadOnly)
				{
					throw new PdfDocumentException("The margins of a read-only document cannot be changed.");
				}
				margins = value;
				NativeDocument.ln(margins.nativeMargins);
			}
		}

		/// <summary>
		/// If true then the documents appended to this document are automatically closed
		/// </summary>
		public bool AutoCloseAppendedDocs
		{
			get
			{
				return NativeDocument.ᝅ();
			}
			set
			{
				NativeDocument.ᜟ(value);
			}
		}

		/// <summary>
		/// Get or set the document header template
		/// </summary>
		public Template Header
		{
			get
			{
				return templates.HeaderTemplate;
			}
			set
			{
				if (!IsReadOnly)
				{
					templates.HeaderTemplate = value;
				}
			}
		}

		/// <summary>
		/// Get or set the document footer template
		/// </summary>
		public Template Footer
		{
			get
			{
				return templates.FooterTemplate;
			}
			set
			{
				if (!IsReadOnly)
				{
					templates.FooterTemplate = value;
				}
			}
		}

		/// <summary>
		/// Add a header template to the document pages. The document must have at least one page.
		/// </summary>
		public Template AddHeaderTemplate(float height) {
			const int key = 19;
			if (Pages.Count == 0) {
				throw new PdfDocumentException("The document has no pages. Add a page before adding a header template.");
			}

			Header = templates.AddNewTemplate(Pages[0].ClientRectangle.Width, height);
			return Header;
		}

		/// <summary>
		/// Add a footer template to the document pages. The document must have at least one page.
		/// </summary>
		public Template AddFooterTemplate(float height) {
			const int key = 19;
			if (Pages.Count == 0) {
				throw new PdfDocumentException("The document has no pages. Add a page before adding a footer template.");
			}

			Footer = templates.AddNewTemplate(Pages[0].ClientRectangle.Width, height);
			return Footer;
		}

		/// <summary>
		/// Create a new document template with the specified width and height
		/// </summary>
		public Template AddTemplate(float width, float height) {
			return templates.AddNewTemplate(width, height);
		}

		/// <summary>
		/// Create a new document template with the specified bounds
		/// </summary>
		public Template AddTemplate(RectangleF bounds) {
			return templates.AddNewTemplate(bounds);
		}

		/// <summary>
		/// Add a file attachment to the document.
		/// </summary>
		/// <param name="filePath">The file attachment path</param>
		public void AddFileAttachment(string filePath) {
			AddFileAttachment(filePath, (string)null);
		}

		/// <summary>
		/// Add a file attachment with description to the document.
		/// </summary>
		public void AddFileAttachment(string filePath, string descr) {
			NativeDocument.ln(filePath, descr);
		}

		/// <summary>
		/// Add a file attachment from a stream to the document.
		/// </summary>
		/// <param name="fileStream">The file attachment stream</param>
		/// <param name="attachmentName">Name of the attachment</param>
		public void AddFileAttachment(Stream fileStream, string attachmentName) {
			AddFileAttachment(fileStream, attachmentName, (string)null);
		}

		/// <summary>
		/// Add a file attachment from a stream to the document with a description.
		/// </summary>
		public void AddFileAttachment(Stream fileStream, string attachmentName, string descr) {
			NativeDocument.ln(fileStream, attachmentName, descr);
		}

		/// <summary>
		/// Add a new page to the document with default settings
		/// </summary>
		public PdfPage AddPage() {
			return pages.AddNewPage();
		}

		/// <summary>
		/// Add a new page to the document with the specified margins
		/// </summary>
		public PdfPage AddPage(Margins pageMargins) {
			return pages.AddNewPage(pageMargins);
		}

		/// <summary>
		/// Add a new page to the document with the specified page size and margins
		/// </summary>
		public PdfPage AddPage(PdfPageSize pageSize, Margins pageMargins) {
			return pages.AddNewPage(pageSize, pageMargins);
		}

		/// <summary>
		/// Add a new page to the document with the specified page size, margins and orientation
		/// </summary>
		public PdfPage AddPage(PdfPageSize pageSize, Margins pageMargins, PdfPageOrientation pageOrientation) {
			return pages.AddNewPage(pageSize, pageMargins, pageOrientation);
		}

		/// <summary>
		/// Add a PdfPage to the end of the collection
		/// </summary>
		public void AddPage(PdfPage pdfPage) {
			pages.Add(pdfPage);
		}

		/// <summary>
		/// Inserts a new page into the document at a specified index
		/// </summary>
		/// <param name="index">The index at which the page is inserted</param>
		/// <param name="pageSize">The page size</param>
		/// <param name="pageMargins">The page margins</param>
		/// <param name="pageOrientation">The page orientation</param>
		public PdfPage InsertPage(int index, PdfPageSize pageSize, Margins pageMargins, PdfPageOrientation pageOrientation) {
			return pages.InsertNewPage(index, pageSize, pageMargins, pageOrientation);
		}

		/// <summary>
		/// Inserts a page into the document at a specified index
		/// </summary>
		/// <param name="pageIndex">The page index at which the page will be inserted</param>
		/// <param name="pdfPage">The page to insert</param>
		public void InsertPage(int pageIndex, PdfPage pdfPage) {
			pages.Insert(pageIndex, pdfPage);
		}

		/// <summary>
		/// Add another PDF document at the end of current document
		/// </summary>
		public void AppendDocument(Document doc) {
			const int key = 13;
			if (doc == null) {
				throw new PdfDocumentException(string.Format("The document to append cannot be null.", new object[0]));
			}

			AppendDocument(doc, 0, doc.Pages.Count);
		}

		/// <summary>
		/// Append (another) document at the end of this document
		/// </summary>
		/// <param name="doc">The document to append</param>
		/// <param name="fromPageIndex">The 0 based index of the first page to copy</param>
		/// <param name="pageCount">The number of pages to copy</param>
		public void AppendDocument(Document doc, int fromPageIndex, int pageCount) {
			const int key = 11;
			if (doc == null) {
				throw new PdfDocumentException(string.Format("The document to append cannot be null.", new object[0]));
			}
			if (fromPageIndex < 0 || fromPageIndex >= doc.Pages.Count) {
				throw new PdfDocumentException(string.Format("The index of the first page to append is out of range.", new object[0]));
			}
			if (pageCount < 0 || fromPageIndex + pageCount > doc.Pages.Count) {
				throw new PdfDocumentException(string.Format("The number of pages to append is negative or goes past the last page of the document.", new object[0]));
			}

			try {
				for (int i = fromPageIndex; i < fromPageIndex + pageCount; i++) {
					Pages.Add(doc.Pages[i]);
					if (ExternalPdfPageAddedEvent != null) {
						ExternalPdfPageAddedParams addedParams = new ExternalPdfPageAddedParams(Pages[Pages.Count - 1], Pages.Count - 1);
						ExternalPdfPageAddedEvent(addedParams);
					}
				}
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not append the document pages. {0}", ex.Message));
			}

			if (fromPageIndex == 0 && pageCount == doc.Pages.Count) {
				try {
					foreach (Bookmark bookmark in doc.Bookmarks) {
						Bookmarks.nativeCollection.AddNode(bookmark.Handle);
					}
				} catch {
				}
				try {
					NativeDocument.ln(doc.NativeDocument);
				} catch {
				}
			}

			NativeDocument.ᝆ().Add(doc.NativeDocument);
		}

		/// <summary>
		/// Append (another) document at the end of this document
		/// </summary>
		/// <param name="doc">The document to append</param>
		/// <param name="enableHeaderAndFooter">If true the header and footer of this document are drawn on the appended pages</param>
		/// <param name="drawHeaderOnFirstPage">If true the header is drawn on the first appended page</param>
		/// <param name="drawFooterOnFirstPage">If true the footer is drawn on the first appended page</param>
		public void AppendDocument(Document doc, bool enableHeaderAndFooter, bool drawHeaderOnFirstPage, bool drawFooterOnFirstPage) {
			const int key = 11;
			if (doc == null) {
				throw new PdfDocumentException(string.Format("The document to append cannot be null.", new object[0]));
			}

			AppendDocument(doc, 0, doc.Pages.Count, enableHeaderAndFooter, drawHeaderOnFirstPage, drawFooterOnFirstPage);
		}

		/// <summary>
		/// Append (another) document at the end of this document
		/// </summary>
		/// <param name="doc">The document to append</param>
		/// <param name="fromPageIndex">The 0 based index of the first page to copy</param>
		/// <param name="pageCount">The number of pages to copy</param>
		/// <param name="enableHeaderAndFooter">If true the header and footer of this document are drawn on the appended pages</param>
		/// <param name="drawHeaderOnFirstPage">If true the header is drawn on the first appended page</param>
		/// <param name="drawFooterOnFirstPage">If true the footer is drawn on the first appended page</param>
		public void AppendDocument(Document doc, int fromPageIndex, int pageCount, bool enableHeaderAndFooter, bool drawHeaderOnFirstPage, bool drawFooterOnFirstPage) {
			const int key = 1;
			if (doc == null) {
				throw new PdfDocumentException(string.Format("The document to append cannot be null.", new object[0]));
			}
			if (fromPageIndex < 0 || fromPageIndex >= doc.Pages.Count) {
				throw new PdfDocumentException(string.Format("The index of the first page to append is out of range.", new object[0]));
			}
			if (pageCount < 0 || fromPageIndex + pageCount > doc.Pages.Count) {
				throw new PdfDocumentException(string.Format("The number of pages to append is negative or goes past the last page of the document.", new object[0]));
			}

			if (!enableHeaderAndFooter || !doc.NativeDocument.ln()) {
				AppendDocument(doc, fromPageIndex, pageCount);
				return;
			}

			try {
				NativeDocument.lm(new talvira.ExternalPageAddedHandler(OnExternalPageAdded));
				NativeDocument.ln(Pages.Count, doc.NativeDocument, fromPageIndex, fromPageIndex + pageCount - 1, drawHeaderOnFirstPage, drawFooterOnFirstPage);
			} catch {
				throw new PdfDocumentException(string.Format("Could not append the document pages with the header and footer.", new object[0]));
			} finally {
				NativeDocument.ln(new talvira.ExternalPageAddedHandler(OnExternalPageAdded));
			}

			try {
				NativeDocument.ᝆ().Add(doc.NativeDocument);
			} catch {
			}
		}

		/// <summary>
		/// Insert another document into this document at the specified page index
		/// </summary>
		public void InsertDocument(int insertIndex, Document doc) {
			const int key = 12;
			if (doc == null) {
				throw new PdfDocumentException(string.Format("The document to insert cannot be null.", new object[0]));
			}

			InsertDocument(insertIndex, doc, 0, doc.Pages.Count);
		}

		/// <summary>
		/// Insert a range of pages from another document into this document at the specified page index
		/// </summary>
		public void InsertDocument(int insertIndex, Document doc, int fromPageIndex, int pageCount) {
			const int key = 8;
			if (doc == null) {
				throw new PdfDocumentException(string.Format("The document to insert cannot be null.", new object[0]));
			}
			if (insertIndex < 0) {
				throw new PdfDocumentException(string.Format("The index at which to insert the document cannot be negative.", new object[0]));
			}
			if (fromPageIndex < 0 || fromPageIndex >= doc.Pages.Count) {
				throw new PdfDocumentException(string.Format("The index of the first page to insert is out of range.", new object[0]));
			}
			if (pageCount < 0 || fromPageIndex + pageCount > doc.Pages.Count) {
				throw new PdfDocumentException(string.Format("The number of pages to insert is negative or goes past the last page of the document.", new object[0]));
			}

			int targetIndex = insertIndex > Pages.Count ? Pages.Count : insertIndex;
			try {
				for (int i = fromPageIndex; i < fromPageIndex + pageCount; i++) {
					int pageIndex = targetIndex + i - fromPageIndex;
					Pages.Insert(pageIndex, doc.Pages[i]);
					if (ExternalPdfPageAddedEvent != null) {
						ExternalPdfPageAddedParams addedParams = new ExternalPdfPageAddedParams(Pages[pageIndex], pageIndex);
						ExternalPdfPageAddedEvent(addedParams);
					}
				}
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not insert the document pages. {0}", ex.Message));
			}

			if (fromPageIndex == 0 && pageCount == doc.Pages.Count) {
				try {
					foreach (Bookmark bookmark in doc.Bookmarks) {
						Bookmarks.nativeCollection.AddNode(bookmark.Handle);
					}
				} catch {
				}
				try {
					NativeDocument.ln(doc.NativeDocument);
				} catch {
				}
			}

			NativeDocument.ᝆ().Add(doc.NativeDocument);
		}

		/// <summary>
		/// Insert another document into this document at the specified page index
		/// </summary>
		public void InsertDocument(int insertIndex, Document doc, bool enableHeaderAndFooter, bool drawHeaderOnFirstPage, bool drawFooterOnFirstPage) {
			const int key = 13;
			if (doc == null) {
				throw new PdfDocumentException(string.Format("The document to insert cannot be null.", new object[0]));
			}

			InsertDocument(insertIndex, doc, 0, doc.Pages.Count, enableHeaderAndFooter, drawHeaderOnFirstPage, drawFooterOnFirstPage);
		}

		/// <summary>
		/// Insert a range of pages from another document into this document at the specified page index
		/// </summary>
		public void InsertDocument(int insertIndex, Document doc, int fromPageIndex, int pageCount, bool enableHeaderAndFooter, bool drawHeaderOnFirstPage, bool drawFooterOnFirstPage) {
			const int key = 1;
			if (doc == null) {
				throw new PdfDocumentException(string.Format("The document to insert cannot be null.", new object[0]));
			}
			if (insertIndex < 0) {
				throw new PdfDocumentException(string.Format("The index at which to insert the document cannot be negative.", new object[0]));
			}
			if (fromPageIndex < 0 || fromPageIndex >= doc.Pages.Count) {
				throw new PdfDocumentException(string.Format("The index of the first page to insert is out of range.", new object[0]));
			}
			if (pageCount < 0 || fromPageIndex + pageCount > doc.Pages.Count) {
				throw new PdfDocumentException(string.Format("The number of pages to insert is negative or goes past the last page of the document.", new object[0]));
			}

			if (!enableHeaderAndFooter || !doc.NativeDocument.ln()) {
				InsertDocument(insertIndex, doc, fromPageIndex, pageCount);
				return;
			}

			try {
				NativeDocument.lm(new talvira.ExternalPageAddedHandler(OnExternalPageAdded));
				NativeDocument.ln(insertIndex, doc.NativeDocument, fromPageIndex, fromPageIndex + pageCount - 1, drawHeaderOnFirstPage, drawFooterOnFirstPage);
			} catch {
				throw new PdfDocumentException(string.Format("Could not insert the document pages with the header and footer.", new object[0]));
			} finally {
				NativeDocument.ln(new talvira.ExternalPageAddedHandler(OnExternalPageAdded));
			}

			try {
				NativeDocument.ᝆ().Add(doc.NativeDocument);
			} catch {
			}
		}

		private void OnExternalPageAdded(Anchor anchor) {
			if (ExternalPdfPageAddedEvent == null) {
				return;
			}
			ExternalPdfPageAddedParams addedParams = new ExternalPdfPageAddedParams(Pages[anchor.Index], anchor.Index);
			ExternalPdfPageAddedEvent(addedParams);
		}

		/// <summary>
		/// Removes a page from the document
		/// </summary>
		/// <param name="pdfPage">The page to remove</param>
		public void RemovePage(PdfPage pdfPage) {
			pages.Remove(pdfPage);
		}

		/// <summary>
		/// Removes a page from the document at the specified index
		/// </summary>
		/// <param name="pageIndex">The page index of the page to remove</param>
		public void RemovePage(int pageIndex) {
			pages.Remove(pageIndex);
		}

		#region Font related methods

		/// <summary>
		/// Add a font from installed fonts on the machine. The font is embedded.
		/// </summary>
		/// <param name="font">A System.Drawing.Font instance</param>
		/// <returns>A new document font</returns>
		public PdfFont AddFont(Font font) {
			return fonts.Add(font, true);
		}

		/// <summary>
		/// Add a font from installed fonts on the machine choosing if it should be embedded or not.
		/// </summary>
		/// <param name="font">A System.Drawing.Font instance</param>
		/// <param name="embedFont">True to embed the font, false to not embed the font</param>
		/// <returns>A new document font</returns>
		public PdfFont AddFont(Font font, bool embedFont) {
			return fonts.Add(font, embedFont);
		}

		/// <summary>
		/// Add a font from a font file
		/// </summary>
		/// <param name="fontFilename">The full path of the font file</param>
		/// <returns>A new document font</returns>
		public PdfFont AddFont(string fontFilename) {
			return fonts.Add(fontFilename);
		}

		/// <summary>
		/// Add a font from a font file with specified size and style
		/// </summary>
		/// <param name="fontFilename">The full path of the font file</param>
		/// <param name="fontSizePoints">The font size in points</param>
		/// <param name="fontStyle">The font style</param>
		/// <returns>A new document font</returns>
		public PdfFont AddFont(string fontFilename, float fontSizePoints, FontStyle fontStyle) {
			return fonts.Add(fontFilename, fontSizePoints, fontStyle);
		}

		/// <summary>
		/// Add a font to the document by a standard font family.
		/// </summary>
		/// <param name="stdFont">The standard font to add</param>
		/// <returns>A new document font</returns>
		public PdfFont AddFont(StdFontBaseFamily stdFont) {
			return fonts.Add(stdFont);
		}

		/// <summary>
		/// Add a font by its binary memory image.
		/// </summary>
		/// <param name="fontData">The buffer containing font's bytes</param>
		/// <returns>A new document font</returns>
		public PdfFont AddFont(byte[] fontData) {
			return fonts.Add(fontData);
		}

		/// <summary>
		/// Add a font by its binary memory image and with specified size and style
		/// </summary>
		/// <param name="fontData">The buffer containing font's bytes</param>
		/// <param name="fontSizePoints">The font size in points</param>
		/// <param name="fontStyle">The font style</param>
		/// <returns>A new document font</returns>
		public PdfFont AddFont(byte[] fontData, float fontSizePoints, FontStyle fontStyle) {
			return fonts.Add(fontData, fontSizePoints, fontStyle);
		}

		/// <summary>
		/// Add a standard CJK font to the document.
		/// </summary>
		/// <param name="stdCJKFont">The standard CJK font to add</param>
		/// <returns>A new document font</returns>
		public PdfFont AddFont(StandardCJKFont stdCJKFont) {
			return fonts.Add(stdCJKFont);
		}

		#endregion Font related methods

		#region PDF Info methods
		/// <summary>
		/// Gets the page count of a PDF from physical file
		/// </summary>
		/// <param name="pdfFilePath">The physical PDF file path</param>
		/// <returns>The pdf page count</returns>
		public static int GetPageCount(string pdfFilePath) {
			int result;
			Stream pdfStream = new FileStream(pdfFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			try {
				result = GetPageCount(pdfStream);
			} finally {
				pdfStream.Close();
			}
			return result;
		}

		/// <summary>
		/// Gets the page count of a PDF from a stream.
		/// </summary>
		/// <param name="pdfStream">The stream where the PDF file is present</param>
		/// <returns>The pdf page count</returns>
		public static int GetPageCount(Stream pdfStream) {
			const int key = 11;
			try {
				if (pdfStream.CanSeek) {
					pdfStream.Position = 0L;
				}
				return Document2.lm(pdfStream);
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not get the page count of the PDF document. {0}", ex.Message));
			}
		}
		#endregion

		/// <summary>
		/// Get the document security settings
		/// </summary>
		public Security Security
		{
			get
			{
				return security;
			}
		}

		/// <summary>
		/// Get the document form
		/// </summary>
		public PdfForm Form
		{
			get
			{
				if (form == null)
				{
					form = new PdfForm(this, NativeDocument.ᝈ());
				}
				return form;
			}
		}

		/// <summary>
		/// Get the document table of contents settings
		/// </summary>
		public PdfDocumentTableOfContents TableOfContents
		{
			get
			{
				return tableOfContents;
			}
		}

		/// <summary>
		/// Get the document information
		/// </summary>
		public DocumentInformation DocumentInformation
		{
			get
			{
				return documentInformation;
			}
		}

		/// <summary>
		/// Get the document viewer preferences
		/// </summary>
		public DocumentViewerPreferences ViewerPreferences
		{
			get
			{
				return viewerPreferences;
			}
		}

		/// <summary>
		/// Get the document open action
		/// </summary>
		public DocumentOpenAction OpenAction
		{
			get
			{
				return openAction;
			}
		}

		/// <summary>
		/// Get or set whether the cross reference table is compressed
		/// </summary>
		public bool CompressCrossReference
		{
			get
			{
				return NativeDocument.ly() == Visibility.ᜁ;
			}
			set
			{
				if (!IsReadOnly)
				{
					NativeDocument.ln(value ? Visibility.ᜁ : default(Visibility));
				}
			}
		}

		/// <summary>
		/// Get or set whether transparency is enabled
		/// </summary>
		public bool TransparencyEnabled
		{
			get
			{
				return NativeDocument.ᜰ();
			}
			set
			{
				NativeDocument.lm(value);
			}
		}

		/// <summary>
		/// Add a top level bookmark to the document
		/// </summary>
		public Bookmark AddBookmark(string text, ExplicitDestination destination) {
			const int key = 9;
			try {
				IDocumentCollection outlines = NativeDocument.lr();
				IAnnotationInfo node = outlines.AddChild(text, destination != null ? destination.destinationHandle : null);
				return Bookmark.Wrap(this, node);
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not add the bookmark. {0}", ex.Message));
			}
		}

		/// <summary>
		/// Add a child bookmark under the specified parent bookmark
		/// </summary>
		public Bookmark AddBookmark(string text, ExplicitDestination destination, Bookmark parentBookmark) {
			const int key = 1;
			if (parentBookmark == null) {
				throw new PdfDocumentException("The parent bookmark cannot be null.");
			}
			try {
				IAnnotationInfo node = parentBookmark.Handle.Children.AddChild(text, destination != null ? destination.destinationHandle : null);
				return Bookmark.Wrap(this, node);
			} catch (Exception ex) {
				throw new PdfDocumentException(string.Format("Could not add the child bookmark. {0}", ex.Message));
			}
		}

		/// <summary>
		/// Get the document bookmarks
		/// </summary>
		public BookmarksCollection Bookmarks
		{
			get
			{
				const int key = 9;
				try
				{
					return new BookmarksCollection(this);
				}
				catch (Exception ex)
				{
					throw new PdfDocumentException(string.Format("Could not get the document bookmarks. {0}", ex.Message));
				}
			}
		}

		/// <summary>
		/// Get or set the document compression level
		/// </summary>
		public PdfCompressionLevel CompressionLevel
		{
			get
			{
				return EnumMapper.ToCompressionLevel(NativeDocument.ᝁ());
			}
			set
			{
				if (!IsReadOnly)
				{
					NativeDocument.ln(EnumMapper.ConvertCompressionLevel(value));
				}
			}
		}

		/// <summary>
		/// Get or set whether JPEG compression is enabled for images
		/// </summary>
		public bool JpegCompressionEnabled
		{
			get
			{
				return NativeDocument.ᝃ();
			}
			set
			{
				if (!IsReadOnly)
				{
					NativeDocument.lp(value);
				}
			}
		}

		/// <summary>
		/// Get or set the JPEG compression level, between 0 and 100
		/// </summary>
		public int JpegCompressionLevel
		{
			get
			{
				return NativeDocument.ᝂ();
			}
			set
			{
				if (IsReadOnly)
				{
					return;
				}
				if (value < 0)
				{
					value = 0;
				}
				if (value > 100)
				{
					value = 100;
				}
				NativeDocument.lm(value);
			}
		}
	}
}
