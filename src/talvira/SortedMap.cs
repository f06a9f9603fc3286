/*
 * Implements a non-generic dictionary that keeps its keys sorted: a keys array holds the first
 * count keys in comparer order, while a Hashtable maps each key to its value. Lookups by key go
 * through the table, and ordered or indexed access goes through the array. Add and the indexer
 * binary-search the array for the insertion slot and shift later keys up, and removals shift them
 * down. Each change to contents bumps version, which enumerators capture and check. Nested key and
 * value list views expose the order by index, and one enumerator walks keys, values or entries
 * depending on its kind.
 */
using System;
using System.Collections;
using EvoPdf;

namespace talvira
{
	[Serializable]
	internal class SortedMap : IDictionary, ICollection, IEnumerable, ICloneable
	{
		/// <summary>
		/// Read-only list of the values in key order. Values sit in a snapshot array rebuilt from
		/// the map, but the indexer reads and writes the map itself, and Count comes from the live
		/// map.
		/// </summary>
		[Serializable]
		private class ValueListView : IList, ICollection, IEnumerable
		{
			private SortedMap list;

			/// <summary>
			/// Snapshot of the values sorted by key; it is only as fresh as the last BuildSnapshot
			/// call.
			/// </summary>
			private Array values;

			internal ValueListView(SortedMap map)
			{
				list = map;
				BuildSnapshot();
			}

			/// <summary>
			/// Copies keys and values out of the hashtable in matching order, then Array.Sort
			/// reorders the values in step with the keys by the map's comparer. Example: table
			/// {b:2, a:1} may yield keys [b,a] and values [2,1]; sorting gives values [1,2].
			/// </summary>
			public virtual void BuildSnapshot()
			{
				int num = list.Count;
				values = new object[num];
				list.table.Values.CopyTo(values, 0);
				object[] array = new object[num];
				list.table.Keys.CopyTo(array, 0);
				Array.Sort(array, values, list.comparer);
			}

			public virtual int Count
			{
				get
				{
					return list.count;
				}
			}

			public virtual bool IsReadOnly
			{
				get
				{
					return true;
				}
			}

			public virtual bool IsFixedSize
			{
				get
				{
					return true;
				}
			}

			public virtual bool IsSynchronized
			{
				get
				{
					return list.IsSynchronized;
				}
			}

			public virtual object SyncRoot
			{
				get
				{
					return list.SyncRoot;
				}
			}

			public virtual int Add(object key)
			{
				throw new NotSupportedException();
			}

			public virtual void Clear()
			{
				throw new NotSupportedException();
			}

			public virtual bool Contains(object value)
			{
				return list.ContainsValue(value);
			}

			public virtual void CopyTo(Array array, int arrayIndex)
			{
				if (array != null && array.Rank != 1)
				{
					throw new Exception();
				}
				// The snapshot is rebuilt first so the copy reflects changes made since the view
				// was created.
				BuildSnapshot();
				Array.Copy(values, 0, array, arrayIndex, list.Count);
			}

			public virtual void Insert(int index, object value)
			{
				throw new NotSupportedException();
			}

			public virtual object this[int index]
			{
				get
				{
					// Goes to the map rather than to the snapshot, so indexing is always current.
					return list.GetValueByIndex(index);
				}
				set
				{
					list.SetValueByIndex(index, value);
				}
			}

			public virtual IEnumerator GetEnumerator()
			{
				// Kind 2 makes the enumerator yield values.
				return new SortedMapEnumerator(list, 0, list.Count, 2);
			}

			public virtual int IndexOf(object value)
			{
				// Searches a fresh snapshot, so the result is the key-order index of the first
				// equal value.
				BuildSnapshot();
				return Array.IndexOf(values, value, 0, list.Count);
			}

			public virtual void Remove(object value)
			{
				throw new NotSupportedException();
			}

			public virtual void RemoveAt(int index)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Read-only list over the map's live keys array; nothing is copied, so it reflects every
		/// change immediately.
		/// </summary>
		[Serializable]
		private class KeyListView : IList, ICollection, IEnumerable
		{
			private SortedMap list;

			internal KeyListView(SortedMap map)
			{
				list = map;
			}

			public virtual int Count
			{
				get
				{
					return list.count;
				}
			}

			public virtual bool IsReadOnly
			{
				get
				{
					return true;
				}
			}

