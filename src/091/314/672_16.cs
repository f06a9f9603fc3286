using System.Runtime.InteropServices;
namespace EvoPdf
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PdfFormComboBox : PdfFormField
	{
		internal PdfFormComboBox(talvira.IMultiSelectable field, Document document) : base(field, document)
		{
			this.NativeField = field;
		}

		internal static PdfFormComboBox Create(talvira.IMultiSelectable field, Document document)
		{
			if (field == null)
			{
				throw new PdfDocumentException(ViewerPreferences.DecryptString("ê­³鼍봑鍗ꍱ芷놵⅌钖ᵜ騜롎玠찒蛦ꞈ謊왜⃖⍖覴궊鍄Ꚓ苌", 7));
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
					throw new PdfDocumentException(ViewerPreferences.DecryptString("ěꭿ鼡봕鍅", 11));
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
					result = PdfFont.FromNative(this.NativeField.GetFont());
				}
				catch
				{
					throw new PdfDocumentException(ViewerPreferences.DecryptString("ě꭯鼂봅鍗ꍱ苐놃⅁钖邷騙샣独읓蜩ꜧ薻廒", 11));
				}
				return result;
			}
			set
			{
				try
				{
					this.NativeField.SetFont(value.NativeFont);
				}
				catch
				{
					throw new PdfDocumentException(ViewerPreferences.DecryptString("", 0));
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
					throw new PdfDocumentException(ViewerPreferences.DecryptString("", 14));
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
					throw new PdfDocumentException(ViewerPreferences.DecryptString("", 10));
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
					throw new PdfDocumentException(ViewerPreferences.DecryptString("", 18));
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
					throw new PdfDocumentException(ViewerPreferences.DecryptString("", 8));
				}
			}
		}

		internal talvira.IMultiSelectable NativeField;
	}
}
