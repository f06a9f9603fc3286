/*
 * Exposes a document's bookmarks as a collection by forwarding every operation to a native
 * collection held in nativeCollection. Native items come back as Bookmark objects through
 * Bookmark.Wrap, together with the parent document. Any native failure is rethrown as
 * PdfDocumentException. An instance is built either from a Document, which fetches that document's
 * bookmarks, or through FromNative, which wraps a native collection the caller already has.
 * Enumeration goes through a nested enumerator that drives the native enumerator and wraps each
 * item when it is read.
 */
using System;
using System.Collections;

namespace EvoPdf
{

    /// <summary>
    /// Collection of Bookmarks
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class BookmarksCollection : IEnumerable
    {
        #region Members
        // reference to parent document
        private Document parentDocument;
        // reference to inner collection of core bookmarks
        internal talvira.IDocumentCollection nativeCollection;

        // private constructor used when wrapping an existing inner collection
        private BookmarksCollection() {}

        /// <summary>
        /// Builds the collection for a document by asking the document's native object for its
        /// bookmarks, so parentDocument must not be null because it is dereferenced here.
        /// </summary>
        internal BookmarksCollection(Document parentDocument)
        {
            this.parentDocument = parentDocument;
            this.nativeCollection = parentDocument.NativeDocument.GetBookmarks();
        }

        /// <summary>
        /// Wraps a native collection the caller already has. It rejects null at once, so the other
        /// members can rely on nativeCollection being set. parentDocument is stored without a check
        /// and is handed to every Bookmark this collection wraps.
        /// </summary>
        internal static BookmarksCollection FromNative(Document parentDocument, talvira.IDocumentCollection nativeCollection)
        {
            if(nativeCollection == null)
                throw new PdfDocumentException(string.Format("The inner bookmarks collection cannot be null."));
            
            // Uses the parameterless constructor so no native bookmarks are fetched from the
            // document, and both fields are filled in below.
            BookmarksCollection bookmarksCollection = new BookmarksCollection();
            bookmarksCollection.nativeCollection = nativeCollection;
            bookmarksCollection.parentDocument = parentDocument;

            return bookmarksCollection;
        }
        #endregion

        #region Public Methods

		/// <summary>
		/// Return an ennumerator object over the collection
		/// </summary>
		/// <returns>The enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            // Each call creates a fresh enumerator, so separate loops over the same collection do
            // not share a position.
            return new BookmarkEnumerator(this);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the parent document
        /// </summary>
        public Document Document
        {
            get
            {
                return parentDocument;
            }
        }

        /// <summary>
        /// Gets the bookmarks count
        /// </summary>
        public int Count
        {
            get
            {
                int ResourceNumber = 11;
                try
                {
                    // The count is read from the native collection on every access rather than
                    // cached in this wrapper.
                    return nativeCollection.Count;
                }
                catch (Exception exception)
                {
                    throw new PdfDocumentException(String.Format("Could not get the number of bookmarks. {0}", exception.Message));
                }
                
            }
        }

        /// <summary>
        /// Indexer returning the bookmark at the given index
        /// </summary>
        public Bookmark this[int bookmarkIndex]
        {
            get
            {
                int ResourceNumber = 15;
                talvira.IAnnotationInfo innerBookmark;
                try
                {
                    // Any exception from the native lookup is rethrown as PdfDocumentException
                    // with the native message appended, so callers handle a single exception type.
                    innerBookmark = nativeCollection.GetItem(bookmarkIndex);
                }
                catch (Exception exception)
                {
                    throw new PdfDocumentException(String.Format("Could not get the bookmark at the given index. {0}", exception.Message));
                }
                // A null native item gives null rather than a wrapper, so callers of the indexer
                // must check the result.
                if(innerBookmark == null)
                    return null;
                return Bookmark.Wrap(parentDocument, innerBookmark);
            }
        }

        #endregion

        #region Public methods
		/// <summary>
		/// Add a bookmark to the end of bookmarks collection
		/// </summary>
		/// <param name="text">The text that are shown into bookmark</param>
		/// <param name="destination">The destination that follow by the bookmark</param>
		/// <returns>The added bookmark</returns>
		public Bookmark AddNewBookmark(string text, ExplicitDestination destination)
        {
            int ResourceNumber = 19;
            talvira.IAnnotationInfo innerBookmark;
            try
            {
                // A null destination is passed on as a null handle, which lets a bookmark be added
                // without a target.
                innerBookmark = nativeCollection.AddChild(text,
                    (destination != null) ? destination.destinationHandle : null);
            }
            catch (Exception exception)
            {
                throw new PdfDocumentException(String.Format("Could not add the bookmark. {0}", exception.Message));
            }
            return Bookmark.Wrap(parentDocument, innerBookmark);
        }

        /// <summary>
        /// Insert a bookmark in the collection
        /// </summary>
        /// <param name="positionIndex">The zero-based position index where the bookmark will be inserted</param>
        /// <param name="text">The bookmark text</param>
        /// <param name="destination">The bookmark destination</param>
        /// <returns>The added bookmark</returns>
        public Bookmark InsertNewBookmark(int positionIndex, string text, ExplicitDestination destination)
        {
            int ResourceNumber = 6;
            talvira.IAnnotationInfo innerBookmark;
            try
            {
                // Destinations are handled as in AddNewBookmark, and positionIndex is passed to
                // the native insert without any range check in this method.
                innerBookmark = nativeCollection.InsertNamed(positionIndex, 
                    text, (destination != null) ? destination.destinationHandle : null);
            }
            catch (Exception exception)
            {
                throw new PdfDocumentException(String.Format("Could not insert the bookmark. {0}", exception.Message));
            }
            return Bookmark.Wrap(parentDocument, innerBookmark);
        }

		/// <summary>
		/// Remove a bookmark from the collection
		/// </summary>
		/// <param name="bookmark">The bookmark to remove</param>
		public void Remove(Bookmark bookmark)
        {
            int ResourceNumber = 0;
            try
            {
                // Removes by the bookmark's native handle. A null bookmark throws inside the try
                // block and is reported as PdfDocumentException.
                nativeCollection.RemoveNode(bookmark.Handle);
            }
            catch (Exception exception)
            {
                throw new PdfDocumentException(String.Format("Could not remove the bookmark. {0}", exception.Message));
            }

        }

		/// <summary>
		/// Remove the bookmark at the given index
		/// </summary>
		/// <param name="bookmarkIndex">The index of the bookmark to remove</param>
		public void Remove(int bookmarkIndex)
        {
            int ResourceNumber = 19;
            try
            {
                // Finds the wrapper through the indexer and removes its handle. A failure in the
                // indexer is wrapped a second time, so the message reads "Could not remove the
                // bookmark at the given index. Could not get the bookmark at the given index. …"
                // followed by the native text.
                nativeCollection.RemoveNode(this[bookmarkIndex].Handle);
            }
            catch (Exception exception)
            {
                throw new PdfDocumentException(String.Format("Could not remove the bookmark at the given index. {0}", exception.Message));
            }
            
        }

		/// <summary>
		/// Remove all bookmarks from the collection
		/// </summary>
		public void RemoveAll()
        {
            int ResourceNumber = 4;
            try
            {
                // Removes the first item until the count reads zero, and an empty collection skips
                // the loop. The count is read again on each pass, so the loop ends only if each
                // removal lowers it.
                while(nativeCollection.Count > 0)
                {
                    nativeCollection.RemoveNode(nativeCollection.GetItem(0));
                }
            }
            catch
            {
                // The original exception is dropped, so unlike the other members this message
                // carries no native detail.
                throw new PdfDocumentException(String.Format("Could not remove all the bookmarks."));
            }
        }
        #endregion

        #region Enumerator
        /// <summary>
        /// Adapts the native enumerator: moving and resetting are passed straight through, and
        /// Current wraps the native item as a Bookmark.
        /// </summary>
        private class BookmarkEnumerator : IEnumerator
        {
            // the collection being enumerated
            private BookmarksCollection bookmarksCollection;
            // enumerator over the inner collection
            private IEnumerator innerEnumerator;

            public BookmarkEnumerator(BookmarksCollection bookmarksCollection)
            {
                int ResourceNumber = 11;
                this.bookmarksCollection = bookmarksCollection;
                try
                {
                    // The native enumerator is created once, here, so this enumerator supports
                    // only what that native enumerator supports.
                    innerEnumerator = bookmarksCollection.nativeCollection.GetEnumerator();
                }
                catch
                {
                    throw new PdfDocumentException("Could not create the enumerator over the bookmarks.");
                }
            }

            public bool MoveNext()
            {
                int ResourceNumber = 16;
                try
                {
                    // Returns the native result unchanged, so the end of the enumeration is
                    // decided by the native enumerator.
                    return innerEnumerator.MoveNext();
                }
                catch
                {
                    throw new PdfDocumentException("Could not move to the next bookmark.");
                }
            }

            public void Reset()
            {
                int ResourceNumber = 10;
                try
                {
                    // Reset is forwarded to the native enumerator, and a native enumerator that
                    // refuses it raises PdfDocumentException here.
                    innerEnumerator.Reset();
                }
                catch
                {
                    throw new PdfDocumentException("Could not reset the enumerator over the bookmarks.");
                }
            }

            public object Current
            {
                get
                {
                    int ResourceNumber = 15;
                    try
                    {
                        // Each read casts the native item to IAnnotationInfo and calls Wrap again.
                        // An item of another type makes the cast throw, which is reported as
                        // PdfDocumentException.
                        return Bookmark.Wrap(bookmarksCollection.Document, (talvira.IAnnotationInfo)innerEnumerator.Current);
                    }
                    catch
                    {
                        throw new PdfDocumentException("Could not get the current bookmark.");
                    }
                }
            }
        }
        #endregion
    }
}
