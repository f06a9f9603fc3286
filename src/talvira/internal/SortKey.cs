using System;

namespace talvira
{
    internal class SortKey : IComparable
    {
        private int level;

        private int weight;

        private int index;

        public int Weight
        {
            get
            {
                return weight;
            }
            set
            {
                if (weight != value)
                    weight = value;
            }
        }

        public int Level
        {
            get
            {
                return level;
            }

            set
            {
                if (level != value)
                    level = value;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }

            set
            {
                index = value;
            }
        }

        public int CompareTo(object second)
        {
            SortKey b = second as SortKey;

            if (b == null)
                return -1;

            return Level - b.Level;
        }
    }
}
