using System.Runtime.InteropServices;
using System.Security.Permissions;


namespace EvoPdf
{
    /// <summary>
    /// HtmlElementsMappingOptions class that contains the options to be used to map HTML elements 
    /// from their HTML document to the PDF document 
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class HtmlElementsMappingOptions
    {
        /// <summary>
        /// Null by default; the setter keeps the caller's array reference, not a copy, so later
        /// edits to that array show through here.
        /// </summary>
        private string[] htmlElementSelectors = null;
        private bool mapHiddenElements = true;
        /// <summary>
        /// Created with the options and exposed without a setter, so the result property is never
        /// null and always returns this same collection instance.
        /// </summary>
        private HtmlElementMappingsCollection htmlElementsMappingResult = new HtmlElementMappingsCollection();

        /// <summary>
        /// An array of CSS style sheet selectors that identify the elements for which to create mapping between the HTML document and the PDF document. 
        /// </summary>
        public string[] HtmlElementSelectors
        {
            get { return htmlElementSelectors; }
            set { htmlElementSelectors = value; }
        }

        /// <summary>
        /// If true elements that are hidden are also mapped
        /// </summary>
        public bool MapHiddenElements
        {
            get { return mapHiddenElements; }
            set { mapHiddenElements = value; }
        }

        /// <summary>
        /// Get the result of the elements mapping process, a collection of HtmlElementMapping objects. 
        /// Mappings contain the rectangles where HTML elements were rendered in the PDF
        /// </summary>
        public HtmlElementMappingsCollection HtmlElementsMappingResult
        {
            get { return htmlElementsMappingResult; }
        }

        public HtmlElementsMappingOptions()
        {
        }
    }
}
