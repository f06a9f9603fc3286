/*
 * Provides the shared state and measuring logic for font objects that are also dictionaries of
 * named entries. Construction stores a family and seeds defaults through Initialize. Setup or
 * HasKey must then supply the base font name, because ApplyTo calls AddFontEntries, which reads
 * that name, before the base dictionary writes itself. Text measurement runs from MeasureText
 * through GetTextWidth to GetCharWidth, which maps each character toward the WinAnsi range and
 * scales a per-thousand width table by the current size. Subclasses supply the vertical metrics
 * and may replace the width table.
 */
using System;
using System.Drawing;
using talvira;
namespace talvira
{
	internal abstract class FontBase : ElementDictionary, ActionSet
	{
		/// <summary>
		/// Holds the font's name object. It stays null until LoadName or HasKey sets it, and
		/// GetFontName dereferences it without a check.
		/// </summary>
		private ViewerPreference baseFont;
		private float fontSize;
		private FontType fontType;
		private FontKey fontFamily;
		private FontEncoding encoding;
		private bool symbolic;
		private FontKind descriptor;
		private bool fixedPitch;
		private bool serif;
		private bool italic;
		private bool bold;
		private bool embedded;
		private bool outlined = true;
		public abstract float LineHeight();
		protected internal abstract float Ascent();
		protected internal abstract float Descent();
		protected internal abstract float CapHeight();
		public FontBase()
		{
			fontFamily = FontKey.Custom;
			this.Initialize();
		}
		protected FontBase(FontKey A_0)
		{
			fontFamily = A_0;
			this.Initialize();
		}
		public FontKey FontFamily()
		{
			return fontFamily;
		}
		public SizeF MeasureText(string A_0)
		{
			string[] array = null;
			float num = 0f;
			if (A_0 == null)
			{
				throw new Exception("Text was null");
			}
			if (A_0.Length == 0)
			{
				return SizeF.Empty;
			}
			// The alternation tries CRLF before a lone CR or LF, so a Windows line break splits
			// once and does not count as two lines.
			array = System.Text.RegularExpressions.Regex.Split(A_0, "\r\n|\r|\n");
			num = 0f;
			int i = 0;
			int num2 = array.Length;
			while (i < num2)
			{
				string text = array[i];
				// Empty lines add no width, but they still count toward the height below.
				if (text != null && text.Length > 0)
				{
					num = Math.Max(num, this.GetTextWidth(text));
				}
				i++;
			}
			SizeF result = default(SizeF);
			result.Width = num;
			// Height counts every piece, including empty ones. For example, "ab\r\ncd\n" splits
			// into "ab", "cd" and "", which gives three times LineHeight.
			result.Height = array.Length * this.LineHeight();
			return result;
		}
		public virtual float GetCharWidth(char A_0)
		{
			// The table starts at the space character, so 'A' (65) reads index 33. Control
			// characters below space are clamped to index 0, the space width.
			int num2 = FontBase.ToWinAnsi(A_0) - ' ';
			if (num2 < 0)
			{
				num2 = 0;
			}
			if (num2 >= this.Widths().Length)
			{
				throw new IndexOutOfRangeException("Letter out of range");
			}
			// Widths are in thousandths of the font size, so a table value of 500 at size 12 gives
			// 6.
			return (float)this.Widths()[num2] * 0.001f * this.FontSize();
		}
		public virtual float GetTextWidth(string A_0)
		{
			if (A_0 == null)
			{
				throw new Exception("text");
			}
			int i = 0;
			float num = 0f;
			while (i < A_0.Length)
			{
				char c = A_0[i];
				i++;
				// Characters that ConversionHelper.IsLineBreak reports are skipped, so a string
				// holding them is measured as if it were joined on one line.
				if (!ConversionHelper.IsLineBreak(c))
				{
					num += this.GetCharWidth(c);
				}
			}
			// Twice the cap height is added once per call, not once per character. With a cap
			// height of 7, a text whose characters sum to 30 returns 44.
			num += 2f * this.CapHeight();
			return num;
		}
		public virtual float ReadGlyphs(ushort[] A_0)
		{
			throw new Exception("Error message");
		}
		public virtual string Subtype()
		{
			return "";
		}
		public virtual int[] Widths()
		{
			return CharacterTable.Widths;
		}
		public virtual float FontSize()
		{
			return this.fontSize;
		}
		public virtual void SetFontSize(float A_0)
		{
			if (this.fontSize != A_0)
			{
				object obj = this;
				// Only the assignment is taken under the lock on this instance, and the read in
				// FontSize is not locked.
				lock (obj)
				{
					this.fontSize = A_0;
				}
			}
		}
		public virtual Font GetSystemFont()
		{
			return new Font("Arial", 10f, GraphicsUnit.Point);
		}
		public virtual ActionSet CreateFont(Document2 A_0)
		{
			return this.BuildFont();
		}
		public virtual ActionSet BuildFont()
		{
			ActionSet result = null;
			// A standard font is built only when the descriptor still equals its default value. In
			// any other case the method returns null.
			if (this.Descriptor() == default(FontKind))
			{
				result = FontFactory.CreateStandardFont(this.FontFamily());
				result.SetFontSize(this.FontSize());
			}
			return result;
		}
		public virtual bool IsSameFont(FontBase A_0)
		{
			bool result;
			if (A_0 != null)
			{
				// Size and style flags are not compared, so two sizes of one family and descriptor
				// count as the same font.
				result = (this.Descriptor() == A_0.Descriptor() && this.GetFamilyName() == A_0.GetFamilyName());
			}
			else
			{
				result = false;
			}
			return result;
		}
		public override void ApplyTo(ObjectStreamWriter A_0)
		{
			if (A_0 == null)
			{
				throw new Exception("Document was null");
			}
			// The entries are added before the base writer runs so that they appear in its output.
			// The font is flagged embedded only after that write returns.
			this.AddFontEntries();
			this.AddEncodingEntry();
			base.ApplyTo(A_0);
			this.SetEmbedded(true);
		}
		public FontType FontType()
		{
			return this.fontType;
		}
		public virtual bool IsFixedPitch()
		{
			return this.fixedPitch;
		}
		public virtual void SetFixedPitch(bool A_0)
		{
			if (this.fixedPitch != A_0)
			{
				this.fixedPitch = A_0;
			}
		}
		public virtual bool IsSerif()
		{
			return this.serif;
		}
		public virtual void SetSerif(bool A_0)
		{
			if (this.serif != A_0)
			{
				this.serif = A_0;
			}
		}
		public virtual bool IsItalic()
		{
			return this.italic;
		}
		public virtual void SetItalic(bool A_0)
		{
			if (this.italic != A_0)
			{
				this.italic = A_0;
			}
		}
		public virtual bool IsBold()
		{
			return this.bold;
		}
		public virtual void SetBold(bool A_0)
		{
			if (this.bold != A_0)
			{
				this.bold = A_0;
			}
		}
		public virtual string GetFamilyName()
		{
			return ConversionHelper.EnumToString(this.FontFamily());
		}
		public FontEncoding Encoding()
		{
			return this.encoding;
		}
		public void SetEncoding(FontEncoding A_0)
		{
			if (this.encoding != A_0)
			{
				this.encoding = A_0;
			}
		}
		public void SetSymbolic(bool A_0)
		{
			if (this.symbolic != A_0)
			{
				this.symbolic = A_0;
			}
		}
		public bool IsOutlined()
		{
			return this.outlined;
		}
		public void SetOutlined(bool A_0)
		{
			if (this.outlined != A_0)
			{
				this.outlined = A_0;
			}
		}
		protected internal virtual void Setup(Document2 A_0)
		{
			this.LoadName(A_0);
		}
		private void Initialize()
		{
			// The Type entry is added only when missing, so a dictionary that already carries one
			// keeps it.
			if (!this.ContainsName("Type"))
			{
				ViewerPreference x = new ViewerPreference("Font");
				this.Add("Type", x);
			}
			this.fontType = talvira.FontType.Type1;
			this.encoding = FontEncoding.WinAnsiEncoding;
			this.fontSize = 12f;
		}
		protected internal virtual void LoadName(Document2 A_0)
		{
			// Each call asks the document for its next font name, so calling Setup twice gives the
			// font a new name.
			string name = A_0.NextFontName();
			this.baseFont = new ViewerPreference(name);
		}
		protected internal ViewerPreference Keys()
		{
			return this.baseFont;
		}
		protected void SetFontType(FontType A_0)
		{
			if (this.fontType != A_0)
			{
				this.fontType = A_0;
			}
		}
		protected internal void HasKey(ViewerPreference A_0)
		{
			if (ViewerPreference.AreEqual(A_0, null))
			{
				throw new Exception("FontDescriptor required for embedded.");
			}
			this.baseFont = A_0;
		}
		protected virtual void AddFontEntries()
		{
			ViewerPreference x = new ViewerPreference(this.FontType().ToString());
			this.Add("Subtype", x);
			ViewerPreference x2 = new ViewerPreference(this.GetFontName());
			this.Add("Name", x2);
			ViewerPreference x3 = new ViewerPreference(this.Subtype());
			this.Add("BaseFont", x3);
		}
		protected virtual void AddEncodingEntry()
		{
			FontEncoding fontEncoding = this.Encoding();
			// NoEncoding writes no Encoding entry at all.
			if (fontEncoding == FontEncoding.NoEncoding)
			{
				return;
			}
			string s;
			if (fontEncoding == FontEncoding.IdentityH)
			{
				// IdentityH needs a hyphenated name that the enum identifier cannot carry. Every
				// other encoding is written by its enum name.
				s = "Identity-H";
			}
			else
			{
				s = fontEncoding.ToString();
			}
			ViewerPreference x = new ViewerPreference(s);
			this.Add("Encoding", x);
		}
		internal FontKind Descriptor()
		{
			return this.descriptor;
		}
		internal void SetDescriptor(FontKind A_0)
		{
			if (this.descriptor != A_0)
			{
				this.descriptor = A_0;
			}
		}
		internal string GetFontName()
		{
			return this.baseFont.GetName();
		}
		internal void SetEmbedded(bool A_0)
		{
			if (this.embedded != A_0)
			{
				this.embedded = A_0;
			}
		}
		internal static string ToWinAnsi(string A_0)
		{
			char[] chars = A_0.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				chars[i] = FontBase.ToWinAnsi(chars[i]);
			}
			return new string(chars);
		}
		internal static char ToWinAnsi(char A_0)
		{
			// Characters below U+0100 pass through unchanged without any code page lookup.
			if (A_0 < '\u0100')
			{
				return A_0;
			}
			// Other characters are encoded with code page 1252 using replacement fallback, so a
			// character with no mapping becomes '?' instead of throwing. Only the first byte is
			// kept.
			byte[] bytes = System.Text.Encoding.GetEncoding(1252, System.Text.EncoderFallback.ReplacementFallback, System.Text.DecoderFallback.ReplacementFallback).GetBytes(new char[] { A_0 });
			return (char)bytes[0];
		}
		/// <summary>
		/// Size forwards to FontSize and SetFontSize, so setting it through the interface takes the
		/// same lock.
		/// </summary>
		float ActionSet.Size
		{
			get { return this.FontSize(); }
			set { this.SetFontSize(value); }
		}
		bool ActionSet.IsItalic
		{
			get { return this.IsFixedPitch(); }
			set { this.SetFixedPitch(value); }
		}
		bool ActionSet.IsBold
		{
			get { return this.IsSerif(); }
			set { this.SetSerif(value); }
		}
		bool ActionSet.IsEmbedded
		{
			get { return this.IsItalic(); }
			set { this.SetItalic(value); }
		}
		bool ActionSet.IsVertical
		{
			get { return this.IsBold(); }
			set { this.SetBold(value); }
		}
		FontKey ActionSet.Encoding
		{
			get { return this.FontFamily(); }
		}
		/// <summary>
		/// GetStringWidth and MeasureStringSize forward unchanged to GetTextWidth and MeasureText,
		/// so both keep the null checks and line handling described there.
		/// </summary>
		float ActionSet.GetStringWidth(string A_0)
		{
			return this.GetTextWidth(A_0);
		}
		float ActionSet.GetGlyphsWidth(ushort[] A_0)
		{
			return this.ReadGlyphs(A_0);
		}
		SizeF ActionSet.MeasureStringSize(string A_0)
		{
			return this.MeasureText(A_0);
		}
		Font ActionSet.GetDrawingFont()
		{
			return this.GetSystemFont();
		}
		string ActionSet.GetFontName()
		{
			return this.GetFontName();
		}
		float ActionSet.GetFontSize()
		{
			return this.LineHeight();
		}
		ActionSet ActionSet.CreateFontSubset(Document2 A_0)
		{
			return this.CreateFont(A_0);
		}
	}
}
