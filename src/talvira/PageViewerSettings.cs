namespace talvira
{
	internal class PageViewerSettings : ActionNode
	{

		/// <summary>
		/// Fixed at 2 by the static constructor and returned by GetLevel for every instance.
		/// </summary>
		private static readonly int level;

		private ObjectNode target;

		public ObjectNode MarkModified()
		{
			return this.target;
		}

		public void SetTarget(ObjectNode value)
		{
			if (!ReferenceEquals(this.target, value))
			{
				this.target = value;
			}
		}

		static PageViewerSettings()
		{
			level = 2;
		}

		public PageViewerSettings()
		{
		}

		protected override int GetLevel()
		{
			return level;
		}

		protected override void AddNumberEntry()
		{
			base.AddNumberEntry();
			// An existing "Shading" entry is kept, so repeated calls never replace it.
			if (ContainsName("Shading"))
			{
				return;
			}
			// Wraps the current target, which is still null if SetTarget was never called.
			Wrapper wrapper = new Wrapper(this.MarkModified());
			Add("Shading", wrapper);
		}
	}
}
