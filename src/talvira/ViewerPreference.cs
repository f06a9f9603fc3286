/*
 * Holds a name that is written to an ObjectStreamWriter with a leading slash and stored with its
 * whitespace characters replaced by #XX hexadecimal escapes. Both the Name setter and the text
 * constructor pass through Escape, which runs EscapeChar once for each character in escapedChars.
 * Equality, hashing and ordering all compare the stored, already-escaped Name, so instances built
 * from "a b" and "a#20b" count as equal. ApplyTo fills an empty name from the writer's root before
 * writing, and the generated name then stays on the instance.
 */
using System;

namespace talvira
{
    [Serializable]
    internal class ViewerPreference : IStreamState, IComparable
    {
        /// <summary>
        /// These are the four whitespace characters that Escape replaces, and the static
        /// constructor fills the array before any instance uses it.
        /// </summary>
        private static readonly char[] escapedChars;
        private string name = string.Empty;
        private ZoomMode2 source;
        private LineCapStyle2 options;
        private bool isActive = true;

        static ViewerPreference()
        {
            escapedChars = new char[4] { ' ', '\t', '\n', '\r' };
        }

        public ViewerPreference()
        {
        }

        /// <summary>
        /// Escapes text directly without going through the Name setter, so a leading slash is kept
        /// rather than stripped, and null throws.
        /// </summary>
        public ViewerPreference(string text)
        {
            if (text == null)
            {
                throw new Exception("");
            }
            name = Escape(text);
        }

        private static string Escape(string value)
        {
            string text = value;
            char[] array = escapedChars;
            foreach (char character in array)
            {
                text = EscapeChar(text, character);
            }
            return text;
        }

        /// <summary>
        /// Formats the character code as two uppercase hex digits, so a space becomes "#20" and a
        /// tab becomes "#09".
        /// </summary>
        private static string EscapeChar(string value, char character)
        {
            return value.Replace(character.ToString(), string.Format("#{0:X2}", (int)character));
        }

        /// <summary>
        /// Adds the slash only for output, because Name is stored without it.
        /// </summary>
        public override string ToString()
        {
            return "/" + Name;
        }

        public override bool Equals(object obj)
        {
            ViewerPreference other = obj as ViewerPreference;
            if ((object)other == null)
            {
                return false;
            }
            // Uses ordinal string equality on the escaped names.
            return other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        /// <summary>
        /// Makes the same comparison as AreEqual but accepts any object on the right, returning
        /// false when that object is not a ViewerPreference.
        /// </summary>
        public static bool IsEqualTo(ViewerPreference left, object right)
        {
            if ((object)left == right)
            {
                return true;
            }
            if ((object)left == null || right == null)
            {
                return false;
            }
            ViewerPreference other = right as ViewerPreference;
            if ((object)other == null)
            {
                return false;
            }
            return left.Name == other.Name;
        }

        public static bool AreEqual(ViewerPreference left, ViewerPreference right)
        {
            if ((object)left == (object)right)
            {
                return true;
            }
            if ((object)left == null || (object)right == null)
            {
                return false;
            }
            return left.Name == right.Name;
        }

        public static bool AreNotEqual(ViewerPreference left, ViewerPreference right)
        {
            return !AreEqual(left, right);
        }

        public void ApplyTo(ObjectStreamWriter writer)
        {
            if (writer == null)
            {
                throw new Exception("");
            }
            // The generated name is assigned through the setter, so it loses a leading slash and
            // is escaped like any other name.
            if (Name == null || Name == string.Empty)
            {
                Name = writer.Root().CreateName();
            }
            writer.WriteString(ToString());
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                throw new Exception("");
            }
            ViewerPreference other = obj as ViewerPreference;
            // AreEqual with null is true only when the cast failed, so any argument that is not a
            // ViewerPreference throws here.
            if (AreEqual(other, null))
            {
                throw new Exception("");
            }
            // String.CompareTo uses the current culture, so ordering can differ from the ordinal
            // check that Equals uses.
            return Name.CompareTo(other.Name);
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

        /// <summary>
        /// Each of these getters and setters reads or writes Name, so both setters get the setter's
        /// slash stripping and escaping.
        /// </summary>
        public string GetName() => Name;
        public string ᜄ() => Name;
        public string Value() => Name;
        public string GetValue() => Name;
        public void SetName(string value) => Name = value;
        public void SetValue(string value) => Name = value;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Compares the raw value with the stored escaped name, so setting an identical
                // string again skips the work.
                if (value == name)
                {
                    return;
                }
                string text = value;
                // Null and empty values are stored as given, without escaping.
                if (value == null || value.Length <= 0)
                {
                    name = text;
                    return;
                }
                // Only one leading slash is removed, so "/My Font", for example, becomes
                // "My#20Font".
                if (value.Substring(0, 1) == "/")
                {
                    text = value.Substring(1);
                }
                name = Escape(text);
            }
        }
    }
}
