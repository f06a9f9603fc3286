/*
 * Plain mutable record of public short, int and byte[] fields, with no constructor or methods. The
 * class gives no field a default or validation, so what each value means is set by the code that
 * fills it.
 */
using System;

namespace talvira
{
	internal class FontHeader
	{
        public short Flags;
        public int Length;
        /// <summary>
        /// Data and Payload stay null until they are assigned.
        /// </summary>
        public byte[] Data;
        public short Format;
        public byte[] Payload;
        public int Offset;
        public short Index;
        public int Size;
        public short Count;
        public int Position;
        public short Kind;
        public int Checksum;
        public short Weight;
        public int Extent;
        public short Tag;
        public int Ordinal;
        public short Mode;
        public int Span;
        public short Ascent;
        public int Descent;
        public short Width;
        public short Height;
        public int Limit;
        public short Leading;
        public short Spacing;
        public short Style;
        public short Alignment;
        public short Gap;
        public short Padding;
    }
}
