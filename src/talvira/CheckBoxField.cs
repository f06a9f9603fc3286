/*
 * Models a PDF check-box form field (field type Btn) with square bounds, whose on/off state is
 * written as the V and AS names Yes or Off. WriteTo first makes sure the ZapfDingbats font is
 * registered, then draws the frame. It then draws the glyph "4" in one of two places. When
 * CanResolve is true, it draws straight into the element's graphics, and only if the box is
 * checked. Otherwise it draws into the "Yes" appearance entry and adds a DA default-appearance
 * string. V and AS reflect the flag as it stands when InitializeItems runs.
 */
namespace talvira
{
    internal class CheckBoxField : PdfElement, NativeCheckBox, IFormControl
    {
        private bool isChecked;

        /// <summary>
        /// Keeps the origin and shrinks the longer side to the shorter one, so 30x20 at (5,7)
        /// becomes 20x20 at (5,7).
        /// </summary>
        private static System.Drawing.RectangleF MakeSquare(System.Drawing.RectangleF bounds)
        {
            float side = System.Math.Min(bounds.Height, bounds.Width);
            return new System.Drawing.RectangleF(bounds.X, bounds.Y, side, side);
        }

        public bool Checked()
        {
            return this.isChecked;
        }

        /// <summary>
        /// Only the field changes here; the V and AS entries are derived from it in
        /// InitializeItems, not on each set.
        /// </summary>
        public void Checked(bool value)
        {
            if (this.isChecked == value)
            {
                return;
            }
            this.isChecked = value;
        }

        public bool ᦶ() { return this.Checked(); }

        public void ᦷ(bool value) { this.Checked(value); }

        public CheckBoxField(IRenderOptions options, System.Drawing.RectangleF bounds) : base(options, CheckBoxField.MakeSquare(bounds))
        {
        }

        protected internal override string GetRootKey()
        {
            return "Btn";
        }

        protected override void InitializeItems()
        {
            // The base items are set up first, so the V and AS entries are added on top of them.
            base.InitializeItems();
            this.UpdateValue();
            this.UpdateAppearanceState();
        }

        /// <summary>
        /// Same squaring as MakeSquare but the origin is reset to (0,0), giving local coordinates
        /// for the drawing area.
        /// </summary>
        protected override System.Drawing.RectangleF AdjustBounds(System.Drawing.RectangleF bounds)
        {
            float side = System.Math.Min(bounds.Height, bounds.Width);
            return new System.Drawing.RectangleF(0f, 0f, side, side);
        }

        protected override void WriteTo(Document2 document)
        {
            if (document == null)
            {
                throw new System.Exception("");
            }
            // The font must exist before DrawCheckMark and the DA string look it up by
            // FontKey.ZapfDingbats.
            this.EnsureFont(document);
            if ((int)base.GetPage().GetBorderStyle() != 0)
            {
                this.DrawMarker(base.GetDocument().Metadata());
            }
            else
            {
                base.DrawElement(base.GetDocument().Metadata());
            }
            // In the resolved case an unchecked box needs only its frame; the unresolved case
            // always fills the "Yes" appearance whatever the state.
            if (base.CanResolve() && !this.Checked())
            {
                return;
            }
            Document2 target = document;
            System.Drawing.RectangleF rectangleF = base.GetOrCreateList().GetRectangle();
            ColorValue color = base.GetPage().GetForeColor();
            IPdfGraphics graphics;
            if (base.CanResolve())
            {
                graphics = base.GetDocument().Metadata();
            }
            else
            {
                graphics = this.GetAppearance("Yes").Metadata();
            }
            this.DrawCheckMark(target, rectangleF, color, graphics);
            if (!base.CanResolve())
            {
                this.WriteCharacteristics(base.GetOrCreateList(), "4");
                System.Text.StringBuilder appearance = new System.Text.StringBuilder();
                ContentStreamWriter writer = base.GetDocument().Metadata() as ContentStreamWriter;
                // The DA string falls back to black when no fore color is set, matching the fill
                // used in DrawCheckMark.
                writer.WriteElement(writer.CreateLayoutContext(), color.IsUnset ? ColorValue.FromColor(System.Drawing.Color.Black) : color, appearance);
                writer.WriteObjectContent(((FontCollection2)document.GetFonts()).FontByKey(FontKey.ZapfDingbats), appearance);
                this.Add("DA", new TextString(appearance.ToString()));
            }
        }

        private void UpdateValue()
        {
            ViewerPreference key = base.CreateName("V");
            ViewerPreference value;
            if (this.isChecked)
            {
                value = this.CreateName("Yes");
            }
            else
            {
                value = this.CreateName("Off");
            }
            base.Add(key, (IStreamState)value);
        }

        private void UpdateAppearanceState()
        {
            ViewerPreference key = base.CreateName("AS");
            ViewerPreference value;
            if (this.isChecked)
            {
                value = this.CreateName("Yes");
            }
            else
            {
                value = this.CreateName("Off");
            }
            base.Add(key, (IStreamState)value);
        }

        /// <summary>
        /// The glyph gets 80% of the box height as font size, leaving 20% as margin. For a height
        /// of 20, the font size is 16, the vertical offset is 4/2 = 2, and the glyph is centred
        /// horizontally by half the spare width.
        /// </summary>
        private void DrawCheckMark(Document2 document, System.Drawing.RectangleF bounds, ColorValue color, IPdfGraphics graphics)
        {
            float num = 0f;
            float num2 = 0f;
            ActionSet font = ((FontCollection2)document.GetFonts()).FontByKey(FontKey.ZapfDingbats);
            float h = bounds.Height * 0.2f;
            font.SetFontSize(bounds.Height - h);
            System.Drawing.RectangleF area = bounds;
            IPdfWriterOptions options = document.CreateWriterOptions();
            IPdfWriterOptions target = options;
            ColorValue fill;
            if (color.IsUnset)
            {
                fill = ColorValue.FromColor(System.Drawing.Color.Black);
            }
            else
            {
                fill = color;
            }
            target.Foreground(fill);
            options.Theme(ColorMode.Fill);
            System.Drawing.SizeF sizeF = graphics.MeasureText("4", font);
            num = (area.Width - sizeF.Width) / 2f;
            num2 = h / 2f;
            // Resolved drawing shares the element's graphics, so page offsets are added.
            // Appearance drawing stays relative to the appearance's own origin.
            if (base.CanResolve())
            {
                num += area.X;
                num2 += area.Y;
            }
            graphics.DrawTextAtWithState(num, num2, "4", font, options);
        }

        /// <summary>
        /// Looks up the named entry in this element's dictionary keys, here the "Yes" appearance.
        /// </summary>
        private IBoundedElement GetAppearance(string name)
        {
            ViewerPreference key = base.CreateName(name);
            return ((PageDictionary)this.GetHandle()).Keys().HasKey(key);
        }

        private void EnsureFont(Document2 document)
        {
            // Registers the font and applies it through the factory only when it is missing, so
            // repeated writes don't add it twice.
            if (((FontCollection2)document.GetFonts()).FontByKey(FontKey.ZapfDingbats) == null)
            {
                ActionSet font = document.GetFonts().AddStandardFont(FontKey.ZapfDingbats);
                ((ElementFactory)document.GetFactory()).ApplyFont(font);
            }
        }
    }
}
