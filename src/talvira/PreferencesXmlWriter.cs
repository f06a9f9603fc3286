/*
 * Builds and holds an XmlDocument of viewer preferences, either generated from a Document2 or
 * adopted from an existing XmlDocument. Generation runs Init, which adds a processing instruction,
 * a root element, a fileType element (with a subType child when the Document2's zoom mode is
 * FitWidth) and a closing processing instruction, in that order. Elements and attributes are made
 * through CreateElement2 and CreateAttribute2. Both send every prefix through one
 * XmlNamespaceManager, so a prefix keeps the first URI it was registered with. Adopting a document
 * clears the fields and walks its elements to register their prefixes.
 */
namespace talvira
{
	using System;
	using System.Xml;

	/// <summary>
	/// This class is wrapper arround .Net XmlDocument class and provides some usefull
	/// methods for creating xml documents for viewer preferences
	/// </summary>
	internal class PreferencesXmlWriter
	{
		/// <summary>
		/// Source of the zoom mode; it stays null for the parameterless and XmlDocument
		/// constructors, so the subType branch is then skipped.
		/// </summary>
		private Document2 root;
		private XmlDocument document;
		/// <summary>
		/// Shared prefix table for XPath queries and for ResolveNamespace; it is rebuilt whenever
		/// the document is replaced.
		/// </summary>
		private XmlNamespaceManager namespaceManager;
		private object viewerOptions;


		public Document2 GetRoot()
		{
			return root;
		}

		public XmlDocument GetDocument()
		{
			return document;
		}

		public XmlNamespaceManager GetNamespaceManager()
		{
			return namespaceManager;
		}

		internal XmlElement SelectElement()
		{
			XmlNode node = GetDocument().SelectSingleNode("/*", GetNamespaceManager());
			// Sanity check for debugging 
			if(node == null)
				throw new Exception("No Document element");
			return node as XmlElement;
		}
		
		public PreferencesXmlWriter()
		{
			Init();
		}

		public PreferencesXmlWriter(Document2 root)
		{
			this.root = root;
			Init();
		}

		public PreferencesXmlWriter(XmlDocument document)
		{
			if(document == null)
				throw new Exception("document cannot be null");

			// Init is skipped here: the adopted document is used as given and root stays null.
			SetDocument(document);
		}

		public void SetDocument(XmlDocument document)
		{
			if(document == null)
				throw new Exception("document cannot be null");

			// Drops the old document, manager and options first, so nothing from a previous
			// document survives the swap.
			FreeResources();

			this.document = document;

			// The manager has to share the new document's name table, so it is created only after
			// the assignment.
			namespaceManager = new XmlNamespaceManager(this.document.NameTable);

			CheckNamespaces(this.document.DocumentElement, namespaceManager);
		}

		private void Init()
		{
			// create document
			document = new XmlDocument();

			// create namespaceManager for using in SelectSingleNode(query, namespaceManager)
			namespaceManager = new XmlNamespaceManager(GetDocument().NameTable);

			// initialize document
			CreateProcessingInstruction();
			// Order matters: CreateTreeElements reaches the root through SelectElement, so the
			// root must already be appended.
			CreateRootElement();
			CreateTreeElements();
			CreateEndProcessingInstruction();
		}

		private void CreateProcessingInstruction()
		{
			string xmlProcessingInstructionData = "version=\"1.0\"";

			XmlProcessingInstruction xmlProcessingInstruction = 
				GetDocument().CreateProcessingInstruction("xml", xmlProcessingInstructionData);

			GetDocument().AppendChild(xmlProcessingInstruction);
		}

		private void CreateRootElement()
		{
			// This first use of the prefix registers it in ResolveNamespace, binding "evodoc" to
			// "ev_doc.dtd". Later calls with "evodoc" get that URI whatever URI they pass.
			XmlElement rootElement = CreateElement2("evodoc", "SYSTEM", "ev_doc.dtd");

			GetDocument().AppendChild(rootElement);
		}
		
