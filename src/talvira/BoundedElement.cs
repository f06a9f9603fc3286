/*
 * Holds a rectangle with a zoom setting, a line-cap setting and an active flag, and writes the
 * rectangle to an object stream as a four-number array. Both constructors start the element
 * active. After construction, only SetBounds moves the origin, while SetWidth and SetHeight change
 * the size alone. ApplyTo turns origin-plus-size into two corner coordinates using the values
 * present when it runs.
 */
namespace talvira
{
    using EvoPdf;
    using System;
    using System.Drawing;

    [Serializable]
    internal class BoundedElement : IStreamState
    {
        /// <summary>
        /// Stored as origin plus size. RectangleF is a value type, so the Bounds getter returns a
        /// copy, and edits to that copy never reach this field.
        /// </summary>
        private RectangleF bounds;
        private ZoomMode2 source;
        private LineCapStyle2 options;
        private bool isActive;

        public ZoomMode2 Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
            }
        }

        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                this.isActive = value;
            }
        }

        public LineCapStyle2 Options
        {
            get
            {
                return this.options;
            }
            set
            {
                this.options = value;
            }
        }

        public float Left
        {
            get
            {
                return this.bounds.X;
            }
        }

        public float Top
        {
            get
            {
                return this.bounds.Y;
            }
        }

        public float Width
        {
            get
            {
                return this.bounds.Width;
            }
        }

        /// <summary>
        /// The equality check only skips a redundant write, so the result matches a direct
        /// assignment, and Left and Top stay unchanged.
        /// </summary>
        public void SetWidth(float width)
        {
            if (width != this.bounds.Width)
            {
                this.bounds.Width = width;
            }
        }

        public float Height
        {
            get
            {
                return this.bounds.Height;
            }
        }

        public void SetHeight(float height)
        {
            if (height != this.bounds.Height)
            {
                this.bounds.Height = height;
            }
        }

        public SizeF Size
        {
            get
            {
                return this.bounds.Size;
            }
        }

        public RectangleF Bounds
        {
            get
            {
                return this.bounds;
            }
        }

        public void SetBounds(RectangleF rectangle)
        {
            if (rectangle != this.bounds)
            {
                this.bounds = rectangle;
            }
        }

        public BoundedElement(RectangleF rectangle)
        {
            this.isActive = true;
            this.bounds = rectangle;
        }

        /// <summary>
        /// Places the element at the origin, so ApplyTo writes 0 and 0 for the first corner.
        /// </summary>
        public BoundedElement(SizeF size)
        {
            this.isActive = true;
            this.bounds = new RectangleF(0f, 0f, size.Width, size.Height);
        }

        public void ApplyTo(ObjectStreamWriter writer)
        {
            int num = 14;
            // A null writer is rejected before anything is written, so no partial array reaches
            // the stream.
            if (writer == null)
            {
                throw new Exception(ViewerPreferences.DecryptString(" A_0 is null", num));
            }
            // Writes opposite corners rather than origin and size. For example, X 10, Y 20, width
            // 100 and height 50 produce 10, 20, 110 and 70, separated by spaces inside brackets.
            writer.WriteString("[");
            writer.WriteString(ConversionHelper.FormatNumber(this.Left));
            writer.WriteString(" ");
            writer.WriteString(ConversionHelper.FormatNumber(this.Top));
            writer.WriteString(" ");
            writer.WriteString(ConversionHelper.FormatNumber(this.Left + this.Width));
            writer.WriteString(" ");
            writer.WriteString(ConversionHelper.FormatNumber(this.Top + this.Height));
            writer.WriteString("]");
        }
    }
}
