/*
 * Holds the settings for an HTML-to-PDF conversion and exposes them as properties: viewer size and
 * zoom, license key, user agent, navigation and content flags, request headers and cookies, and
 * option objects for the document, header, footer, security, bookmarks, table of contents, forms
 * and more. Four render and navigation events keep their handler lists in private fields that are
 * updated by compare-and-swap loops, so concurrent subscribers do not overwrite each other. Every
 * instance shares one process-wide semaphore, created on first read and sized by
 * PdfConverterConcurrencyLevel. The parameterless constructor builds the option objects, and the
 * sized constructors chain into it, so those objects exist right after construction.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Threading;

namespace EvoPdf
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class HtmlToPdfConverter
    {

        /// <summary>
        /// Lock object that serializes the lazy creation of the shared semaphore in
        /// PdfConverterSemaphore.
        /// </summary>
        static object syncRoot;
        /// <summary>
        /// Shared by all instances because it is static; null until PdfConverterSemaphore is first
        /// read.
        /// </summary>
        static Semaphore conversionSemaphore;
        static int concurrencyLevel;
        string baseUrl;
        string licenseKey;
        PdfDocumentOptions documentOptions;
        int htmlViewerHeight;
        int maxHtmlViewerHeight;
        int minHtmlViewerHeight;
        int initialHtmlViewerHeight;
        bool clipHtmlView;
        PdfHeaderOptions headerOptions;
        PdfFooterOptions footerOptions;
        PdfDocumentInfo documentInfo;
        ViewerPreferences viewerPreferences;
        PdfBookmarkOptions bookmarkOptions;
        TableOfContentsOptions tableOfContentsOptions;
        PdfSecurityOptions securityOptions;
        PdfFormOptions formOptions;
        ConversionSummary conversionSummary;
        HtmlDocumentInfo htmlDocumentInfo;
        bool allowFileAccess;
        bool interruptSlowJavaScript;
        bool downloadAllResources;
        bool compressOutput;
        bool embedFonts;
        bool autoScroll;
        bool enableAccelerated2DCanvas;
        bool enablePersistentStorage;
        bool logRequests;
        float contentWidth;
        float contentHeight;
        ProxyOptions proxyOptions;
        AuthenticationOptions authenticationOptions;
        ImpersonationOptions impersonationOptions;
        string pdfFileName;
        HtmlElementsMappingOptions htmlElementsMappingOptions;
        string[] excludedUrls;
        string mediaType;
        bool ignoreSslErrors;
        bool enableHttp2;
        bool isLicensed;
        string userAgent;
        PrepareRenderPdfPageDelegate prepareRenderPdfPageHandler;
        BeforeRenderPdfPageDelegate beforeRenderPdfPageHandler;
        AfterRenderPdfPageDelegate afterRenderPdfPageHandler;
        NavigationCompletedDelegate navigationCompletedHandler;

        /// <summary>
        /// Backing value for HtmlViewerWidth; stays 1024 unless a sized constructor or the setter
        /// replaces it.
        /// </summary>
        int defaultPageCount = 1024;
        int htmlViewerZoom = 100;
        string defaultBaseUrl = string.Empty;
        int footerIndex = 32000;
        bool javaScriptEnabled = true;
        bool enableImages = true;
        /// <summary>
        /// Defaults to ConversionDelay; conversionDelay, conversionDelay2 and
        /// manualTriggeringConversionDelay below are the related delay settings.
        /// </summary>
        TriggeringMode triggeringMode = TriggeringMode.ConversionDelay;
        int conversionDelay = 60;
        int conversionDelay2 = 2;
        int manualTriggeringConversionDelay = 2;
        /// <summary>
        /// Created at field initialization, so callers can add entries directly without a null
        /// check; cookies and customHeaders below follow the same rule.
        /// </summary>
        NameValueCollection httpRequestHeaders = new NameValueCollection();
        bool enableCookies = true;
        NameValueCollection cookies = new NameValueCollection();
        NameValueCollection customHeaders = new NameValueCollection();
        bool enableFrames = true;
        bool enableForms = true;
        bool enableLinks = true;
        bool enableStyles = true;


        public event PrepareRenderPdfPageDelegate PrepareRenderPdfPageEvent
        {
            add
            {
                // Snapshot of the current handler list; the loop below builds a new combined list
                // from it and publishes that list only if no other thread changed the field in the
                // meantime.
                PrepareRenderPdfPageDelegate current = prepareRenderPdfPageHandler;
                PrepareRenderPdfPageDelegate previous;
                do
                {
                    previous = current;
                    // Delegate.Combine returns value alone when previous is null, and previous
                    // when value is null, so the first subscriber and null arguments need no
                    // special case.
                    PrepareRenderPdfPageDelegate combined = (PrepareRenderPdfPageDelegate)Delegate.Combine(previous, value);
                    // CompareExchange stores combined only if the field still equals previous, and
                    // it always returns the value the field held; a different reference means
                    // another thread won the race, so the loop retries with that newer list.
                    current = Interlocked.CompareExchange(ref prepareRenderPdfPageHandler, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                PrepareRenderPdfPageDelegate current = prepareRenderPdfPageHandler;
                PrepareRenderPdfPageDelegate previous;
                do
                {
                    previous = current;
                    // Delegate.Remove takes out the last occurrence of value; if value is not in
                    // the list it returns previous unchanged, and the exchange then just rewrites
                    // the same reference.
                    PrepareRenderPdfPageDelegate remaining = (PrepareRenderPdfPageDelegate)Delegate.Remove(previous, value);
                    // Same retry rule as in add: a mismatch means a concurrent add or remove
                    // happened, so the removal is recomputed from the fresh list.
                    current = Interlocked.CompareExchange(ref prepareRenderPdfPageHandler, remaining, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// Uses the same lock-free add and remove loop as PrepareRenderPdfPageEvent, on the
        /// beforeRenderPdfPageHandler field.
        /// </summary>
        public event BeforeRenderPdfPageDelegate BeforeRenderPdfPageEvent
        {
            add
            {
                BeforeRenderPdfPageDelegate current = beforeRenderPdfPageHandler;
                BeforeRenderPdfPageDelegate previous;
                do
                {
                    previous = current;
                    BeforeRenderPdfPageDelegate combined = (BeforeRenderPdfPageDelegate)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref beforeRenderPdfPageHandler, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                BeforeRenderPdfPageDelegate current = beforeRenderPdfPageHandler;
                BeforeRenderPdfPageDelegate previous;
                do
                {
                    previous = current;
                    BeforeRenderPdfPageDelegate remaining = (BeforeRenderPdfPageDelegate)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref beforeRenderPdfPageHandler, remaining, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// Uses the same lock-free add and remove loop, on the afterRenderPdfPageHandler field.
        /// </summary>
        public event AfterRenderPdfPageDelegate AfterRenderPdfPageEvent
        {
            add
            {
                AfterRenderPdfPageDelegate current = afterRenderPdfPageHandler;
                AfterRenderPdfPageDelegate previous;
                do
                {
                    previous = current;
                    AfterRenderPdfPageDelegate combined = (AfterRenderPdfPageDelegate)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref afterRenderPdfPageHandler, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                AfterRenderPdfPageDelegate current = afterRenderPdfPageHandler;
                AfterRenderPdfPageDelegate previous;
                do
                {
                    previous = current;
                    AfterRenderPdfPageDelegate remaining = (AfterRenderPdfPageDelegate)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref afterRenderPdfPageHandler, remaining, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }


        /// <summary>
        /// Uses the same lock-free add and remove loop, on the navigationCompletedHandler field.
        /// </summary>
        public event NavigationCompletedDelegate NavigationCompletedEvent
        {
            add
            {
                NavigationCompletedDelegate current = navigationCompletedHandler;
                NavigationCompletedDelegate previous;
                do
                {
                    previous = current;
                    NavigationCompletedDelegate combined = (NavigationCompletedDelegate)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref navigationCompletedHandler, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                NavigationCompletedDelegate current = navigationCompletedHandler;
                NavigationCompletedDelegate previous;
                do
                {
                    previous = current;
                    NavigationCompletedDelegate remaining = (NavigationCompletedDelegate)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref navigationCompletedHandler, remaining, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        internal static Semaphore PdfConverterSemaphore
        {
            get
            {
                // Holding the lock makes the null check and the creation one step, so two threads
                // reading at the same time cannot each create a semaphore.
                lock (syncRoot)
                {
                    if (conversionSemaphore == null)
                    {
                        // Initial and maximum counts are equal, so every slot is free at the
                        // start; with a level of 4, four conversions can hold the semaphore at
                        // once and a fifth waits.
                        conversionSemaphore = new Semaphore(PdfConverterConcurrencyLevel, PdfConverterConcurrencyLevel);
                    }
                }

                // Read outside the lock; the shown code assigns the field only once, inside the
                // lock, so later reads return that same instance.
                return conversionSemaphore;
            }
        }

        
        /// <summary>
        /// Creates each option object up front, so the get-only option properties below return a
        /// ready object that callers configure by setting its members.
        /// </summary>
        public HtmlToPdfConverter()
        {
            documentOptions = new PdfDocumentOptions();
            documentInfo = new PdfDocumentInfo();
            securityOptions = new PdfSecurityOptions();
            headerOptions = new PdfHeaderOptions();
            footerOptions = new PdfFooterOptions();
            authenticationOptions = new AuthenticationOptions();
            impersonationOptions = new ImpersonationOptions();
            bookmarkOptions = new PdfBookmarkOptions();
            htmlElementsMappingOptions = new HtmlElementsMappingOptions();
            viewerPreferences = new ViewerPreferences();
            proxyOptions = new ProxyOptions();
            tableOfContentsOptions = new TableOfContentsOptions();
            formOptions = new PdfFormOptions();
        }

        
        /// <summary>
        /// Sets only the width; the height passed on is 0.
        /// </summary>
        public HtmlToPdfConverter(int htmlViewerWidth)
            : this(htmlViewerWidth, 0)
        {
        }

        
        public HtmlToPdfConverter(int htmlViewerWidth, int htmlViewerHeight)
            : this()
        {
            // The width is stored in defaultPageCount, which the HtmlViewerWidth property reads
            // and writes.
            defaultPageCount = htmlViewerWidth;
            this.htmlViewerHeight = htmlViewerHeight;
        }

        
        public int HtmlViewerWidth
        {
            get { return defaultPageCount; }
            set { defaultPageCount = value; }
        }

        
        public int HtmlViewerHeight
        {
            get { return htmlViewerHeight; }
            set { htmlViewerHeight = value; }
        }

        
        public string NavigatorUserAgent
        {
            get { return userAgent; }
            set { userAgent = value; }
        }

        
        public int HtmlViewerZoom
        {
            get { return htmlViewerZoom; }
            set { htmlViewerZoom = value; }
        }

        
        public bool ClipHtmlView
        {
            get { return clipHtmlView; }
            set { clipHtmlView = value; }
        }

        
        public string LicenseKey
        {
            get { return licenseKey; }
            set { licenseKey = value; }
        }

        
        /// <summary>
        /// Get-only and always returns the same instance, so settings made on the returned object
        /// stay with this converter.
        /// </summary>
        public PdfDocumentOptions PdfDocumentOptions
        {
            get { return documentOptions; }
        }

        
        public AuthenticationOptions AuthenticationOptions
        {
            get { return authenticationOptions; }
        }

        
        public ImpersonationOptions ImpersonationOptions
        {
            get { return impersonationOptions; }
        }

        
        public PdfDocumentInfo PdfDocumentInfo
        {
            get { return documentInfo; }
        }

        
        public PdfSecurityOptions PdfSecurityOptions
        {
            get { return securityOptions; }
        }

        
        public PdfHeaderOptions PdfHeaderOptions
        {
            get { return headerOptions; }
        }

        
        public PdfFooterOptions PdfFooterOptions
        {
            get { return footerOptions; }
        }

        
        public PdfBookmarkOptions PdfBookmarkOptions
        {
            get { return bookmarkOptions; }
        }

        
        public HtmlElementsMappingOptions HtmlElementsMappingOptions
        {
            get { return htmlElementsMappingOptions; }
        }

        
        public TableOfContentsOptions TableOfContentsOptions
        {
            get { return tableOfContentsOptions; }
        }
    }
}
