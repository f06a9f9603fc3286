/*
 * Holds a 64-bit integer that writes itself into an object stream as plain decimal text. Factory
 * methods widen int inputs, singly or as an array, and ApplyTo writes the current value through
 * the supplied writer. Source, Options and IsActive are stored settings that the writing path does
 * not read.
 */
using System;
using System.Globalization;
using EvoPdf;

namespace talvira
{
    [Serializable]
    internal class PdfNumber : IStreamState
    {
        public PdfNumber()
        {
        }
        public PdfNumber(long value) => this.value = value;

        /// <summary>
        /// Converts element by element in order; an empty array gives an empty result, and a null
        /// array throws before anything is allocated.
        /// </summary>
        public static PdfNumber[] CreateArray(int[] values)
        {
            int a = 18;
            PdfNumber[] array;
            if (values == null)
            {
                throw new Exception(ViewerPreferences.DecryptString("", a));
            }
            else
            {
                array = new PdfNumber[values.Length];
                int i = 0;
                int num = values.Length;
                while (i < num)
                {
                    array[i] = new PdfNumber((long)values[i]);
                    i++;
                }
            }
            return array;
        }

        public static PdfNumber Create(int value) => new PdfNumber((long)value);

        public void ApplyTo(ObjectStreamWriter writer)
        {
            int a = 0;
            if (writer == null)
            {
                throw new Exception(ViewerPreferences.DecryptString("", a));
            }
            // Invariant culture keeps output such as -1500 free of group separators or
            // locale-specific signs.
            writer.WriteString(this.value.ToString(CultureInfo.InvariantCulture));
        }

        public ZoomMode2 Source
        {
            get => this.source;
            set => this.source = value;
        }

        public LineCapStyle2 Options
        {
            get => this.options;
            set => this.options = value;
        }

        public bool IsActive
        {
            get => this.isActive;
            set => this.isActive = value;
        }

        public long Value() => this.value;

        public void Value(long value)
        {
            if (value != this.value)
            {
                this.value = value;
            }
        }

        /// <summary>
        /// New instances start active.
        /// </summary>
        private bool isActive = true;

        private long value;

        private ZoomMode2 source;

        private LineCapStyle2 options;
    }
}