			public virtual bool IsFixedSize
			{
				get
				{
					return true;
				}
			}

			public virtual bool IsSynchronized
			{
				get
				{
					return list.IsSynchronized;
				}
			}

			public virtual object SyncRoot
			{
				get
				{
					return list.SyncRoot;
				}
			}

			public virtual int Add(object key)
			{
				throw new NotSupportedException();
			}

			public virtual void Clear()
			{
				throw new NotSupportedException();
			}

			public virtual bool Contains(object key)
			{
				return list.Contains(key);
			}

			public virtual void CopyTo(Array array, int arrayIndex)
			{
				if (array != null && array.Rank != 1)
				{
					throw new Exception();
				}
				// Only the first Count slots hold keys; the rest of the array is spare capacity.
				Array.Copy(list.keys, 0, array, arrayIndex, list.Count);
			}

			public virtual void Insert(int index, object value)
			{
				throw new NotSupportedException();
			}

			public virtual object this[int index]
			{
				get
				{
					return list.GetKeyByIndex(index);
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			public virtual IEnumerator GetEnumerator()
			{
				return new SortedMapEnumerator(list, 0, list.Count, 1);
			}

			public virtual int IndexOf(object key)
			{
				if (key == null)
				{
					throw new Exception(ViewerPreferences.DecryptString("", 4));
				}
				// A binary search works here because keys stays sorted by comparer; a negative
				// result encodes an insertion point and is reported as -1.
				int num = Array.BinarySearch(list.keys, 0, list.Count, key, list.comparer);
				if (num < 0)
				{
					return -1;
				}
				return num;
			}

			public virtual void Remove(object key)
			{
				throw new NotSupportedException();
			}

			public virtual void RemoveAt(int index)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Walks the keys array between a start and an exclusive end fixed at creation, and fetches
		/// each value from the hashtable as it steps. kind selects what Current yields: 1 for keys,
		/// 2 for values, anything else a DictionaryEntry.
		/// </summary>
		[Serializable]
		private class SortedMapEnumerator : IDictionaryEnumerator, IEnumerator, ICloneable
		{
			private SortedMap map;

			private object key;

			private object value;

			private int index;

			private int startIndex;

			private int endIndex;

			/// <summary>
			/// Map version captured at creation; Key, Value, Entry, MoveNext and Reset throw once
			/// the map has changed.
			/// </summary>
			private int version;

			/// <summary>
			/// True only while positioned on an element, that is, after a MoveNext that returned
			/// true.
			/// </summary>
			private bool current;

			private int kind;

			internal SortedMapEnumerator(SortedMap map, int index, int count, int kind)
			{
				this.map = map;
				this.index = index;
				startIndex = index;
				// Example: index 0 with count 3 covers positions 0, 1 and 2.
				endIndex = index + count;
				version = map.version;
				this.kind = kind;
				current = false;
			}

			/// <summary>
			/// The shallow copy keeps the same map and position, so the clone continues
			/// independently from there.
			/// </summary>
			public object Clone()
			{
				return MemberwiseClone();
			}

			public virtual object Key
			{
				get
				{
					if (version != map.version)
					{
						throw new InvalidOperationException();
					}
					if (!current)
					{
						throw new InvalidOperationException();
					}
					return key;
				}
			}

			public virtual bool MoveNext()
			{
				if (version != map.version)
				{
					throw new InvalidOperationException();
				}
				if (index < endIndex)
				{
					key = map.keys[index];
					value = map.table[key];
					index++;
					current = true;
					return true;
				}
				// Past the end the cached pair is cleared, and Key or Value then throw instead of
				// returning the last element.
				key = null;
				value = null;
				current = false;
				return false;
			}

			public virtual DictionaryEntry Entry
			{
				get
				{
					if (version != map.version)
					{
						throw new InvalidOperationException();
					}
					if (!current)
					{
						throw new InvalidOperationException();
					}
					return new DictionaryEntry(key, value);
				}
			}

			public virtual object Current
			{
				get
				{
					if (!current)
					{
						throw new InvalidOperationException();
					}
					if (kind == 1)
					{
						return key;
					}
					if (kind == 2)
					{
						return value;
					}
					return new DictionaryEntry(key, value);
				}
			}

			public virtual object Value
			{
				get
				{
					if (version != map.version)
					{
						throw new InvalidOperationException();
					}
					if (!current)
					{
						throw new InvalidOperationException();
					}
					return value;
				}
			}

			public virtual void Reset()
			{
				if (version != map.version)
				{
					throw new InvalidOperationException();
				}
				index = startIndex;
				current = false;
				key = null;
				value = null;
			}
		}

		/// <summary>
		/// Sorted keys fill slots 0 to count-1; Length is the capacity, and slots beyond count are
		/// null.
		/// </summary>
		private object[] keys;

		/// <summary>
		/// Holds the values; its key set matches the first count entries of keys.
		/// </summary>
		private Hashtable table;

		private int count;

		private int version;

		private IComparer comparer;

		private KeyListView keyList;

		private ValueListView valueList;

		/// <summary>
		/// Resizes only the keys array and leaves the hashtable untouched. A request below count
		/// throws, and a request of 0 on an empty map allocates 16 slots.
		/// </summary>
		public virtual void SetCapacity(int value)
		{
			if (value == keys.Length)
			{
				return;
			}
			if (value < count)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 15));
			}
			if (value > 0)
			{
				object[] array = new object[value];
				if (count > 0)
				{
					Array.Copy(keys, 0, array, 0, count);
				}
				keys = array;
			}
			else
			{
				keys = new object[16];
			}
		}

