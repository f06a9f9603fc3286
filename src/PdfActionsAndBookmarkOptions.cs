using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using talvira;

namespace EvoPdf
{
    #region PdfAction class hierarchy

    // Summary:
    //     Represents an action that should be performed when the user select a link.
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class PdfActionGoTo : PdfAction
    {
        #region Private fields

        /// <summary>
        /// NativeAction and the inherited nativeAction are assigned together everywhere in this
        /// class, so both refer to the same native object.
        /// </summary>
        internal IPlaceableSource NativeAction;

        private Document document;

        #endregion

        #region Constructors

        /// <summary>
        /// This is used only by FromNative. It leaves document unset.
        /// </summary>
        private PdfActionGoTo() {  }

        // Summary:
        //     Initializes a new instance of the PdfActionGoTo class.
        //
        // Parameters:
        //   goToDestination:
        //     An object that specifies the destination.
        public PdfActionGoTo(ExplicitDestination goToDestination)
        {
            int methodId = 6;

            // The null check comes before the try so the caller gets the specific message instead
            // of the generic one.
            if (goToDestination == null)
                throw new PdfDocumentException("Could not create the GoTo action. The destination must not be null.");

            try
            {
                this.NativeAction = Document2.ln(goToDestination.destinationHandle);
                this.nativeAction = NativeAction;
            }
            catch
            {
                // The cause is discarded; only this generic message reaches the caller.
                throw new PdfDocumentException("Could not create the GoTo action.");
            }
            // The owning document is kept so the Destination getter can rebuild an
            // ExplicitDestination from the native placement.
            this.document = goToDestination.DestPage.Document;
        }
        #endregion

        #region Public properties

        // Summary:
        //     Gets or sets the destination parameter of this action.
        public ExplicitDestination Destination
        {
            get
            {
                int methodId = 0;

                // The getter returns null only when no native action exists, for instance after
                // FromNative was given null.
                if (this.NativeAction != null)
                {
                    try
                    {
                        return ExplicitDestination.Create(document, this.NativeAction.Placement());
                    }
                    catch
                    {
                        throw new PdfDocumentException("Could not get the destination of the GoTo action.");
                    }
                }
                else
                    return null;
            }
            set
            {
                int methodId = 7;

                if (value == null)
                    throw new PdfDocumentException("Could not set the destination of the GoTo action. The destination must not be null.");
                // An existing native action is updated in place and keeps its identity. Otherwise
                // a new one is created and bound.
                if (this.NativeAction != null)
                {
                    try
                    {
                        NativeAction.ᝐ(value.destinationHandle);
                    }
                    catch
                    {
                        throw new PdfDocumentException("Could not set the destination of the GoTo action.");
                    }
                }
                else
                {
                    try
                    {
                        // When no native action exists, one is created from the destination and
                        // the document is recorded. After that, the destination is also applied
                        // explicitly.
                        this.NativeAction = Document2.ln(value.destinationHandle);
                        this.nativeAction = NativeAction;
                    }
                    catch
                    {
                        throw new PdfDocumentException("Could not create the GoTo action.");
                    }
                    this.document = value.DestPage.ParentDocument;
                    try
                    {
                        NativeAction.ᝐ(value.destinationHandle);
                    }
                    catch
                    {
                        throw new PdfDocumentException("Could not set the destination of the GoTo action.");
                    }
                }
            }
        }
        #endregion

        #region Internal methods

        // Create a wrapper around an existing native action
        internal static PdfActionGoTo FromNative(IPlaceableSource A_0)
        {
            // FromNative does not set document, so the Destination getter passes a null document
            // to ExplicitDestination.Create.
            return new PdfActionGoTo
            {
                NativeAction = A_0,
                nativeAction = A_0
            };
        }
        #endregion
    }

