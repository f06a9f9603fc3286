/*
 * Describes the bold Courier face: every vertical metric is a fixed fraction of the current
 * FontSize(), glyph widths come from the shared Courier table, and GetSystemFont builds a bold
 * Courier New System.Drawing font at the same size.
 */
namespace talvira
{
    internal class CourierBoldFace : FontBase
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override float LineHeight() => 1.051f * FontSize();
        [System.Runtime.CompilerServices.SpecialName]
        public override int[] Widths() => CharacterTable.CourierWidths;
        [System.Runtime.CompilerServices.SpecialName]
        public override string Subtype() => "Courier-Bold";
        [System.Runtime.CompilerServices.SpecialName]
        protected internal override float Ascent() => 0.801f * FontSize();
        [System.Runtime.CompilerServices.SpecialName]
        protected internal override float Descent() => -0.25f * FontSize();

        [System.Runtime.CompilerServices.SpecialName]
        protected internal override float CapHeight() => 0f;

        public CourierBoldFace()
          : base(FontKey.CourierBold)
        {
        }

        public override System.Drawing.Font GetSystemFont() => new System.Drawing.Font("Courier New", FontSize(), System.Drawing.FontStyle.Bold);
    }
}
