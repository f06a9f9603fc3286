using System.Runtime.InteropServices;
using talvira;

namespace EvoPdf
{
	/// <summary>
	/// The ResetFormAction class reset form action that
	/// resets a set of fields in a form to their default value. 
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PdfResetFormAction : PdfAction
	{
		/// <summary>
		/// Creates a resets a set of fields in a form to their default value. 
		/// </summary>
		public PdfResetFormAction() : base()
		{
			try
			{
				nativeForm = Document2.CreateResetFormAction();
				nativeAction = nativeForm;
			}
			catch
			{
				throw new PdfDocumentException("Could not create the reset form action.");
			}
		}

		internal IOutlineContainer nativeForm;
		
		internal Document formDocument;

		/// <summary>
		/// Wraps an existing native reset action. A null argument throws instead of returning null.
		/// </summary>
		internal static PdfResetFormAction FromNative(IOutlineContainer A_0)
		{
			if (A_0 != null)
			{
               	// The parameterless constructor runs first and creates a new native action, which
               	// the initializer then replaces with the wrapped one. Both handles must point at
               	// the same object.
               	return new PdfResetFormAction(){nativeForm = A_0, nativeAction = A_0};
			}
            throw new PdfDocumentException("Could not get the reset form action. The action is null.");			
		}

		/// <summary>
		/// It specifies whether or not the fields that are being reset are included or excluded from resetting.
		/// </summary>
		public bool IncludeFields
		{
			get
			{ 
				return nativeForm.IncludeNoValueFields();
			}
			set
			{ 
				try
				{
					nativeForm.IncludeNoValueFields(value);
				}
				catch
				{
					throw new PdfDocumentException("Could not set the IncludeFields property of the reset form action.");
				}
			}
		}

		/// <summary>
		/// It specifies the fields that this action acts on. 
		/// </summary>
		public PdfFormField[] Fields
		{
			get
			{
				if(nativeForm.Fields() == null)
				{
					return null;
				}
                // formDocument is set only by the Fields setter, so wrappers get null here until
                // Fields has been assigned on this instance.
                PdfFormField[] fields = new PdfFormField[nativeForm.Fields().Length];
				try
				{
                    for (int i = 0; i < nativeForm.Fields().Length; i++)
					{
						fields[i] = new PdfFormField(nativeForm.Fields()[i], formDocument);
					}
				}
				catch
				{
					throw new PdfDocumentException("Could not get the fields of the reset form action.");
				} 
				return fields;
			}
			set
			{
				// Null is ignored and keeps the current fields. An empty array clears them and
				// leaves formDocument unchanged.
				if(value == null)
				{
                    return;
				}
				if(value.Length != 0)
				{
					// The owning document comes from the first field only, so all fields must
					// belong to the same document.
					formDocument = value[0].document;
				}
				IFormControl[] controls = new IFormControl[value.Length];
				try
				{
                    for (int i = 0; i < value.Length; i++)
					{
						controls[i] = value[i].nativeField;
					}
					nativeForm.Fields(controls);
				}
				catch
				{
					// A null element throws when its nativeField is read, and that lands here.
					throw new PdfDocumentException("Could not set the fields of the reset form action. The fields must not be null.");
				}
			}
		}
	}
}
