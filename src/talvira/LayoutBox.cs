/*
 * Describes one labelled layout rectangle at a depth capped at 6; its order and anchor point start
 * unset and are filled in later through the setters.
 */
using System.Drawing;

namespace talvira
{
    internal class LayoutBox
    {
        private uint depth;

        private RectangleF bounds;

        private string label;

        /// <summary>
        /// -1 marks a box that SetOrder has not yet numbered.
        /// </summary>
        private int order = -1;

        private PointF anchor = PointF.Empty;

        public LayoutBox(uint A_0, RectangleF A_1, string A_2)
        {
            // Depths above 6 are clamped, so 9 is stored as 6 while 4 stays 4.
            this.depth = ((A_0 > 6u) ? 6u : A_0);
            this.bounds = A_1;
            this.label = A_2;
        }

        public uint Depth()
        {
            return this.depth;
        }

        public string Label()
        {
            return this.label;
        }

        public RectangleF Bounds()
        {
            return this.bounds;
        }

        public int Order()
        {
            return this.order;
        }

        public void SetOrder(int A_0)
        {
            this.order = A_0;
        }

        public PointF Anchor()
        {
            return this.anchor;
        }

        public void SetAnchor(PointF A_0)
        {
            this.anchor = A_0;
        }
    }
}
