/*
 * Reads and writes the document information entries. Text values are kept as TextString entries
 * under fixed keys, with Creator stored under "Producer", and dates as DateSetting entries. Every
 * setter does nothing when the document mode is ReadOnly; otherwise it re-registers the dictionary
 * with the writer when one was given. Link lazily finds or creates the document's XML preferences
 * object and returns its document.
 */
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
				return ReadText("Title");
			}
			set
			{
				StoreText("Title", value);
			}
		}

		public string Author
		{
			get
			{
				return ReadText("Author");
			}
			set
			{
				StoreText("Author", value);
			}
		}

		public string Subject
		{
			get
			{
				return ReadText("Subject");
			}
			set
			{
				StoreText("Subject", value);
			}
		}

		public string Keywords
		{
			get
			{
				return ReadText("Keywords");
			}
			set
			{
				StoreText("Keywords", value);
			}
		}

		public string Creator
		{
			get
			{
				return ReadText("Producer");
			}
			set
			{
				StoreText("Producer", value);
			}
		}

		/// <summary>
		/// A DateSetting entry wins. Otherwise the text is parsed as D: followed by 14 digits,
		/// keeping only its first 16 characters so any zone suffix is dropped. A missing, empty or
		/// unparseable value gives the current time.
		/// </summary>
		public DateTime CreationDate
		{
			get
			{
				string text = null;
				TextString pemstring = null;
				DateSetting pemPV = GetEntry("CreationDate") as DateSetting;
				if (pemPV != null)
				{
					return pemPV.Date;
				}
				pemstring = GetEntry("CreationDate") as TextString;
				if (pemstring == null)
				{
					return DateTime.Now;
				}
				text = pemstring.Text;
				if (text == null || text == string.Empty)
				{
					return DateTime.Now;
				}
				try
				{
					return DateTime.ParseExact(text.Length > 16 ? text.Substring(0, 16) : text, "'D:'yyyyMMddHHmmss", null);
				}
				catch
				{
					return DateTime.Now;
				}
			}
			set
			{
				StoreDate("CreationDate", value);
			}
		}

		/// <summary>
		/// Write-only: there is no getter.
		/// </summary>
		public DateTime ModificationDate
		{
			set
			{
				StoreDate("ModDate", value);
			}
		}

		/// <summary>
		/// Cached after the first call. It reuses the preferences' OptionalContent when present and
		/// otherwise creates one and adds it to the document. The result is registered with the
		/// writer only on that first call.
		/// </summary>
		public PreferencesXmlWriter Link
		{
			get
			{
				PreferencesDictionary2 preferences = document.GetPreferences();
				if (xmlPreferences == null)
				{
					if (preferences.OptionalContent != null)
					{
						xmlPreferences = preferences.OptionalContent;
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

		/// <summary>
		/// Method forms of the properties above, with the same read-only and registration rules.
		/// </summary>
		public string mf() => Title;
		public void mg(string value) => Title = value;
		public string mh() => Author;
		public void mi(string value) => Author = value;
		public string mj() => Subject;
		public void mk(string value) => Subject = value;
		public string ml() => Keywords;
		public void mm(string value) => Keywords = value;
		public string mn() => Creator;
		public void mo(string value) => Creator = value;
		public DateTime mp() => CreationDate;
		public void mq(DateTime value) => CreationDate = value;
		public void SetTitle(string value) => Title = value;
		public void SetAuthor(string value) => Author = value;
		public void SetSubject(string value) => Subject = value;
		public void SetKeywords(string value) => Keywords = value;
		public void SetProducer(string value) => Creator = value;
		public void SetCreationDate(DateTime value) => CreationDate = value;

		/// <summary>
		/// Without a writer, MarkChanged registers nothing.
		/// </summary>
		public DocumentInfo(Document2 document)
		{
			if (document == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));
			}
			this.document = document;
		}

		/// <summary>
		/// Copies the source entries through the base constructor and renders them with the writer
		/// right away.
		/// </summary>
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

		/// <summary>
		/// A missing entry, or one that is not a TextString, reads as an empty string.
		/// </summary>
		private string ReadText(string key)
		{
			TextString pemPV = GetEntry(key) as TextString;
			if (pemPV == null)
			{
				return string.Empty;
			}
			return pemPV.Text;
		}

		/// <summary>
		/// A new key gets a new TextString, and an existing TextString is updated in place. An
		/// existing entry of another type is left unchanged, but the dictionary is still
		/// re-registered.
		/// </summary>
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
					entry.Text = value;
				}
			}
			MarkChanged();
		}

		/// <summary>
		/// Always replaces the entry with a new DateSetting, whatever it held before.
		/// </summary>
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
