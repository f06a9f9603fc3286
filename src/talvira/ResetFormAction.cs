/*
 * Builds a reset-form action as dictionary entries. ApplyTo rejects a null writer, sets the
 * Fields, Flags and S entries, then hands the writer to the base class. The field list and the
 * include flag are plain state. They are set through the public properties or through the
 * IOutlineContainer methods, which forward to those same properties.
 */
using System;
using EvoPdf;

namespace talvira
{
	internal class ResetFormAction : SizeProviderBase, IOutlineContainer, ISourceProvider
	{
		private IFormControl[] fields;

		private bool includeNoValueFields;

		public bool IncludeNoValueFields
		{
			get
			{
				return includeNoValueFields;
			}
			set
			{
				includeNoValueFields = value;
			}
		}

		public override ActionType Source2()
		{
			return ActionType.ResetForm;
		}

		public IFormControl[] Fields
		{
			get
			{
				return fields;
			}
			set
			{
				if (fields != value)
				{
					fields = value;
				}
			}
		}

		bool IOutlineContainer.IncludeNoValueFields() { return IncludeNoValueFields; }

		void IOutlineContainer.IncludeNoValueFields(bool value) { IncludeNoValueFields = value; }

		IFormControl[] IOutlineContainer.Fields() { return Fields; }

		void IOutlineContainer.Fields(IFormControl[] value) { Fields = value; }

		public ResetFormAction()
		{
			// Defaulting to true means Flags is written as 0 unless a caller clears this.
			includeNoValueFields = true;
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 12));
			}
			// Entries are set on this object before the base ApplyTo receives the writer.
			WriteEntries();
			base.ApplyTo(writer);
		}

		private void WriteEntries()
		{
			WriteFields();
			WriteFlags();
			WriteType();
		}

		private void WriteFields()
		{
			// A null or empty array writes no Fields entry at all.
			if (fields == null || fields.Length == 0)
			{
				return;
			}
			ElementList list = new ElementList();
			for (int num = 0; num < fields.Length; num++)
			{
				// A control that is not a PdfElement yields null here, and that null is still
				// wrapped and appended.
				PdfElement element = fields[num] as PdfElement;
				list.AppendItem(new Wrapper(element));
			}
			ViewerPreference key = CreateName("Fields");
			SetEntry(key, list);
		}

		private void WriteType()
		{
			ViewerPreference key = CreateName("S");
			ViewerPreference typeValue = CreateName(ConversionHelper.EnumToString(Source2()));
			SetEntry(key, typeValue);
		}

		private void WriteFlags()
		{
			ViewerPreference key = CreateName("Flags");
			int flagValue;
			// True maps to 0 and false to 1; no other value is ever written.
			if (IncludeNoValueFields)
			{
				flagValue = 0;
			}
			else
			{
				flagValue = 1;
			}
			PdfNumber value = new PdfNumber(flagValue);
			SetEntry(key, value);
		}
	}
}
