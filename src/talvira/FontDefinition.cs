/*
 * Holds one font's name, encoding, widths, owner entry and metrics behind read-only accessors. The
 * constructor rejects a null or empty name and any null member, and the getters hand back the
 * stored objects themselves. Clone copies the record and then replaces each of the four object
 * members with its own clone.
 */
namespace talvira
{
    internal sealed class FontDefinition : System.ICloneable
    {
        private ElementList encoding;
        private string name;
        private ViewerLayout metrics;
        private TextEntry widths;
        private PreferenceEntry owner;

        [System.Runtime.CompilerServices.SpecialName]
        public ElementList Encoding() => encoding;
        [System.Runtime.CompilerServices.SpecialName]
        public string Name() => name;
        [System.Runtime.CompilerServices.SpecialName]
        public ViewerLayout Metrics() => metrics;
        [System.Runtime.CompilerServices.SpecialName]
        public TextEntry Widths() => widths;
        [System.Runtime.CompilerServices.SpecialName]
        internal PreferenceEntry Owner() => owner;

        /// <summary>
        /// All checks run before any field is set, so a failed check throws a plain
        /// System.Exception and no object is returned.
        /// </summary>
        public FontDefinition(string name, ElementList encoding, TextEntry widths, PreferenceEntry owner, ViewerLayout metrics)
        {
            if (name == null || name.Length == 0)
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
            if (encoding == null)
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
            if (widths == null)
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
            if (owner == null)
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
            if (metrics == null)
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
            this.name = name;
            this.encoding = encoding;
            this.widths = widths;
            this.owner = owner;
            this.metrics = metrics;
        }

        public object Clone()
        {
            // MemberwiseClone copies the name reference, which is harmless because strings are
            // immutable. The four object members are then replaced with the results of their own
            // Clone calls rather than shared with the source.
            FontDefinition clone = MemberwiseClone() as FontDefinition;
            clone.encoding = encoding.Clone() as ElementList;
            clone.widths = widths.Clone() as TextEntry;
            clone.owner = owner.Clone() as PreferenceEntry;
            clone.metrics = metrics.Clone() as ViewerLayout;
            return clone;
        }
    }
}
