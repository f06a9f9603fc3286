namespace talvira
{
    internal class CourierFace : FontBase
    {
        [System.Runtime.CompilerServices.SpecialName]
        public override float LineHeight() => 1.0550001f * FontSize();
        [System.Runtime.CompilerServices.SpecialName]
        public override int[] Widths() => CharacterTable.CourierWidths;
        [System.Runtime.CompilerServices.SpecialName]
        public override string Subtype() => EvoPdf.ViewerPreferences.DecryptString("", 11);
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

        public override System.Drawing.Font GetSystemFont() => new System.Drawing.Font(EvoPdf.ViewerPreferences.DecryptString("", 14), FontSize(), System.Drawing.FontStyle.Regular);
    }
}
