using System;
using System.IO;
using System.Drawing;
using EvoPdf;
using talvira;

namespace EvoPdf
{
    /// <summary>
    /// Converts HTML content to PDF.
    /// </summary>
    public partial class HtmlToPdfConverter
    {
        /// <summary>
        /// Converts the html contained in an input html stream and returns the obtained pdf
        /// </summary>
        /// <param name="htmlStream">The input html stream</param>
        /// <param name="textEncoding">Text encoding for html stream</param>
        /// <param name="baseUrl">The base web URL for the HTML code</param>
        /// <param name="internalLinksBaseUrl">The base URL for the internal HTML links</param>
        public byte[] ConvertHtmlStream(Stream htmlStream, System.Text.Encoding textEncoding, string baseUrl, string internalLinksBaseUrl)
        {
            string htmlString = String.Empty;
            try {
                using (StreamReader sr = new StreamReader(htmlStream, textEncoding))
                {
                    htmlString = sr.ReadToEnd();
                }
            } catch(Exception ex)
            {
                throw new HtmlConvertException(String.Format(Strings.HtmlConvertion_0_ErrorOccurred, ex.Message));
            }

            return ConvertHtml(htmlString, baseUrl, internalLinksBaseUrl);
        }
        /// <summary>
        /// Converts the url contained to the output PDF stream
        /// </summary>
        /// <param name="url">The Url to convert</param>
        /// <param name="outPdfStream">The output PDF stream</param>
        public void ConvertUrlToStream(String url, Stream outPdfStream)
        {
            RenderToStream(outPdfStream, url, null, null, null, true);
        }

        /// <summary>
        /// Converts the html file contained to the output PDF stream
        /// </summary>
        /// <param name="htmlFilePath">The html file path</param>
        /// <param name="outPdfStream">The output PDF stream</param>
        public void ConvertHtmlFileToStream(String htmlFilePath, Stream outPdfStream)
        {
            String htmlUrl = htmlFilePath;
            RenderToStream(outPdfStream, htmlUrl, null, null, null, true);
        }

        /// <summary>
        /// Converts the html contained in a string to the output PDF stream
        /// </summary>
        /// <param name="htmlString">The html string</param>
        /// <param name="baseUrl">The base url</param>
        /// <param name="outPdfStream">The output PDF stream</param>
        public void ConvertHtmlToStream(String htmlString, String baseUrl, Stream outPdfStream)
        {
           ConvertHtmlToStream(htmlString, baseUrl, baseUrl, outPdfStream);
        }

        /// <summary>
        /// Converts the html contained in a string to the output PDF stream
        /// </summary>
        /// <param name="htmlString">The html string</param>
        /// <param name="baseUrl">The base url</param>
        /// <param name="internalLinksBaseUrl">The base URL for the internal HTML links</param>
        /// <param name="outPdfStream">The output PDF stream</param>
        public void ConvertHtmlToStream(String htmlString, String baseUrl, String internalLinksBaseUrl, Stream outPdfStream)
        {
            RenderToStream(outPdfStream, null, htmlString, baseUrl, internalLinksBaseUrl, false);
        }

