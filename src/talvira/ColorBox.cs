/*
 * Holds four colors that the constructor sets to one value, with a getter for each, a check that
 * all four are equal, and a shallow copy.
 */
using System;

using System.Drawing;

namespace talvira
{
    internal sealed class ColorBox : System.ICloneable
    {
        private Color firstColor;

        private Color secondColor;

        private Color thirdColor;

        private Color fourthColor;

        public Color FirstColor()
        {
            return firstColor;
        }

        public Color SecondColor()
        {
            return secondColor;
        }

        public Color ThirdColor()
        {
            return thirdColor;
        }

        public Color FourthColor()
        {
            return fourthColor;
        }

        public bool ColorsMatch()
        {
            // Uses Color equality, which compares name and state as well as the ARGB value.
            if (firstColor == secondColor && firstColor == fourthColor && firstColor == thirdColor)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static ColorBox CreateEmpty()
        {
            return new ColorBox(Color.Empty);
        }

        public ColorBox(Color color)
        {
            firstColor = color;
            fourthColor = color;
            secondColor = color;
            thirdColor = color;
        }

        public object Clone()
        {
            // Color is a struct, so the shallow copy already gives the clone its own values.
            return MemberwiseClone() as ColorBox;
        }
    }
}
