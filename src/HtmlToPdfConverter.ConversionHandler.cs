/*
 * Bridges the converter's settings and user event handlers to the native PDF layer. RenderFooter
 * builds the footer area on the native document from PdfFooterOptions, optionally paints its
 * background, then renders each configured footer element into the document's footer.
 * ToCompressionType translates the public compression level into the native compression enum. The
 * nested ConversionHandler binds one converter, one output document and an array of page images.
 * Its Handle overloads each take one event argument type: the opening event can add a page
 * background and lets the prepare handler cancel, the click and resize events relay before and
 * after render notifications, and the page-changed event releases that page's image.
 */
using System;
using System.Drawing;

using talvira;

namespace EvoPdf
{
    public partial class HtmlToPdfConverter
    {
        /// <summary>
        /// Runs once, before the type is first used, so every converter instance shares the same
        /// lock object and a concurrency level of 4, while the semaphore starts out null.
        /// </summary>
        static HtmlToPdfConverter()
        {
            syncRoot = new object();
            conversionSemaphore = null;
            concurrencyLevel = 4;
        }

        #region HtmlToPdfConverter Private Methods
        /// <summary>
        /// Renders the footer
        /// </summary>
        /// <param name="pdfDocument">The PDF document</param>
        private void RenderFooter(Document pdfDocument)
        {
            // The null check comes first because the next line dereferences NativeDocument.
            if (pdfDocument == null)
            {
                throw new ArgumentNullException("pdfDocument");
            }

            Document2 nativeDocument = pdfDocument.NativeDocument;
            // The footer element spans the page setup's client width and is
            // PdfFooterOptions.FooterHeight tall; it is added to the native footer before its side
            // and visibility are set.
            ElementLayout footerLayout = nativeDocument.GetFooter().CreateElement(new SizeF(nativeDocument.GetPageSetup().GetClientWidth(), PdfFooterOptions.FooterHeight));
            nativeDocument.GetFooter().Add(footerLayout);
            footerLayout.SetSide(ViewMode2.Mode1);
            footerLayout.SetVisible(true);
            footerLayout.SetOffsetX(PdfFooterOptions.PageNumberingStartIndex);
            footerLayout.SetOffsetY(PdfFooterOptions.PageNumberingPageCountIncrement);
            nativeDocument.GetPageSetup().GetGraphics().ComputeSpacing(footerLayout.GetSize().Width, nativeDocument.GetPageSetup().GetGraphics().GetRenderMode(), BlendMode.Point);
            nativeDocument.GetPageSetup().GetGraphics().ComputeSpacing(footerLayout.GetSize().Height, nativeDocument.GetPageSetup().GetGraphics().GetRenderMode(), BlendMode.Point);
            nativeDocument.GetPageSetup().GetClientWidth();
            Color footerBgColor = PdfFooterOptions.FooterBackColor;

            // An empty Color means no background, so no fill is drawn; otherwise a rectangle from
            // (0,0) covering the footer element's full width and height is filled with the back
            // color.
            if (!footerBgColor.IsEmpty)
            {
                IPdfWriterOptions fillStyle = footerLayout.GetSurface().CreateLayoutContext();
                fillStyle.Background(ColorValue.FromColor(PdfFooterOptions.FooterBackColor));
                IPdfGraphics surface = footerLayout.GetSurface();
                surface.DrawSizedRectStyled(new PointF(0, 0), new SizeF(footerLayout.GetSize().Width, footerLayout.GetSize().Height), fillStyle);
            }

            // Null entries in the element list are skipped, and the remaining elements render into
            // the public Footer wrapper after the background fill.
            foreach (PageElement element in PdfFooterOptions.elements)
            {
                if (element != null)
                {
                    element.Render(pdfDocument.Footer);
                }
            }
        }

        /// <summary>
        /// Any value not listed, including an integer cast to the enum outside its defined members,
        /// falls back to Normal rather than throwing.
        /// </summary>
        private CompressionType ToCompressionType(PdfCompressionLevel compressionLevel)
        {
            switch (compressionLevel)
            {
                case PdfCompressionLevel.Normal:
                    return CompressionType.Normal;
                case PdfCompressionLevel.NoCompression:
                    return CompressionType.NoCompression;
                case PdfCompressionLevel.Best:
                    return CompressionType.Best;
                default:
                    return CompressionType.Normal;
            }
        }

        //------------------------------------------------------------------------------

        private class ConversionHandler
        {
            /// <summary>
            /// The handler keeps no state beyond these three references; m_pdfPages refers to the
            /// caller's array, so disposing and nulling an entry here changes the caller's array
            /// too.
            /// </summary>
            private Document m_pdfDocument;
            private HtmlToPdfConverter m_converter;
            private PageImage[] m_pdfPages;

