/*
 * Pairs an index with an ElementLayout and a boolean flag that starts false.
 */
using System;

namespace talvira
{
    internal class Slot2
    {
        private bool enabled;

        /// <summary>
        /// The constructor always overwrites this -1 with its own argument.
        /// </summary>
        private int index = -1;

        private ElementLayout target;

        public Slot2(int A_0, ElementLayout A_1)
        {
            this.index = A_0;
            this.target = A_1;
        }

        public bool Enabled()
        {
            return this.enabled;
        }

        public void SetEnabled(bool A_0)
        {
            this.enabled = A_0;
        }

        /// <summary>
        /// Writes the same flag as SetEnabled, so Enabled() returns whichever value either method
        /// set last.
        /// </summary>
        public void SetCancelRender(bool A_0)
        {
            this.SetEnabled(A_0);
        }

        public int Index()
        {
            return this.index;
        }

        public ElementLayout Target()
        {
            return this.target;
        }
    }
}
