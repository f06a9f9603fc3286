/*
 * Holds the settings of a two-color linear gradient fill: start and end colors, a
 * LinearGradientMode, two boolean flags, an optional Matrix and a bounding RectangleF. Each value
 * has a getter and a setter that writes only when the new value differs. Nothing here builds a
 * brush or draws. SetTransform is the one method that changes more than its own field, because it
 * raises both flags when a non-null matrix is assigned.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace talvira
{
    internal class GradientFill : IGradientBrush, ISizedElement
    {
        private Color startColor;
        private Color endColor;
        /// <summary>
        /// Read by UseGamma and written by set_IsGeometryDirty.
        /// </summary>
        private bool absoluteRepeat;
        /// <summary>
        /// Read by Tiled and written by set_IsTransformDirty.
        /// </summary>
        private bool untiled;
        private LinearGradientMode linearGradientMode;
        /// <summary>
        /// Only SetTransform writes this, and no method here reads it back.
        /// </summary>
        private Matrix matrix;
        private RectangleF bounds;

        public Color ForeColor()
        {
            return this.startColor;
        }

        public void set_StartColor(Color value)
        {
            if (this.startColor != value)
            {
                this.startColor = value;
            }
        }

        public Color BackColor()
        {
            return this.endColor;
        }

        public void set_EndColor(Color value)
        {
            if (this.endColor != value)
            {
                this.endColor = value;
            }
        }

        public LinearGradientMode Direction()
        {
            return this.linearGradientMode;
        }

        public void set_GradientMode(LinearGradientMode value)
        {
            if (this.linearGradientMode != value)
            {
                this.linearGradientMode = value;
            }
        }

        public bool Tiled()
        {
            return this.untiled;
        }

        public void set_IsTransformDirty(bool value)
        {
            if (this.untiled != value)
            {
                this.untiled = value;
            }
        }

        public bool UseGamma()
        {
            return this.absoluteRepeat;
        }

        public void set_IsGeometryDirty(bool value)
        {
            if (this.absoluteRepeat != value)
            {
                this.absoluteRepeat = value;
            }
        }

        internal void SetTransform(Matrix value)
        {
            // Compares references, so passing the same Matrix instance again changes nothing,
            // while an equal but separate instance is stored.
            if ((object)this.matrix != (object)value)
            {
                this.matrix = value;
                // Passing null leaves both flags as they were. Any other new matrix sets both
                // flags to true, so Tiled and UseGamma then return true.
                if (value != null)
                {
                    this.set_IsTransformDirty(true);
                    this.set_IsGeometryDirty(true);
                }
            }
        }

        public SizeF Size()
        {
            return this.bounds.Size;
        }

        public void set_BoundsSize(SizeF value)
        {
            if (this.bounds.Size != value)
            {
                // bounds is a struct field, so this changes the stored rectangle in place and
                // keeps its Location.
                this.bounds.Size = value;
            }
        }

        public PointF Origin()
        {
            return this.bounds.Location;
        }

        public void set_BoundsLocation(PointF value)
        {
            if (this.bounds.Location != value)
            {
                this.bounds.Location = value;
            }
        }

        public RectangleF Bounds()
        {
            return this.bounds;
        }

        public void set_Bounds(RectangleF value)
        {
            if (this.bounds != value)
            {
                this.bounds = value;
            }
        }

        public GradientFill(
            LinearGradientMode linearGradientMode,
            Color startColor,
            Color endColor)
            : base()
        {
            this.linearGradientMode = linearGradientMode;
            this.startColor = startColor;
            this.endColor = endColor;
            // Both flags start false, the matrix stays null and bounds stays empty until they are
            // set.
            this.absoluteRepeat = false;
            this.untiled = false;
        }
    }
}
