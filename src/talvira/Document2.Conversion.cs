using System.Collections.Generic;
using System.Drawing;

namespace talvira
{
	//the members of the native document that the HTML conversion and the licence use
	internal partial class Document2
	{
		private const string EvaluationWatermark = "This output was made in evaluation mode.";

		private VersionCheck license;
		private readonly HashSet<ContentStreamWriter> watermarkedPages = new HashSet<ContentStreamWriter>();
		private SizeF pageSize = new SizeF(595f, 842f);
		private ToggleState pageOrientation = ToggleState.Off;
		private Vector4 pageMargins;
		private IRenderOptions renderPage;

		//nesting of conversions and page event handlers; the conversion semaphore is taken only at depth 0
		public int CallbackDepth;

		public int ConversionDepth
		{
			get { return this.CallbackDepth; }
			set { this.CallbackDepth = value; }
		}

		public int RenderingDepth
		{
			get { return this.CallbackDepth; }
			set { this.CallbackDepth = value; }
		}

		public VersionCheck ᝌ()
		{
			if (this.license == null)
			{
				this.license = RecordFactory.Create(null);
			}
			return this.license;
		}

		public void ln(VersionCheck license)
		{
			this.license = license;
		}

		public void SetLicense(VersionCheck license)
		{
			this.ln(license);
		}

		//without a verified licence every page carries the evaluation watermark; each save draws it on the pages that do not carry it yet
		internal void StampWatermark()
		{
			if (!this.ᝌ().IsEvaluation())
			{
				return;
			}
			IPageCollection pages = this.lu();
			for (int i = 0; i < pages.Count; i++)
			{
				ContentStreamWriter writer = pages.GetPageAt(i).Metadata() as ContentStreamWriter;
				if (writer != null && this.watermarkedPages.Add(writer))
				{
					writer.DrawWatermark(EvaluationWatermark, this.lt());
				}
			}
		}

		//the page settings of the conversion page and of the pages the conversion adds
		public void SetPageSettings(SizeF size, ToggleState orientation, Vector4 margins)
		{
			this.pageSize = size;
			this.pageOrientation = orientation;
			this.pageMargins = margins;
		}

		//the page the HTML conversion draws into, created with the page settings when first asked for
		public IRenderOptions RenderOptions()
		{
			if (this.renderPage == null)
			{
				this.renderPage = this.AddPage(this.pageSize, this.pageOrientation, Vector4.AreNotEqual(this.pageMargins, null) ? this.pageMargins : this.GetMargins());
			}
			return this.renderPage;
		}

		public LayoutContainer GetPageSetup()
		{
			return (LayoutContainer)this.RenderOptions();
		}

		public LayoutContainer GetPageSettings()
		{
			return (LayoutContainer)this.RenderOptions();
		}
	}
}