		public virtual int Count
		{
			get
			{
				return count;
			}
		}

		public virtual ICollection Keys
		{
			get
			{
				return GetKeyList();
			}
		}

		public virtual ICollection Values
		{
			get
			{
				return GetValueList();
			}
		}

		public virtual bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsFixedSize
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public virtual object SyncRoot
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Set replaces the value of an existing key without moving that key, or inserts a new key
		/// in sorted position through Add.
		/// </summary>
		public virtual object this[object key]
		{
			get
			{
				return table[key];
			}
			set
			{
				if (key == null)
				{
					throw new Exception(ViewerPreferences.DecryptString("", 5));
				}
				if (table.ContainsKey(key))
				{
					table[key] = value;
				}
				else
				{
					Add(key, value);
				}
				version++;
			}
		}

		/// <summary>
		/// capacity sizes both the array and the table. Zero is allowed, and the first insert then
		/// grows the array to 16. Comparer.Default means keys must be comparable with each other.
		/// </summary>
		public SortedMap(int capacity)
		{
			int num = 2;
			if (capacity < 0)
			{
				throw new Exception(ViewerPreferences.DecryptString("", num));
			}
			keys = new object[capacity];
			table = new Hashtable(capacity);
			comparer = System.Collections.Comparer.Default;
		}

		public virtual void Add(object key, object value)
		{
			int num = 6;
			if (key == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", num));
			}
			if (table.ContainsKey(key))
			{
				throw new Exception(ViewerPreferences.DecryptString("", num));
			}
			// Duplicates were rejected above, so the search misses and returns the complement of
			// the insertion point. Example: keys [1,3,5], adding 4 gives -3, and ~(-3) = 2, so 5
			// moves to slot 3 and 4 takes slot 2.
			int num3 = Array.BinarySearch(keys, 0, count, key, comparer);
			Insert(~num3, key, value);
		}

		public virtual void Clear()
		{
			// Replaces the array and table instead of clearing them in place. The cached key view
			// reads this map live, so it sees the empty state.
			version++;
			count = 0;
			keys = new object[16];
			table = new Hashtable(16);
		}

		/// <summary>
		/// The clone gets its own array and a copied table, so inserts and removals on one do not
		/// affect the other. Keys, values and the comparer stay shared references, and the views
		/// are created lazily on the clone.
		/// </summary>
		public virtual object Clone()
		{
			SortedMap obj = new SortedMap(count);
			Array.Copy(keys, 0, obj.keys, 0, count);
			obj.table = new Hashtable(table);
			obj.count = count;
			obj.version = version;
			obj.comparer = comparer;
			return obj;
		}

		public virtual bool Contains(object key)
		{
			return table.ContainsKey(key);
		}

		public virtual bool ContainsValue(object value)
		{
			return table.ContainsValue(value);
		}

		public virtual void CopyTo(Array array, int arrayIndex)
		{
			if (array == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			if (array.Rank != 1)
			{
				throw new Exception();
			}
			if (arrayIndex < 0)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 0));
			}
			if (array.Length - arrayIndex < Count)
			{
				throw new Exception();
			}
			// Entries are written in key order, and each value is looked up in the table.
			for (int num2 = 0; num2 < Count; num2++)
			{
				DictionaryEntry dictionaryEntry = new DictionaryEntry(keys[num2], table[keys[num2]]);
				array.SetValue(dictionaryEntry, num2 + arrayIndex);
			}
		}

