/*
 * Adapts a dictionary enumerator so callers receive typed entry wrappers, passing movement and
 * reset straight through.
 */
using System.Collections;

namespace talvira
{
    internal class DictionaryEnumeratorAdapter : IEnumerator
    {
        public DictionaryEnumeratorAdapter(IDictionaryEnumerator enumerator) => this.enumerator = enumerator;

        public DictionaryEntryWrapper GetEntry() => new DictionaryEntryWrapper(this.enumerator.Entry);

        public void Reset() => this.enumerator.Reset();

        /// <summary>
        /// Each read builds a new wrapper, so two reads give distinct objects.
        /// </summary>
        public object Current => this.GetEntry();

        public bool MoveNext() => this.enumerator.MoveNext();

        private IDictionaryEnumerator enumerator;
    }
}
