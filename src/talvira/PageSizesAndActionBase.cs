/*
 * Declares an abstract base class that joins ElementDictionary with ISourceProvider and makes
 * subclasses report an ActionType. Also declares a table of standard paper sizes as SizeF
 * width-height pairs. A static constructor fills the sizes once, before any field is first read.
 * The two types share no state.
 */
using System.Drawing;

namespace talvira
{
    /// <summary>
    /// Combines ElementDictionary's members with the ISourceProvider contract. Being abstract, it
    /// cannot be instantiated, and every concrete subclass must implement Source2.
    /// </summary>
    internal abstract class SizeProviderBase : ElementDictionary, ISourceProvider
    {
        /// <summary>
        /// Each concrete subclass chooses which ActionType value it reports, since this base
        /// supplies no default.
        /// </summary>
        public abstract ActionType Source2();
    }

    /// <summary>
    /// Has only static fields, so callers read values such as PageSizes.A4 directly. SizeF is a
    /// struct, so each read hands out a copy, and readonly keeps the shared values fixed once the
    /// static constructor finishes.
    /// </summary>
    internal sealed class PageSizes
    {
        public static readonly System.Drawing.SizeF Letter;

        public static readonly System.Drawing.SizeF Executive;

        public static readonly System.Drawing.SizeF Legal;

        public static readonly System.Drawing.SizeF A0;

        public static readonly System.Drawing.SizeF A1;

        public static readonly System.Drawing.SizeF A2;

        public static readonly System.Drawing.SizeF A3;

        public static readonly System.Drawing.SizeF A4;

        public static readonly System.Drawing.SizeF A5;

        public static readonly System.Drawing.SizeF A6;

        public static readonly System.Drawing.SizeF A7;

        public static readonly System.Drawing.SizeF A8;

        public static readonly System.Drawing.SizeF A9;

        public static readonly System.Drawing.SizeF A10;

        public static readonly System.Drawing.SizeF B0;

        public static readonly System.Drawing.SizeF B1;

        public static readonly System.Drawing.SizeF B2;

        public static readonly System.Drawing.SizeF B3;

        public static readonly System.Drawing.SizeF B4;

        public static readonly System.Drawing.SizeF B5;

        public static readonly System.Drawing.SizeF Size36x48;

        public static readonly System.Drawing.SizeF Size24x36;

        public static readonly System.Drawing.SizeF Size18x24;

        public static readonly System.Drawing.SizeF Size12x18;

        public static readonly System.Drawing.SizeF Size9x12;

        public static readonly System.Drawing.SizeF Folio;

        public static readonly System.Drawing.SizeF HalfLetter;

        public static readonly System.Drawing.SizeF Tabloid;

        public static readonly System.Drawing.SizeF Ledger;

        /// <summary>
        /// Values are in points at 72 per inch, width first. Letter is 8.5 by 11 inches, so 8.5 ×
        /// 72 = 612 and 11 × 72 = 792. Size36x48 gives 36 × 72 = 2592 by 48 × 72 = 3456.
        /// </summary>
        static PageSizes()
        {
            Letter = new System.Drawing.SizeF(612f, 792f);
            Executive = new System.Drawing.SizeF(540f, 720f);
            Legal = new System.Drawing.SizeF(612f, 1008f);
            // Each smaller A or B size takes the previous width as its height and about half the
            // previous height as its width, rounded to whole points. For example, A0 2380 × 3368
            // gives A1 1684 × 2380, and A5's 595 halves to A6's 297.
            A0 = new System.Drawing.SizeF(2380f, 3368f);
            A1 = new System.Drawing.SizeF(1684f, 2380f);
            A2 = new System.Drawing.SizeF(1190f, 1684f);
            A3 = new System.Drawing.SizeF(842f, 1190f);
            A4 = new System.Drawing.SizeF(595f, 842f);
            A5 = new System.Drawing.SizeF(421f, 595f);
            A6 = new System.Drawing.SizeF(297f, 421f);
            A7 = new System.Drawing.SizeF(210f, 297f);
            A8 = new System.Drawing.SizeF(148f, 210f);
            A9 = new System.Drawing.SizeF(105f, 148f);
            A10 = new System.Drawing.SizeF(74f, 105f);
            B0 = new System.Drawing.SizeF(2836f, 4008f);
            B1 = new System.Drawing.SizeF(2004f, 2836f);
            B2 = new System.Drawing.SizeF(1418f, 2004f);
            B3 = new System.Drawing.SizeF(1002f, 1418f);
            B4 = new System.Drawing.SizeF(709f, 1002f);
            B5 = new System.Drawing.SizeF(501f, 709f);
            Size36x48 = new System.Drawing.SizeF(2592f, 3456f);
            Size24x36 = new System.Drawing.SizeF(1728f, 2592f);
            Size18x24 = new System.Drawing.SizeF(1296f, 1728f);
            Size12x18 = new System.Drawing.SizeF(864f, 1296f);
            Size9x12 = new System.Drawing.SizeF(648f, 864f);
            Folio = new System.Drawing.SizeF(612f, 936f);
            HalfLetter = new System.Drawing.SizeF(396f, 612f);
            Tabloid = new System.Drawing.SizeF(792f, 1224f);
            // Ledger is Tabloid with width and height swapped, giving a landscape 1224 by 792. So
            // width is not always the shorter side in this table.
            Ledger = new System.Drawing.SizeF(1224f, 792f);
        }
    }
}
