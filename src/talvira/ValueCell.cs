/*
 * A plain holder for one ISourceProvider with no checks or side effects; ᜁ and GetSizeProvider are
 * alternate names for the same getter and setter.
 */
namespace talvira
{
	internal class ValueCell
	{
		private ISourceProvider source;

		[System.Runtime.CompilerServices.SpecialName]
		public ISourceProvider Source()
		{
			return this.source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Source(ISourceProvider value)
		{
			this.source = value;
		}

		public ISourceProvider ᜁ() { return this.Source(); }

		public void ᜁ(ISourceProvider value) { this.Source(value); }

		public ISourceProvider GetSizeProvider() { return this.Source(); }
	}
}
