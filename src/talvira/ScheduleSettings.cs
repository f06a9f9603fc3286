/*
 * Stores layout, timing and channel values for a schedule as private fields behind properties.
 * Every setter assigns the incoming value; the inequality test before each assignment leaves the
 * same stored result either way, and no setter checks ranges or raises notifications. Only Width,
 * Margin, Padding, Spacing and Bias expose getters, so the other twelve values can be set from
 * outside but not read back through this class.
 */
namespace talvira
{
    internal class ScheduleSettings
    {
        /// <summary>
        /// Seven short dimensions, each limited to -32768 through 32767 with no check against
        /// negative values.
        /// </summary>
        private short width;
        private short height;
        private short depth;
        private short margin;
        private short padding;
        private short spacing;
        private short border;
        /// <summary>
        /// Counts use int, so rows, columns, lines and repeats accept any 32-bit value, including
        /// zero or negative.
        /// </summary>
        private int rows;
        private int columns;
        private int lines;
        private int repeats;
        /// <summary>
        /// Start and end ticks are stored independently; nothing here requires EndTicks to follow
        /// StartTicks.
        /// </summary>
        private long startTicks;
        private long endTicks;
        /// <summary>
        /// Channel is the only unsigned field, so it spans 0 through 65535 and cannot hold a
        /// negative value.
        /// </summary>
        private ushort channel;
        private short stride;
        private short bias;
        private short tint;

        /// <summary>
        /// StartTicks is internal while the sibling properties are public, though inside this
        /// internal class both reach the same callers.
        /// </summary>
        internal long StartTicks
        {
            set
            {
                if (startTicks != value)
                    startTicks = value;
            }
        }

        public long EndTicks
        {
            set
            {
                if (endTicks != value)
                    endTicks = value;
            }
        }

        public int Rows
        {
            set
            {
                if (rows != value)
                    rows = value;
            }
        }

        public int Columns
        {
            set
            {
                if (columns != value)
                    columns = value;
            }
        }

        public int Lines
        {
            set
            {
                if (lines != value)
                    lines = value;
            }
        }

        public int Repeats
        {
            set
            {
                if (repeats != value)
                    repeats = value;
            }
        }

        /// <summary>
        /// Width pairs a getter with its setter, so a value written here reads back unchanged.
        /// </summary>
        public short Width
        {
            get
            {
                return width;
            }

            set
            {
                if (width != value)
                    width = value;
            }
        }

        public short Depth
        {
            set
            {
                if (depth != value)
                    depth = value;
            }
        }

        public short Margin
        {
            get
            {
                return margin;
            }

            set
            {
                if (margin != value)
                    margin = value;
            }
        }

        public short Border
        {
            set
            {
                if (border != value)
                    border = value;
            }
        }

        public short Padding
        {
            get
            {
                return padding;
            }

            set
            {
                if (padding != value)
                    padding = value;
            }
        }

        public short Spacing
        {
            get
            {
                return spacing;
            }

            set
            {
                if (spacing != value)
                    spacing = value;
            }
        }

        public short Height
        {
            set
            {
                if (height != value)
                    height = value;
            }
        }

        public ushort Channel
        {
            set
            {
                if (channel != value)
                    channel = value;
            }
        }

        public short Stride
        {
            set
            {
                if (stride != value)
                    stride = value;
            }
        }

        /// <summary>
        /// Bias is the only one of the last four properties with a getter.
        /// </summary>
        public short Bias
        {
            get
            {
                return bias;
            }

            set
            {
                if (bias != value)
                    bias = value;
            }
        }

        public short Tint
        {
            set
            {
                if (tint != value)
                    tint = value;
            }
        }
    }
}
