/*
 * Holds the same source, options and active flag as ViewerPreference but carries no name. ApplyTo
 * writes the literal token "null" followed by an empty string whatever the stored state, and it
 * throws when it is given no writer.
 */
using System;

namespace talvira
{
    [Serializable]
    internal class ViewerPreferenceState : IStreamState
    {
        private ZoomMode2 source;
        private LineCapStyle2 options;
        /// <summary>
        /// Starts as true, the same default ViewerPreference uses.
        /// </summary>
        private bool isActive = true;

        public ViewerPreferenceState()
        {
        }

        public ZoomMode2 Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
            }
        }

        public LineCapStyle2 Options
        {
            get
            {
                return options;
            }
            set
            {
                options = value;
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }

        public void ApplyTo(ObjectStreamWriter writer)
        {
            if (writer == null)
            {
                throw new Exception("");
            }
            // None of the properties is read here, so the output never changes.
            writer.WriteString("null");
            writer.WriteString("");
        }
    }
}
