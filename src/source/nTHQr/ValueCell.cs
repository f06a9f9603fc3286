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
	}
}