    // Summary:
    //     Represents an action that should be performed when the user select a link.
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class PdfActionJavaScript : PdfAction
    {
        #region Private fields

        internal IUriAction NativeScript;

        #endregion

        #region Constructors

        private PdfActionJavaScript() {  }

        // Summary:
        //     Initializes a new instance of the PdfActionJavaScript class.
        //
        // Parameters:
        //   javaScript:
        //     The javascript code that specifies the action.
        public PdfActionJavaScript(string javaScript)
        {
            int methodId = 10;

            // Only null is rejected here; an empty string reaches the native call.
            if (javaScript == null)
                throw new PdfDocumentException("Could not create the JavaScript action. The JavaScript code must not be null.");
            try
            {
                this.NativeScript = Document2.lm(javaScript);
                this.nativeAction = NativeScript;
            }
            catch
            {
                throw new PdfDocumentException("Could not create the JavaScript action.");
            }
        }
        #endregion

        #region Public properties

        // Summary:
        //     Gets or sets the javascript code buffer.
        public string JavaScriptCode
        {
            get
            {
                int methodId = 10;
                try
                {
                    // The getter and setter forward to the native script without checking for
                    // null. Native failures are rethrown as PdfDocumentException.
                    return this.NativeScript.Script();
                }
                catch
                {
                    throw new PdfDocumentException("Could not get the JavaScript code of the JavaScript action.");
                }
            }
            set
            {
                int methodId = 14;

                try
                {
                    // The value is passed through as given, including null.
                    this.NativeScript.sj(value);
                }
                catch
                {
                    throw new PdfDocumentException("Could not set the JavaScript code of the JavaScript action.");
                }
            }
        }
        #endregion

        #region Internal methods

        // Create a wrapper around an existing native action
        internal static PdfActionJavaScript FromNative(IUriAction A_0)
        {
            // This wraps an existing native action, and both fields are set to the same object.
            return new PdfActionJavaScript
            {
                NativeScript = A_0,
                nativeAction = A_0
            };
        }
        #endregion
    }

    #endregion



    #region PdfBookmarkOptions class

    // Summary:
    //     Specifies the meta-data of the content that to be rendered in pdf document.
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class PdfBookmarkOptions
    {
        #region Private fields

        /// <summary>
        /// Fields not set in the constructor keep language defaults: autoBookmarksEnabled is false
        /// and htmlElementSelectors is null.
        /// </summary>
        private bool autoBookmarksEnabled;
        private bool hierarchicalBookmarks;
        private bool allowDefaultTitle;
        private string defaultTitle;
        private int maxTitleLength;
        private string[] htmlElementSelectors;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets a value indicating if the bookmarks should be automatically created 
        /// out of page headings (H1 - H6 elements)
        /// </summary>
        public bool AutoBookmarksEnabled
        {
            get
            {
                return this.autoBookmarksEnabled;
            }
            set
            {
                this.autoBookmarksEnabled = value;
                return;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the auto generated bookmarks are hierarchical
        /// (reflecting html elements parent - child relations) 
        /// </summary>
        public bool HierarchicalBookmarks
        {
            get
            {
                return this.hierarchicalBookmarks;
            }
            set
            {
                this.hierarchicalBookmarks = value;
                return;
            }
        }

        /// <summary>
        /// Gets or sets the list of element selectors for the auto generated bookmarks.
        /// </summary>
        public string[] HtmlElementSelectors
        {
            get
            {
                // The array itself is returned and stored, not a copy, so changes the caller makes
                // to its elements are shared.
                return this.htmlElementSelectors;
            }
            set
            {
                this.htmlElementSelectors = value;
                return;
            }
        }

        /// <summary>
        /// Gets or sets a value to include the page title as a bookmark at the beginning of the document.
        /// </summary>
        public bool AllowDefaultTitle
        {
            get
            {
                return this.allowDefaultTitle;
            }
            set
            {
                this.allowDefaultTitle = value;
                return;
            }
        }

        /// <summary>
        /// Gets or sets the default title to use for the bookmarks if converted page has no title 
        /// </summary>
        public string DefaultTitle
        {
            get
            {
                return this.defaultTitle;
            }
            set
            {
                this.defaultTitle = value;
                return;
            }
        }

        /// <summary>
        /// Gets or sets the maximum length of the text to use for generating bookmark title
        /// </summary>
        public int MaxTitleLength
        {
            get
            {
                return this.maxTitleLength;
            }
            set
            {
                this.maxTitleLength = value;
                return;
            }
        }


        #endregion

        #region Constructors


        /// <summary>
        /// Constructor for for pdf bookmarks options
        /// </summary>
        public PdfBookmarkOptions()
        {
            int methodId = 3;

            // Defaults: hierarchical bookmarks on, default title allowed, title "Heading", and
            // maxTitleLength -1.
            this.hierarchicalBookmarks = true;
            this.allowDefaultTitle = true;
            this.defaultTitle = "Heading";
            this.maxTitleLength = -1;
        }

        #endregion
    }

    #endregion

}
