using System;
using System.Drawing;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.InteropServices;

namespace EvoPdf
{
    /// <summary>
    /// Options controlling the generation of the table of contents.
    /// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
    public class TableOfContentsOptions
    {
        /// <summary>
        /// Fields not set in the constructor keep their defaults: automatic TOC items off, width 0,
        /// page numbering start 0, no restart after the TOC.
        /// </summary>
        bool _enabled;
        int _maxTocItemTitleLength;
        bool _pageNumbersEnabled;
        string _tocTitle;
        string _titleStyle;
        string _globalStyle;
        int _tocTitleWidth;
        bool _showTitle;
        bool _showFooter;
        bool _startPageNumbersAfterTOC;
        int _pageNumberingStartIndex;
        internal Hashtable ItemStyles;
        internal Hashtable PageNumberStyles;


        /// <summary>
        /// Internal, so instances are created only inside the library with the defaults below.
        /// </summary>
        internal TableOfContentsOptions()
        {
			int _videoProtocol = 18;
			// -1 means item titles are never truncated.
			_maxTocItemTitleLength = -1;
            _pageNumbersEnabled = true;
            _tocTitle = "Table of Contents";
            _titleStyle  = String.Empty;
            _globalStyle = String.Empty;
            _showTitle = true;
            _showFooter = true;
            ItemStyles = new Hashtable();
            PageNumberStyles = new Hashtable();
            // StartPageIndex reports -1 and PageCount reports 0 until the library assigns
            // StartPage and PageTotal.
            StartPage = -1;
            // Color.Empty means no back color has been chosen.
            _backColor = Color.Empty;

            // Default styles for heading levels 1 to 6 shrink from 20px to 12px, and only level 1
            // is bold. Keys are boxed ints, so lookups must use int keys, because a long key such
            // as 1L never matches.
            ItemStyles[1] = "font-size: 20px; font-weight: bold";
            ItemStyles[2] = "font-size: 18px";
            ItemStyles[3] = "font-size: 16px";
            ItemStyles[4] = "font-size: 14px";
            ItemStyles[5] = "font-size: 13px";
            ItemStyles[6] = "font-size: 12px";

            // Page number styles default to the item style of the same level, so a number matches
            // its heading.
            PageNumberStyles[1] = "font-size: 20px; font-weight: bold";
            PageNumberStyles[2] = "font-size: 18px";
            PageNumberStyles[3] = "font-size: 16px";
            PageNumberStyles[4] = "font-size: 14px";
            PageNumberStyles[5] = "font-size: 13px";
            PageNumberStyles[6] = "font-size: 12px";
        }

        /// <summary>
        /// Gets or sets a value indicating if the automatic TOC generation is enabled. By setting this property
        /// value to true the TOC is generated from the tags found in the HTML that is converted (H1, H2, H3, H4, H5, H6).
        /// The default value is false.
        /// </summary>
        public bool AutoTocItemsEnabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating how many chars are displayed in a toc item title.
        /// If this property is set to -1, then all the characters in the toc item title are displayed.
        /// The default value is -1.
        /// </summary>
        public int MaxTocItemTitleLength
        {
            get { return _maxTocItemTitleLength; }
            set { _maxTocItemTitleLength = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the page number should be displayed next to TOC item.
        /// Default value is <b>true</b>.
        /// </summary>
        public bool PageNumbersEnabled
        {
            get { return _pageNumbersEnabled; }
            set { _pageNumbersEnabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the title of TOC section. If the value is null or empty the TOC section will not have a header,
        /// so only the TOC items are generated.
        /// </summary>
        public string Title
        {
            get { return _tocTitle; }
            set { _tocTitle = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the style defined in CSS to be applied to TOC title.
        /// </summary>
        public string TitleStyle
        {
            get { return _titleStyle; }
            set { _titleStyle = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the CSS global style to apply to all TOC items.
        /// </summary>
        public string GlobalStyle
        {
            get { return _globalStyle; }
            set { _globalStyle = value; }
        }

        /// <summary>
        /// Sets the CSS style got a specified heading level. 
        /// </summary>
        /// <param name="level">Level of heading: 1 - for H1 level, 2 - for H2 level, ..., 6 - for H6 level</param>
        /// <param name="style">CSS value</param>
        public void SetItemStyle(int level, string style)
        {
            // Null is stored as an empty string. The level is not range-checked, so values outside
            // 1 to 6 add new entries.
            ItemStyles[level] = style ?? String.Empty;
        }

        /// <summary>
        /// Sets the CSS style to be applied on the page number for a heading level.
        /// </summary>
        /// <param name="level">Html tag value to apply style. Acceptable values are 1 to 6 (1 = H1, 2 = H2, ... )</param>
        /// <param name="style">CSS style as string values.</param>
        public void SetPageNumberStyle(int level, string style)
        {
            // Same rules as SetItemStyle: null becomes empty, and the level is not range-checked.
            PageNumberStyles[level] = style ?? String.Empty;
        }

        /// <summary>
        /// Gets or sets the width of the TOC header. This value is in points.
        /// </summary>
        public int Width
        {
            get { return _tocTitleWidth; }
            set { _tocTitleWidth = value; }
        }

        /// <summary>
        /// Gets or sets a value for showing or hiding the title of Table of Contents.
        /// </summary>
        public bool ShowHeader
        {
            get { return _showTitle; }
            set { _showTitle = value; }
        }

        /// <summary>
        /// Gets or sets a value for showing or hiding the footer of Table of Contents.
        /// </summary>
        public bool ShowFooter
        {
            get { return _showFooter; }
            set { _showFooter = value; }
        }

        /// <summary>
        /// Gets or sets the value for restarting the page numbering for the remaining content.
        /// This is possible by setting also <see cref="PageNumberingStartIndex"/>.
        /// By default the page numbers are continuous, simulating that all the pages are one document.
        /// </summary>
        public bool StartPageNumbersAfterTOC
        {
            get { return _startPageNumbersAfterTOC; }
            set { _startPageNumbersAfterTOC = value; }
        }

        /// <summary>
        /// Gets or sets the start value for the remaining content. This value takes effect only if the
        /// <see cref="StartPageNumbersAfterTOC"/> property is set to true.
        /// The default value is 0.
        /// </summary>
        public int PageNumberingStartIndex
        {
            get { return _pageNumberingStartIndex; }
            set { _pageNumberingStartIndex = value; }
        }

        /// <summary>
        /// Written only by library code. The public properties below expose it read-only.
        /// </summary>
        internal int StartPage;
        /// <summary>
        /// The index of the first TOC page.
        /// </summary>
        public int StartPageIndex
        {
            get { return StartPage; }
        }

        internal int PageTotal;
        /// <summary>
        /// Number of pages used by TOC.
        /// </summary>
        public int PageCount
        {
            get { return PageTotal; }
        }

        Color _backColor;
        /// <summary>
        /// Gets or sets the PDF Back Color
        /// </summary>
        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }
    }

}
