/*
 * Presents a form's fields as an enumerable, indexable collection of PdfFormField wrappers over
 * the native field list. Each lookup, Add, Remove and enumerator calls form.nativeForm.GetFields()
 * afresh. Each access builds a new PdfFormField, so two reads of one field give two distinct
 * wrapper objects. The index and name lookups return null when the native list yields no field.
 * Native failures surface as PdfDocumentException.
 */
using System.Collections;
using System.Runtime.InteropServices;
using talvira;
namespace EvoPdf
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PdfFormFieldsCollection : IEnumerable
	{
		internal PdfFormFieldsCollection(PdfForm form)
		{
			this.form = form;
			// Every wrapper that is built later by the indexers or the enumerator gets this
			// document.
			this.document = form.Document;
		}

		public IEnumerator GetEnumerator()
		{
			return new PdfFormFieldsCollection.FormFieldEnumerator(this);
		}

		public PdfFormField this[int index]
		{
			get
			{
				IFormControl formControl;
				try
				{
					formControl = this.form.nativeForm.GetFields().GetFieldAt(index);
				}
				catch
				{
					// Any native failure is reported as an out-of-range index. Format has no
					// placeholders here, so it returns the text unchanged.
					throw new PdfDocumentException(string.Format("Could not get the form field at the given index. The index is out of range.", new object[0]));
				}
				if (formControl == null)
				{
					return null;
				}
				return new PdfFormField(formControl, this.document);
			}
		}

		public PdfFormField this[string fieldName]
		{
			get
			{
				IFormControl formControl = default(IFormControl);
				// A null name returns null without touching the native list.
				if (fieldName == null)
				{
					return null;
				}
				try
				{
					formControl = this.form.nativeForm.GetFields().GetFieldByName(fieldName);
				}
				catch
				{
					throw new PdfDocumentException(string.Format("Could not get the form field with the given name. The name must not be empty.", new object[0]));
				}
				if (formControl == null)
				{
					return null;
				}
				return new PdfFormField(formControl, this.document);
			}
		}

		public void Remove(PdfFormField formField)
		{
			if (formField == null)
			{
				return;
			}
			try
			{
				this.form.nativeForm.GetFields().RemoveField(formField.nativeField);
			}
			catch
			{
				throw new PdfDocumentException(string.Format("Could not remove the form field from the form.", new object[0]));
			}
		}

		public void Add(PdfFormField formField)
		{
			if (formField == null)
			{
				return;
			}
			try
			{
				// Binding to the native document happens only when the field is a
				// talvira.PdfElement and the string indexer finds no field with its name. A null
				// Name makes that indexer return null, so such a field is bound. AddField then
				// runs in every case, duplicates included.
				if (formField.nativeField is talvira.PdfElement && this[formField.Name] == null)
					((talvira.PdfElement)formField.nativeField).Bind(this.document.NativeDocument);
				this.form.nativeForm.GetFields().AddField(formField.nativeField);
			}
			catch
			{
				throw new PdfDocumentException(string.Format("Could not add the form field to the form.", new object[0]));
			}
		}

		private PdfForm form;

		private Document document;

		/// <summary>
		/// Adapts the native field enumerator, which it obtains once at construction. Each read of
		/// Current wraps the native item in a new PdfFormField tied to the collection's document.
		/// </summary>
		private class FormFieldEnumerator : IEnumerator
		{
			public FormFieldEnumerator(PdfFormFieldsCollection collection)
			{
				this.collection = collection;
				try
				{
					this.innerEnumerator = collection.form.nativeForm.GetFields().GetEnumerator();
				}
				catch
				{
					throw new PdfDocumentException("Could not enumerate the form fields.");
				}
			}

			public bool MoveNext()
			{
				bool result;
				try
				{
					result = this.innerEnumerator.MoveNext();
				}
				catch
				{
					throw new PdfDocumentException("Could not move to the next form field.");
				}
				return result;
			}

			public void Reset()
			{
				try
				{
					this.innerEnumerator.Reset();
				}
				catch
				{
					throw new PdfDocumentException("Could not reset the form fields enumerator.");
				}
			}

			public object Current
			{
				get
				{
					object result;
					try
					{
						// A failed cast to IFormControl or any error while reading the native
						// Current is reported as a PdfDocumentException.
						result = new PdfFormField((IFormControl)this.innerEnumerator.Current, this.collection.document);
					}
					catch
					{
						throw new PdfDocumentException("Could not get the current form field.");
					}
					return result;
				}
			}

			private PdfFormFieldsCollection collection;

			private IEnumerator innerEnumerator;
		}
	}
}
