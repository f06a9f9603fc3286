/*
 * Describes the bold oblique Courier face with the same metrics as the bold face. Only the subtype
 * name and the system font style differ, and the style combines the Bold and Italic flags because
 * System.Drawing.FontStyle has no oblique value.
 */
namespace talvira
{
    internal class CourierBoldObliqueFace : FontBase
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override float LineHeight() => 1.051f * FontSize();
        [System.Runtime.CompilerServices.SpecialName]
        public override int[] Widths() => CharacterTable.CourierWidths;
        [System.Runtime.CompilerServices.SpecialName]
        public override string Subtype() => "Courier-BoldOblique";
        [System.Runtime.CompilerServices.SpecialName]
        protected internal override float Ascent() => 0.801f * FontSize();
        [System.Runtime.CompilerServices.SpecialName]
        protected internal override float Descent() => -0.25f * FontSize();

        /// <summary>
        /// Cap height is zero at every size, while ascent and descent scale with FontSize().
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected internal override float CapHeight() => 0f;

        public CourierBoldObliqueFace()
          : base(FontKey.CourierBoldOblique)
        {
        }

        public override System.Drawing.Font GetSystemFont() => new System.Drawing.Font("Courier New", FontSize(), System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
    }
}
