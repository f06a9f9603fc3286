/*
 * Orders keys for sorting by level alone, exposing level, weight and index through paired getter
 * and setter methods instead of properties.
 */
using System;

namespace talvira
{
    internal class SortKey : IComparable
    {
        private int level;

        private int weight;

        private int index;

        public int Weight()
        {
                return weight;
        }
        public void Weight(int value)
        {
                if (weight != value)
                    weight = value;
        }

        public int Level()
        {
                return level;
        }

        public void Level(int value)
        {
                if (level != value)
                    level = value;
        }

        public int Index()
        {
                return index;
        }

        public void Index(int value)
        {
                index = value;
        }

        /// <summary>
        /// Level 3 against level 5 yields -2, so this key sorts first; null or non-SortKey
        /// arguments get -1, placing this key ahead.
        /// </summary>
        public int CompareTo(object second)
        {
            SortKey b = second as SortKey;

            if (b == null)
                return -1;

            return Level() - b.Level();
        }
    }
}
