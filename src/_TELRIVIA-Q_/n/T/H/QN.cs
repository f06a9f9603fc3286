using System;
using EvoPdf;


namespace talvira
{
	internal class DocumentInfo : ElementDictionary, IDocumentInfo
	{
		private Document2 document;
		private PdfObjectWriter writer;
		private XmlPreferences xmlPreferences;

		public string Title
		{
			get
			{
				return ReadText(EvoPdf.ViewerPreferences.DecryptString("", 6));
			}
			set
			{
				StoreText(EvoPdf.ViewerPreferences.DecryptString("", 19), value);
			}
		}

		public string Author
		{
			get
			{
				return ReadText(EvoPdf.ViewerPreferences.DecryptString("", 13));
			}
			set
			{
				StoreText(EvoPdf.ViewerPreferences.DecryptString("", 5), value);
			}
		}

		public string Subject
		{
			get
			{
				return ReadText(EvoPdf.ViewerPreferences.DecryptString("", 16));
			}
			set
			{
				StoreText(EvoPdf.ViewerPreferences.DecryptString("", 17), value);
			}
		}

		public string Keywords
		{
			get
			{
				return ReadText(EvoPdf.ViewerPreferences.DecryptString("", 14));
			}
			set
			{
				StoreText(EvoPdf.ViewerPreferences.DecryptString("", 1), value);
			}
		}

		public string Creator
		{
			get
			{
				return ReadText(EvoPdf.ViewerPreferences.DecryptString("", 0));
			}
			set
			{
				StoreText(EvoPdf.ViewerPreferences.DecryptString("", 1), value);
			}
		}

		public DateTime CreationDate
		{
			get
			{
				string text = null;
				TextString pemstring = null;
				DateSetting pemPV = GetEntry(EvoPdf.ViewerPreferences.DecryptString("", 3)) as DateSetting;
				if (pemPV != null)
				{
					return pemPV.Date();
				}
				pemstring = GetEntry(EvoPdf.ViewerPreferences.DecryptString("", 3)) as TextString;
				if (pemstring == null)
				{
					return DateTime.Now;
				}
				text = pemstring.Text();
				if (text == null || text == string.Empty)
				{
					return DateTime.Now;
				}
				try
				{
					return DateTime.ParseExact(text, EvoPdf.ViewerPreferences.DecryptString("", 3), null);
				}
				catch
				{
					return DateTime.Now;
				}
			}
			set
			{
				StoreDate(EvoPdf.ViewerPreferences.DecryptString("", 8), value);
			}
		}

		public DateTime ModificationDate
		{
			set
			{
				StoreDate(EvoPdf.ViewerPreferences.DecryptString("", 4), value);
			}
		}

		public PreferencesXmlWriter Link
		{
			get
			{
				PreferencesDictionary2 preferences = document.GetPreferences();
				if (xmlPreferences == null)
				{
					if (preferences.OptionalContent() != null)
					{
						xmlPreferences = preferences.OptionalContent();
					}
					else
					{
						xmlPreferences = new XmlPreferences(preferences);
						document.AddObject(xmlPreferences);
					}
					if (writer != null)
					{
						writer.AppendNode(xmlPreferences);
					}
				}
				return xmlPreferences.Document();
			}
		}

		public DocumentInfo(Document2 document)
		{
			if (document == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));
			}
			this.document = document;
		}

		internal DocumentInfo(Document2 document, PdfObjectWriter writer, ElementDictionary source) : base(source)
		{
			if (document == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));
			}
			this.document = document;
			this.writer = writer;
			Render(this.writer);
		}

		private string ReadText(string key)
		{
			TextString pemPV = GetEntry(key) as TextString;
			if (pemPV == null)
			{
				return string.Empty;
			}
			return pemPV.Text();
		}

		private void StoreText(string key, string value)
		{
			if (document.GetMode() == ZoomMode2.ReadOnly)
			{
				return;
			}
			TextString entry = null;
			if (!ContainsName(key))
			{
				entry = new TextString(value);
				Add(key, entry);
			}
			else
			{
				entry = GetEntry(key) as TextString;
				if (entry != null)
				{
					entry.Text(value);
				}
			}
			MarkChanged();
		}

		private void StoreDate(string key, DateTime value)
		{
			if (document.GetMode() == ZoomMode2.ReadOnly)
			{
				return;
			}
			DateSetting pem = new DateSetting(value);
			Put(key, pem);
			MarkChanged();
		}

		private void MarkChanged()
		{
			if (writer != null)
			{
				writer.AppendNode(this);
			}
		}
	}
}