		public virtual object GetValueByIndex(int index)
		{
			int num = 6;
			if (index < 0 || index >= count)
			{
				throw new Exception(ViewerPreferences.DecryptString("", num));
			}
			return table[keys[index]];
		}

		public virtual object GetKeyByIndex(int index)
		{
			int num = 18;
			if (index < 0 || index >= count)
			{
				throw new Exception(ViewerPreferences.DecryptString("", num));
			}
			return keys[index];
		}

		public virtual IList GetKeyList()
		{
			if (keyList == null)
			{
				keyList = new KeyListView(this);
			}
			return keyList;
		}

		/// <summary>
		/// The view object is reused, but its snapshot is rebuilt on each call so the result
		/// reflects current contents.
		/// </summary>
		public virtual IList GetValueList()
		{
			if (valueList == null)
			{
				valueList = new ValueListView(this);
			}
			else
			{
				valueList.BuildSnapshot();
			}
			return valueList;
		}

		public virtual int IndexOfKey(object key)
		{
			if (key == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", 1));
			}
			int num = Array.BinarySearch(keys, 0, count, key, comparer);
			if (num >= 0)
			{
				return num;
			}
			return -1;
		}

		/// <summary>
		/// Takes the first key in hashtable enumeration order whose value equals the argument, then
		/// finds that key by linear search. With duplicate values, the index follows hashtable
		/// order rather than the lowest sorted position.
		/// </summary>
		public virtual int IndexOfValue(object value)
		{
			object obj = null;
			IDictionaryEnumerator dictionaryEnumerator = table.GetEnumerator();
			dictionaryEnumerator.Reset();
			while (dictionaryEnumerator.MoveNext())
			{
				if (dictionaryEnumerator.Value.Equals(value))
				{
					obj = dictionaryEnumerator.Key;
					break;
				}
			}
			if (obj == null)
			{
				return -1;
			}
			return Array.IndexOf(keys, obj, 0, count);
		}

		public virtual void RemoveAt2(int index)
		{
			int num = 11;
			if (index < 0 || index >= count)
			{
				throw new Exception(ViewerPreferences.DecryptString("", num));
			}
			// count drops first, so count - index is then the number of keys after the removed
			// one. Example: count 4, index 1 gives count 3, two keys shift from slots 2–3 to 1–2,
			// and slot 3 is nulled.
			count--;
			object x = keys[index];
			if (index < count)
			{
				Array.Copy(keys, index + 1, keys, index, count - index);
			}
			keys[count] = null;
			table.Remove(x);
			version++;
		}

		public virtual void Remove(object key)
		{
			int num = IndexOfKey(key);
			if (num >= 0)
			{
				RemoveAt2(num);
			}
		}

		public virtual void SetValueByIndex(int index, object value)
		{
			int num = 2;
			if (index < 0 || index >= count)
			{
				throw new Exception(ViewerPreferences.DecryptString("", num));
			}
			// Key order is unaffected, yet version still advances, so open enumerators throw.
			table[keys[index]] = value;
			version++;
		}

		public virtual IDictionaryEnumerator GetEnumerator()
		{
			// Kind 3 yields DictionaryEntry items over the whole map.
			return new SortedMapEnumerator(this, 0, count, 3);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new SortedMapEnumerator(this, 0, count, 3);
		}

		/// <summary>
		/// index comes from Add's binary search. Growth happens before the shift because the shift
		/// writes into the slot at count.
		/// </summary>
		private void Insert(int index, object key, object value)
		{
			if (count == keys.Length)
			{
				EnsureCapacity(count + 1);
			}
			if (index < count)
			{
				Array.Copy(keys, index, keys, index + 1, count - index);
			}
			keys[index] = key;
			table[key] = value;
			count++;
			version++;
		}

		private void EnsureCapacity(int min)
		{
			// Doubles the capacity, starting from 16 for an empty array, and min wins when it is
			// larger. Example: a full 16-slot array with min 17 grows to 32.
			int num = keys.Length == 0 ? 16 : keys.Length * 2;
			if (num < min)
			{
				num = min;
			}
			SetCapacity(num);
		}
	}
}
