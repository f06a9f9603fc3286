using System;

namespace EvoPdf
{
	/// <summary>
	/// The SubmitForm action sends data to a specified resource. For a traditional HTML form made up
	/// of name-value fields, the data would be a string encoded the same as in a GET request.
	/// So, for example, if the fields of an HTML form are first name and last name, the data might
	/// be 'FirstName=Joe&amp;LastName=Public'.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class PdfSubmitFormAction : PdfAction
	{
		#region Constructors

		/// <summary>
		/// Creates no native action, so the caller must assign both NativeAction and the base
		/// nativeAction.
		/// </summary>
		private PdfSubmitFormAction() : base()
		{
		}

		/// <summary>
		/// Constructs a form submit action object.
		/// </summary>
		public PdfSubmitFormAction(string url)
		{
			int errorContext = 18;
			try
			{
				NativeAction = talvira.Document2.newPdfSubmitFormAction();
				NativeAction.Url = url;
				// The typed handle and the base-class handle must refer to the same native object.
				this.nativeAction = NativeAction;
			}
			catch
			{
				throw new PdfDocumentException("Could not create the submit form action.");
			}
		}
		#endregion

		/// <summary>
		/// Gets or sets the URL to which the PdfSubmitFormAction action submits the fields in the PDF page's form.
		/// </summary>
		public string Url
		{
			get
			{
				return this.NativeAction.Url;
			}
			set
			{
				int errorContext = 11;
				// If no native action exists yet, one is created before the URL is stored. Both
				// handles are kept in sync, as in the constructor.
				if (this.NativeAction == null)
				{
					try
					{
						this.NativeAction = talvira.Document2.newPdfSubmitFormAction();
						this.NativeAction.Url = value;
						this.nativeAction = NativeAction;
					}
					catch
					{
						throw new PdfDocumentException("Could not set the URL of the submit form action.");
					}
				}
				else
				{
					try
					{
						this.NativeAction.Url = value;
					}
					catch
					{
						throw new PdfDocumentException("Could not set the URL of the submit form action.");
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the Submission Flags of the PdfSubmitFormAction action.
		/// </summary>
		public PdfFormSubmitFlags Flags
		{
			get
			{
				// The cast keeps the numeric value, so each flag must have the same value in the
				// public and the native enum.
				return (PdfFormSubmitFlags)this.NativeAction.Flags;
			}
			set
			{
				int errorContext = 1;
				try
				{
					this.NativeAction.Flags = (talvira.NativeFormSubmitFlags)value;
				}
				catch
				{
					throw new PdfDocumentException("Could not set the Flags property of the submit form action.");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the fields that have no value are included
		/// in the submitted data.
		/// </summary>
		public bool IncludeFields
		{
			get
			{
				return this.NativeAction.IncludeNoValueFields;
			}
			set
			{
				int errorContext = 13;
				try
				{
					this.NativeAction.IncludeNoValueFields = value;
				}
				catch
				{
					throw new PdfDocumentException("Could not set the IncludeFields property of the submit form action.");
				}
			}
		}

		/// <summary>
		/// Gets or sets the PDF form fields whose values should be submitted.
		/// </summary>
		public PdfFormField[] Fields
		{
			get
			{
				int errorContext = 10;
				if (this.NativeAction.Fields == null)
					return null;
				int i;
				try
				{
					PdfFormField[] result = new PdfFormField[NativeAction.Fields.Length];
					for (i = 0; i < NativeAction.Fields.Length; i++)
						result[i] = new PdfFormField(NativeAction.Fields[i], this.OwnerDocument);
					return result;
				}
				catch
				{
					throw new PdfDocumentException("Could not get the fields of the submit form action.");
				}
			}
			set
			{
				int errorContext = 9;
				if (value == null)
					return;
				// An empty array clears the native field list and keeps OwnerDocument. Null is
				// ignored and changes nothing.
				if (value.Length == 0)
				{
					this.NativeAction.Fields = new talvira.IFormControl[value.Length];
					return;
				}
				// This runs outside the try block. A null first element throws
				// NullReferenceException here, and it is not wrapped in PdfDocumentException.
				OwnerDocument = value[0].document;
				talvira.IFormControl[] result;
				int i;
				try
				{
					result = new talvira.IFormControl[value.Length];
					for (i = 0; i < value.Length; i++)
					{
						result[i] = value[i].nativeField;
					}
					NativeAction.Fields = result;
				}
				catch
				{
					throw new PdfDocumentException("Could not set the fields of the submit form action. The fields must not be null.");
				}
			}
		}

		#region Internal implementation

		internal talvira.IFormFieldData NativeAction;
		internal Document OwnerDocument;

		/// <summary>
		/// Wraps an existing native submit action through the private constructor. A null argument
		/// throws.
		/// </summary>
		internal static PdfSubmitFormAction FromNativeAction(talvira.IFormFieldData A_0)
		{
			int errorContext = 14;
			if (A_0 == null)
				throw new PdfDocumentException("Could not get the submit form action. The action is null.");
			PdfSubmitFormAction result = new PdfSubmitFormAction();
			result.NativeAction = A_0;
			result.nativeAction = A_0;
			return result;
		}
		#endregion
	}
}
