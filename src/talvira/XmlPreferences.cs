/*
 * Wraps the catalog's XML metadata stream, either one read from a loaded file or a new one that
 * registers itself as the catalog's Metadata entry. Document parses the stream lazily as UTF-8
 * after trimming NULs, a byte order mark and whitespace, or starts a new XML document when the
 * stream is empty. ApplyTo writes the XML back into the stream data only once Document has been
 * called.
 */
using System;
using System.Text;
using System.Xml;

namespace talvira
{
	//the XML metadata stream of the catalog (/Type /Metadata /Subtype /XML)
	internal class XmlPreferences : ContentBuffer
	{
		private PreferencesXmlWriter xml;
		private Document2 document;

		//the metadata stream read from a loaded file
		public XmlPreferences(ContentBuffer source) : base(source, source.GetData())
		{
			this.WriteEntries();
		}

		public XmlPreferences(PreferencesDictionary2 catalog)
		{
			if (catalog == null)
			{
				throw new ArgumentNullException("catalog");
			}
			this.document = catalog.Writer;
			this.Put("Type", new ViewerPreference("Metadata"));
			this.Put("Subtype", new ViewerPreference("XML"));
			catalog.Put("Metadata", new Wrapper(this));
		}

		public PreferencesXmlWriter Document()
		{
			if (this.xml == null)
			{
				byte[] data = this.GetData();
				if (data.Length > 0)
				{
					XmlDocument loaded = new XmlDocument();
					loaded.LoadXml(Encoding.UTF8.GetString(data).Trim('\0', '\ufeff', ' ', '\r', '\n', '\t'));
					this.xml = new PreferencesXmlWriter(loaded);
				}
				else
				{
					this.xml = new PreferencesXmlWriter(this.document);
				}
			}
			return this.xml;
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			if (this.xml != null)
			{
				this.SetData(Encoding.UTF8.GetBytes(this.xml.GetDocument().OuterXml));
			}
			base.ApplyTo(writer);
		}
	}
}
