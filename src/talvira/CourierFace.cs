/*
 * Describes the regular Courier face, whose line height and ascent are slightly larger than the
 * bold faces' (1.055 and 0.805 of the size against 1.051 and 0.801). Descent, the zero cap height
 * and the widths table are the same.
 */
namespace talvira
{
    internal class CourierFace : FontBase
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override float LineHeight() => 1.0550001f * FontSize();
        [System.Runtime.CompilerServices.SpecialName]
        public override int[] Widths() => CharacterTable.CourierWidths;
        [System.Runtime.CompilerServices.SpecialName]
        public override string Subtype() => "Courier";
        [System.Runtime.CompilerServices.SpecialName]
        protected internal override float Ascent() => 0.805f * FontSize();
        [System.Runtime.CompilerServices.SpecialName]
        protected internal override float Descent() => -0.25f * FontSize();

        [System.Runtime.CompilerServices.SpecialName]
        protected internal override float CapHeight() => 0f;

        public CourierFace()
          : base(FontKey.Courier)
        {
        }

        /// <summary>
        /// The regular style maps to plain Courier New at the same point size.
        /// </summary>
        public override System.Drawing.Font GetSystemFont() => new System.Drawing.Font("Courier New", FontSize(), System.Drawing.FontStyle.Regular);
    }
}