            public ConversionHandler(HtmlToPdfConverter converter, Document pdfDocument, PageImage[] pdfPages)
            {
                m_converter = converter;
                m_pdfDocument = pdfDocument;
                m_pdfPages = pdfPages;
            }

            //----------------------------------------------------------------------------

            public void Handle(OpeningArgs getPdfInfoExecutionContext)
            {
                // The background rectangle is added only for a real page index, since a negative
                // index has no page in Pages. For a page whose client area is 500 by 700, the
                // rectangle is 0,0,500,700.
                if (m_converter.PdfDocumentOptions.BackColor.IsEmpty == false && getPdfInfoExecutionContext.PageIndex >= 0)
                {
                    PdfPage page = m_pdfDocument.Pages[getPdfInfoExecutionContext.PageIndex];

                    // add background color
                    RectangleElement rect = new RectangleElement(0, 0, page.ClientRectangle.Width, page.ClientRectangle.Height);
                    rect.BackColor = (PdfColor)m_converter.PdfDocumentOptions.BackColor;
                    page.AddElement(rect);
                }

                if (m_converter.prepareRenderPdfPageHandler != null)
                {
                    PdfPage pdfPage;

                    // A negative page index hands null to the handler instead of indexing Pages.
                    if (getPdfInfoExecutionContext.PageIndex >= 0)
                        pdfPage = m_pdfDocument.Pages[getPdfInfoExecutionContext.PageIndex];
                    else
                        pdfPage = null;

                    // create the PrepareRenderPdfPageParams, fire the event and test if the user wants to cancel the conversion
                    PrepareRenderPdfPageParams prepareRenderPdfPageParams = new PrepareRenderPdfPageParams(pdfPage, getPdfInfoExecutionContext.PageIndex, getPdfInfoExecutionContext.IsLocked);

                    m_converter.prepareRenderPdfPageHandler(prepareRenderPdfPageParams);
                    // The handler's CancelConversion choice is copied back into the event
                    // arguments, which is how a prepare handler stops the conversion; with no
                    // handler attached, Cancel is left as it was.
                    getPdfInfoExecutionContext.Cancel = prepareRenderPdfPageParams.CancelConversion;
                }
            }

            //----------------------------------------------------------------------------

            public void Handle(ClickArgs renderingEventsExecutionContext)
            {
                if (m_converter.beforeRenderPdfPageHandler != null)
                {
                    PdfPage pdfPage;

                    // Column serves as the page index here, and Area and Row are passed on as the
                    // params' remaining values.
                    if (renderingEventsExecutionContext.Column >= 0)
                        pdfPage = m_pdfDocument.Pages[renderingEventsExecutionContext.Column];
                    else
                        pdfPage = null;

                    BeforeRenderPdfPageParams beforeRenderPdfPageParams = new BeforeRenderPdfPageParams(pdfPage, 
                                renderingEventsExecutionContext.Column, renderingEventsExecutionContext.Area, 
                                renderingEventsExecutionContext.Row);

                    m_converter.beforeRenderPdfPageHandler(beforeRenderPdfPageParams);
                }
            }

            //----------------------------------------------------------------------------

            public void Handle(ResizeArgs renderingEventsExecutionContext)
            {
                if (m_converter.afterRenderPdfPageHandler != null)
                {
                    PdfPage pdfPage;

                    // Width serves as the page index here, with Bounds and Height passed through
                    // unchanged.
                    if (renderingEventsExecutionContext.Width >= 0)
                        pdfPage = m_pdfDocument.Pages[renderingEventsExecutionContext.Width];
                    else
                        pdfPage = null;

                    AfterRenderPdfPageParams afterRenderPdfPageParams = new AfterRenderPdfPageParams(pdfPage,
                                renderingEventsExecutionContext.Width, renderingEventsExecutionContext.Bounds,
                                renderingEventsExecutionContext.Height);

                    m_converter.afterRenderPdfPageHandler(afterRenderPdfPageParams);
                }
            }

            //----------------------------------------------------------------------------

            public void Handle(PageChangedArgs releaseExecutionContext)
            {
                int i = releaseExecutionContext.Page;

                // Setting the slot to null after Dispose makes a second event for the same page do
                // nothing, and a null array or an index past its end is ignored.
                if (m_pdfPages != null && i < m_pdfPages.Length && m_pdfPages[i] != null)
                {
                    m_pdfPages[i].Dispose();
                    m_pdfPages[i] = null;
                }
            }
        }
        #endregion

    }
}
