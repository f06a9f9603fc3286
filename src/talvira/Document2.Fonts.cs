using System;

namespace talvira
{
	internal partial class Document2
	{
		//the standard Helvetica font of the document, added on first use (form fields, watermark)
		public ActionSet lt()
		{
			ActionSet font = this.fonts.FontByKey(FontKey.Helvetica);
			if (font == null)
			{
				font = this.fonts.Remove(FontKey.Helvetica);
			}
			return font;
		}

		//a font was attached to the document: the document has changed
		public void RegisterFont(ActionSet font)
		{
			if (font == null)
			{
				throw new ArgumentNullException("font");
			}
			this.SetModified(true);
		}
	}
}