		private void CreateTreeElements()
		{
			// create fileType node
			XmlElement fileTypeElement = CreateElement2("evodoc", "fileType", "evodoc");

			// Only a root whose zoom mode is FitWidth gets the subType element and the extra xsl
			// prefix.
			if(GetRoot() != null && GetRoot().GetZoomMode() == ZoomMode2.FitWidth)
			{
				GetNamespaceManager().AddNamespace("xsl", "http://www.w3.org/1999/XSL/TransformAlias");

				// create subType node
				XmlElement subTypeElement = CreateElement2("evodoc", "subType", "evodoc");
				// create param for subType
				XmlAttribute typeParamAttr = CreateAttribute2("evodoc", "", "evodoc", "");
				// create subtype value node
				XmlAttribute subTypeValueAttr = CreateAttribute2("evodoc", "subType", "evodoc", "wkhtmltopdf");
				// create stylesheet node
				XmlAttribute stylesheetAttr = CreateAttribute2("evodoc", "stylesheet", "evodoc", "wkhtmltopdf.xsl");

				// appand attributes to subType
				subTypeElement.Attributes.Append(typeParamAttr);
				// Attributes keep their append order: the empty-named one, then stylesheet, then
				// subType.
				subTypeElement.Attributes.Append(stylesheetAttr);
				subTypeElement.Attributes.Append(subTypeValueAttr);

				// append subTypeNode to document
				SelectElement().AppendChild(subTypeElement);

				// append subTypeNode to fileType
				fileTypeElement.AppendChild(subTypeElement);
			}

			// append fileType to document
			SelectElement().AppendChild(fileTypeElement);
		}

		private void CreateEndProcessingInstruction()
		{
			string xmlProcessingInstructionData = "processing-instruction()";

			XmlProcessingInstruction xmlProcessingInstruction = 
				GetDocument().CreateProcessingInstruction("xml", xmlProcessingInstructionData);

			GetDocument().AppendChild(xmlProcessingInstruction);
		}

		private void FreeResources()
		{
            document = null;
            namespaceManager = null;
            viewerOptions = null;
		}

        /// <summary>
        /// Walks depth-first from the given element and registers each element prefix not yet
        /// known. Attributes are not visited, and a prefix seen twice with different URIs keeps the
        /// first. It throws on a null element, so an adopted document needs a document element.
        /// </summary>
        private void CheckNamespaces(XmlElement element, XmlNamespaceManager namespaceManager)
        {
            if (element == null)
                throw new Exception("element cannot be null");

            if (namespaceManager == null)
                throw new Exception("namespaceManager cannot be null");

            string prefix = element.Prefix;
            string nspaceURI = element.NamespaceURI;

            // do I have this element's namespace prefix in current namespace manager
            if (prefix != null && prefix.Length > 0 && nspaceURI != null && !namespaceManager.HasNamespace(prefix)) {
                // if not attach (save) this namespace to namespaceManager
                // for subsequent use in this scope and below
                // and also for use in 'add' methods (for elements and attributes)
                // which create new child elements and attributes
                namespaceManager.AddNamespace(prefix, nspaceURI);
            }

            if (!element.HasChildNodes)
                return;

            // Only element children recurse; text, comments and other nodes are stepped over.
            XmlNode node = element.FirstChild;

            while (node != null) {
                if (node.NodeType == XmlNodeType.Element) {
                    // parse children of this element
                    CheckNamespaces(node as XmlElement, namespaceManager);
                }

                // parse sibling element of this element
                node = node.NextSibling;
            }
        }
			
		internal XmlElement CreateElement2(string prefix, string localName, string namespaceUri)
		{
            if (prefix == null)
            {
                throw new Exception("prefix cannot be null");
            }

            if (localName == null)
            {
                throw new Exception("localName cannot be null");
            }

            // The passed URI may be replaced by the one already bound to the prefix.
            namespaceUri = ResolveNamespace(prefix, namespaceUri);
            return GetDocument().CreateElement(prefix, localName, namespaceUri);
        }

        internal XmlAttribute CreateAttribute2(string prefix, string localName, string namespaceUri, string value) 
		{
			if(prefix == null)
				throw new Exception("prefix cannot be null");

			if(localName == null)
				throw new Exception("localName cannot be null");

			if(value == null)
				throw new Exception("value cannot be null");

			namespaceUri = ResolveNamespace(prefix, namespaceUri);
			XmlAttribute attrTmp = GetDocument().CreateAttribute(prefix, localName, namespaceUri);
			attrTmp.Value = value;
			return attrTmp;
		}

        internal string ResolveNamespace(string prefix, string namespaceUri)
        {
            if (prefix == null)
            {
                throw new Exception("prefix cannot be null");
            }

            // Example: with "evodoc" already bound to "ev_doc.dtd", the call ("evodoc", "evodoc")
            // returns "ev_doc.dtd". A null URI is accepted only for a prefix that is already
            // bound.
            string result = namespaceUri;
            if (GetNamespaceManager().HasNamespace(prefix))
            {
                result = GetNamespaceManager().LookupNamespace(prefix);
            }
            else
            {
                if (namespaceUri == null)
                {
                    throw new Exception("namespaceUri cannot be null");
                }

                GetNamespaceManager().AddNamespace(prefix, namespaceUri);
            }
            return result;
        }
    }
}
