/*
 * Eight short fields plus int size and offset form a plain mutable record without methods.
 */
namespace talvira
{
    internal class Descriptor
    {
        internal short code;

        internal int size;

        internal short flags;

        internal int offset;

        internal short kind;

        internal short mode;

        internal short phase;

        internal short group;

        internal short slot;

        internal short step;
    }
}
