/*
 * Converts a URL or an HTML string into a PDF document. It configures a native document with the
 * page, compression, viewer and security settings, then copies the converter's settings onto an
 * image converter that renders the HTML into page images. Scaling is computed from the fit
 * options, and the images are placed onto PDF pages while the conversion semaphore is held. After
 * that the table of contents and appended documents are added, and a summary is stored. The
 * rendered page images are disposed and the semaphore released before the TOC step.
 * BackingDocument, htmlDocumentInfo and conversionSummary are set on the converter along the way.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using System.IO;

namespace EvoPdf
{
	/// <summary>
	/// Converts HTML to PDF
	/// </summary>
	public partial class HtmlToPdfConverter
	{
		#region Support methods

		/// <summary>
		/// convertUrl chooses between rendering url and rendering htmlString with the stored base
		/// URL and source. The method throws HtmlConvertException if rendering yields no page, if
		/// the page exceeds 14400 points, or if image placement fails.
		/// </summary>
		private Document ConvertHtmlToDocument(string url, string storeHtmlInDocBaseUrl, string storeHtmlInDocHtmlSource,
			string htmlString, bool convertUrl)
		{
			int messageKey = 4;

			// The third argument depends only on whether ColorProfile is DevicePDF.
			talvira.Document2 nativeDocument = new talvira.Document2(talvira.EnumMapper.ConvertStandardSubset(this.PdfDocumentOptions.PdfStandardSubset),
								talvira.EnumMapper.ConvertColorSpace(this.PdfDocumentOptions.ColorSpace),
								this.PdfDocumentOptions.ColorProfile == ColorProfile.DevicePDF ? talvira.LineJoinStyle2.Fill :
								talvira.LineJoinStyle2.Stroke);

			Document document = Document.CreateFromNative(nativeDocument);
			nativeDocument.SetLicense(talvira.RecordFactory.Create(licenseKey));
			document.AutoCloseAppendedDocs = this.PdfDocumentOptions.AutoCloseExternalDocs;

			// Counts the pages inserted at the front by pending start calls. It is later passed as
			// the TOC position, so the TOC follows those pages.
			int insertIndex = 0;
			nativeDocument.SetTransparencyEnabled(this.PdfDocumentOptions.TransparencyEnabled);
			nativeDocument.SetMargins(new talvira.Vector4(this.PdfDocumentOptions.LeftMargin, this.PdfDocumentOptions.TopMargin,
						this.PdfDocumentOptions.RightMargin, this.PdfDocumentOptions.BottomMargin));
			// The margins are read back from the native document after being set, and page
			// settings use those values.
			talvira.Vector4 margins = nativeDocument.GetMargins();

			SizeF pageSize = talvira.PageSizeConverter.ToSizeF(this.PdfDocumentOptions.PdfPageSize);
			// Portrait maps to Off, and any other orientation maps to On.
			talvira.ToggleState orientation = this.PdfDocumentOptions.PdfPageOrientation == PdfPageOrientation.Portrait ?
				talvira.ToggleState.Off : talvira.ToggleState.On;
			nativeDocument.SetPageSettings(pageSize, orientation, margins);
			nativeDocument.SetCompressionLevel(this.ToCompressionType(this.PdfDocumentOptions.PdfCompressionLevel));
			nativeDocument.SetCrossReferenceCompression(this.PdfDocumentOptions.CompressCrossReference ?
				talvira.Visibility.Hidden : talvira.Visibility.Visible);
			nativeDocument.SetJpegCompressionEnabled(this.PdfDocumentOptions.JpegCompressionEnabled);
			// The JPEG level is forced to 0 when JPEG compression is disabled.
			nativeDocument.SetJpegCompressionLevel(this.PdfDocumentOptions.JpegCompressionEnabled ? this.PdfDocumentOptions.JpegCompressionLevel : 0);
			nativeDocument.ViewerSettings().HideToolbar = PdfViewerPreferences.HideToolbar;
			nativeDocument.ViewerSettings().HideMenubar = PdfViewerPreferences.HideMenuBar;
			nativeDocument.ViewerSettings().HideWindowUi = PdfViewerPreferences.HideWindowUI;
			nativeDocument.ViewerSettings().FitWindow = PdfViewerPreferences.FitWindow;
			nativeDocument.ViewerSettings().CenterWindow = PdfViewerPreferences.CenterWindow;
			nativeDocument.ViewerSettings().DisplayDocTitle = PdfViewerPreferences.DisplayDocTitle;
			nativeDocument.ViewerSettings().PageMode = talvira.EnumMapper.ConvertFullScreenExitMode(PdfViewerPreferences.NonFullScreenPageMode);
			nativeDocument.ViewerSettings().Metadata = talvira.EnumMapper.ConvertPageLayout(PdfViewerPreferences.PageLayout);
			nativeDocument.ViewerSettings().Root = talvira.EnumMapper.ConvertPageMode(PdfViewerPreferences.PageMode);
			nativeDocument.ViewerSettings().PageLayout = talvira.EnumMapper.ConvertTextOrder(PdfViewerPreferences.Direction);

			// Permissions, encryption and passwords are applied only when a security option was
			// changed.
			if (this.PdfSecurityOptions.SecurityChanged)
			{
				nativeDocument.SecurityOptions().SetCanAssembleDocument(this.PdfSecurityOptions.CanAssembleDocument);
				nativeDocument.SecurityOptions().SetCanCopyContent(this.PdfSecurityOptions.CanCopyContent);
				nativeDocument.SecurityOptions().SetCanEditAnnotations(this.PdfSecurityOptions.CanEditAnnotations);
				nativeDocument.SecurityOptions().SetCanEditContent(this.PdfSecurityOptions.CanEditContent);
				nativeDocument.SecurityOptions().SetCanFillFormFields(this.PdfSecurityOptions.CanFillFormFields);
				nativeDocument.SecurityOptions().SetCanPrint(this.PdfSecurityOptions.CanPrint);

				nativeDocument.SecurityOptions().SetEncryptionAlgorithm(this.PdfSecurityOptions.EncryptionAlgorithm == EncryptionAlgorithm.RC4 ?
					talvira.RenderMode.RC4 : talvira.RenderMode.AES);
				// Key sizes not listed fall back to the same value as 128-bit.
				switch (this.PdfSecurityOptions.KeySize)
				{
					case EncryptionKeySize.EncryptKey40Bit:
						nativeDocument.SecurityOptions().SetKeySize(talvira.ScaleMode.Fit);
						break;
					case EncryptionKeySize.EncryptKey128Bit:
						nativeDocument.SecurityOptions().SetKeySize(talvira.ScaleMode.Stretch);
						break;
					case EncryptionKeySize.EncryptKey256Bit:
						nativeDocument.SecurityOptions().SetKeySize(talvira.ScaleMode.Center);
						break;
					default:
						nativeDocument.SecurityOptions().SetKeySize(talvira.ScaleMode.Stretch);
						break;
				}

				nativeDocument.SecurityOptions().SetCanPrintHighResolution(this.PdfSecurityOptions.CanPrintHighResolution);
				nativeDocument.SecurityOptions().SetCanCopyAccessibilityContent(this.PdfSecurityOptions.CanCopyAccessibilityContent);

				nativeDocument.SecurityOptions().SetOwnerPassword(this.PdfSecurityOptions.OwnerPassword);
				nativeDocument.SecurityOptions().SetUserPassword(this.PdfSecurityOptions.UserPassword);
			}

			// Writer options are copied from converter and document settings or fixed values. The
			// named destinations, metadata table, outline and page cursors are filled in after
			// rendering below.
			talvira.IPdfWriterOptions writerOptions = nativeDocument.WriterOptions();
			writerOptions.Secured(true);
			writerOptions.Visible(true);
			writerOptions.Theme(talvira.ColorMode.Rgb);
			writerOptions.ShowBorder(this.PdfDocumentOptions.AvoidTextBreak);
			writerOptions.ShowToolbar(this.PdfDocumentOptions.AvoidImageBreak);
			writerOptions.ShowStatusBar(this.PdfDocumentOptions.EmbedFonts);
			writerOptions.FitWindow(this.PdfDocumentOptions.LiveUrlsEnabled);
			writerOptions.CenterWindow(this.PdfDocumentOptions.InteractiveHiddenElements);
			writerOptions.DisplayTitle(this.HtmlElementsMappingOptions.MapHiddenElements);
			writerOptions.HideMenubar(this.PdfDocumentOptions.InternalLinksEnabled);
			writerOptions.Encrypted(true);
			writerOptions.Pages(new talvira.PageEvents());
			writerOptions.Actions(new talvira.PathData());
			writerOptions.Selectable(enableFrames);
			writerOptions.ShowScrollbar(logRequests);
			writerOptions.Scale(contentWidth);
			writerOptions.Width(contentHeight);
			writerOptions.Editable(enableForms);
			writerOptions.Margin(75);
			writerOptions.Padding(100);
			writerOptions.Animated(true);
			writerOptions.Highlighted(true);
			writerOptions.Signed(true);
			writerOptions.Opacity(this.PdfDocumentOptions.TopSpacing);
			writerOptions.Contrast(this.PdfDocumentOptions.BottomSpacing);
			writerOptions.Actions().IsVisible = true;
			writerOptions.Actions().IsFilled = true;
			writerOptions.Actions().IsStroked = true;
			writerOptions.Readable(this.PdfDocumentOptions.StackRepeatedTableHeaders);
			writerOptions.Writable(this.PdfDocumentOptions.StackRepeatedTableFooters);

			// The image converter receives copies of this converter's settings and performs the
			// actual HTML rendering. IgnoreSslErrors is always set to false here, whatever this
			// converter holds.
			HtmlToImageConverter imageConverter = new HtmlToImageConverter(defaultPageCount, htmlViewerHeight);

			imageConverter.LicenseKey = this.LicenseKey;
			imageConverter.HtmlViewerZoom = this.HtmlViewerZoom;
			imageConverter.NavigatorUserAgent = NavigatorUserAgent;
			imageConverter.ClipHtmlView = ClipHtmlView;
			imageConverter.JavaScriptEnabled = JavaScriptEnabled;
			imageConverter.Enable3DTransformations = Enable3DTransformations;
			imageConverter.EnableWebGL = EnableWebGL;
			imageConverter.EnableAccelerated2DCanvas = EnableAccelerated2DCanvas;
			imageConverter.EnablePersistentStorage = EnablePersistentStorage;
			imageConverter.LocalFilesAccessEnabled = LocalFilesAccessEnabled;
			imageConverter.AuthenticationOptions.Username = authenticationOptions.Username;
			imageConverter.AuthenticationOptions.Password = authenticationOptions.Password;
			imageConverter.AuthenticationOptions.UseDefaultCredentials = authenticationOptions.UseDefaultCredentials;
			imageConverter.ImpersonationOptions.CurrentUserImpersonation = impersonationOptions.CurrentUserImpersonation;
			imageConverter.ImpersonationOptions.Username = impersonationOptions.Username;
			imageConverter.ImpersonationOptions.Domain = impersonationOptions.Domain;
			imageConverter.ImpersonationOptions.Password = impersonationOptions.Password;
			imageConverter.ImpersonationOptions.LogonMode = impersonationOptions.LogonMode;
			imageConverter.ConversionDelay = ConversionDelay;
			imageConverter.ManualTriggeringConversionDelay = ManualTriggeringConversionDelay;
			imageConverter.NavigationTimeout = NavigationTimeout;
			imageConverter.SetHttpRequestHeaders(HttpRequestHeaders);
			imageConverter.PersistentHttpRequestHeaders = PersistentHttpRequestHeaders;
			imageConverter.SetHttpRequestCookies(HttpRequestCookies);
			imageConverter.XPSupplementalLanguages = XPSupplementalLanguages;
			imageConverter.TalviRaFileName = baseUrl;
			imageConverter.PdfBookmarkOptions = this.PdfBookmarkOptions;
			imageConverter.TableOfContentsOptions = this.TableOfContentsOptions;
			imageConverter.HtmlElementsMappingOptions = this.HtmlElementsMappingOptions;
			imageConverter.ProxyOptions.Type = this.ProxyOptions.Type;
			imageConverter.ProxyOptions.HostName = this.ProxyOptions.HostName;
			imageConverter.ProxyOptions.PortNumber = this.ProxyOptions.PortNumber;
			imageConverter.ProxyOptions.Username = this.ProxyOptions.Username;
			imageConverter.ProxyOptions.Password = this.ProxyOptions.Password;
			imageConverter.ProxyOptions.BypassedHosts = this.ProxyOptions.BypassedHosts;
			imageConverter.TriggeringMode = this.TriggeringMode;
			imageConverter.MaxHtmlViewerHeight = this.MaxHtmlViewerHeight;
			imageConverter.MinHtmlViewerHeight = this.MinHtmlViewerHeight;
			imageConverter.InitialHtmlViewerHeight = this.InitialHtmlViewerHeight;
			imageConverter.DefaultHtmlEncoding = this.DefaultHtmlEncoding;
			imageConverter.ImagePartSize = this.ImagePartSize;
			imageConverter.RenderedHtmlElementSelector = this.RenderedHtmlElementSelector;
			imageConverter.AvoidImageBreak = PdfDocumentOptions.AvoidImageBreak;
			imageConverter.HiddenHtmlElementsSelectors = this.HiddenHtmlElementsSelectors;
			imageConverter.AvoidHtmlElementsBreakSelectors = PdfDocumentOptions.AvoidHtmlElementsBreakSelectors;
			imageConverter.PageBreakBeforeHtmlElementsSelectors = PdfDocumentOptions.PageBreakBeforeHtmlElementsSelectors;
			imageConverter.PageBreakAfterHtmlElementsSelectors = PdfDocumentOptions.PageBreakAfterHtmlElementsSelectors;
			imageConverter.ExtensionsEnabled = ExtensionsEnabled;
			imageConverter.DownloadAllResources = DownloadAllResources;
			imageConverter.PrerenderEnabled = PrerenderEnabled;
			imageConverter.InterruptSlowJavaScript = InterruptSlowJavaScript;
			imageConverter.MediaType = MediaType;
			imageConverter.SvgFontsEnabled = SvgFontsEnabled;
			imageConverter.WebFontsEnabled = WebFontsEnabled;
			imageConverter.EnableHttp2 = EnableHttp2;
			imageConverter.PostScriptFontsEnabled = PostScriptFontsEnabled;
			imageConverter.EmbedFonts = PdfDocumentOptions.EmbedFonts;
			imageConverter.LivePdfForm = PdfFormOptions.AutoPdfFormEnabled;
			imageConverter.SetHttpPostFields(HttpPostFields);
			imageConverter.TiledRenderingEnabled = PdfDocumentOptions.TiledRenderingEnabled;
			imageConverter.EnhancedGraphicsQuality = PdfDocumentOptions.EnhancedGraphicsQuality;
			imageConverter.TransparentImagesEnabled = PdfDocumentOptions.TransparentImagesEnabled;
			imageConverter.ImagesScalingEnabled = PdfDocumentOptions.ImagesScalingEnabled;
			imageConverter.TableHeaderRepeatEnabled = PdfDocumentOptions.TableHeaderRepeatEnabled;
			imageConverter.TableFooterRepeatEnabled = PdfDocumentOptions.TableFooterRepeatEnabled;
			imageConverter.IgnoreSslErrors = false;

			// These are outputs of PlaceImages and feed the conversion summary. scaleFactor stays
			// 1 unless a positive HTML width is measured.
			int lastPageIndex = -1;
			RectangleF lastPageRectangle = RectangleF.Empty;
			RectangleF[] renderedRectangles = null;

			float htmlWidthPx = 0;
			float htmlHeightPx = 0;
			float htmlHeight = 0;
			float htmlWidth = 0;
			float scaleFactor = 1;
			float availableHeight = 0;
			float availableWidth = 0;

			Image[] pageImages = null;
			Size[] pageImageSizes = null;
			talvira.PageImage[] renderedPages = null;
			Hashtable namedDestinations = null;
			bool semaphoreFailed = false;

			// If waiting on the semaphore throws, conversion continues without a slot.
			// semaphoreFailed then stops the later Release, so a slot that was never taken is not
			// released.
			try
			{
				PdfConverterSemaphore.WaitOne();
			}
			catch
			{
				semaphoreFailed = true;
			}
			this.PdfDocumentOptions.BackingDocument = document;

			try
			{
				talvira.DocumentAssembler outline = null;
				if (convertUrl)
				{
					// Besides the page images, rendering returns the document outline (possibly
					// null) and the named destinations.
					renderedPages = imageConverter.RenderUrlPagesWithState(url, out outline, out namedDestinations);
				}
				else
				{
					renderedPages = imageConverter.RenderHtmlPagesWithState(storeHtmlInDocBaseUrl, storeHtmlInDocHtmlSource, htmlString,
						out outline, out namedDestinations);
				}

				writerOptions.NamedDestinations(namedDestinations);
				writerOptions.Metadata(new Hashtable());
				pageImages = new Image[renderedPages.Length];
				pageImageSizes = new Size[renderedPages.Length];
				talvira.ItemCursor[] pageCursors = new talvira.ItemCursor[renderedPages.Length];

				// Each rendered page provides an image, its pixel size and a cursor. The cursors
				// go to the writer options as a group.
				for (int i = 0; i < pageImages.Length; i++)
				{
					pageImages[i] = renderedPages[i].GetImage();
					pageImageSizes[i] = new Size(renderedPages[i].GetWidth(), renderedPages[i].GetHeight());
					pageCursors[i] = renderedPages[i].GetCursor();
				}

				writerOptions.Actions().Segments = pageCursors;
				writerOptions.Actions().EnhancedGraphicsQuality = this.PdfDocumentOptions.EnhancedGraphicsQuality;
				writerOptions.Actions().NoSizeElements = this.PdfDocumentOptions.NoSizeElementsEnabled;
				writerOptions.Actions().HierarchicalBookmarks = this.PdfBookmarkOptions.HierarchicalBookmarks;

				// A non-null outline replaces htmlDocumentInfo with the values read from the HTML.
				if (outline != null)
				{
					htmlDocumentInfo = new HtmlDocumentInfo();
					htmlDocumentInfo.HtmlDocTitle = outline.HeaderText;
					htmlDocumentInfo.HtmlDocKeywords = outline.FooterText;
					htmlDocumentInfo.HtmlDocDescription = outline.CaptionText;
					htmlDocumentInfo.HtmlDocSubject = outline.KeywordsText;
					htmlDocumentInfo.HtmlDocAuthor = outline.NoteText;
				}

				// HTML-derived metadata is set first, and explicit PdfDocumentInfo values are
				// assigned afterwards, so they override it. When the HTML has both a description
				// and a subject, the subject wins.
				if (!string.IsNullOrEmpty(htmlDocumentInfo.HtmlDocTitle))
				{
					nativeDocument.DocumentInfo().Title = htmlDocumentInfo.HtmlDocTitle;
				}
				if (!string.IsNullOrEmpty(htmlDocumentInfo.HtmlDocDescription))
				{
					nativeDocument.DocumentInfo().Subject = htmlDocumentInfo.HtmlDocDescription;
				}
				if (!string.IsNullOrEmpty(htmlDocumentInfo.HtmlDocKeywords))
				{
					nativeDocument.DocumentInfo().Keywords = htmlDocumentInfo.HtmlDocKeywords;
				}
				if (!string.IsNullOrEmpty(htmlDocumentInfo.HtmlDocSubject))
				{
					nativeDocument.DocumentInfo().Subject = htmlDocumentInfo.HtmlDocSubject;
				}
				if (!string.IsNullOrEmpty(htmlDocumentInfo.HtmlDocAuthor))
				{
					nativeDocument.DocumentInfo().Author = htmlDocumentInfo.HtmlDocAuthor;
				}
				nativeDocument.DocumentInfo().Creator = "EvoPdf HTML to PDF Converter";
				if (!string.IsNullOrEmpty(this.PdfDocumentInfo.AuthorName))
				{
					nativeDocument.DocumentInfo().Author = this.PdfDocumentInfo.AuthorName;
				}
				if (!string.IsNullOrEmpty(this.PdfDocumentInfo.Keywords))
				{
					nativeDocument.DocumentInfo().Keywords = this.PdfDocumentInfo.Keywords;
				}
				if (!string.IsNullOrEmpty(this.PdfDocumentInfo.Subject))
				{
					nativeDocument.DocumentInfo().Subject = this.PdfDocumentInfo.Subject;
				}
				if (!string.IsNullOrEmpty(this.PdfDocumentInfo.Title))
				{
					nativeDocument.DocumentInfo().Title = this.PdfDocumentInfo.Title;
				}
				// DateTime.MinValue marks an unset creation date, so the date is written only when
				// it differs from that value.
				if (this.PdfDocumentInfo.CreatedDate != DateTime.MinValue)
				{
					nativeDocument.DocumentInfo().CreationDate = this.PdfDocumentInfo.CreatedDate;
				}

				availableHeight = nativeDocument.RenderOptions().ContentHeight();
				availableWidth = nativeDocument.RenderOptions().ContentWidth();
				writerOptions.Outlines(outline);

				// A conversion with no rendered pages fails with a message naming the input kind.
				if (pageImages == null || pageImages.Length == 0)
				{
					if (convertUrl)
					{
						throw new HtmlConvertException("Could not convert the URL to PDF: the HTML rendering engine returned no page.");
					}
					else
					{
						throw new HtmlConvertException("Could not convert the HTML string to PDF: the HTML rendering engine returned no page.");
					}
				}

				// The HTML width comes from the first page and the height is the sum of all pages.
				// For example, pages of 1000x1400 and 1000x600 px give 1000x2000 px.
				Size firstPageSize = pageImageSizes[0];
				PointF location = PointF.Empty;
				SizeF destinationSize = default(SizeF);
				htmlWidthPx = firstPageSize.Width;
				htmlHeightPx = 0;
				for (int i = 0; i < pageImages.Length; i++)
				{
					htmlHeightPx += pageImageSizes[i].Height;
				}

				// The pixel totals are converted through the render metadata into the units used
				// by ContentWidth, so they can be compared with it below.
				htmlHeight = nativeDocument.RenderOptions().Metadata().ComputeSpacing(htmlHeightPx, talvira.BlendMode.Pixel,
					nativeDocument.RenderOptions().Metadata().GetRenderMode());
				htmlWidth = nativeDocument.RenderOptions().Metadata().ComputeSpacing(htmlWidthPx, talvira.BlendMode.Pixel,
					nativeDocument.RenderOptions().Metadata().GetRenderMode());

				if (navigationCompletedHandler != null)
				{
					// The handler receives pixel sizes rounded to the nearest integer; for
					// example, 999.6 becomes 1000.
					NavigationCompletedParams navigationParams = new NavigationCompletedParams((int)(htmlWidthPx + 0.5), (int)(htmlHeightPx + 0.5),
						htmlWidth, htmlHeight);
					navigationCompletedHandler(navigationParams);
				}

				bool pageWidthAutoSized = false;
				// In single-page mode the page is sized to hold all the HTML: its height plus 1,
				// then margins, bottom spacing and optional header and footer heights. With
				// FitWidth, wider HTML (or narrower HTML with StretchToFit) is scaled to the
				// content width. For example, HTML of 1200x3000 with a content width of 600 gives
				// a content height of 1501 and a width of 600 before the margins are added.
				if (this.PdfDocumentOptions.SinglePage)
				{
					float singlePageWidth = htmlWidth;
					float singlePageHeight = htmlHeight + 1f;
					if (this.PdfDocumentOptions.FitWidth &&
						(htmlWidth > nativeDocument.RenderOptions().ContentWidth() ||
						 (this.PdfDocumentOptions.StretchToFit && htmlWidth < nativeDocument.RenderOptions().ContentWidth())))
					{
						singlePageHeight = htmlHeight * (nativeDocument.RenderOptions().ContentWidth() / htmlWidth) + 1f;
						singlePageWidth = nativeDocument.RenderOptions().ContentWidth();
					}
					singlePageWidth += this.PdfDocumentOptions.LeftMargin + this.PdfDocumentOptions.RightMargin;
					singlePageHeight += this.PdfDocumentOptions.TopMargin + this.PdfDocumentOptions.BottomMargin + this.PdfDocumentOptions.BottomSpacing;
					if (this.PdfDocumentOptions.ShowHeader)
					{
						singlePageHeight += this.PdfHeaderOptions.HeaderHeight;
					}
					if (this.PdfDocumentOptions.ShowFooter)
					{
						singlePageHeight += this.PdfFooterOptions.FooterHeight;
					}
					writerOptions.Locked(false);
					nativeDocument.RenderOptions().BoundsSize = new SizeF(singlePageWidth, singlePageHeight);
				}
				else if (!this.PdfDocumentOptions.FitWidth && !this.PdfDocumentOptions.FitHeight && this.PdfDocumentOptions.AutoSizePdfPage)
				{
					float firstImageWidth = nativeDocument.RenderOptions().Metadata().ComputeSpacing(firstPageSize.Width, talvira.BlendMode.Pixel,
						nativeDocument.RenderOptions().Metadata().GetRenderMode());
					talvira.IRenderOptions renderOptions = nativeDocument.RenderOptions();
					float autoPageWidth = this.PdfDocumentOptions.X + firstImageWidth + this.PdfDocumentOptions.LeftMargin + this.PdfDocumentOptions.RightMargin;
					SizeF currentPageSize = nativeDocument.RenderOptions().Size();
					renderOptions.BoundsSize = new SizeF(autoPageWidth, currentPageSize.Height);
					pageWidthAutoSized = true;
				}

				try
				{
					// The depth is raised while the header and footer render and restored in
					// finally, even if either one throws.
					document.NativeDocument.RenderingDepth++;
					if (this.PdfDocumentOptions.ShowHeader)
					{
						RenderHeader(document);
					}
					if (this.PdfDocumentOptions.ShowFooter)
					{
						this.RenderFooter(document);
					}
				}
				finally
				{
					document.NativeDocument.RenderingDepth--;
				}

				// Start documents are inserted at the front in list order, each right after the
				// previous one. A 2-page document followed by a 3-page one lands at indexes 0 and
				// 2, leaving insertIndex at 5. Unsupported sources are ignored and seekable
				// streams are rewound.
				foreach (ArrayList insertedItem in this.PdfDocumentOptions.PendingStartCalls)
				{
					object insertedSource = insertedItem[0];
					bool insertOption1 = (bool)insertedItem[1];
					bool insertOption2 = (bool)insertedItem[2];
					bool insertOption3 = (bool)insertedItem[3];
					Document insertedDocument = null;

					if (insertedSource is Document)
					{
						insertedDocument = insertedSource as Document;
					}
					else if (insertedSource is string)
					{
						insertedDocument = new Document(insertedSource as string);
					}
					else if (insertedSource is Stream)
					{
						Stream insertedStream = insertedSource as Stream;
						if (insertedStream.CanSeek)
						{
							insertedStream.Position = 0L;
						}
						insertedDocument = new Document(insertedStream);
					}

					if (insertedDocument != null)
					{
						document.InsertDocument(insertIndex, insertedDocument, insertOption1, insertOption2, insertOption3);
						insertIndex += insertedDocument.Pages.Count;
					}
				}

				// The content size is read again here because the page sizing, header and footer
				// steps ran after the first read.
				availableHeight = nativeDocument.RenderOptions().ContentHeight();
				availableWidth = nativeDocument.RenderOptions().ContentWidth();
				float firstImageWidthPoints = nativeDocument.RenderOptions().Metadata().ComputeSpacing(firstPageSize.Width, talvira.BlendMode.Pixel,
					nativeDocument.RenderOptions().Metadata().GetRenderMode());
				float maxWidth = availableWidth;
				float maxHeight = 0f;
				bool heightFromPage = false;

				// Outside single-page mode the content starts at X,Y. An unset Width falls back to
				// the space to the right of X, and maxWidth is clamped to at least 1, which also
				// catches NaN. With FitHeight and no fixed Height, the height limit is the
				// remaining page height below Y minus bottom spacing, and heightFromPage records
				// that.
				if (!this.PdfDocumentOptions.SinglePage)
				{
					location = new PointF(this.PdfDocumentOptions.X, this.PdfDocumentOptions.Y);
					maxHeight = this.PdfDocumentOptions.Height;
					if (pageWidthAutoSized)
					{
						maxWidth = availableWidth - this.PdfDocumentOptions.X;
					}
					else
					{
						maxWidth = this.PdfDocumentOptions.Width;
						if (this.PdfDocumentOptions.Width <= 0f)
						{
							maxWidth = availableWidth - this.PdfDocumentOptions.X;
						}
					}
					if (!(maxWidth > 0f))
					{
						maxWidth = 1f;
					}
					if (this.PdfDocumentOptions.FitHeight && this.PdfDocumentOptions.Height <= 0f)
					{
						maxHeight = availableHeight - this.PdfDocumentOptions.Y - this.PdfDocumentOptions.BottomSpacing;
						heightFromPage = true;
						if (!(maxHeight > 0f))
						{
							maxHeight = 0f;
						}
					}
				}

				destinationSize = new SizeF(htmlWidth, htmlHeight);
				// When both dimensions are fitted, oversized HTML shrinks by the larger ratio so
				// both sides fit. For example, HTML of 1200x900 with limits of 600x800 gives
				// ratios 2 and 901/800, so it shrinks by 2 to 600x450.
				if (maxHeight > 0f && this.PdfDocumentOptions.FitWidth && this.PdfDocumentOptions.FitHeight)
				{
					writerOptions.Locked(!heightFromPage);
					if (htmlWidth > maxWidth || htmlHeight > maxHeight)
					{
						if (htmlWidth > maxWidth && htmlHeight > maxHeight)
						{
							float heightRatio = (htmlHeight + 1f) / maxHeight;
							float widthRatio = htmlWidth / maxWidth;
							float shrinkRatio = Math.Max(heightRatio, widthRatio);
							destinationSize = new SizeF(htmlWidth / shrinkRatio, htmlHeight / shrinkRatio);
						}
						else if (htmlWidth > maxWidth)
						{
							float widthRatio = htmlWidth / maxWidth;
							destinationSize = new SizeF(htmlWidth / widthRatio, htmlHeight / widthRatio);
						}
						else
						{
							float heightRatio = (htmlHeight + 1f) / maxHeight;
							destinationSize = new SizeF(htmlWidth / heightRatio, htmlHeight / heightRatio);
						}
					}
					else if (this.PdfDocumentOptions.StretchToFit)
					{
						float heightStretch = maxHeight / htmlHeight;
						float widthStretch = maxWidth / (htmlWidth + 1f);
						float stretchRatio = Math.Min(heightStretch, widthStretch);
						destinationSize = new SizeF(htmlWidth * stretchRatio, htmlHeight * stretchRatio);
					}
				}
				else if (maxHeight > 0f && this.PdfDocumentOptions.FitHeight)
				{
					writerOptions.Locked(!heightFromPage);
					if (htmlHeight > maxHeight)
					{
						float heightRatio = (htmlHeight + 1f) / maxHeight;
						destinationSize = new SizeF(htmlWidth / heightRatio, htmlHeight / heightRatio);
					}
				}
				else if (this.PdfDocumentOptions.FitWidth)
				{
					// Width fitting keeps the first page image's pixel aspect ratio. For example,
					// a 1000x1400 px page with maxWidth 500 gives 500x700.
					if (firstImageWidthPoints > maxWidth)
					{
						float fittedWidth = maxWidth;
						float fittedHeight = (float)firstPageSize.Height / (float)firstPageSize.Width * fittedWidth;
						destinationSize = new SizeF(fittedWidth, fittedHeight);
					}
					else if (this.PdfDocumentOptions.StretchToFit && firstImageWidthPoints < maxWidth)
					{
						float fittedWidth = maxWidth;
						float fittedHeight = (float)firstPageSize.Height / (float)firstPageSize.Width * fittedWidth;
						destinationSize = new SizeF(fittedWidth, fittedHeight);
					}
				}

				// -1 means no height limit. The render width never exceeds maxWidth.
				float renderHeight = maxHeight <= 0f ? -1f : maxHeight;
				float renderWidth = Math.Min(destinationSize.Width, maxWidth);
				if (htmlWidth > 0f)
				{
					// This ratio converts HTML units to PDF units and is passed to the TOC step;
					// for example, 600/1200 gives 0.5.
					scaleFactor = destinationSize.Width / htmlWidth;
				}

				SizeF pdfPageSize = nativeDocument.RenderOptions().Size();
				// Pages larger than 14400 in either dimension are rejected before any images are
				// placed.
				if (pdfPageSize.Width > 14400f || pdfPageSize.Height > 14400f)
				{
					throw new HtmlConvertException("The PDF page size cannot be larger than 14400 points.");
				}

				// The handler is registered for the four page events only while images are placed.
				// The finally block removes it even if placement fails.
				HtmlToPdfConverter.ConversionHandler handler = new HtmlToPdfConverter.ConversionHandler(this, document, renderedPages);
				writerOptions.Pages().AddOpening(new talvira.ConversionCallbackOne(handler.Handle));
				writerOptions.Pages().AddClicked(new talvira.ClickedHandler(handler.Handle));
				writerOptions.Pages().AddResized(new talvira.ConversionCallbackThree(handler.Handle));
				writerOptions.Pages().AddPageChanged(new talvira.ConversionCallbackFour(handler.Handle));
				try
				{
					nativeDocument.RenderOptions().Metadata().PlaceImages(location, pageImages, pageImageSizes, destinationSize.Width,
						renderHeight, renderWidth, writerOptions, RectangleF.Empty, out lastPageIndex, out lastPageRectangle, out renderedRectangles);
				}
				catch (Exception ex)
				{
					// Any placement error is rethrown as HtmlConvertException carrying only the
					// original message.
					throw new HtmlConvertException(string.Format("Could not place the rendered HTML in the PDF document. {0}", ex.Message));
				}
				finally
				{
					writerOptions.Pages().RemoveOpening(new talvira.ConversionCallbackOne(handler.Handle));
					writerOptions.Pages().RemoveClicked(new talvira.ClickedHandler(handler.Handle));
					writerOptions.Pages().RemoveResized(new talvira.ConversionCallbackThree(handler.Handle));
					writerOptions.Pages().RemovePageChanged(new talvira.ConversionCallbackFour(handler.Handle));
				}
			}
			finally
			{
				// The rendered page images are disposed and their slots cleared. The nested
				// finally releases the semaphore even if disposal throws, and errors from Release
				// are ignored.
				try
				{
					if (renderedPages != null)
					{
						for (int i = 0; i < renderedPages.Length; i++)
						{
							if (renderedPages[i] != null)
							{
								renderedPages[i].Dispose();
								renderedPages[i] = null;
							}
						}
					}
				}
				finally
				{
					if (!semaphoreFailed)
					{
						try
						{
							PdfConverterSemaphore.Release();
						}
						catch
						{
						}
					}
				}
			}

			// The TOC goes after the pages inserted by start calls, and lastPageIndex is shifted
			// by the TOC page count.
			this.BuildTableOfContents(writerOptions, document, scaleFactor, ref insertIndex, ref lastPageIndex);

			// The page count is taken after the TOC and appended documents are added. The last
			// page is looked up only when placement produced a non-negative index.
			conversionSummary = new ConversionSummary(nativeDocument.PageList().Count, new SizeF(htmlWidthPx, htmlHeightPx), new SizeF(htmlWidth, htmlHeight),
				nativeDocument.RenderOptions().Size(), scaleFactor, lastPageIndex, lastPageIndex >= 0 ? document.Pages[lastPageIndex] : null,
				lastPageRectangle, renderedRectangles);

			return document;
		}

		#endregion
    }
}
