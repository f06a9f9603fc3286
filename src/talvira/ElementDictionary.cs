using System;
using System.Collections;
using EvoPdf;
namespace talvira
{
	/// <summary>
	/// Keeps PDF dictionary entries in a Hashtable keyed by ViewerPreference names with
	/// IStreamState values, and writes them as "&lt;&lt;", then one "key value" line per entry,
	/// then "&gt;&gt;".
	/// </summary>
	[Serializable]
	internal class ElementDictionary : IStreamState, ICloneable, IEnumerable, IDisposable, IRenderer
	{
		/// <summary>
		/// Created by Initialize in the default constructor and copied by the copy constructor and
		/// Clone. Dispose sets it to null.
		/// </summary>
		private Hashtable entries;
		/// <summary>
		/// Cached view of the Hashtable keys, built by Keys. Clone resets it to null so the copy
		/// builds its own.
		/// </summary>
		private ImageCollectionView keyView;
		private ElementCollection2 elements;
		private bool disposed;
		/// <summary>
		/// Set by the first RenderAt call. Every later call returns at once, so entries are
		/// resolved only once per instance.
		/// </summary>
		private bool indexed;
		/// <summary>
		/// Set by the indexer setters and by MarkModified. Nothing here clears it, so once it is
		/// set, Keys builds a new view on every read.
		/// </summary>
		private bool modified;
		private ZoomMode2 source;
		private LineCapStyle2 options;
		public ZoomMode2 Source
		{
			get
			{
				return this.source;
			}
			set
			{
				this.source = value;
			}
		}
		public bool IsActive
		{
			get
			{
				return this.isActive;
			}
			set
			{
				this.isActive = value;
			}
		}
		public LineCapStyle2 Options
		{
			get
			{
				return this.options;
			}
			set
			{
				this.options = value;
			}
		}
		public IStreamState this[ViewerPreference key]
		{
			get
			{
				if (ViewerPreference.AreEqual(key, null))
				{
					throw new Exception(ViewerPreferences.DecryptString("", 10));
				}
				// An absent key gives null, because the Hashtable returns null for a missing key
				// and the "as" cast gives null for any value that is not an IStreamState.
				return (this.entries[key] as IStreamState);
			}
			set
			{
				if (ViewerPreference.AreEqual(key, null))
				{
					throw new Exception(ViewerPreferences.DecryptString("", 4));
				}
				// Marks the cached key view as stale before storing. SetEntry then rejects a null
				// value.
				this.modified = true;
				this.SetEntry(key, value);
			}
		}
		public IStreamState this[string key]
		{
			get
			{
				if (key == null)
				{
					throw new Exception(ViewerPreferences.DecryptString("", 1));
				}
				// The string is wrapped in a new ViewerPreference, so a match depends on how
				// ViewerPreference compares and hashes as a Hashtable key.
				ViewerPreference name = new ViewerPreference(key);
				return this[name];
			}
			set
			{
				if (key == null)
				{
					throw new Exception(ViewerPreferences.DecryptString("", 7));
				}
				if (value == null)
				{
					throw new Exception(ViewerPreferences.DecryptString("", 7));
				}
				this.modified = true;
				this.Put(key, value);
			}
		}
		internal ImageCollectionView Keys
		{
			get
			{
				if (this.keyView == null || this.modified)
				{
					this.keyView = new ImageCollectionView(this.entries.Keys);
				}
				return this.keyView;
			}
		}
		public int Count
		{
			get
			{
				return this.entries.Count;
			}
		}
		public bool IsIndexed
		{
			get
			{
				return this.indexed;
			}
		}
		/// <summary>
		/// The field initializer runs for both constructors, so every instance starts active.
		/// </summary>
		private bool isActive = true;
		public ElementDictionary()
		{
			this.Initialize();
		}
		/// <summary>
		/// Hashtable.Clone is shallow, so both dictionaries share the same key and value objects.
		/// The key cache and the flags start out unset.
		/// </summary>
		public ElementDictionary(ElementDictionary other)
		{
			if (other == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 7));
			}
			this.entries = (other.entries.Clone() as Hashtable);
		}
		public virtual void Dispose()
		{
			// Guards against a second call, which would otherwise touch collections already set to
			// null.
			if (this.disposed)
			{
				return;
			}
			if (this.entries != null)
			{
				this.DisposeItems((IEnumerable)this.entries);
				this.entries = null;
			}
			if (this.keyView != null)
			{
				this.DisposeItems((IEnumerable)this.keyView);
				this.keyView = null;
			}
			if (this.elements != null)
			{
				this.DisposeItems((IEnumerable)this.elements);
				this.elements = null;
			}
			this.disposed = true;
		}
		public bool Contains2(ViewerPreference key)
		{
			if (ViewerPreference.AreEqual(key, null))
			{
				throw new Exception(ViewerPreferences.DecryptString("", 3));
			}
			return this.entries.Contains(key);
		}
		public bool ContainsName(string key)
		{
			if (key == null || key.Length == 0)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 19));
			}
			return this.entries.Contains(this.CreateName(key));
		}
		/// <summary>
		/// Uses indexer assignment, so an existing key is overwritten instead of raising an error.
		/// It does not set the modified flag.
		/// </summary>
		public void Add(ViewerPreference name, IStreamState element)
		{
			if (ViewerPreference.AreEqual(name, null))
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			if (element == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			this.entries[name] = element;
		}
		public void Add(string name, IStreamState element)
		{
			if (name == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 7));
			}
			if (name.Length == 0)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 7));
			}
			if (element == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 7));
			}
			ViewerPreference name2 = this.CreateName(name);
			this.Add(name2, element);
		}
		/// <summary>
		/// Overwrites any existing value for the key without marking the dictionary modified. Of
		/// the setters, only the indexers and MarkModified set that flag.
		/// </summary>
		public void SetEntry(ViewerPreference key, IStreamState value)
		{
			if (ViewerPreference.AreEqual(key, null))
			{
				throw new Exception(ViewerPreferences.DecryptString("", 18));
			}
			if (value == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 18));
			}
			this.entries[key] = value;
		}
		public void Put(ViewerPreference key, IStreamState value) => this.SetEntry(key, value);
		internal IStreamState iv(string key) => this[key];
		internal void ir(string key, IStreamState value) => this[key] = value;
		public IStreamState GetEntry(string key) => this[key];
		public IStreamState GetItem(string key) => this[key];
		public IStreamState GetItem(ViewerPreference key) => this[key];
		public IStreamState GetValue(string key) => this[key];
		public IStreamState Get(string key) => this[key];
		public void SetItem(string key, IStreamState value) => this.Put(key, value);
		public void SetValue(string key, IStreamState value) => this.Put(key, value);
		public void SetObject(string key, IStreamState value) => this.Put(key, value);
		public void ᜰ(ViewerPreference key, IStreamState value) => this.SetEntry(key, value);
		/// <summary>
		/// Unlike the string indexer getter, this rejects an empty key as well as a null one.
		/// </summary>
		public void Put(string key, IStreamState value)
		{
			if (key == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 13));
			}
			if (key.Length == 0)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 13));
			}
			if (value == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 13));
			}
			ViewerPreference name = this.CreateName(key);
			this.SetEntry(name, value);
		}
		public void Remove(ViewerPreference key)
		{
			if (ViewerPreference.AreEqual(key, null))
			{
				throw new Exception(ViewerPreferences.DecryptString("", 18));
			}
			// Contains2 has already rejected a null key, so an absent key is simply ignored.
			if (this.Contains2(key))
			{
				this.entries.Remove(key);
			}
		}
		public void RemoveName(string key)
		{
			if (key == null || key.Length == 0)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 12));
			}
			// A missing name returns quietly, so removing an absent entry is not an error.
			if (!this.ContainsName(key))
			{
				return;
			}
			ViewerPreference name = this.CreateName(key);
			if (ViewerPreference.AreEqual(name, null))
			{
				return;
			}
			this.Remove(name);
		}
		public void Render(PdfObjectWriter writer)
		{
			// Passes a depth of -1 to RenderAt.
			this.RenderAt(writer, -1);
		}
		public void RenderAt(PdfObjectWriter writer, int depth)
		{
			// The method is one-shot. The flag is set before the loop, so a nested call on the
			// same dictionary during resolution also returns at once.
			if (this.indexed)
			{
				return;
			}
			this.indexed = true;
			// The keys are copied first so that SetEntry, which replaces values during the loop,
			// works from a fixed list of names.
			ImageCollectionView keys = new ImageCollectionView(this.Keys);
			for (int i = 0; i < this.Count; i++)
			{
				ViewerPreference name = keys.GetItem(i);
				IStreamState element = this[name];
				// Values already wrapped are left as they are. A TextSpan is resolved and then
				// wrapped, so any later pass skips it.
				if (element is Wrapper)
				{
					continue;
				}
				IStreamState resolved = writer.ResolveDepth(element, depth);
				if (element is TextSpan)
				{
					resolved = new Wrapper(resolved);
				}
				this.SetEntry(name, resolved);
			}
		}
		internal virtual void WriteEntries(ObjectStreamWriter writer)
		{
			// Produces a newline, then for each entry the key, a space, the value and a newline.
			// The order follows Hashtable enumeration, not insertion order.
			writer.WriteString("\n");
			foreach (DictionaryEntryWrapper entry in this)
			{
				entry.GetKey().ApplyTo(writer);
				writer.WriteString(" ");
				entry.GetValue().ApplyTo(writer);
				writer.WriteString("\n");
			}
		}
		protected ViewerPreference CreateName(string key)
		{
			return new ViewerPreference(key);
		}
		protected void DisposeItems(IEnumerable items)
		{
			foreach (object current in items)
			{
				IDisposable disposable = current as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
		private void Initialize()
		{
			this.entries = new Hashtable();
		}
		/// <summary>
		/// An empty dictionary skips WriteEntries, so it is written as "&lt;&lt;&gt;&gt;" followed
		/// by a newline.
		/// </summary>
		public virtual void ApplyTo(ObjectStreamWriter writer)
		{
			if (writer == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 10));
			}
			writer.WriteString("<<");
			if (this.Count > 0)
			{
				this.WriteEntries(writer);
			}
			writer.WriteString(">>");
			writer.WriteString("\n");
		}
		public IEnumerator GetEnumerator()
		{
			return new DictionaryEnumeratorAdapter(this.entries.GetEnumerator());
		}
		public virtual object Clone()
		{
			// MemberwiseClone copies the indexed, modified and isActive flags. The entries table
			// is then cloned shallowly, and the caches are cleared so the copy rebuilds them from
			// its own table.
			ElementDictionary copy = this.MemberwiseClone() as ElementDictionary;
			copy.entries = (this.entries.Clone() as Hashtable);
			copy.keyView = null;
			copy.elements = null;
			return copy;
		}
		internal TextString GetObject(string key)
		{
			// Gives null when the unwrapped value is not a TextString.
			return PdfObjectWriter.Unwrap(this[key]) as TextString;
		}
		internal int GetInteger(string key)
		{
			PdfNumber number = PdfObjectWriter.Unwrap(this[key]) as PdfNumber;
			// A value that is not a number gives 0, so the result cannot tell an absent or
			// wrong-typed entry from a stored zero.
			if (number == null)
			{
				return 0;
			}
			return (int)number.Value();
		}
		public bool HasName(string key)
		{
			return this.ContainsName(key);
		}
		public bool HasKey(ViewerPreference key)
		{
			return this.Contains2(key);
		}
		internal void MarkModified()
		{
			this.modified = true;
		}
		internal void SetText(string key, string value)
		{
			// If a ViewerPreference is already stored, it is changed in place, so other holders of
			// that object see the new text. MarkModified is called because this path does not go
			// through the indexer setter.
			ViewerPreference text = this[key] as ViewerPreference;
			if (ViewerPreference.AreNotEqual(text, null))
			{
				text.SetValue(value);
				this.MarkModified();
				return;
			}
			this[key] = new ViewerPreference(value);
		}
		internal void SetNumber(string key, int value)
		{
			// Works like SetText: an existing PdfNumber is updated in place, with the int widened
			// to long. Otherwise a new number is stored through the indexer.
			PdfNumber number = this[key] as PdfNumber;
			if (number != null)
			{
				number.Value((long)value);
				this.MarkModified();
				return;
			}
			this[key] = new PdfNumber((long)value);
		}
		internal void Assign(string key, IStreamState value)
		{
			// A null value removes the key instead. Passing null to the string indexer setter
			// would raise an error.
			if (value == null)
			{
				this.RemoveName(key);
				return;
			}
			this[key] = value;
		}
	}
}
