/*
 * Plain records for laid-out text and annotations, plus IComparer classes that put them in reading
 * order. TextBlock holds bounds, text, style and a first TextSpan2, and exposes live ArrayLists
 * for lines and annotations that callers fill in place. The comparers suit ArrayList.Sort over
 * these lists. Each orders by top edge, then by left edge, and the block and annotation comparers
 * fall back to height and width. Any comparer throws when handed another type. Annotation2,
 * Caption and Anchor have no setters, while SectionRef exposes public fields.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;

namespace talvira
{
    // a block of text with its lines and annotations
    internal class TextBlock
    {
        // block text
        private string _text;

        // block style
        private string _style;

        // first span of the block
        private TextSpan2 _span;

        // block bounds
        private RectangleF _bounds = RectangleF.Empty;

        // block lines
        private ArrayList _lines = new ArrayList();

        // block annotations
        private ArrayList _annotations = new ArrayList();

        /// <summary>
        /// Bounds, text, style and span are fixed here and no member changes them later; the line
        /// and annotation lists start empty.
        /// </summary>
        public TextBlock(RectangleF bounds, string text, string style, TextSpan2 span)
        {
            _bounds = bounds;
            _text = text;
            _style = style;
            _span = span;
        }

        public RectangleF Bounds
        {
            get
            {
                return _bounds;
            }
        }

        /// <summary>
        /// Returns the list itself, not a copy, so items a caller adds, removes or sorts change
        /// this block's contents directly.
        /// </summary>
        public ArrayList Lines()
        {
            return _lines;
        }

        /// <summary>
        /// Same live-list rule as Lines; the Annotation2 items kept here can be ordered with
        /// AnnotationComparer.
        /// </summary>
        public ArrayList Annotations
        {
            get
            {
                return _annotations;
            }
        }

        public TextSpan2 Span()
        {
            return _span;
        }
    }

    // a span of text
    internal class TextSpan2
    {
        // span text
        private string _text;

        // span bounds
        private RectangleF _bounds = RectangleF.Empty;

        // span index
        private int _index = -1;

        // span position
        private PointF _position = PointF.Empty;

        /// <summary>
        /// Index stays -1 and Position stays PointF.Empty until a caller assigns them through the
        /// setters.
        /// </summary>
        public TextSpan2(RectangleF bounds, string text)
        {
            _bounds = bounds;
            _text = text;
        }

        public RectangleF Bounds
        {
            get
            {
                return _bounds;
            }
        }

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        public PointF Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }

        /// <summary>
        /// Gives the same value as the Index getter, so -1 until Index has been assigned.
        /// </summary>
        public int ᜄ() { return _index; }

        /// <summary>
        /// Gives the same value as the Position getter.
        /// </summary>
        public PointF ᜃ() { return _position; }
    }

    // used to sort text blocks
    internal class BlockComparer : IComparer
    {
        /// <summary>
        /// Compares the top edge, then the left edge, then height, then width, all ascending, and
        /// the first field that differs decides. Example: blocks at (X 50, Y 10) and (X 5, Y 40)
        /// give Math.Sign(10 - 40) = -1, so the higher block sorts first even though it lies
        /// further right.
        /// </summary>
        public int Compare(Object x, Object y)
        {
            if (x is TextBlock && y is TextBlock)
            {
                RectangleF bounds = ((TextBlock)x).Bounds;
                RectangleF controlBounds = ((TextBlock)y).Bounds;

                if (bounds.Y != controlBounds.Y)
                {
                    // sort by Y ascending
                    return Math.Sign(bounds.Y - controlBounds.Y);
                }
                else if (bounds.X != controlBounds.X)
                {
                    // sort by X ascending
                    return Math.Sign(bounds.X - controlBounds.X);
                }
                else if (bounds.Height != controlBounds.Height)
                {
                    // sort by Height ascending
                    return Math.Sign(bounds.Height - controlBounds.Height);
                }
                else if (bounds.Width != controlBounds.Width)
                {
                    // sort by Width ascending
                    return Math.Sign(bounds.Width - controlBounds.Width);
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                // Null or any argument that isn't a TextBlock ends in this exception, because the
                // is test fails for null.
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("Cannot compare objects that are not HeaderFooterBox", 1));
            }
        }
    }

    // used to sort text spans
    internal class SpanComparer : IComparer
    {
        /// <summary>
        /// Compares only the top edge and then the left edge. Unlike the block comparer it never
        /// looks at height or width, so spans that share a top-left corner reach the final branch.
        /// </summary>
        public int Compare(Object x, Object y)
        {
            if (x is TextSpan2 && y is TextSpan2)
            {
                RectangleF xBounds = ((TextSpan2)x).Bounds;
                RectangleF yBounds = ((TextSpan2)y).Bounds;

                if (xBounds.Y != yBounds.Y)
                {
                    return Math.Sign(xBounds.Y - yBounds.Y);
                }
                else if (xBounds.X != yBounds.X)
                {
                    return Math.Sign(xBounds.X - yBounds.X);
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                // Null or any argument that isn't a TextSpan2 reaches this exception.
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("Cannot compare objects that are not HeaderFooterLine", 8));
            }
        }
    }

    // a numbered annotation
    internal class Annotation2
    {
        private uint _number;

        private RectangleF _bounds;

        private string _text;

        public Annotation2(uint number, RectangleF bounds, string text)
        {
            _number = number;
            _bounds = bounds;
            _text = text;
        }

        public uint Number
        {
            get { return _number; }
        }

        public string Text
        {
            get { return _text; }
        }

        public RectangleF Bounds
        {
            get { return _bounds; }
        }
    }

    // used to sort annotations
    internal class AnnotationComparer : IComparer
    {
        /// <summary>
        /// Uses the same top-then-left order as BlockComparer, but height and width break ties
        /// descending, so of two annotations starting at one point the larger comes first. Example:
        /// with heights 30 for x and 12 for y, Math.Sign(12 - 30) = -1, so x sorts first.
        /// </summary>
        public int Compare(Object x, Object y)
        {
            if (x is Annotation2 && y is Annotation2)
            {
                RectangleF bounds = ((Annotation2)x).Bounds;
                RectangleF controlBounds = ((Annotation2)y).Bounds;

                if (bounds.Y != controlBounds.Y)
                {
                    // sort by Y ascending
                    return Math.Sign(bounds.Y - controlBounds.Y);
                }
                else if (bounds.X != controlBounds.X)
                {
                    // sort by X ascending
                    return Math.Sign(bounds.X - controlBounds.X);
                }
                else if (bounds.Height != controlBounds.Height)
                {
                    // sort by Height descending
                    return Math.Sign(controlBounds.Height - bounds.Height);
                }
                else if (bounds.Width != controlBounds.Width)
                {
                    // sort by Width descending
                    return Math.Sign(controlBounds.Width - bounds.Width);
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("Cannot compare objects that are not HeaderFooterImage", 14));
            }
        }
    }

    // reference to a numbered section
    internal class SectionRef
    {
        /// <summary>
        /// These are public, writable fields, so unlike the other records here a holder's section
        /// or number can change after construction.
        /// </summary>
        public IAnnotationInfo Section;

        public uint Number;

        public SectionRef(IAnnotationInfo section, uint number)
        {
            Section = section;
            Number = number;
        }
    }

    // caption text with its bounds
    internal class Caption
    {
        private RectangleF _bounds;

        private string _text;

        public Caption(RectangleF bounds, string text)
        {
            _bounds = bounds;
            // Surrounding whitespace is trimmed once, here; a null text stays null instead of
            // throwing.
            _text = text != null ? text.Trim() : text;
        }

        public string Text
        {
            get { return _text; }
        }

        public RectangleF Bounds
        {
            get { return _bounds; }
        }
    }

    // anchor with its index
    internal class Anchor
    {
        private IRenderOptions _options;

        private int _index = -1;

        /// <summary>
        /// Only the index can be read from outside; the options reference stays private. Index is
        /// taken as passed, with no range check.
        /// </summary>
        public Anchor(IRenderOptions options, int index)
        {
            _options = options;
            _index = index;
        }

        public int Index
        {
            get { return _index; }
        }
    }
}
