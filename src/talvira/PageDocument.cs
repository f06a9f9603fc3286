/*
 * Loads an XML document from one or more content buffers resolved through a PdfObjectWriter, and
 * offers an editor over the document's data section. The constructor resolves the source. A list
 * alternates text names and wrapped references: their buffers are joined in order into one stream
 * and indexed by the name before them. A single buffer becomes CurrentPage and is loaded alone.
 * XmlEditor is created on first access to Editor, queries nodes through prefixed XPath, and
 * records whether any element was added.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;

namespace talvira
{
    [System.Reflection.DefaultMember("Item")]
    internal class PageDocument
    {
        #region Fields

        /// <summary>
        /// Assigned only in the constructor, after all bytes have been gathered.
        /// </summary>
        private XmlDocument document;
        private XmlEditor editor;
        private PdfObjectWriter writer;
        /// <summary>
        /// Set only when the source resolves to a single buffer and stays null when it resolves to
        /// a list.
        /// </summary>
        private ContentBuffer currentPage;
        /// <summary>
        /// Created only by ReadParts, so it stays null on the single-buffer path.
        /// </summary>
        private Hashtable buffers;

        #endregion

        #region Properties

        internal XmlEditor Editor
        {
            get
            {
                // Deferring creation means the namespace manager is built against the name table
                // of the already loaded document.
                if (editor == null)
                    editor = new XmlEditor(this);

                return editor;
            }
        }

        internal XmlDocument Document
        {
            get { return document; }
        }

        #endregion

        internal ContentBuffer CurrentPage
        {
            get { return this.currentPage; }
        }

        internal ContentBuffer GetBuffer(string name)
        {
            if (name == string.Empty)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));
            if (name == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));
            // The Hashtable indexer yields null for an unknown name, and the as cast yields null
            // for a value that is not a ContentBuffer.
            return this.buffers[name] as ContentBuffer;
        }

        internal ContentBuffer ᜀ(string name)
        {
            return this.GetBuffer(name);
        }

        public PageDocument(PdfObjectWriter objectWriter, IStreamState source)
        {
            if (objectWriter == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
            this.writer = objectWriter;
            // The resolved type decides how the XML bytes are collected, and any other type is
            // rejected below.
            IStreamState e = this.writer.Resolve(source);
            MemoryStream memoryStream;
            if (e is ElementList)
                memoryStream = this.ReadParts(e as ElementList);
            else if (e is ContentBuffer)
            {
                ContentBuffer be;
                this.currentPage = be = e as ContentBuffer;
                // WriteEntries is called before GetData both here and in ReadParts.
                be.WriteEntries();
                memoryStream = new MemoryStream();
                byte[] vs = be.GetData();
                memoryStream.Write(vs, 0, vs.Length);
            }
            else
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
            this.document = new XmlDocument();
            // With a null resolver, Load does not fetch external DTDs or entities referenced by
            // the markup.
            this.document.XmlResolver = null;
            // The writes left the position at the end, so without rewinding Load would start
            // reading past the data.
            memoryStream.Position = 0L;
            this.document.Load(memoryStream);
        }

        #region Helper Methods

        /// <summary>
        /// For the list [TextString a, Wrapper w1, TextString b, Wrapper w2], the stream holds the
        /// bytes of w1 followed by those of w2, and buffers maps a to w1's buffer and b to w2's
        /// buffer.
        /// </summary>
        private MemoryStream ReadParts(ElementList parts)
        {
            this.buffers = new Hashtable();
            string key = (string)null;
            MemoryStream memoryStream = new MemoryStream();
            IEnumerator enumerator = parts.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    IStreamState current = (IStreamState)enumerator.Current;
                    if (current is TextString)
                    {
                        // The name persists until the next TextString, so two wrappers in a row
                        // share it: both are appended, and the later one replaces the earlier one
                        // in buffers.
                        key = (current as TextString).Text;
                        continue;
                    }
                    if (current is Wrapper)
                    {
                        ContentBuffer obj = this.writer.Resolve(current) as ContentBuffer;
                        obj.WriteEntries();
                        byte[] vs = obj.GetData();
                        memoryStream.Write(vs, 0, vs.Length);
                        this.buffers[key] = obj;
                        continue;
                    }
                    // Any element that is neither a TextString nor a Wrapper stops the read.
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
                }
            }
            finally
            {
                // This disposes the enumerator the same way a foreach loop would.
                if (enumerator is IDisposable)
                    (enumerator as IDisposable).Dispose();
            }
            return memoryStream;
        }

        #endregion

        [System.Reflection.DefaultMember("Item")]
        internal class XmlEditor
        {
            private bool changed;
            private PageDocument owner;
            private XmlNamespaceManager namespaceManager;

            internal XmlNodeList SelectNodes2(string path)
            {
                if (path == string.Empty)
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));
                if (path == null)
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));
                // The path is relative to the data element, so form1/field becomes
                // //xfa:datasets/xfa:data/form1/field.
                return this.owner.Document.SelectNodes("//xfa:datasets/xfa:data/" + path, this.namespaceManager);
            }

            internal string Markup
            {
                // OuterXml includes the datasets element itself, not only its children.
                get { return this.owner.Document.SelectSingleNode("//xfa:datasets", this.namespaceManager).OuterXml; }
            }

            internal bool IsChanged
            {
                get { return this.changed; }
            }

            internal XmlNode Node
            {
                // The node is searched for again on every access, so it reflects the document as
                // it is now.
                get { return this.owner.Document.SelectSingleNode("//xfa:datasets/xfa:data", this.namespaceManager); }
            }

            #region Methods

            internal void MarkChanged()
            {
                this.changed = true;
            }

            internal void ᜁ()
            {
                this.MarkChanged();
            }

            internal bool ᜃ()
            {
                return this.IsChanged;
            }

            internal string ᜄ()
            {
                return this.Markup;
            }

            #endregion

            public XmlEditor(PageDocument pageDocument)
            {
                this.owner = pageDocument;
                this.namespaceManager = this.CreateNamespaceManager();
            }

            internal XmlNode AddElement(string name)
            {
                // The element is created without a namespace and is appended as the last child of
                // the data node.
                XmlNode node = this.owner.Document.CreateElement(name);
                this.Node.AppendChild(node);
                this.MarkChanged();
                return node;
            }

            #region Helper Method

            private XmlNamespaceManager CreateNamespaceManager()
            {
                // The manager shares the document's NameTable, so its prefixes are atomized with
                // the same table that XPath evaluation uses.
                XmlNamespaceManager namespaceManager = new XmlNamespaceManager(this.owner.Document.NameTable);
                namespaceManager.AddNamespace("xfa", "http://www.xfa.org/schema/xfa-data/1.0/");
                // Only the xfa prefix appears in the queries here, and xdp is registered alongside
                // it.
                namespaceManager.AddNamespace("xdp", "http://ns.adobe.com/xdp/");
                return namespaceManager;
            }

            #endregion
        }
    }
}
