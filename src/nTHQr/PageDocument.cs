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

        private XmlDocument document;
        private XmlEditor editor;
        private PdfObjectWriter writer;
        private ContentBuffer currentPage;
        private Hashtable buffers;

        #endregion

        #region Properties

        internal XmlEditor Editor
        {
            get
            {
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
            return this.buffers[name] as ContentBuffer;
        }

        public PageDocument(PdfObjectWriter objectWriter, IStreamState source)
        {
            if (objectWriter == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
            this.writer = objectWriter;
            IStreamState e = this.writer.Resolve(source);
            MemoryStream memoryStream;
            if (e is ElementList)
                memoryStream = this.ReadParts(e as ElementList);
            else if (e is ContentBuffer)
            {
                ContentBuffer be;
                this.currentPage = be = e as ContentBuffer;
                be.WriteEntries();
                memoryStream = new MemoryStream();
                byte[] vs = be.GetData();
                memoryStream.Write(vs, 0, vs.Length);
            }
            else
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
            this.document = new XmlDocument();
            this.document.XmlResolver = null;
            memoryStream.Position = 0L;
            this.document.Load(memoryStream);
        }

        #region Helper Methods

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
                        key = (current as TextString).Text();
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
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
                }
            }
            finally
            {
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
                return this.owner.Document.SelectNodes(EvoPdf.ViewerPreferences.DecryptString("", 19) + path, this.namespaceManager);
            }

            internal string Markup
            {
                get { return this.owner.Document.SelectSingleNode(EvoPdf.ViewerPreferences.DecryptString("", 1), this.namespaceManager).OuterXml; }
            }

            internal bool IsChanged
            {
                get { return this.changed; }
            }

            internal XmlNode Node
            {
                get { return this.owner.Document.SelectSingleNode(EvoPdf.ViewerPreferences.DecryptString("", 18), this.namespaceManager); }
            }

            #region Methods

            internal void MarkChanged()
            {
                this.changed = true;
            }

            #endregion

            public XmlEditor(PageDocument pageDocument)
            {
                this.owner = pageDocument;
                this.namespaceManager = this.CreateNamespaceManager();
            }

            internal XmlNode AddElement(string name)
            {
                XmlNode node = this.owner.Document.CreateElement(name);
                this.Node.AppendChild(node);
                this.MarkChanged();
                return node;
            }

            #region Helper Method

            private XmlNamespaceManager CreateNamespaceManager()
            {
                XmlNamespaceManager namespaceManager = new XmlNamespaceManager(this.owner.Document.NameTable);
                namespaceManager.AddNamespace(EvoPdf.ViewerPreferences.DecryptString("", 9), EvoPdf.ViewerPreferences.DecryptString("", 9));
                namespaceManager.AddNamespace(EvoPdf.ViewerPreferences.DecryptString("", 9), EvoPdf.ViewerPreferences.DecryptString("", 9));
                return namespaceManager;
            }

            #endregion
        }
    }
}
