/*
 * Steps through an array of NumberCursor entries one index at a time, starting before the first
 * entry. Advance or Next must run before GetCurrent, which throws whenever the index is outside
 * the array.
 */
using System;

namespace talvira
{
    class ItemCursor
    {
        public NumberCursor[] items;
        /// <summary>
        /// Starts at -1 so that the first Advance lands on index 0.
        /// </summary>
        public int position = -1;

        public ItemCursor(NumberCursor[] A_0)
        {
            this.items = A_0;
        }


        public NumberCursor GetCurrent()
        {
            // With three items only positions 0 to 2 pass; -1 or 3 throws.
            if (this.position < 0 | this.position >= this.items.Length)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("낰菪䔰屲峴햶쾸톺볼궾뒀ꯂ螄", 1));
            }
            return this.items[this.position];
        }

        public void Advance()
        {
            this.position += 1;
        }

        public void Next()
        {
            this.Advance();
        }

    }
}
