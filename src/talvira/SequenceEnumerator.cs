/*
 * Walks a FontCollection2 through the inherited list enumerator and returns each current element
 * as a font.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace talvira {
	internal class SequenceEnumerator: ListEnumerator, IFontCursor, IEnumerator {
		/// <summary>
		/// Current must hold a SynchronizedFont or null; any other type makes this cast throw.
		/// </summary>
		[SpecialName] public FontInfo CurrentFont() => (SynchronizedFont) ((IEnumerator) this).Current;
		public SequenceEnumerator(FontCollection2 source): base(source) {
		}
	}
}
