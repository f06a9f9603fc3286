/*
 * Sorts LayoutBox objects in reading order for non-generic sorts: top to bottom, then left to
 * right, with the larger box first when two share a corner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace talvira
{
    internal class LayoutBoxComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            if (x is LayoutBox && y is LayoutBox)
            {
                LayoutBox first = (LayoutBox)x;
                LayoutBox second = (LayoutBox)y;
                RectangleF firstBounds = first.Bounds();
                RectangleF secondBounds = second.Bounds();
                // Smaller Y sorts first: Y 10 against Y 20 gives Sign(-10), which is -1.
                if (firstBounds.Y != secondBounds.Y)
                {
                    return Math.Sign(firstBounds.Y - secondBounds.Y);
                }
                if (firstBounds.X != secondBounds.X)
                {
                    return Math.Sign(firstBounds.X - secondBounds.X);
                }
                // Height is negated, so a box 30 high comes before one 20 high: Sign(-30 + 20) is
                // -1; width is treated the same way.
                if (firstBounds.Height != secondBounds.Height)
                {
                    return Math.Sign(-firstBounds.Height + secondBounds.Height);
                }
                if (firstBounds.Width != secondBounds.Width)
                {
                    return Math.Sign(-firstBounds.Width + secondBounds.Width);
                }
                return -1;
            }
            // Any argument that is not a LayoutBox, null included, raises an exception.
            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("禇枉碐瘎萐㨒む䄔Ȗ儘Ꮪਜ਼࠾", 14));
        }
    }
}
