/*
 * Wraps a native bookmark handle from the talvira layer as a managed Bookmark, exposing its title,
 * color, style, destination, parent and children as properties that read and write straight
 * through to that handle. Instances come only from Wrap, which pairs the handle with the owning
 * Document so that destinations and child collections built later are created against the same
 * document. Each accessor forwards to one member of the handle and turns any exception raised
 * there into a PdfDocumentException whose message names the failed operation and appends the
 * original message. No values are cached, so every read reflects the handle's current state.
 */
using System;
using EvoPdf;
using System.Drawing;

using talvira;


namespace EvoPdf
{
	/// <summary>
	/// Contains information about a PDF bookmark in a PDF document
	/// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class Bookmark
	{
		/// <summary>
		/// Native bookmark that every property delegates to; set once by Wrap and read on each
		/// access, so any failure reaching it surfaces as a PdfDocumentException from the property.
		/// </summary>
		internal talvira.IAnnotationInfo Handle = null;
        /// <summary>
        /// Owning document, passed along when wrapping the parent, the child collection and the
        /// destination so they stay tied to the same document.
        /// </summary>
        private Document document = null;

        /// <summary>
        /// Private so that Wrap is the only way to build a Bookmark, which ensures the handle is
        /// never null.
        /// </summary>
        private Bookmark()
		{
		}

        /// <summary>
        /// Internal method that creates a managed Bookmark object from an internal bookmark object
        /// </summary>
        /// <param name="doc">Reference to Document object</param>
        /// <param name="bookmark">Reference to the internal bookmark object</param>
        /// <returns>Returns a managed Bookmark</returns>
        internal static Bookmark Wrap(Document doc, talvira.IAnnotationInfo bookmark)
        {
            int key = 0;
            // A null handle is rejected up front; the document argument is not checked and may be
            // null.
            if (bookmark == null)
            {
                throw new PdfDocumentException(string.Format("The inner bookmark cannot be null.", new object[0]));
            }

            // A new wrapper is made on every call, so wrapping the same handle twice yields two
            // distinct objects and reference equality between wrappers says nothing about the
            // underlying bookmark.
            Bookmark retBookmark = new Bookmark();
            retBookmark.Handle = bookmark;
            retBookmark.document = doc;

            return retBookmark;
        }

        /// <summary>
        /// Gets or sets the bookmark title
        /// </summary>
        public string Text
        {
            get
            {
                int key = 7;
				try
				{
					// Title comes from the handle's Name member; any failure here is rethrown
					// below as PdfDocumentException.
					return Handle.Name;
				}
				catch(Exception ex)
				{
					throw new PdfDocumentException(string.Format("Could not get the bookmark text. {0}", ex.Message));
				}
            }
            set
            {
                int key = 3;
                try
                {
                    Handle.Name = value;
                }
                catch (Exception ex)
                {
                    throw new PdfDocumentException(string.Format("Could not set the bookmark text. {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Gets or sets the PDF bookmark color
        /// </summary>
        public PdfColor Color
        {
            get
            {
                int key = 2;
                try
                {
					talvira.ColorValue bookmarkColor;
					
                    // The color value is fetched anew before each component is read, so red, green
                    // and blue each come from a separate read of Reference.
                    bookmarkColor = Handle.Reference;
					byte r = bookmarkColor.Red8;
					bookmarkColor = Handle.Reference;
					byte g = bookmarkColor.Green8;
					bookmarkColor = Handle.Reference;
					PdfColor color = new PdfColor(r, g, bookmarkColor.Blue8);
					
					return color;
				}
				catch(Exception ex)
				{
					throw new PdfDocumentException(string.Format("Could not get the bookmark color. {0}", ex.Message));
				}
            }
            set
            {
                int key = 14;
                try
                {
                    // Stores the native form of the PdfColor; the getter rebuilds a PdfColor from
                    // its 8-bit red, green and blue components.
                    Handle.Reference = value.Native;
                }
                catch (Exception ex)
                {
                    throw new PdfDocumentException(string.Format("Could not set the bookmark color. {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Gets or sets the PDF bookmark style
        /// </summary>
        public PdfBookmarkStyle Style
        {
            get
            {
                int key = 6;
                try
                {
                    // Converts by underlying numeric value between the native and public style
                    // enums, so their members must keep matching values; for example, native value
                    // 1 becomes whichever PdfBookmarkStyle member has value 1.
                    return (PdfBookmarkStyle)Handle.Number;
                }
                catch (Exception ex)
                {
                    throw new PdfDocumentException(string.Format("Could not get the bookmark style. {0}", ex.Message));
                }
            }
            set
            {
                int key = 14;
				try
				{
					Handle.Number = (talvira.NativeBookmarkStyle)value;
				}
				catch(Exception ex)
				{
					throw new PdfDocumentException(string.Format("Could not set the bookmark style. {0}", ex.Message));
				}

            }
        }

        /// <summary>
        /// Gets or sets the bookmark destination in a PDF document
        /// </summary>
        public ExplicitDestination Destination
        {
            get
            {
                int key = 13;
                try
                {
					// A bookmark with no destination yields null instead of an
					// ExplicitDestination.
					if(Handle.Value != null)
                        return ExplicitDestination.Create(document, Handle.Value);
					else
						return null;
				}
				catch(Exception ex)
				{
					throw new PdfDocumentException(string.Format("Could not get the bookmark destination. {0}", ex.Message));
				}
            }
            set
            {
                int key = 7;
                try
                {
                    // Assigning null clears the destination on the handle; otherwise the
                    // destination's own native handle is stored on the bookmark.
                    if (value == null)
                    {
                        Handle.Value = null;
                        return;
                    }
                        Handle.Value = value.destinationHandle;
                }
                catch (Exception ex)
                {
                    throw new PdfDocumentException(string.Format("Could not set the bookmark destination. {0}", ex.Message));
                }
            }
        }


        /// <summary>
        /// Gets the parent bookmark
        /// </summary>
        public Bookmark ParentBookmark
        {
            get
            {
                int key = 3;
                Bookmark retBook = null;
                try
                {
                    // A top-level bookmark has no Owner and yields null; otherwise the owner is
                    // wrapped in a fresh Bookmark on each read.
                    if (Handle.Owner != null)
                        retBook = Wrap(document, Handle.Owner);

                    return retBook;
                }
                catch (Exception ex)
                {
                    throw new PdfDocumentException(string.Format("Could not get the parent bookmark. {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Gets the descendant bookmarks
        /// </summary>
        public BookmarksCollection DescendantBookmarks
        {
            get
            {
                int key = 7;
                BookmarksCollection descBm = null;
                try
                {
                    // Missing children give a null collection rather than an empty one, so callers
                    // must check for null before iterating.
                    if (Handle.Children != null)
                        descBm = BookmarksCollection.FromNative(document, Handle.Children);
                    else
                        descBm = null;

                    return descBm;
                }
                catch (Exception ex)
                {
                    throw new PdfDocumentException(string.Format("Could not get the descendant bookmarks. {0}", ex.Message));
                }
            }
        }

	}
}
