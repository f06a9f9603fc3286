/*
 * Wraps a non-generic dictionary entry so its key and value come back typed as ViewerPreference
 * and IStreamState, with equality and hashing passed to the entry.
 */
using System;
using System.Collections;

namespace talvira
{
    internal class DictionaryEntryWrapper
    {
        public DictionaryEntryWrapper(DictionaryEntry entry) => this.entry = entry;

        /// <summary>
        /// Yields null rather than throwing when the key is another type.
        /// </summary>
        public ViewerPreference GetKey() => this.entry.Key as ViewerPreference;

        public IStreamState GetValue() => this.entry.Value as IStreamState;

        public override bool Equals(object obj) => this.entry.Equals(obj);

        public override int GetHashCode() => this.entry.GetHashCode();

        private DictionaryEntry entry;
    }
}
