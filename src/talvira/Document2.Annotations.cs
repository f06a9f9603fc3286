/*
 * Creates actions, annotations, destinations, outline entries and embedded files for a document.
 * The action factories are static and use no document state. Annotation methods build an
 * annotation for the given page and bounds from a URL, destination, file, stream, sound or text.
 * Embedded files go into one EmbeddedFilesTree, created and hooked into the catalog on first use.
 */
using System.Drawing;
using System.IO;

namespace talvira
{
	internal partial class Document2
	{
		private EmbeddedFilesTree embeddedFiles;

		public static IPlaceableSource ln(IPlacement destination)
		{
			return new GoToAction(destination);
		}

		public static IUriAction lm(string script)
		{
			return new JavaScriptAction(script);
		}

		public static IFormFieldData newPdfSubmitFormAction()
		{
			return new SubmitFormAction();
		}

		public static IOutlineContainer CreateResetFormAction()
		{
			return new ResetFormAction();
		}

		public void AddUrlLink(IRenderOptions page, RectangleF bounds, string url)
		{
			new ViewerPreference2(bounds, page, url);
		}

		public void AddLink(IRenderOptions page, RectangleF bounds, string url)
		{
			// AddLink and AddNamedArea both forward unchanged to AddUrlLink.
			this.AddUrlLink(page, bounds, url);
		}

		public void AddNamedArea(IRenderOptions page, RectangleF bounds, string url)
		{
			this.AddUrlLink(page, bounds, url);
		}

		public void ln(IRenderOptions page, IPlacement destination, RectangleF bounds)
		{
			new GoToLinkAnnotation(bounds, page, destination);
		}

		public void ln(IRenderOptions page, RectangleF bounds, string path)
		{
			new LinkAnnotation(bounds, page, new FileReference(path));
		}

		/// <summary>
		/// The stream overload names the attachment with the caller's name; the path overload below
		/// uses the path both as the name and as the data source.
		/// </summary>
		public IAttachable ln(IRenderOptions page, RectangleF bounds, Stream stream, string name)
		{
			return new FileAttachmentAnnotation(bounds, page, new FileReference(name, new StreamSource(stream)));
		}

		public IAttachable lp(IRenderOptions page, RectangleF bounds, string path)
		{
			return new FileAttachmentAnnotation(bounds, page, new FileReference(path, new StreamSource(path)));
		}

		public IEncryptionSettings ln(IRenderOptions page, RectangleF bounds, Stream stream)
		{
			return new SoundAnnotation(bounds, page, new SoundStream(stream));
		}

		public IEncryptionSettings lm(IRenderOptions page, RectangleF bounds, string path)
		{
			return new SoundAnnotation(bounds, page, new SoundStream(path));
		}

		public IBorderProperties AddTextNote(IRenderOptions page, RectangleF bounds, string text)
		{
			return new NoteAnnotation(bounds, page, text);
		}

		public void ln(string path, string description)
		{
			FileReference file = new FileReference(path, new StreamSource(path));
			file.SetTitle(description);
			// Only the file name is used as the key, so "a/x.txt" and "b/x.txt" are stored as
			// "x.txt" and "x.txt (2)".
			this.AddEmbeddedFile(Path.GetFileName(path), file);
		}

		public void ln(Stream stream, string name, string description)
		{
			FileReference file = new FileReference(name, new StreamSource(stream));
			file.SetTitle(description);
			this.AddEmbeddedFile(name, file);
		}

		public IPlacement CreatePageDestination(IRenderOptions page)
		{
			return new PageDestination(page);
		}

		public IPlacement CreateDestination(IRenderOptions page, PointF location)
		{
			PageDestination destination = new PageDestination(page);
			destination.set_Location(location);
			return destination;
		}

		public IPlacement CreateDestination(DestinationFitType mode, PointF location, IRenderOptions page)
		{
			// Location and fit mode are set after construction; the two-argument overload leaves
			// the mode at its default.
			PageDestination destination = new PageDestination(page);
			destination.set_Location(location);
			destination.set_Mode(mode);
			return destination;
		}

		public IPlacement CreatePlacement(IRenderOptions page, PointF location)
		{
			return this.CreateDestination(page, location);
		}

		public IPlacement ln(IRenderOptions page, PointF location)
		{
			return this.CreateDestination(page, location);
		}

		public IAnnotationInfo AddOutline(string text, IPlacement destination)
		{
			return this.lr().AddChild(text, destination);
		}

		private void AddEmbeddedFile(string name, FileReference file)
		{
			// The first call creates the tree and stores it under EmbeddedFiles in the catalog's
			// attachments dictionary, which is then referenced under Names. Later calls only add
			// to the tree.
			if (this.embeddedFiles == null)
			{
				this.embeddedFiles = new EmbeddedFilesTree();
				PreferencesDictionary2 catalog = this.lz();
				catalog.AttachmentsDictionary.Put("EmbeddedFiles", this.embeddedFiles);
				catalog.Put("Names", new Wrapper(catalog.AttachmentsDictionary));
			}
			this.embeddedFiles.Add(name, file);
		}
	}
}
