/*
 * Adds a table of contents and any queued trailing documents to a PDF that has already been
 * rendered from HTML. The TOC HTML comes from the outline that rendering left in the writer
 * options. When page numbers must count the TOC itself, the TOC is first rendered into a throwaway
 * document to measure its length, and then rendered again with that length as an offset. Once TOC
 * pages are inserted, every later page index shifts by the TOC page count. That shift is applied
 * to links, mapped elements, template numbering and the caller's page offset. PrepareRenderPdfPage
 * is attached only while TOC pages render.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using talvira;

using EvoPdf;

namespace EvoPdf
{

	public partial class HtmlToPdfConverter
	{
		/// <summary>
		/// tocPageIndex is where the TOC pages are inserted and is not changed here. pageOffset is
		/// a caller-held page index that grows by the number of TOC pages, so it keeps pointing at
		/// the same page. If there is no outline, the count stays 0 and only the pending appends
		/// run.
		/// </summary>
		private void BuildTableOfContents(IPdfWriterOptions writerOptions, Document pdfDocument, float scaleFactor, ref int tocPageIndex, ref int pageOffset)
		{
			int tocPageCount = 0;
			if (writerOptions.Outlines() != null)
			{
				PdfFormBuilder.CreateFormFields(pdfDocument, writerOptions.Outlines(), PdfFormOptions, scaleFactor);
				ArrayList arrayList;
				// The out list holds the outline entry indices whose TOC elements carry mapping
				// ids of the form "evo_<index>". The loop further down uses these ids to attach
				// links.
				string text = BuildTocHtml(writerOptions.Outlines(), pdfDocument.Pages.Count, tocPageIndex, 0, true, out arrayList);
				if (text != null && text.Length > 0)
				{
					PdfPage pdfPage = pdfDocument.Pages[tocPageIndex];
					int num = 0;
					// In single-page mode the first page can have an auto-sized height, so the
					// configured page height is used instead. Orientation is then taken from the
					// resulting size: a width greater than the height gives Landscape, and an
					// equal or smaller width gives Portrait.
					PdfPageSize pageSize = new PdfPageSize(pdfPage.PageSize.Width, PdfDocumentOptions.SinglePage ? PdfDocumentOptions.PdfPageSize.Height : pdfPage.PageSize.Height);
					PdfPageOrientation orientation = (PdfDocumentOptions.SinglePage ? ((!(pageSize.Width > pageSize.Height)) ? PdfPageOrientation.Portrait : PdfPageOrientation.Landscape) : pdfPage.Orientation);
					Margins margins = pdfPage.Margins;
					// This is a trial render into a separate document, closed in finally, done
					// only to count how many pages the TOC will take. The count lets the real TOC
					// list page numbers that already include the TOC pages.
					if (TableOfContentsOptions.PageNumbersEnabled && !TableOfContentsOptions.StartPageNumbersAfterTOC)
					{
						Document document = new Document();
						try
						{
							PdfPage pdfPage2 = document.AddPage(pageSize, margins, orientation);
							if (TableOfContentsOptions.ShowHeader)
							{
								if (pdfDocument.Header != null)
								{
									document.AddHeaderTemplate(pdfDocument.Header.Height);
								}
							}
							if (TableOfContentsOptions.ShowFooter && pdfDocument.Footer != null)
							{
								document.AddFooterTemplate(pdfDocument.Footer.Height);
							}
							pdfPage2.AddElement(new HtmlToPdfElement(text, null)
							{
								HtmlViewerWidth = Math.Max((TableOfContentsOptions.Width <= 0) ? HtmlViewerWidth : TableOfContentsOptions.Width, 600),
								StretchToFit = true
							});
							num = document.Pages.Count;
						}
						finally
						{
							document.Close();
						}
					}
					string html = text;
					if (TableOfContentsOptions.PageNumbersEnabled && !TableOfContentsOptions.StartPageNumbersAfterTOC)
					{
						// This second build uses the measured count as the page-number offset;
						// otherwise the first HTML is reused.
						html = BuildTocHtml(writerOptions.Outlines(), pdfDocument.Pages.Count, tocPageIndex, num, false, out arrayList);
					}
					if (html != null && html.Length > 0)
					{
						PdfPage page = pdfDocument.InsertPage(tocPageIndex, pageSize, margins, orientation);
						HtmlToPdfElement htmlToPdfElement = new HtmlToPdfElement(html, null);
						htmlToPdfElement.HtmlViewerWidth = Math.Max((TableOfContentsOptions.Width <= 0) ? HtmlViewerWidth : TableOfContentsOptions.Width, 600);
						htmlToPdfElement.InsertNewPagesEnabled = true;
						htmlToPdfElement.StretchToFit = true;
						// The handler is attached only for this render, so the header, footer and
						// background settings apply to TOC pages alone. The finally block detaches
						// it even if rendering throws.
						htmlToPdfElement.PrepareRenderPdfPageEvent += PrepareRenderPdfPage;
						try
						{
							page.AddElement(htmlToPdfElement);
						}
						finally
						{
							htmlToPdfElement.PrepareRenderPdfPageEvent -= PrepareRenderPdfPage;
						}
						// Each rendered rectangle corresponds to one page the TOC occupies.
						tocPageCount = htmlToPdfElement.RenderedPagesRectangles.Length;
						if (TableOfContentsOptions.PageNumbersEnabled)
						{
							int num2 = tocPageCount;
							// The final TOC can come out shorter than the trial render. Blank
							// pages are then added until the count matches, so the printed numbers
							// stay correct. For example, a trial count of 3 and an actual count of
							// 2 inserts one blank page.
							while (num2 < num)
							{
								pdfDocument.InsertPage(tocPageIndex + tocPageCount, pageSize, margins, orientation);
								num2++;
								tocPageCount++;
							}
						}
						if (TableOfContentsOptions.StartPageNumbersAfterTOC)
						{
							int num3 = 0;
							while (num3 < pdfDocument.Templates.Count)
							{
								Template template = pdfDocument.Templates[num3];
								// Numbering restarts after the TOC, so each template's start and
								// page total move back by the pages before the content. With
								// tocPageIndex 1 and 2 TOC pages, both values drop by 3.
								template.PageNumberingStartIndex += -tocPageIndex - tocPageCount;
								Template template2 = pdfDocument.Templates[num3];
								template2.PageNumberingPageCountIncrement += -tocPageIndex - tocPageCount;
								num3++;
							}
						}
						// Entries whose mapping id was not rendered are skipped. Each rendered
						// part of an entry gets a link to its target page, shifted past the
						// inserted TOC pages.
						for (int i = 0; i < arrayList.Count; i++)
						{
							int num4 = (int)arrayList[i];
							HtmlElementMapping elementByMappingId = htmlToPdfElement.HtmlElementsMappingOptions.HtmlElementsMappingResult.GetElementByMappingId(
								"evo_" + num4);
							if (elementByMappingId == null)
							{
								continue;
							}
							LayoutBox layoutBox = (LayoutBox)writerOptions.Outlines().Entries().GetByIndex(num4);
							ExplicitDestination destinationAfterConvert = new ExplicitDestination(pdfDocument.Pages[layoutBox.Order() + tocPageCount],
								layoutBox.Anchor());
							int num5 = 0;
							while (num5 < elementByMappingId.PdfRectangles.Length)
							{
								HtmlElementPdfRectangle htmlElementPdfRectangle = elementByMappingId.PdfRectangles[num5];
								InternalLinkElement element = new InternalLinkElement(htmlElementPdfRectangle.Rectangle, destinationAfterConvert);
								pdfDocument.Pages[htmlElementPdfRectangle.PageIndex].AddElement(element);
								num5++;
							}
						}
						TableOfContentsOptions.StartPage = tocPageIndex;
						TableOfContentsOptions.PageTotal = tocPageCount;
					}
				}
				if (writerOptions.Outlines().MappedElements() != null)
				{
					// Mapped element page indices were recorded before the TOC existed, so they
					// are shifted by tocPageCount. A negative index yields a null page, and
					// elements with no blocks are skipped.
					for (int i = 0; i < writerOptions.Outlines().MappedElements().Count; i++)
					{
						PageRegion byIndex = (PageRegion)writerOptions.Outlines().MappedElements().GetByIndex(i);
						int num6 = byIndex.Blocks().Count;
						if (num6 == 0)
						{
							continue;
						}
						HtmlElementPdfRectangle[] array = new HtmlElementPdfRectangle[num6];
						for (int j = 0; j < byIndex.Blocks().Count; j++)
						{
							int pageIndex = (int)byIndex.Blocks()[j] + tocPageCount;
							array[j] = new HtmlElementPdfRectangle(pageIndex, (pageIndex >= 0) ? pdfDocument.Pages[pageIndex] : null,
								(RectangleF)byIndex.Annotations()[j]);
						}
						HtmlElementMapping htmlElementMapping = new HtmlElementMapping(
							byIndex.Title(),
							byIndex.Author(),
							array,
							byIndex.Url(),
							byIndex.Text(),
							byIndex.Font(),
							byIndex.Color(),
							byIndex.Style(),
							byIndex.Options());
						HtmlElementsMappingOptions.HtmlElementsMappingResult.Add(htmlElementMapping);
					}
				}
			}
			// Each pending item is a list of a source followed by three flags. Sources that are
			// not a Document, path string or Stream are ignored. A seekable stream is rewound so
			// it is read from its start.
			foreach (ArrayList endCall in PdfDocumentOptions.PendingEndCalls)
			{
				object source = endCall[0];
				bool firstFlag = (bool)endCall[1];
				bool secondFlag = (bool)endCall[2];
				bool thirdFlag = (bool)endCall[3];
				Document appendedDocument = null;
				if (source is Document)
				{
					appendedDocument = source as Document;
				}
				else if (source is string)
				{
					appendedDocument = new Document(source as string);
				}
				else if (source is Stream)
				{
					Stream stream = source as Stream;
					if (stream.CanSeek)
					{
						stream.Position = 0L;
					}
					appendedDocument = new Document(stream);
				}
				if (appendedDocument != null)
				{
					pdfDocument.AppendDocument(appendedDocument, firstFlag, secondFlag, thirdFlag);
				}
			}
			pageOffset += tocPageCount;
		}

		/// <summary>
		/// Runs for each TOC page before it renders. Header and footer show only when enabled and
		/// numbering does not restart after the TOC. A non-empty back color fills the page's client
		/// rectangle.
		/// </summary>
		private void PrepareRenderPdfPage(PrepareRenderPdfPageParams pageParams)
		{
			pageParams.Page.ShowHeader = (TableOfContentsOptions.ShowHeader && !TableOfContentsOptions.StartPageNumbersAfterTOC);
			pageParams.Page.ShowFooter = (TableOfContentsOptions.ShowFooter && !TableOfContentsOptions.StartPageNumbersAfterTOC);
			if (!TableOfContentsOptions.BackColor.IsEmpty)
			{
				RectangleElement rectangleElement = new RectangleElement(0f, 0f, pageParams.Page.ClientRectangle.Width, pageParams.Page.ClientRectangle.Height);
				rectangleElement.BackColor = (PdfColor)TableOfContentsOptions.BackColor;
				pageParams.Page.AddElement(rectangleElement);
			}
		}
	}
}
