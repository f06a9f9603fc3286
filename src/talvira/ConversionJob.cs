namespace talvira
{
	//one run of the renderer: the renderer executable (null = next to the library) and the request
	internal class ConversionJob
	{
		private string executablePath;
		private ConversionSettings settings;

		public ConversionJob(string executablePath, ConversionSettings settings)
		{
			this.executablePath = executablePath;
			this.settings = settings;
		}

		public string ᜅ()
		{
			return this.executablePath;
		}

		public ConversionSettings ᜄ()
		{
			return this.settings;
		}

		//the longest wait of one pipe read or write: the first response waits for the navigation and the delays
		public uint ᜃ()
		{
			ulong timeout = (ulong)this.settings.GetConversionTimeout() + this.settings.GetDelayTimeout() + 120000UL;
			return timeout > int.MaxValue ? (uint)int.MaxValue : (uint)timeout;
		}
	}
}
