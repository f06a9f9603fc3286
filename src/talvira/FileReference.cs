namespace talvira
{
    /// <summary>
    /// Link annotation whose action launches the file named by a FileReference. When written, it
    /// adds an "A" action dictionary with S set to Launch and F set to the wrapped reference.
    /// </summary>
    internal class LinkAnnotation : PageElement2, IVisualElement
    {
        /// <summary>
        /// Action dictionary. It is created on the first EnsureFileSpec call and reused on every
        /// later write.
        /// </summary>
        private ElementDictionary fileSpec;
        private FileReference fileReference;
        [System.Runtime.CompilerServices.SpecialName]
        public override AnnotationType Parent()
        {
            return AnnotationType.Link;
        }

        internal LinkAnnotation(System.Drawing.RectangleF bounds, IRenderOptions options, FileReference reference) : base(options, bounds)
        {
            fileReference = reference;
        }
        public override void ApplyTo(ObjectStreamWriter writer)
        {
            int key = 18;

            if (writer == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("移洯Ⱳ㭺於洽楣", key));
            }

            // The action entry must be in this dictionary before base.ApplyTo writes it, so
            // EnsureFileSpec runs first.
            EnsureFileSpec();
            base.ApplyTo(writer);
        }
        private void EnsureFileSpec()
        {
            int key = 10;

            // Only the first call creates the dictionary and adds the A and S entries. F is put
            // again on every call, wrapping the current fileReference.
            if (fileSpec == null)
            {
                fileSpec = new ElementDictionary();
                Add("A", fileSpec);
                ViewerPreference name = new ViewerPreference("Launch");

                fileSpec.Add("S", name);
            }

            Wrapper wrapper = new Wrapper(fileReference);
            fileSpec.Put("F", wrapper);
        }
    }
    /// <summary>
    /// File specification dictionary. It holds a location, an optional title and optional embedded
    /// content, and turns them into Type, F, UF, Desc and EF entries only when ApplyTo runs.
    /// </summary>
    internal class FileReference : ElementDictionary
    {
        /// <summary>
        /// Assigning this field directly skips the null check and full-path resolution that
        /// SetLocation performs.
        /// </summary>
        public string LocationPath = string.Empty;
        private ContentBuffer embeddedContent;
        private string title;
        [System.Runtime.CompilerServices.SpecialName]
        public string Location()
        {
            return LocationPath;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetLocation(string value)
        {
            int key = 8;
            string text = string.Empty;

            if (value == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("䡥湧汥⁥畴䝩⁤獩⁮畮汬", key));
            }

            // Nothing changes when the value equals the current one. A value naming an existing
            // file is expanded to an absolute path. Any other value, such as a relative path to a
            // file not on disk, is stored as given.
            if (LocationPath != value)
            {
                text = value;

                if (System.IO.File.Exists(text))
                {
                    text = System.IO.Path.GetFullPath(text);
                }

                LocationPath = text;
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string Title()
        {
            return title;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetTitle(string value)
        {
            title = value;
        }
        /// <summary>
        /// Both arguments are required. The content becomes the stream stored under the EF entry.
        /// </summary>
        public FileReference(string location, ContentBuffer content)
        {
            int key = 18;

            if (location == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("欸瑥⁩ুਲ栩搠湥潩整⁳慭獳獥敡", key));
            }

            if (content == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("欸瑥⁩ੁਲ匠浵慭⁹湩状", key));
            }

            SetLocation(location);

            embeddedContent = content;
        }
        /// <summary>
        /// No content is kept, so BuildEntries writes no EF entry for references made here.
        /// </summary>
        public FileReference(string location)
        {
            int key = 12;

            if (location == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("欸瑥⁩തਲ搠洀杉椱", key));
            }

            SetLocation(location);
        }
        public override void ApplyTo(ObjectStreamWriter writer)
        {
            int key = 16;

            if (writer == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("ޱ獰潲瑤⁥瑥捥⁩萨牡牥楡攠愠楶攠湯不漮楪", key));
            }

            // The entries are rebuilt from current state on each write, so SetLocation or SetTitle
            // changes made before writing are included.
            BuildEntries();
            base.ApplyTo(writer);
        }
        private void BuildEntries()
        {
            int key = 16;
            string text = null;

            // Type is added only when missing, so a Type already present is kept.
            if (!ContainsName("Type"))
            {
                ViewerPreference typeName = new ViewerPreference("Filespec");
                Put("Type", typeName);
            }

            // F holds the normalized slash form of the location. The same name object is reused
            // later as the key inside EF.
            text = NormalizePath(Location());
            ViewerPreference name = new ViewerPreference("F");
            TextString value = new TextString(text);
            SetEntry(name, value);

            // UF is written only when some character is above 255. A path with Cyrillic letters
            // gets both F and UF, while a plain Latin-1 path gets only F.
            if (!IsSingleByte(text))
            {
                ViewerPreference unicodeName = new ViewerPreference("UF");
                SetEntry(unicodeName, new TextString(text));
            }

            // A null title means no Desc entry is added.
            if (Title() != null)
            {
                ViewerPreference titleName = new ViewerPreference("Desc");
                Add(titleName, new TextString(Title()));
            }

            if (embeddedContent != null)
            {
                ElementDictionary embedded = null;

                // An existing EF dictionary is reused. Otherwise a new one is created and added
                // before the content is stored in it.
                if (ContainsName("EF"))
                {
                    embedded = iv("EF") as ElementDictionary;
                }
                else
                {
                    embedded = new ElementDictionary();
                    ViewerPreference embeddedName = new ViewerPreference("EF");
                    Add(embeddedName, embedded);
                }

                Wrapper value2 = new Wrapper(embeddedContent);
                embedded.SetEntry(name, value2);
            }
        }
        /// <summary>
        /// Returns true for null or empty text, and false at the first character whose code is
        /// above 255.
        /// </summary>
        private bool IsSingleByte(string text)
        {
            if (text == null)
            {
                return true;
            }

            int num = 0;
            int length = text.Length;

            while (num < length)
            {
                if (text[num] > 255)
                {
                    return false;
                }

                num++;
            }

            return true;
        }
        /// <summary>
        /// Converts a path to slash form with colons removed and a leading slash. For example,
        /// "C:\docs\a.pdf" becomes "C:/docs/a.pdf", then "/C:/docs/a.pdf", then "/C/docs/a.pdf". A
        /// UNC path "\\srv\f" becomes "//srv/f" and then "/srv/f".
        /// </summary>
        private string NormalizePath(string path)
        {
            int key = 2;
            string text = path;

            if (path == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("永瑥⁩തਲ䡡敲", key));
            }

            // An empty path throws instead of producing an empty F entry.
            if (path.Length == 0)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("簳瑰ιߊ栲杁扵慬卵牲湩瑧Ѝ瑥摤汭杲牵潬琳潩㬳", key));
            }

            text = path.Replace("\\", "/");

            if (text.Contains(":"))
            {
                text = "/" + text;
            }

            // Every colon is removed, not only the one after a drive letter.
            text = text.Replace(":", string.Empty);

            // Collapses a doubled leading slash, whether it came from a UNC path or from prefixing
            // a path that already began with "/".
            if (text.Length >= 2 && text.Substring(0, 2) == "//")
            {
                text = text.Remove(1, 1);
            }

            return text;
        }
    }
    /// <summary>
    /// Embedded-file stream content. It reads its bytes from a file path or a stream only when
    /// written, then adds Type and Params entries.
    /// </summary>
    internal class StreamSource : ContentBuffer
    {
        private string sourcePath;
        private System.IO.Stream sourceStream;
        [System.Runtime.CompilerServices.SpecialName]
        public string SourcePath()
        {
            return sourcePath;
        }
        /// <summary>
        /// Returns the stream passed to the stream constructor, or null.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected System.IO.Stream MarkModified()
        {
            return sourceStream;
        }
        /// <summary>
        /// With neither a path nor a stream set, WriteContent sets no data from a source.
        /// </summary>
        public StreamSource()
        {
        }
        public StreamSource(string path) : this()
        {
            int key = 17;

            if (path == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("䌳䜠䉯晊楬汅浟湵瑳湯⁯瑩楡⁳汬" +
                    "条匠獩潮猠癴楬潬散㬳", key));
            }

            if (path.Length == 0)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("䔸ㅤ略《卩愠楶⁤䅇摄浲獩楳攠楶史琠⁧", key));
            }

            // The path is not checked for existence here. WriteContent checks it when writing.
            sourcePath = path;
        }
        internal StreamSource(System.IO.Stream stream) : this()
        {
            int key = 2;

            if (stream == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("Ŝ瑥⁩ⴐㅉ洀氠猠牴慥⁭㌠湯楴湯ⷳ⁩湢汩⁲ൟഩ", key));
            }

            sourceStream = stream;
        }
        public override void ApplyTo(ObjectStreamWriter writer)
        {
            int key = 11;

            if (writer == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("⨿⹛掲潢獤⁙毒⁳运⁩运扬⹬", key));
            }

            // The data and Params must be filled in before base.ApplyTo writes the stream.
            WriteContent();

            base.ApplyTo(writer);

            // Clears the held bytes once the base class has written them.
            SetData(null);
        }
        protected virtual void WriteContent()
        {
            int key = 19;

            if (!ContainsName("Type"))
            {
                ViewerPreference typeName = new ViewerPreference("EmbeddedFile");
                Add("Type", typeName);
            }

            // A path takes precedence over a stream. If the path is set but no file exists there,
            // no data is set from either source.
            if (SourcePath() != null)
            {
                if (System.IO.File.Exists(SourcePath()))
                {
                    using (System.IO.FileStream input = System.IO.File.OpenRead(SourcePath()))
                    {
                        SetData(ConversionHelper.ReadAllBytes(input));
                    }
                }
            }
            else if (MarkModified() != null)
            {
                SetData(ConversionHelper.ReadAllBytes(MarkModified()));
                // The stream is closed after it has been read fully, so it cannot be read again by
                // a later write.
                MarkModified().Close();
            }

            // Params is built only once. Size is the byte length of the data present at that
            // moment, and both CreationDate and ModDate record the time of that write.
            if (!ContainsName("Params"))
            {
                ElementDictionary parameters = new ElementDictionary();
                ViewerPreference name = new ViewerPreference("Size");
                parameters.ᜰ(name, new PdfNumber((long)GetData().Length));
                ViewerPreference name2 = new ViewerPreference("CreationDate");
                parameters.ᜰ(name2, new DateSetting(System.DateTime.Now));
                ViewerPreference name3 = new ViewerPreference("ModDate");
                parameters.ᜰ(name3, new DateSetting(System.DateTime.Now));
                Add("Params", parameters);
            }
        }
    }
}
