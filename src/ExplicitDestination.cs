/*
 * Wraps a native destination handle that marks a target page, and optionally a point and a view
 * mode, as the goal of a link. Each page-taking constructor asks the page's native document to
 * create the handle and turns any failure into a PdfDocumentException. Point, ZoomPercentage and
 * ViewMode read and write straight through the handle. The default constructor leaves the handle
 * null until DestPage is set. The internal Create method adopts an existing handle instead of
 * making a new one.
 */
using System;
using System.Drawing;
using talvira;

namespace EvoPdf
{
    /// <summary>
    /// Represents the destination for a link from PDF table of contents to a PDF page
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class ExplicitDestination
    {
        #region Private properties

        /// <summary>
        /// Kept alongside the handle so DestPage can return the wrapper page without asking the
        /// native layer.
        /// </summary>
        private PdfPage destPage;
        /// <summary>
        /// Null after the default constructor, so Point, ZoomPercentage and ViewMode need DestPage
        /// set first.
        /// </summary>
        internal IPlacement destinationHandle;
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public ExplicitDestination()
        {
            this.destPage = null;
            this.destinationHandle = null;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="page"></param>
        public ExplicitDestination(PdfPage page)
        {

            this.destPage = page;
            try
            {
                // Page-only destination: no point or view mode is passed, so those come from
                // whatever the native layer sets.
                this.destinationHandle = page.Document.NativeDocument.CreatePageDestination(page.NativePage);
            }
            catch (Exception ex)
            {
                throw new PdfDocumentException(string.Format("Could not create the destination. {0}", ex.Message));
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="page"></param>
        /// <param name="point"></param>
        public ExplicitDestination(PdfPage page, PointF point)
        {

            this.destPage = page;
            try
            {
                // Passes the page before the point, while the view-mode overload below passes the
                // page last.
                this.destinationHandle = page.Document.NativeDocument.CreateDestination(page.NativePage, point);
            }
            catch (Exception ex)
            {
                throw new PdfDocumentException(string.Format("Could not create the destination. {0}", ex.Message));
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="page"></param>
        /// <param name="point"></param>
        /// <param name="viewMode"></param>
        public ExplicitDestination(PdfPage page, PointF point, DestinationViewMode viewMode)
        {

            this.destPage = page;
            try
            {
                this.destinationHandle = page.Document.NativeDocument.CreateDestination(
                    EnumMapper.ConvertDestinationViewMode(viewMode), point, page.NativePage);
            }
            catch (Exception ex)
            {
                throw new PdfDocumentException(string.Format("Could not create the destination. {0}", ex.Message));
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the point of the destination page where it should be positioned
        /// </summary>
        public PointF Point
        {
            get { return destinationHandle.Position(); }
            set { destinationHandle.Location = value; }
        }

        /// <summary>
        /// Gets or sets the zoom percentage the destination page will have when it's open
        /// </summary>
        public int ZoomPercentage
        {
            // Converts the handle's scale factor to a percentage and truncates it, so a scale of
            // 1.5 gives 150 and 0.999 gives 99.
            get { return (int)(destinationHandle.Scale() * 100f); }
            // Stores a fraction, so 75 becomes a zoom of 0.75.
            set { destinationHandle.Zoom = value / 100f; }
        }

        /// <summary>
        /// Gets or sets the destination page
        /// </summary>
        public PdfPage DestPage
        {
            get { return destPage; }
            set
            {
                destPage = value;

                // If a handle already exists, it is retargeted in place, which keeps its point,
                // zoom and mode.
                if (destinationHandle != null)
                {
                    destinationHandle.Page = destPage.NativePage;
                    return;
                }

                try
                {
                    // Without a handle, a new page-only destination is created from the page's
                    // parent document.
                    destinationHandle = destPage.ParentDocument.NativeDocument.CreatePageDestination(destPage.NativePage);
                }
                catch
                {
                    // The caught exception's message is not included, unlike in the constructors.
                    throw new PdfDocumentException(string.Format("Could not create the destination to the page.", new object[0]));
                }
            }
        }

        public DestinationViewMode ViewMode
        {
            // The native mode is mapped back to the public enum through the same mapper used by
            // the setter and constructor.
            get { return EnumMapper.ToDestinationViewMode(destinationHandle.Pivot()); }
            set { destinationHandle.Mode = EnumMapper.ConvertDestinationViewMode(value); }
        }

        #endregion

        #region Internal methods
        internal static ExplicitDestination Create(Document doc, IPlacement placement)
        {
            // Wraps an existing placement without creating a new one, and rebuilds the page
            // wrapper from the placement's anchor.
            return new ExplicitDestination { destinationHandle = placement, destPage = PdfPage.Create(doc, placement.Anchor()) };
        }
        #endregion
    }
}
