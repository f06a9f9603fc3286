/*
 * Keeps the text, style, link and rectangle of one page area, all fixed at construction. It also
 * keeps two lists that start empty and are filled through the references that Blocks and
 * Annotations return. PageRegionComparer orders these areas by their bounds.
 */
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;

namespace talvira
{
    class PageRegion
    {
        System.Drawing.RectangleF bounds;
        string title;
        string author;
        string text;
        string font;
        string color;
        string url;
        string style;
        NameValueCollection options;

        private ArrayList blocks = new ArrayList();
        private ArrayList annotations = new ArrayList();

        /// <summary>
        /// Arguments are not in field order: A_3 becomes the url, and A_4 to A_7 become text, font,
        /// color and style. Options keeps the collection reference the caller passes.
        /// </summary>
        public PageRegion(string A_0, string A_1, System.Drawing.RectangleF A_2, string A_3, string A_4, string A_5, string A_6, string A_7, NameValueCollection A_8)
        {
            this.title = A_0;
            this.author = A_1;
            this.bounds = A_2;
            this.text = A_4;
            this.font = A_5;
            this.color = A_6;
            this.url = A_3;
            this.style = A_7;
            this.options = A_8;
        }


        public string Title()
        {
            return this.title;
        }

        public string Author()
        {
            return this.author;
        }

        public System.Drawing.RectangleF Bounds()
        {
            return this.bounds;
        }

        /// <summary>
        /// Returns the stored list itself, so anything a caller adds here stays attached to this
        /// region.
        /// </summary>
        public ArrayList Blocks()
        {
            return this.blocks;
        }

        public ArrayList Annotations()
        {
            return this.annotations;
        }

        public string Text()
        {
            return this.text;
        }

        public string Font()
        {
            return this.font;
        }

        public string Color()
        {
            return this.color;
        }

        public string Url()
        {
            return this.url;
        }

        public string Style()
        {
            return this.style;
        }

        public NameValueCollection Options()
        {
            return this.options;
        }
    }
}
