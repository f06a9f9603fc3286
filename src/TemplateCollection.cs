using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using talvira;

namespace EvoPdf
{
	/// <summary>
	/// Represents a collection of Templates. A Template represents a visual pdf element that can be added
	/// on pdf pages.
	/// </summary>	
	[ClassInterfaceAttribute(ClassInterfaceType.AutoDual)]
	public class TemplateCollection
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the EvoPdf.TemplateCollection class
		/// </summary>
		internal TemplateCollection(Document document)
		{
			try
			{
				_document = document;
				_docInternal = document.NativeDocument.Templates();
			}
			catch(Exception e)
			{
				throw new PdfDocumentException("Error on Create TemplateCollection. Exception: " + e.Message);
			}
		}		

		#endregion Constructors

		#region Public methods
		
		/// <summary>
		/// Returns an System.Collections.IEnumerator that can iterate through the collection
		/// </summary>
		/// <returns>An System.Collections.IEnumerator object that can be used to iterate through templates</returns>
		public IEnumerator GetEnumerator()
		{
			return new TemplateEnumerator(this);
		}	
		
		#endregion Public methods

		#region Public properties

		/// <summary>
		/// Gets the Template at the specified position from the current TemplateCollection
		/// </summary>
		public Template this[int templateIndex]
		{
			get
			{
				Template iTemplate = null;
				ElementLayout pdfDocTemplate;
				
				try
				{
					pdfDocTemplate = _docInternal.GetElement(templateIndex);
				}
				catch(Exception e)
				{
					throw new PdfDocumentException("Error on get template. Exception: " + e.Message);
				}

				if (pdfDocTemplate != null)
				{
					iTemplate = Template.Create(_document, pdfDocTemplate);
				}

				return iTemplate;
			}
		}
		
		/// <summary>
		/// Gets the number of templates in current TemplateCollection
		/// </summary>
		public int Count 
		{
			get
			{
				int templatesCount = 0;
				
				try
				{
					templatesCount = _docInternal.Count();
				}
				catch(Exception e)
				{
					throw new PdfDocumentException("Error on get templates count. Exception: " + e.Message);
				}
				
				return templatesCount;
			}
		}

		/// <summary>
		/// Gets or sets the page header template.
		/// </summary>
		internal Template HeaderTemplate
		{
			get
			{
                if (_docInternal == null || _docInternal.Header() == null)
				{
					return null;
				}
				
				// return the member value
				return Template.Create(_document, _docInternal.Header());
			}
			set 
            {
                try {
                    _docInternal.SetHeader(value.Core);
                }
                catch (Exception e) {
                    throw new PdfDocumentException("Error on get header template. Exception: " + e.Message);
                }
            }
		}
		
		/// <summary>
		/// Gets or sets the page footer template.
		/// </summary>
		internal Template FooterTemplate
		{
			get
			{
				if (_docInternal == null || _docInternal.Footer() == null)
				{
				    return null;					
				}
                // return the member value
                return Template.Create(_document, _docInternal.Footer());
			}
			set
            {
                try {
                    _docInternal.SetFooter(value.Core);
                }
                catch (Exception e) {
                    throw new PdfDocumentException("Error on get footer template. Exception: " + e.Message);
                }
            }	
		}
		
		#endregion Public properties

		#region Public methods
		
		/// <summary>
		/// Creates a new template with the given size and adds it at the end of the current collection
		/// </summary>
		/// <param name="width">The template width</param>
		/// <param name="height">The template height</param>
		/// <returns>The new template</returns>
		public Template AddNewTemplate(float width, float height)
		{
			Template template = null;
			ElementLayout pdfDocTemplate;

			try
			{
				pdfDocTemplate = _docInternal.AddElement(new SizeF(width, height));
			}
			catch(Exception e)
			{
				throw new PdfDocumentException("Error on AddNewTemplate. Exception: " + e.Message);
			}

			template = Template.Create(_document, pdfDocTemplate);
			
			pdfDocTemplate.AddChangedHandler(new ChangeHandler(BeforeRenderTemplateInPdfpage));

			return template;
		}

		/// <summary>
		/// Creates a new template with the given bounds and adds it at the end of the current collection
		/// </summary>
		/// <param name="bounds">The template bounds</param>
		/// <returns>The new template</returns>
		public Template AddNewTemplate(RectangleF bounds)
		{
			ElementLayout pdfDocTemplate;

			try
			{
				pdfDocTemplate = _docInternal.AddElement(bounds);
				pdfDocTemplate.AddChangedHandler(new ChangeHandler(BeforeRenderTemplateInPdfpage));
			}
			catch(Exception e)
			{
				throw new PdfDocumentException("Error on AddNewTemplate. Exception: " + e.Message);
			}
			
			return Template.Create(_document, pdfDocTemplate);
		}
		
		#endregion	

		private void BeforeRenderTemplateInPdfpage(Slot2 renderInfo)
		{
			IEnumerator enumerator = renderInfo.Target().ExtraItems.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Template template = (Template)enumerator.Current;
					BeforeRenderTemplateInPdfPageParams beforeRenderTemplateInPdfPageParams = new BeforeRenderTemplateInPdfPageParams(_document.Pages[renderInfo.Index()], renderInfo.Index());
					template.RaiseBeforeRenderInPdfPage(beforeRenderTemplateInPdfPageParams);

					if (beforeRenderTemplateInPdfPageParams.CancelRender)
					{
						renderInfo.SetCancelRender(true);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		#region Private fields

		private Document 	_document		= null;
		private ElementGroup	_docInternal	= null;
		
		#endregion Private fields

		#region Helper Class for Enumerator Interface
		
		/// <summary>
		/// Implements an enumerator for Template class that support a simple iteration over the TemplateCollection.
		/// </summary>
		private class TemplateEnumerator : IEnumerator
		{
			private TemplateCollection 	_templateCollection = null;
			private IEnumerator 	_templateCollection_Internal = null;
			
			public TemplateEnumerator(TemplateCollection templates)
			{
				_templateCollection = templates;
				try
				{
					_templateCollection_Internal = templates._docInternal.Elements().GetEnumerator();
				} 
				catch
				{
					throw new PdfDocumentException("Error on TemplateCollectEnumerator constructor.");
				}
			}

			public bool MoveNext()
			{			
				bool hasNextValue;
				try
				{
					hasNextValue = _templateCollection_Internal.MoveNext();
				}
				catch
				{
					throw new PdfDocumentException("Error on MoveNext.");
				}
				
				return hasNextValue;
			}

			public void Reset()
			{			
				try
				{
					_templateCollection_Internal.Reset();
				}
				catch
				{
					throw new PdfDocumentException("Error on PageCollectEnumeratRreset.");
				}
			}

			public object Current
			{
				get
				{				
					Template templ;
					try
					{
						templ = Template.Create(_templateCollection._document, (ElementLayout)_templateCollection_Internal.Current);
					}
					catch
					{
						throw new PdfDocumentException("Error on Current.");
					}
					
					return templ;
				}
			}
		}
		
		#endregion Helper Class		
	}
}
