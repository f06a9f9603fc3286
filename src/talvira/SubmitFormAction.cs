/*
 * Builds a submit-form action as dictionary entries. ApplyTo rejects a null writer, sets Fields,
 * S, F and Flags, then hands the writer to the base class. Flags holds the raw
 * NativeFormSubmitFlags value. IncludeNoValueFields is not stored separately but is read and
 * written as the Exclude bit of those flags, so the two properties always agree. The target URL is
 * wrapped in a file specification dictionary.
 */
using System;
using EvoPdf;

namespace talvira
{
	internal class SubmitFormAction : SizeProviderBase, IFormFieldData, ISourceProvider
	{
		private string url;

		private NativeFormSubmitFlags flags;

		private IFormControl[] fields;

		public NativeFormSubmitFlags Flags
		{
			get
			{
				return flags;
			}
			set
			{
				if (flags != value)
				{
					flags = value;
				}
			}
		}

		public string Url
		{
			get
			{
				return url;
			}
			set
			{
				if (url != value)
				{
					url = value;
				}
			}
		}

		public override ActionType Source2()
		{
			return ActionType.SubmitForm;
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

		public bool IncludeNoValueFields
		{
			get
			{
				// A clear Exclude bit reads as true, so a new instance, whose flags start at the
				// enum's zero value, reports true.
				return (flags & NativeFormSubmitFlags.Exclude) == 0;
			}
			set
			{
				if (value)
				{
					// Only the Exclude bit changes; every other flag bit is kept.
					flags &= ~NativeFormSubmitFlags.Exclude;
				}
				else
				{
					flags |= NativeFormSubmitFlags.Exclude;
				}
			}
		}

		public SubmitFormAction()
		{
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 3));
			}
			WriteEntries();
			base.ApplyTo(writer);
		}

		private void WriteEntries()
		{
			WriteFields();
			WriteType();
			WriteUrl();
			WriteFlags();
		}

		private void WriteFields()
		{
			// A null or empty array omits the Fields entry.
			if (fields == null || fields.Length == 0)
			{
				return;
			}
			ElementList list = new ElementList();
			for (int num = 0; num < fields.Length; num++)
			{
				PdfElement element = fields[num] as PdfElement;
				list.AppendItem(new Wrapper(element));
			}
			ViewerPreference key = CreateName("Fields");
			SetEntry(key, list);
		}

		private void WriteFlags()
		{
			ViewerPreference key = CreateName("Flags");
			// The whole flag set, including the Exclude bit, is written as one integer.
			PdfNumber value = new PdfNumber((int)flags);
			SetEntry(key, value);
		}

		private void WriteType()
		{
			ViewerPreference key = CreateName("S");
			ViewerPreference typeValue = CreateName(ConversionHelper.EnumToString(Source2()));
			SetEntry(key, typeValue);
		}

		private void WriteUrl()
		{
			// F is used twice: as the outer key for the file specification, and as the key for the
			// URL text inside it, beside FS set to URL.
			ViewerPreference urlKey = CreateName("F");
			ElementDictionary dictionary = new ElementDictionary();
			ViewerPreference key = CreateName("FS");
			ViewerPreference value = CreateName("URL");
			dictionary.SetEntry(key, value);
			// The F entry is written even when Url was never set.
			TextString text = new TextString(Url);
			dictionary.SetEntry(urlKey, text);
			SetEntry(urlKey, dictionary);
		}
	}
}
