using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using evolib = talvira;
namespace EvoPdf
{
	// Summary:
	//
	// Defines the left, right, top and bottom margins of a PDF page
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class Margins
	{

		//
		// Summary:
		//     Creates a new Margins object with default values for its properties
		public Margins()
			: this(0f)
		{
		}
		//
		// Summary:
		//     Creates a new Margins object with the specified value for all its proeprties
		//
		// Parameters:
		//   all:
		//     The value to be set for the left, right, top and bottom margins
		public Margins(float all)
			: this(all, all, all, all)
		{
		}
		//
		// Summary:
		//     Creates a new Margins object with the specified values for all its proeprties
		//
		// Parameters:
		//   left:
		//     The left margin value to be set
		//
		//   right:
		//     The right margin value to be set
		//
		//   top:
		//     The top margin value to be set
		//
		//   bottom:
		//     The bottom margin value to be set
		public Margins(float left, float right, float top, float bottom)
		{
			// All the public constructors end here, and the default one passes 0 for every side. A
			// failure while building the native value is reported as a PdfDocumentException that
			// carries only the inner message.
			try
			{
				nativeMargins = new evolib::Vector4(left, top, right, bottom);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not create the margins. {0}", ex.Message));
			}
		}

		//
		// Summary:
		//     Gets or sets the left margin
		public float Left
		{
			get
			{
				return nativeMargins.X;
			}
			set
			{
				nativeMargins.X = value;
			}
		}
		//
		// Summary:
		//     Gets or sets the right margin
		public float Right
		{
			get
			{
				return nativeMargins.Y;
			}
			set
			{
				nativeMargins.Y = value;
			}
		}
		//
		// Summary:
		//     Gets or sets the top margin
		public float Top
		{
			get
			{
				return nativeMargins.W;
			}
			set
			{
				nativeMargins.W = value;
			}
		}
		//
		// Summary:
		//     Gets or sets the bottom margin
		public float Bottom
		{
			get
			{
				return nativeMargins.Z;
			}
			set
			{
				nativeMargins.Z = value;
			}
		}
		//
		// Summary:
		//     Gets an empty Margins object.
		public static Margins Empty
		{
			get
			{
				// Empty is created on first access and cached. Every later call returns the same
				// instance, so setting a side on it changes it for every holder.
				if (m_emptyMargins == null)
				{
					try
					{
						m_emptyMargins = new Margins(evolib::Vector4.Zero());
					}
					catch (Exception ex)
					{
						throw new PdfDocumentException(string.Format("Could not create the empty margins. {0}", ex.Message));
					}
				}
				return m_emptyMargins;
			}
		}
		/// <summary>
		/// Wraps an existing native value without the try/catch that the public constructors use.
		/// Empty is built through this constructor.
		/// </summary>
		internal Margins(evolib::Vector4 margins)
		{
			nativeMargins = margins;
		}
		/// <summary>
		/// Holds the four margin values. The properties read and write its components directly, and
		/// AddNewPage passes it to the native page list.
		/// </summary>
		internal evolib::Vector4 nativeMargins;
		private static Margins m_emptyMargins;
	}

