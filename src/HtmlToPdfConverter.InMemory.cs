/*
 * Builds the HTML for a table of contents from an assembler's numbered entries, and holds the
 * public entry points that turn a URL, file, HTML string or HTML stream into a Document object or
 * PDF bytes. The string and stream overloads first produce an HTML string. Each entry point then
 * passes its input to ConvertHtmlToDocument or ConvertToBytes, together with a flag that tells a
 * location apart from markup. RenderToStream converts the input, writes the result to a stream and
 * then calls ᜥ on the native document in a finally block.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using talvira;

namespace EvoPdf
{
    /// <summary> 
    /// Html To Pdf Converter component
    /// </summary>
    public partial class HtmlToPdfConverter
    {
        private string BuildTocHtml(DocumentAssembler assembler, int lastPageNumber, int startPageIndex, int tocPageCount, bool usePlaceholders, out ArrayList bookmarks)
        {
            const int stringKey = 12;

            // The out list is created before the early return, so a caller with no numbered
            // entries still gets an empty list along with the empty string.
            bookmarks = new ArrayList();
            SortedList entries = assembler.NumberedEntries;
            if (entries.Count == 0)
                return string.Empty;

            // Holds the depths of the current entry's ancestors; its count after the push is the
            // nesting level, which starts at 1.
            Stack depthStack = new Stack();
            string globalStyle = "body { font-family: Arial, Helvetica, sans-serif; } td { padding: 3px 2px; vertical-align: bottom; }";
            if (TableOfContentsOptions.GlobalStyle != null && TableOfContentsOptions.GlobalStyle.Length > 0)
            {
                globalStyle = TableOfContentsOptions.GlobalStyle;
            }

            string headerFormat = "<html><head><style>{0}</style></head><body style=\"width: {1}px\">";
            int tocWidth = TableOfContentsOptions.Width > 0 ? TableOfContentsOptions.Width : HtmlViewerWidth;
            // The body is never narrower than 600 pixels: a Width of 0 with HtmlViewerWidth 1024
            // gives 1024, while a Width of 400 gives 600.
            string header = string.Format(headerFormat, globalStyle, Math.Max(tocWidth, 600));
            string footer = "</table></body></html>";

            StringBuilder html = new StringBuilder(header);
            html.AppendFormat("<table style=\"width: 100%; border-collapse: collapse\">");

            if (TableOfContentsOptions.Title != null && TableOfContentsOptions.Title.Length > 0)
            {
                string titleStyle = "font-size: 24px; font-weight: bold; text-align: center; padding-bottom: 12px";
                if (TableOfContentsOptions.TitleStyle != null && TableOfContentsOptions.TitleStyle.Length > 0)
                {
                    titleStyle = TableOfContentsOptions.TitleStyle;
                }

                html.AppendFormat("<tr><td colspan=\"9\" style=\"{0}\">{1}</td></tr>", titleStyle, TableOfContentsOptions.Title);
            }

            // One digit wider than the last page number: a lastPageNumber of 87 has 2 digits, so
            // the placeholder is "999".
            int placeholderDigits = lastPageNumber.ToString().Length + 1;
            for (int index = 0; index < entries.Count; index++)
            {
                LayoutBox entry = (LayoutBox)entries.GetByIndex(index);
                // Entries with a negative order get no row and no bookmark, but index still
                // advances, so the mapping ids and bookmarks keep each entry's position in the
                // sorted list.
                if (entry.Order() < 0)
                    continue;

                // close the levels that are not parents of the current entry
                while (depthStack.Count > 0 && entry.Depth() <= (uint)depthStack.Peek())
                {
                    // For example, with depths [1, 3] on the stack, an entry of depth 2 pops 3 and
                    // stops at 1, so it is pushed as [1, 2] and sits at level 2.
                    depthStack.Pop();
                }

                depthStack.Push(entry.Depth());
                int level = depthStack.Count;
                // Styles are looked up by the 1-based level, so entries at the same nesting share
                // a style whatever their raw depth.
                string itemStyle = (string)TableOfContentsOptions.ItemStyles[level];
                string pageNumberStyle = (string)TableOfContentsOptions.PageNumberStyles[level];

                html.AppendFormat("<tr>");
                // Each row starts with an 8px spacer, then one 24px cell per level below the
                // first. A level-3 row with page numbers therefore has the spacer, two indents, a
                // label spanning 4 columns and the number cell.
                html.AppendFormat("<td style=\"width: 8px\"></td>");
                for (int indent = 0; indent < level - 1; indent++)
                {
                    html.AppendFormat("<td style=\"width: 24px\"></td>");
                }

                if (TableOfContentsOptions.PageNumbersEnabled)
                {
                    string pageNumberText;
                    // Placeholders are used only when numbering does not restart after the TOC; a
                    // restart numbering does not depend on how many pages the TOC takes.
                    if (usePlaceholders && !TableOfContentsOptions.StartPageNumbersAfterTOC)
                    {
                        pageNumberText = new string('9', placeholderDigits);
                    }
                    else
                    {
                        int pageNumber;
                        // With a start index of 1, an order of 4 and a startPageIndex of 2, a
                        // restart numbering gives 1 + 4 - 2 + 1 = 4. Otherwise, with a
                        // tocPageCount of 2, the page is 1 + 4 + 1 + 2 = 8.
                        if (TableOfContentsOptions.StartPageNumbersAfterTOC)
                            pageNumber = TableOfContentsOptions.PageNumberingStartIndex + entry.Order() - startPageIndex + 1;
                        else
                            pageNumber = TableOfContentsOptions.PageNumberingStartIndex + entry.Order() + 1 + tocPageCount;
                        pageNumberText = pageNumber.ToString();
                    }

                    // The evo_ mapping id carries the same index that is added to bookmarks below,
                    // which ties this label cell to its entry.
                    html.AppendFormat("<td colspan=\"{0}\" style=\"{1}\" data-mapping-enabled=\"true\" data-mapping-id=\"evo_{2}\">{3}</td><td style=\"text-align: right; white-space: nowrap; {4}\">{5}</td>", 7 - level, itemStyle, index, entry.Label(), pageNumberStyle, pageNumberText);
                }
                else
                {
                    html.AppendFormat("<td colspan=\"{0}\" style=\"{1}\" data-mapping-enabled=\"true\" data-mapping-id=\"evo_{2}\">{3}</td>", 9 - level, itemStyle, index, entry.Label());
                }

                html.AppendFormat("</tr>");
                html.AppendFormat("");
                html.AppendFormat("");
                bookmarks.Add(index);
            }

            // The footer also closes the table opened above.
            html.AppendLine(footer);
            return html.ToString();
        }

        private void RenderToStream(Stream outStream, string url, string htmlString, string baseUrl, string internalLinksBaseUrl, bool isFilePath)
        {
            // Conversion runs outside the try, so its errors reach the caller as they are; only
            // the write is wrapped.
            Document2 nativeDocument = ConvertHtmlToDocument(url, htmlString, baseUrl, internalLinksBaseUrl, isFilePath).NativeDocument;
            try
            {
                nativeDocument.lp(outStream);
            }
            catch (Exception ex)
            {
                // Only the inner message is kept in the new exception; the original exception is
                // not attached.
                throw new HtmlConvertException(string.Format("Could not write the PDF document to the stream. {0}", ex.Message));
            }
            finally
            {
                // Runs whether or not the write succeeded.
                nativeDocument.ᜥ();
            }
        }

        public Document ConvertUrlToPdfDocumentObject(string url)
        {
            // URLs and file paths follow the same path, with isFilePath set to true and the
            // location passed as the first argument.
            return ConvertHtmlToDocument(url, null, null, null, true);
        }

        public Document ConvertHtmlFileToPdfDocumentObject(string htmlFilePath)
        {
            return ConvertHtmlToDocument(htmlFilePath, null, null, null, true);
        }

        public Document ConvertHtmlToPdfDocumentObject(string htmlString, string baseUrl)
        {
            // The base URL also serves as the base for internal links.
            return ConvertHtmlToPdfDocumentObject(htmlString, baseUrl, baseUrl);
        }

        public Document ConvertHtmlToPdfDocumentObject(string htmlString, string baseUrl, string internalLinksBaseUrl)
        {
            return ConvertHtmlToDocument(null, htmlString, baseUrl, internalLinksBaseUrl, false);
        }

        public Document ConvertHtmlStreamToPdfDocumentObject(Stream htmlStream, Encoding textEncoding, string baseUrl)
        {
            string htmlString = string.Empty;
            try
            {
                // Disposing the StreamReader also closes the caller's stream, and the whole stream
                // is read before conversion starts.
                using (StreamReader reader = new StreamReader(htmlStream, textEncoding))
                {
                    htmlString = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                throw new HtmlConvertException(string.Format("Could not read the HTML stream. {0}", ex.Message));
            }

            // Conversion errors raised here are outside the try, so they are not rewrapped as read
            // errors.
            return ConvertHtmlToPdfDocumentObject(htmlString, baseUrl);
        }

        public Document ConvertHtmlStreamToPdfDocumentObject(Stream htmlStream, Encoding textEncoding, string baseUrl, string internalLinksBaseUrl)
        {
            string htmlString = string.Empty;
            try
            {
                using (StreamReader reader = new StreamReader(htmlStream, textEncoding))
                {
                    htmlString = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                throw new HtmlConvertException(string.Format("Could not read the HTML stream. {0}", ex.Message));
            }

            return ConvertHtmlToPdfDocumentObject(htmlString, baseUrl, internalLinksBaseUrl);
        }

        public byte[] ConvertUrl(string url)
        {
            return ConvertToBytes(url, null, null, null, true);
        }

        public byte[] ConvertHtmlFile(string htmlFilePath)
        {
            return ConvertToBytes(htmlFilePath, null, null, null, true);
        }

        public byte[] ConvertHtml(string htmlString, string baseUrl)
        {
            return ConvertHtml(htmlString, baseUrl, baseUrl);
        }

        public byte[] ConvertHtml(string htmlString, string baseUrl, string internalLinksBaseUrl)
        {
            // HTML markup goes in the second argument with a null location and isFilePath set to
            // false.
            return ConvertToBytes(null, htmlString, baseUrl, internalLinksBaseUrl, false);
        }

        public byte[] ConvertHtmlStream(Stream htmlStream, Encoding textEncoding, string baseUrl)
        {
            string htmlString = string.Empty;
            try
            {
                using (StreamReader reader = new StreamReader(htmlStream, textEncoding))
                {
                    htmlString = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                throw new HtmlConvertException(string.Format("Could not read the HTML stream. {0}", ex.Message));
            }

            // The stream's text goes through the two-argument overload, so baseUrl is also used
            // for internal links.
            return ConvertHtml(htmlString, baseUrl);
        }
    }
}
