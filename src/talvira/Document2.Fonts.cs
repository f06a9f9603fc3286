using System;

namespace talvira
{
	internal partial class Document2
	{
		//the standard Helvetica font of the document, added on first use (form fields, watermark), with its own size
		public ActionSet lt()
		{
			SynchronizedFont font = this.fonts.FontByKey(FontKey.Helvetica) as SynchronizedFont;
			if (font == null)
			{
				return this.fonts.AddStandardFont(FontKey.Helvetica);
			}
			return new SynchronizedFont(font.GetGlyphFont());
		}

		//a font was attached to the document: the document has changed
		public void RegisterFont(ActionSet font)
		{
			if (font == null)
			{
				throw new ArgumentNullException("font");
			}
			// This only marks the document modified; the font is not stored here.
			this.SetModified(true);
		}
	}
}
