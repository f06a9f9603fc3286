/*
 * Holds a source provider for a Document2. Each assignment through Source or ᜁ stores the value
 * and then calls document.lo().ᜂ with document.lz(), provided the document and its lo() result are
 * both non-null.
 */
namespace talvira
{
	internal class SessionBinder
	{
		private ISourceProvider source;

		private Document2 document;

		public SessionBinder(Document2 document)
		{
			this.document = document;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ISourceProvider Source()
		{
			return this.source;
		}

		public ISourceProvider ᜁ() => this.Source();

		public void ᜁ(ISourceProvider value) => this.Source(value);

		public ISourceProvider GetSizeProvider() => this.Source();

		[System.Runtime.CompilerServices.SpecialName]
		public void Source(ISourceProvider value)
		{
			this.source = value;
			// Because of these checks, the binder works with a null document and still stores the
			// source.
			if (document != null && document.lo() != null)
			{
				document.lo().ᜂ((IStreamState)document.lz());
			}
		}
	}
}
