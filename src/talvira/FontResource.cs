/*
 * Bundles a font's raw bytes with a point size and a FontStyle, all fixed by the constructor and
 * read back through getters.
 */
using System.Drawing;

namespace talvira
{
    internal class FontResource
    {
        private byte[] data;

        private float size = 10f;

        private FontStyle style;

        public FontResource(byte[] A_0, float A_1, FontStyle A_2)
        {
            this.data = A_0;
            this.size = A_1;
            this.style = A_2;
        }

        public byte[] Data()
        {
            // Hands out the stored array itself, not a copy, so a caller's changes show up in this
            // instance.
            return this.data;
        }

        public float Size()
        {
            return this.size;
        }

        public FontStyle Style()
        {
            return this.style;
        }
    }
}
