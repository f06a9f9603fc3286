/*
 * Orders PageRegion objects by ascending Y of their bounds, then ascending X. Among areas with the
 * same corner, the taller and then the wider one comes first. Arguments of any other type throw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;

namespace talvira
{
    class PageRegionComparer : IComparer
    {

        public int Compare(object x, object y)
        {
            if (!(x is PageRegion) || !(y is PageRegion))
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("⍴⃶ⓗ⃠⑰⓲╋⒀╺⓼⃰⓯⃢⍼⏰➇➚┱➅➺⃏╁➦➜", 18));
            }
            PageRegion first = (PageRegion)x;
            PageRegion second = (PageRegion)y;
            RectangleF firstBounds = first.Bounds();
            RectangleF secondBounds = second.Bounds();
            // A smaller Y sorts earlier: Y 10 against 20 gives Sign(-10) = -1.
            if (firstBounds.Y != secondBounds.Y)
            {
                return Math.Sign(firstBounds.Y - secondBounds.Y);
            }
            if (firstBounds.X != secondBounds.X)
            {
                return Math.Sign(firstBounds.X - secondBounds.X);
            }
            if (firstBounds.Height != secondBounds.Height)
            {
                // Operands are reversed so the taller region sorts first: heights 5 against 8 give
                // Sign(3) = 1.
                return Math.Sign(-firstBounds.Height + secondBounds.Height);
            }
            if (firstBounds.Width != secondBounds.Width)
            {
                return Math.Sign(-firstBounds.Width + secondBounds.Width);
            }
            return -1;
        }

    }
}