	//
	// Summary:
	//     Represents the collection of pages in a PDF document and allows to
	//     manipulate them
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class PageCollection : IEnumerable
	{
		#region ● Methods

		//
		// Summary:
		//     Returns an enumerator that can iterate through the PdfPages in the collection
		//
		// Returns:
		//     An IEnumerator that can iterate through the collection.
		public IEnumerator GetEnumerator()
		{
			// Each enumeration gets a fresh PageEnumerator with its own native enumerator.
			return new PageEnumerator(this);
		}

		//
		// Summary:
		//     Inserts a new PdfPage at the specified position
		//
		// Parameters:
		//   index:
		//     The position where to insert the PdfPage
		//
		//   pdfPage:
		//     The PdfPage to be inserted
		public void Insert(int pageIndex, PdfPage pdfPage)
		{
			try
			{
				// No range check on pageIndex is done here. Any native failure surfaces as a
				// PdfDocumentException with only the inner message.
				m_document.NativeDocument.lu().sz(pageIndex, pdfPage.NativePage);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not insert the page. {0}", ex.Message));
			}
		}
		//
		// Summary:
		//     Indicates if the specified PdfPage existes in the document
		//
		// Parameters:
		//   pdfPage:
		//     The PdfPage to check if it's in the document
		//
		// Returns:
		//     true if the PdfPage exist in the document and false otherwise
		public bool Contains(PdfPage pdfPage)
		{
			try
			{
				// pdfPage is dereferenced inside the try, so a null page is reported as a
				// PdfDocumentException. The same holds for IndexOf and Remove.
				return m_document.NativeDocument.lu().td(pdfPage.NativePage);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not check if the page is in the document. {0}", ex.Message));
			}
		}
		//
		// Summary:
		//     Returns the zero based index of the specified PdfPage i the document
		//
		// Parameters:
		//   pdfPage:
		//     The PdfPage for which to return the index
		//
		// Returns:
		//     The zero based index of the specified PdfPage
		public int IndexOf(PdfPage pdfPage)
		{
			try
			{
				return m_document.NativeDocument.lu().te(pdfPage.NativePage);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not get the index of the page. {0}", ex.Message));
			}
		}
		//
		// Summary:
		//     Removes the specified PdfPage from the document
		//
		// Parameters:
		//   pdfPage:
		//     The PdfPage to be removed
		public void Remove(PdfPage pdfPage)
		{
			try
			{
				m_document.NativeDocument.lu().ta(pdfPage.NativePage);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not remove the page. {0}", ex.Message));
			}
		}
		//
		// Summary:
		//     Removes the PdfPage at the specified position from the document
		//
		// Parameters:
		//   pageIndex:
		//     The position of the PdfPage to be removed
		public void Remove(int pageIndex)
		{
			try
			{
				// This goes through the indexer and then Remove(PdfPage), and a failure in either
				// is wrapped again. The message therefore nests, e.g. "Could not remove the page
				// at the given index. Could not get the page at the given index. ...".
				Remove(this[pageIndex]);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not remove the page at the given index. {0}", ex.Message));
			}
		}

		#endregion

		#region ● Properties
		//
		// Summary:
		//     Gets the number of pages in the document
		//
		// Returns:
		//     The number of pages that document has
		public int Count
		{
			get
			{
				try
				{
					// The count is read from the native list on every access; it is never cached.
					return m_document.NativeDocument.lu().Count;
				}
				catch (Exception ex)
				{
					throw new PdfDocumentException(string.Format("Could not get the number of pages. {0}", ex.Message));
				}
			}
		}
		//
		// Summary:
		//     Gets the document the collection was build for
		public Document Document
		{
			get
			{
				return m_document;
			}
		}
		//
		// Summary:
		//     Gets or sets the PdfPage at the specified position
		public PdfPage this[int pageIndex]
		{
			get
			{
				evolib::IRenderOptions iNPage;
				try
				{
					iNPage = m_document.NativeDocument.lu().sr(pageIndex);
				}
				catch (Exception ex)
				{
					throw new PdfDocumentException(string.Format("Could not get the page at the given index. {0}", ex.Message));
				}
				// A null native page yields null rather than an exception, so callers must check
				// the result.
				if (iNPage == null)
				{
					return null;
				}
				// A wrapper is built through PdfPage.Create on every get.
				return PdfPage.Create(m_document, iNPage);
			}
			set
			{
				try
				{
					// value must not be null. Its NativePage is read inside the try, so a null
					// value is reported as a PdfDocumentException.
					m_document.NativeDocument.lu().ss(pageIndex, value.NativePage);
				}
				catch (Exception ex)
				{
					throw new PdfDocumentException(string.Format("Could not set the page at the given index. {0}", ex.Message));
				}
			}
		}
		#endregion

		#region Add/Insert methods

		//
		// Summary:
		//     Adds a range of PdfPages
		//
		// Parameters:
		//   pdfPages:
		//     An array of PdfPages to be added
		public void AddRange(PdfPage[] pages)
		{
			// pages and every element in it must not be null. They are read before the try, so a
			// null surfaces as a plain NullReferenceException rather than a PdfDocumentException.
			// An empty array passes an empty native array.
			evolib::IRenderOptions[] array = new evolib::IRenderOptions[pages.Length];
			for (int i = 0; i < pages.Length; i++)
			{
				array[i] = pages[i].NativePage;
			}
			try
			{
				m_document.NativeDocument.lu().tb(array);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not add the pages. {0}", ex.Message));
			}
		}
		//
		// Summary:
		//     Adds the specified PdfPage to the collection
		//
		// Parameters:
		//   pdfPage:
		//     The PdfPage to be added to the collection
		//
		// Returns:
		//     The index of the added PdfPage
		public int Add(PdfPage pdfPage)
		{
			try
			{
				// The returned index is the one assigned by the native list.
				return m_document.NativeDocument.lu().Add(pdfPage.NativePage);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not add the page. {0}", ex.Message));
			}
		}
		//
		// Summary:
		//     Adds a new PdfPage to this document
		//
		// Returns:
		//     The newly created PdfPage that was added to the end of the document
		public PdfPage AddNewPage()
		{
			evolib::IRenderOptions nativePage;
			try
			{
				// The document's Margins is read at the moment of the call.
				nativePage = m_document.NativeDocument.lu().st(m_document.Margins.nativeMargins);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not add a new page. {0}", ex.Message));
			}
			return PdfPage.Create(m_document, nativePage);
		}
		//
		// Summary:
		//     Adds a new PdfPage to this document
		//
		// Parameters:
		//   pageMargins:
		//     The margins for the page to be added
		//
		// Returns:
		//     The newly created PdfPage that was added to the end of the document
		public PdfPage AddNewPage(Margins pageMargins)
		{
			evolib::IRenderOptions nativePage;
			try
			{
				nativePage = m_document.NativeDocument.lu().st(pageMargins.nativeMargins);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not add a new page. {0}", ex.Message));
			}
			return PdfPage.Create(m_document, nativePage);
		}
		//
		// Summary:
		//     Adds a new PdfPage to this document
		//
		// Parameters:
		//   pageSize:
		//     The size for the page to be added
		//
		//   pageMargins:
		//     The margins for the page to be added
		//
		// Returns:
		//     The newly created PdfPage that was added to the end of the document
		public PdfPage AddNewPage(PdfPageSize pageSize, Margins pageMargins)
		{
			evolib::IRenderOptions nativePage;
			try
			{
				// Only Width and Height are taken from pageSize.
				nativePage = m_document.NativeDocument.lu().su(new SizeF(pageSize.Width, pageSize.Height), pageMargins.nativeMargins);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not add a new page. {0}", ex.Message));
			}
			return PdfPage.Create(m_document, nativePage);
		}
		//
		// Summary:
		//     Adds a new PdfPage to this document
		//
		// Parameters:
		//   pageSize:
		//     The size for the page to be added
		//
		//   pageMargins:
		//     The margins for the page to be added
		//
		//   pageOrientation:
		//     The orientation for the page to be added
		//
		// Returns:
		//     The newly created PdfPage that was added to the end of the document
		public PdfPage AddNewPage(PdfPageSize pageSize, Margins pageMargins, PdfPageOrientation pageOrientation)
		{
			evolib::IRenderOptions nativePage;
			try
			{
				// The orientation is mapped to the native value through EnumMapper before the
				// call.
				nativePage = m_document.NativeDocument.lu().sv(new SizeF(pageSize.Width, pageSize.Height), evolib::EnumMapper.ConvertPageOrientation(pageOrientation), pageMargins.nativeMargins);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not add a new page. {0}", ex.Message));
			}
			return PdfPage.Create(m_document, nativePage);
		}
		//
		// Summary:
		//     Inserts a new PdfPage to this document
		//
		// Parameters:
		//   index:
		//     The index at which to insert the new page
		//
		//   pageSize:
		//     The size for the page to be added
		//
		//   pageMargins:
		//     The margins for the page to be added
		//
		//   pageOrientation:
		//     The orientation for the page to be added
		//
		// Returns:
		//     The newly created PdfPage that was added at the specified position in the document
		public PdfPage InsertNewPage(int index, PdfPageSize pageSize, Margins pageMargins, PdfPageOrientation pageOrientation)
		{
			evolib::IRenderOptions nativePage;
			try
			{
				// This works like AddNewPage with an orientation, but places the page at index
				// instead of at the end.
				nativePage = m_document.NativeDocument.lu().sw(index, new SizeF(pageSize.Width, pageSize.Height), evolib::EnumMapper.ConvertPageOrientation(pageOrientation), pageMargins.nativeMargins);
			}
			catch (Exception ex)
			{
				throw new PdfDocumentException(string.Format("Could not insert a new page. {0}", ex.Message));
			}
			return PdfPage.Create(m_document, nativePage);
		}
		#endregion

		#region ● Fields
		/// <summary>
		/// This is set once by the internal constructor. Every member goes through it to reach the
		/// native page list on each call.
		/// </summary>
		private Document m_document;
		#endregion

		#region ● Constructors
		// Creates a new PageCollection
		internal PageCollection(Document document)
		{
			m_document = document;
		}
		#endregion

		#region ● Nested classes

		// PageCollection enumerator class
		private class PageEnumerator : IEnumerator
		{
			#region ● Constructors
			public PageEnumerator(PageCollection pageCollection)
			{
				m_pageCollection = pageCollection;
				try
				{
					// The native enumerator is obtained once, here. These catch blocks discard the
					// inner exception entirely, unlike the collection methods, which keep its
					// message.
					m_enumerator = pageCollection.Document.NativeDocument.lu().tg();

				}
				catch
				{
					throw new PdfDocumentException("Could not enumerate the document pages.");
				}
			}
			#endregion

			#region ● Methods
			public bool MoveNext()
			{
				try
				{
					return m_enumerator.MoveNext();
				}
				catch
				{
					throw new PdfDocumentException("Could not move to the next page of the document.");
				}
			}
			public void Reset()
			{
				try
				{
					m_enumerator.Reset();
				}
				catch
				{
					throw new PdfDocumentException("Could not reset the enumeration of the document pages.");
				}
			}
			public Object Current
			{
				get
				{
					try
					{
						// Each native item is cast to IRenderOptions and wrapped anew on every
						// read of Current.
						return PdfPage.Create(m_pageCollection.Document, (evolib::IRenderOptions)m_enumerator.Current);
					}
					catch
					{
						throw new PdfDocumentException("Could not get the current page of the enumeration.");
					}
				}
			}
			#endregion

			#region ● Fields
			private PageCollection m_pageCollection;
			private IEnumerator m_enumerator;
			#endregion
		}
		#endregion

	}

	//
	// Summary:
	//     The base class for all the types of action that can be associated with
	//     an outline, link or form field
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public abstract class PdfAction
	{
		#region ● Fields

		/// <summary>
		/// This base constructor does not assign it.
		/// </summary>
		internal evolib::ISourceProvider nativeAction;

		#endregion

		#region ● Constructors

		//
		// Summary:
		//     The PdfAction constructor
		protected PdfAction()
		{
		}

		#endregion
	}
}
