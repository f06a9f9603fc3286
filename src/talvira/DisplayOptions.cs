using System;

namespace talvira
{
    /// <summary>
    /// A dictionary option that determine how the document is displayed on the screen
    /// </summary>
    internal class DisplayOptions : AnnotationBase
    {
        private static readonly int length;
        private ElementList data;
        private int index;

        /// <summary>
        /// Gets initial document viewer options
        /// </summary>
        public ElementList Data
        {
            get
            {
                return this.data;
            }
        }

        /// <summary>
        /// Sets initial document viewer options
        /// </summary>
        /// <param name="value">the viewer options</param>
        public new void Secondary(ElementList value)
        {
            // The casts to object make this a reference comparison, so no == overload is used.
            if ((object)this.data != (object)value)
            {
                this.data = value;
            }
        }

        /// <summary>
        /// Gets the display mode option
        /// </summary>
        public int Index
        {
            get
            {
                return this.index;
            }
        }

        /// <summary>
        /// Sets the display mode option
        /// </summary>
        /// <param name="value">the display mode</param>
        public void SetIndex(int value)
        {
            // The value needs at least one of bits 1, 2, 4, 8 or 32 (47 = 0b101111). For example 8
            // passes, while 0 or 16 throws and the index is left as it was.
            if (!this.IsValidIndex(value))
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
            }
            if (this.index != value)
            {
                this.index = value;
            }
        }

        /// <summary>
        /// Gets the PDF document type
        /// </summary>
        protected override int ComputeLength()
        {
            // This is always 0, because the static field is assigned only in the static
            // constructor.
            return length;
        }

        /// <summary>
        /// Adds the viewer options and the display mode when they are not present yet
        /// </summary>
        protected override void AddItems()
        {
            base.AddItems();
            // Entries already in the dictionary are kept. Only missing ones are added, so a later
            // change to Data or Index does not replace an entry once it is written.
            if (!this.ContainsName("Size"))
            {
                ViewerPreference key = new ViewerPreference("Size");
                this.Add(key, this.Data);
            }
            if (!this.ContainsName("BitsPerSample"))
            {
                PdfNumber number = new PdfNumber((long)this.Index);
                this.Add("BitsPerSample", number);
            }
        }

        static DisplayOptions()
        {
            DisplayOptions.length = 0;
        }

        /// <summary>
        /// public constructor
        /// </summary>
        public DisplayOptions() {}

        /// <summary>
        /// Creates the default document viewer preferences
        /// </summary>
        /// <returns>the <see cref="DisplayOptions"/> with the default options and display mode</returns>
        public static DisplayOptions MarkModified()
        {
            DisplayOptions viewerPreferencesDictionary = new DisplayOptions();
            ((AnnotationBase)viewerPreferencesDictionary).Secondary(new ElementList(new int[] { 0, 1 }));
            viewerPreferencesDictionary.Secondary(new ElementList(new int[] { 2 }));
            // 8 passes IsValidIndex because 8 & 47 = 8.
            viewerPreferencesDictionary.SetIndex(8);
            viewerPreferencesDictionary.Primary(new ElementList(new int[] { 0, 1, 0, 1, 0, 1 }));
            return viewerPreferencesDictionary;
        }

        /// <summary>
        /// Query if the value has any of the allowed display mode bits set
        /// </summary>
        /// <param name="options">the display mode value</param>
        /// <returns>true if any of the allowed display mode bits is set</returns>
        private bool IsValidIndex(int options)
        {
            return (options & 47) > 0;
        }
    }
}
