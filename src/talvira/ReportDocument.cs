/*
 * Builds a PDF Type0 composite font dictionary from three settable values. Getter/setter overload
 * pairs hold the base font name, the encoding and the descendant font list; ApplyTo puts the fixed
 * Type and Subtype entries plus these values into the dictionary and then hands the writer to the
 * base class.
 */
using System;

namespace talvira
{
    internal class ReportDocument : ElementDictionary
    {
        public string Title()
        {
            return this.title;
        }

        public void Title(string value)
        {
            // Assigns only when the value differs; Subject and Owner follow the same pattern,
            // Owner comparing by reference.
            if (this.title != value)
            {
                this.title = value;
            }
        }

        /// <summary>
        /// Returns the subject field, which ApplyTo writes as the Encoding entry.
        /// </summary>
        public string Keys()
        {
            return this.subject;
        }

        public void Subject(string value)
        {
            if (this.subject != value)
            {
                this.subject = value;
            }
        }

        public ElementList Owner()
        {
            return this.owner;
        }

        public void Owner(ElementList value)
        {
            if (ReferenceEquals(this.owner, value) == false)
            {
                this.owner = value;
            }
        }

        public ReportDocument()
        {
        }

        public override void ApplyTo(ObjectStreamWriter writer)
        {
            // Throws on a null writer before anything is added; Owner must be set beforehand,
            // since WriteOwner throws when it is null, after Type, Subtype, BaseFont and Encoding
            // have already been put.
            if (writer == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));
            }

            this.AddPrimaryName();
            this.AddSecondaryName();
            this.WriteTitle(this.Title());
            this.WriteSubject(this.Keys());
            this.WriteOwner(this.Owner());
            base.ApplyTo(writer);
        }

        private void AddPrimaryName()
        {
            ViewerPreference obj = new ViewerPreference("Font");
            this.Put("Type", obj);
        }

        private void AddSecondaryName()
        {
            ViewerPreference obj = new ViewerPreference("Type0");
            this.Put("Subtype", obj);
        }

        private void WriteSubject(string value)
        {
            ViewerPreference obj = new ViewerPreference(value);
            this.Put("Encoding", obj);
        }

        private void WriteTitle(string value)
        {
            ViewerPreference obj = new ViewerPreference(value);
            this.Put("BaseFont", obj);
        }

        private void WriteOwner(ElementList value)
        {
            if (value == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 16));
            }

            this.Put("DescendantFonts", value);
        }
        
        private string title;
        private string subject;
        private ElementList owner;
    }
}
