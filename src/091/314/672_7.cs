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
					throw new PdfDocumentException(string.Format(ViewerPreferences.DecryptString("絊竜轜젝ஞ磠敢载翤覦編蠪묬霮", 19), new object[0]));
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
					throw new PdfDocumentException(string.Format(ViewerPreferences.DecryptString("絊竜轜젝ஞ磠敟载翊覤緪蠖묖霰", 16), new object[0]));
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
				throw new PdfDocumentException(string.Format(ViewerPreferences.DecryptString("絋竝轞젋ஈ磞敡载翜覡緔蠳묜", 16), new object[0]));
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
				if (formField.nativeField is talvira.PdfElement && this[formField.Name] == null)
					((talvira.PdfElement)formField.nativeField).Bind(this.document.NativeDocument);
				this.form.nativeForm.GetFields().AddField(formField.nativeField);
			}
			catch
			{
				throw new PdfDocumentException(string.Format(ViewerPreferences.DecryptString("絋竝轞젋ஈ磔敪载翜覃緩蠦묊霴", 6), new object[0]));
			}
		}

		private PdfForm form;

		private Document document;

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
					throw new PdfDocumentException(ViewerPreferences.DecryptString("絊竜轛젚ஞ磞敡载翔覡緛蠴묞霴Ē掅捩眯胙橧", 10));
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
					throw new PdfDocumentException(ViewerPreferences.DecryptString("絊竝轟젍ⱷम翓褀蜛羷郶", 19));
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
					throw new PdfDocumentException(ViewerPreferences.DecryptString("絊竜轛젚ஞ磔敡载翖覀", 19));
				}
			}

			public object Current
			{
				get
				{
					object result;
					try
					{
						result = new PdfFormField((IFormControl)this.innerEnumerator.Current, this.collection.document);
					}
					catch
					{
						throw new PdfDocumentException(ViewerPreferences.DecryptString("絊竜轚젎户मח褆蜎羕俽", 18));
					}
					return result;
				}
			}

			private PdfFormFieldsCollection collection;

			private IEnumerator innerEnumerator;
		}
	}
}
