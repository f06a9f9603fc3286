/*
 * Wraps a native multi-selectable field object as a combo box form field exposed to COM through a
 * dual class interface, and passes each property read and write straight through to that object.
 * Create is the checked way to build one: it rejects a null native field, and the constructor
 * gives the same object to the base class and to NativeField. Every setter except ListItems turns
 * any native failure into a PdfDocumentException naming the property. Of the getters, only Font
 * wraps its errors this way.
 */
using System.Runtime.InteropServices;
namespace EvoPdf
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PdfFormComboBox : PdfFormField
	{
		/// <summary>
		/// Keeping the field typed as IMultiSelectable lets the combo box members call its list and
		/// selection methods without a cast.
		/// </summary>
		internal PdfFormComboBox(talvira.IMultiSelectable field, Document document) : base(field, document)
		{
			this.NativeField = field;
		}

		internal static PdfFormComboBox Create(talvira.IMultiSelectable field, Document document)
		{
			// A null native field is reported here as a PdfDocumentException instead of failing
			// later on the first property access.
			if (field == null)
			{
				throw new PdfDocumentException("Could not create the form combo box.");
			}
			return new PdfFormComboBox(field, document);
		}

		public bool Editable
		{
			get
			{
				return this.NativeField.IsEditable();
			}
			set
			{
				try
				{
					this.NativeField.SetEditable(value);
				}
				catch
				{
					// The bare catch also traps non-CLS exceptions. The original error is not
					// attached as an inner exception.
					throw new PdfDocumentException("Could not set the Editable property of the combo box.");
				}
			}
		}

		public string[] ListItems
		{
			get
			{
				return this.NativeField.GetListItems();
			}
			set
			{
				this.NativeField.SetListItems(value);
			}
		}

		public PdfFont Font
		{
			get
			{
				PdfFont result;
				try
				{
					// A failure while reading the native font or while converting it with
					// FromNative produces the same PdfDocumentException.
					result = PdfFont.FromNative(this.NativeField.GetFont());
				}
				catch
				{
					throw new PdfDocumentException("Could not get the font of the combo box.");
				}
				return result;
			}
			set
			{
				try
				{
					// A null value makes value.NativeFont throw a NullReferenceException before
					// the native call, and the catch turns that into the exception whose message
					// mentions null.
					this.NativeField.SetFont(value.NativeFont);
				}
				catch
				{
					throw new PdfDocumentException("Could not set the font of the combo box. The font must not be null.");
				}
			}
		}

		public bool AllowMultiSelect
		{
			get
			{
				return this.NativeField.GetAllowMultiSelect();
			}
			set
			{
				try
				{
					this.NativeField.SetAllowMultiSelect(value);
				}
				catch
				{
					throw new PdfDocumentException("Could not set the AllowMultiSelect property of the combo box.");
				}
			}
		}

		public bool SortItems
		{
			get
			{
				return this.NativeField.GetSortItems();
			}
			set
			{
				try
				{
					this.NativeField.SetSortItems(value);
				}
				catch
				{
					throw new PdfDocumentException("Could not set the SortItems property of the combo box.");
				}
			}
		}

		public bool SpellChecking
		{
			get
			{
				return this.NativeField.GetSpellChecking();
			}
			set
			{
				try
				{
					this.NativeField.SetSpellChecking(value);
				}
				catch
				{
					throw new PdfDocumentException("Could not set the SpellChecking property of the combo box.");
				}
			}
		}

		public bool CommitOnSelectionChanged
		{
			get
			{
				return this.NativeField.GetCommitOnSelectionChanged();
			}
			set
			{
				try
				{
					this.NativeField.SetCommitOnSelectionChanged(value);
				}
				catch
				{
					throw new PdfDocumentException("Could not set the CommitOnSelectionChanged property of the combo box.");
				}
			}
		}

		/// <summary>
		/// Set once by the constructor and read by every property. It is the same object that was
		/// passed to the base class.
		/// </summary>
		internal talvira.IMultiSelectable NativeField;
	}
}
