using System;
using System.Collections;
using System.Collections.Generic;

namespace talvira
{
	//the reading side: objects of a loaded file are read through the PdfReader when they are first resolved,
	//decrypted, and replaced by the typed objects made from them
	internal partial class PdfObjectWriter
	{
		private PdfReader reader;
		private Hashtable loadedObjects = new Hashtable();
		private Dictionary<IStreamState, TextSpan> loadedSpans = new Dictionary<IStreamState, TextSpan>(new IdentityComparer());

		internal PdfReader Reader()
		{
			return this.reader;
		}

		internal void SetReader(PdfReader value)
		{
			this.reader = value;
		}

		partial void LoadObject(TextSpan span, ref IStreamState result)
		{
			result = this.loadedObjects[span] as IStreamState;
			if (result != null || this.reader == null)
			{
				return;
			}
			result = this.reader.ResolveObject(span);
			PdfEncryptor security = this.reader.GetSecurity();
			PdfReader.XRefEntry entry = this.reader.GetCachedEntry(span.Offset);
			if (security != null && entry != null && entry.GetSource() == null && !TextSpan.EqualTo(span, this.reader.GetTrailer().iv("Encrypt") as TextSpan))
			{
				PdfObjectWriter.Decrypt(result, span.Offset | (long)span.Length << 32, security);
			}
			this.loadedObjects[span] = result;
			this.loadedSpans[result] = span;
		}

		//strings and streams of an object are encrypted with the number of the object that holds them, and its
		//generation in the high 32 bits of that number
		private static void Decrypt(IStreamState item, long number, PdfEncryptor security)
		{
			ITimeline timeline = item as ITimeline;
			if (timeline != null && !timeline.IsReady())
			{
				timeline.Advance(security, number);
			}
			ElementDictionary dictionary = item as ElementDictionary;
			if (dictionary != null)
			{
				foreach (DictionaryEntryWrapper entry in dictionary)
				{
					PdfObjectWriter.Decrypt(entry.GetValue(), number, security);
				}
			}
			ElementList list = item as ElementList;
			if (list != null)
			{
				foreach (IStreamState element in list)
				{
					PdfObjectWriter.Decrypt(element, number, security);
				}
			}
		}

		//a read object replaced by its typed object: later references resolve to it, written ones are substituted
		private void LinkLoaded(IStreamState source, IStreamState target)
		{
			TextSpan span;
			if (this.reader == null || !this.loadedSpans.TryGetValue(source, out span))
			{
				return;
			}
			this.loadedObjects[span] = target;
			this.loadedSpans[target] = span;
			if (this.Catalog() != null)
			{
				this.Catalog().mb().Register(source, target);
			}
		}

		//replaces every reference reachable from the object by the object it points to, so that it can be written
		//without the file it was read from
		internal void Materialize(IStreamState item)
		{
			Dictionary<IStreamState, bool> visited = new Dictionary<IStreamState, bool>(new IdentityComparer());
			Stack<IStreamState> pending = new Stack<IStreamState>();
			pending.Push(item);
			while (pending.Count > 0)
			{
				IStreamState current = PdfObjectWriter.Unwrap(this.Resolve(pending.Pop()));
				if (current == null || visited.ContainsKey(current))
				{
					continue;
				}
				visited[current] = true;
				ElementDictionary dictionary = current as ElementDictionary;
				if (dictionary != null)
				{
					dictionary.RenderAt(this, 0);
					foreach (DictionaryEntryWrapper entry in dictionary)
					{
						pending.Push(entry.GetValue());
					}
				}
				ElementList list = current as ElementList;
				if (list != null)
				{
					list.RenderAt(this, 0);
					foreach (IStreamState element in list)
					{
						pending.Push(element);
					}
				}
			}
		}
	}
}