        /// <summary>
        /// Converts the html contained in an input html stream and writes the obtained pdf to the output PDF stream
        /// </summary>
        /// <param name="htmlStream">The input html stream</param>
        /// <param name="textEncoding">Text encoding for html stream</param>
        /// <param name="baseUrl">The base web URL for the HTML code</param>
        /// <param name="outPdfStream">The output PDF stream</param>
        public void ConvertHtmlStreamToStream(Stream htmlStream, System.Text.Encoding textEncoding, String baseUrl, Stream outPdfStream)
        {
            string htmlString = String.Empty;
            try
            {
                using (StreamReader sr = new StreamReader(htmlStream, textEncoding))
                {
                    htmlString = sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                throw new HtmlConvertException(String.Format(Strings.HtmlConvertion_0_ErrorOccurred, ex.Message));
            }

            ConvertHtmlToStream(htmlString, baseUrl, outPdfStream);
        }
        /// <summary>
        /// Converts the html contained in an input html stream and writes the obtained pdf to the output PDF stream
        /// </summary>
        /// <param name="htmlStream">The input html stream</param>
        /// <param name="textEncoding">Text encoding for html stream</param>
        /// <param name="baseUrl">The base web URL for the HTML code</param>
        /// <param name="internalLinksBaseUrl">The base URL for the internal HTML links</param>
        /// <param name="outPdfStream">The output PDF stream</param>
        public void ConvertHtmlStreamToStream(Stream htmlStream, System.Text.Encoding textEncoding, String baseUrl, String internalLinksBaseUrl, Stream outPdfStream)
        {
            string htmlString = String.Empty;
            
             try
             {
                 using (StreamReader sr = new StreamReader(htmlStream, textEncoding))
                 {
                     htmlString = sr.ReadToEnd();
                 }
             }
             catch (Exception ex)
             {
                 throw new HtmlConvertException(String.Format(Strings.HtmlConvertion_0_ErrorOccurred, ex.Message));
             }
   
            ConvertHtmlToStream(htmlString, baseUrl, internalLinksBaseUrl, outPdfStream);    
        }
        /// <summary>
        /// Converts the url contained to the output PDF file
        /// </summary>
        /// <param name="url">The url to convert</param>
        /// <param name="outFile">The output PDF file</param>
        public void ConvertUrlToFile(String url, string outFile)
        {
            byte[] outPdfBuffer = null;
            // convert Url to byte[]
            try
            {
                outPdfBuffer = ConvertUrl(url);
            }
            catch (Exception ex)
            {
                throw new HtmlConvertException(String.Format(Strings.HtmlConvertion_0_ErrorOccurred, ex.Message));
            }

            FileStream outPdfFile = null;
            // write pdf buffer to file
            try
            {
                outPdfFile = new FileStream(outFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);            
                outPdfFile.Write(outPdfBuffer, 0, outPdfBuffer.Length);
            }
            catch (Exception ex)
            {
                throw new HtmlConvertException(String.Format(Strings.HtmlConvertion_0_ErrorOccurred, ex.Message));
            }
            finally
            {
                if (outPdfFile != null)
                    outPdfFile.Close();
            }
        }

        /// <summary>
        /// Converts the html file contained to the output PDF file
        /// </summary>
        /// <param name="htmlFilePath"> The path of the html file</param>
        /// <param name="outFile">The output PDF file</param>
        public void ConvertHtmlFileToFile(String htmlFilePath, string outFile)
        {
            String htmlUrl = htmlFilePath;
            ConvertUrlToFile(htmlUrl, outFile);
        }

        /// <summary>
        /// Converts the html contained in a string to the output PDF file
        /// </summary>
        /// <param name="htmlString">The html string</param>
        /// <param name="baseUrl">The base url</param>
        /// <param name="outFile">The output PDF file</param>
        public void ConvertHtmlToFile(String htmlString, String baseUrl, string outFile)
        {
            byte[] outPdfBuffer = null;
            // convert html string to byte[]
            try
            {
                outPdfBuffer = ConvertHtml(htmlString, baseUrl);
            }
            catch (Exception ex)
            {
                throw new HtmlConvertException(String.Format(Strings.HtmlConvertion_0_ErrorOccurred, ex.Message));
            }

            FileStream outPdfFile = null;
            // write pdf buffer to file
            try
            {
                outPdfFile = new FileStream(outFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                outPdfFile.Write(outPdfBuffer, 0, outPdfBuffer.Length);
            }
            catch (Exception ex)
            {
                throw new HtmlConvertException(String.Format(Strings.HtmlConvertion_0_ErrorOccurred, ex.Message));
            }
            finally
            {
                if (outPdfFile != null)
                    outPdfFile.Close();
            }
        }

        /// <summary>
        /// Converts the html contained in a string to the output PDF file
        /// </summary>
        /// <param name="htmlString">The html string</param>
        /// <param name="baseUrl">The base url</param>
        /// <param name="internalLinksBaseUrl">The base URL for the internal HTML links</param>
        /// <param name="outFile">The output PDF file</param>
        public void ConvertHtmlToFile(String htmlString, String baseUrl, string internalLinksBaseUrl, string outFile)
        {
            byte[] outPdfBuffer = null;
            // convert html string to byte[]
            try
            {
                outPdfBuffer = ConvertHtml(htmlString, baseUrl, internalLinksBaseUrl);
            }
            catch (Exception ex)
            {
                throw new HtmlConvertException(String.Format(Strings.HtmlConvertion_0_ErrorOccurred, ex.Message));
            }

            FileStream outPdfFile = null;
            // write pdf buffer to file
            try
            {
                outPdfFile = new FileStream(outFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                outPdfFile.Write(outPdfBuffer, 0, outPdfBuffer.Length);
            }
            catch (Exception ex)
            {
                throw new HtmlConvertException(String.Format(Strings.HtmlConvertion_0_ErrorOccurred, ex.Message));
            }
            finally
            {
                if (outPdfFile != null)
                    outPdfFile.Close();
            }
        }

        /// <summary>
        /// Converts the html contained in an input html stream and write the obtained pdf to the output PDF file
        /// </summary>
        /// <param name="htmlStream">The input html stream</param>
        /// <param name="textEncoding">Text encoding for html stream</param>
        /// <param name="baseUrl">The base web URL for the HTML code</param>
        /// <param name="outFile">The output PDF file</param>
        public void ConvertHtmlStreamToFile(Stream htmlStream, System.Text.Encoding textEncoding, String baseUrl, string outFile)
        {
            String htmlString = String.Empty;

            try
            {
                using (StreamReader sr = new StreamReader(htmlStream, textEncoding))
                {
                    htmlString = sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                throw new HtmlConvertException(String.Format(Strings.HtmlConvertion_0_ErrorOccurred, ex.Message));
            }

            ConvertHtmlToFile(htmlString, baseUrl, outFile);          
        }

        /// <summary>
        /// Converts the html contained in an input html stream and write the obtained pdf to the output PDF file
        /// </summary>
        /// <param name="htmlStream">The input html stream</param>
        /// <param name="textEncoding">Text encoding for html stream</param>
        /// <param name="baseUrl">The base web URL for the HTML code</param>
        /// <param name="internalLinksBaseUrl">The base URL for the internal HTML links</param>
        /// <param name="outFile">The output PDF file</param>
        public void ConvertHtmlStreamToFile(Stream htmlStream, System.Text.Encoding textEncoding, String baseUrl, String internalLinksBaseUrl, string outFile)
        {
            String htmlString = String.Empty;
            
             try
             {
                 using (StreamReader sr = new StreamReader(htmlStream, textEncoding))
                 {
                     htmlString = sr.ReadToEnd();
                 }
             }
             catch (Exception ex)
             {
                 throw new HtmlConvertException(String.Format(Strings.HtmlConvertion_0_ErrorOccurred, ex.Message));
             }

             ConvertHtmlToFile(htmlString, baseUrl, internalLinksBaseUrl, outFile);              
        }  
        
         /// <summary>
         /// Renders the header from pdfHeaderOptions
         /// </summary>
         private void RenderHeader(Document doc)
         {
             // early exits
             if (doc == null)
                throw new ArgumentNullException("doc");
             // add header
             Document2 nativeDocument = doc.NativeDocument;
             ElementLayout headerLayout = nativeDocument.GetLayouts().CreateLayout(
                 new SizeF(nativeDocument.GetPageSettings().GetPageWidth(), PdfHeaderOptions.HeaderHeight));
             nativeDocument.GetLayouts().AddLayout(headerLayout);
             headerLayout.SetSide(ViewMode2.Mode2);
             headerLayout.SetVisible(true);
             // Set the page numbering properties
             headerLayout.SetOffsetX(PdfHeaderOptions.PageNumberingStartIndex);
             headerLayout.SetOffsetY(PdfHeaderOptions.PageNumberingPageCountIncrement);
             IPdfGraphics widthGraphics = nativeDocument.GetPageSettings().GetGraphics();
             widthGraphics.ComputeSpacing(headerLayout.GetSize().Width,
                 nativeDocument.GetPageSettings().GetGraphics().GetRenderMode(), BlendMode.Mode5);
             IPdfGraphics heightGraphics = nativeDocument.GetPageSettings().GetGraphics();
             heightGraphics.ComputeSpacing(headerLayout.GetSize().Height,
                 nativeDocument.GetPageSettings().GetGraphics().GetRenderMode(), BlendMode.Mode5);
             nativeDocument.GetPageSettings().GetPageWidth();
             // fill the header background
             Color headerBackColor = PdfHeaderOptions.HeaderBackColor;
             if (!headerBackColor.IsEmpty)
             {
                 IPdfWriterOptions backgroundStyle = headerLayout.GetSurface().CreateLayoutContext();
                 backgroundStyle.Background(ColorValue.FromColor(PdfHeaderOptions.HeaderBackColor));
                 IPdfGraphics surface = headerLayout.GetSurface();
                 surface.DrawSizedRectStyled(new PointF(0f, 0f),
                     new SizeF(headerLayout.GetSize().Width, headerLayout.GetSize().Height), backgroundStyle);
             }
             // render each header element
             foreach (PageElement headerElement in PdfHeaderOptions.Elements)
             {
                 if (headerElement != null)
                     headerElement.Render(doc.Header);
             }
         }  
    }
}
