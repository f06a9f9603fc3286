/*
 * Holds one rectangle given at construction and returns it unchanged through Bounds.
 */
using System.Drawing;

namespace talvira
{
    class BoundsBox
    {
        private System.Drawing.RectangleF bounds;

        public BoundsBox(System.Drawing.RectangleF A_0)
        {
            this.bounds = A_0;
        }
        public System.Drawing.RectangleF Bounds()
        {
            return this.bounds;
        }

    }
}
