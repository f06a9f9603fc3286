/*
 * Typed collections for stream-state items and named form controls. ElementCollection2 stores
 * IStreamState items in the CollectionBase list and throws on null for adding, membership and
 * index lookups. NamedElementCollection keeps form controls in its base collection and mirrors
 * every append and removal into a lazily created ElementList as a Wrapper. It also caches
 * name-to-index positions in a hashtable to speed up repeated lookups. ElementEnumerator walks a
 * NamedElementCollection and casts each current item to IFormControl.
 */
using System;
using System.Collections;

namespace talvira
{
	
	[Serializable()]
	[System.Reflection.DefaultMember("Item")]
	internal class ElementCollection2 : CollectionBase, ICollection, IEnumerable
	{
		[System.Runtime.CompilerServices.SpecialName]
		public IStreamState GetItem(int index)
		{
			return ((IStreamState) List[index]);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetItem(int index, IStreamState item)
		{
			List[index] = item;
		}

		public virtual void AddItem(IStreamState item)
		{
			// Null items are rejected here, so AddAll and AddElement inherit the same check.
			if (item == null) {
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));
			}
			List.Add(item);
		}

		public virtual void InsertItem(int index, IStreamState item)
		{
			List.Insert(index, item);
		}

		public virtual bool RemoveItem(IStreamState item)
		{
			// Going through ContainsItem means a null item throws instead of being silently
			// ignored, and an absent item returns false without touching the list.
			bool contained = ContainsItem(item);
			if (contained) {
				List.Remove(item);
			}
			return contained;
		}

		public virtual void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		public virtual void Clear()
		{
			base.Clear();
		}

		public bool ContainsItem(IStreamState item)
		{
			if (item == null) {
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 13));
			}
			return List.Contains(item);
		}

		public int IndexOfItem(IStreamState item)
		{
			if (item == null) {
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
			}
			// The search runs on InnerList and compares with Equals, returning -1 when the item is
			// absent.
			return InnerList.IndexOf(item);
		}

		public IStreamState ᜎ(int index) { return GetItem(index); }

		public void ᜎ(int index, IStreamState item) { SetItem(index, item); }

		public int ᜎ(IStreamState item) { return IndexOfItem(item); }

		public bool ᜏ(IStreamState item) { return ContainsItem(item); }

		public IStreamState ItemAt(int index) { return GetItem(index); }

		public void AddElement(IStreamState item) { AddItem(item); }

		public ListEnumerator GetTypedEnumerator() {
			return new ListEnumerator (this);
		}

        public virtual int Count
        {
            get { return base.Count; }
        }

		public ElementCollection2() { }

		public ElementCollection2(ICollection items)
		{
			AddAll(items);
		}

		/// <summary>
		/// Elements are converted with "as", so any element that is not an IStreamState arrives as
		/// null and makes AddItem throw, which stops the copy partway through.
		/// </summary>
		private void AddAll(ICollection items)
		{
			System.Collections.IEnumerator enumerator;
			enumerator = items.GetEnumerator();
			while (enumerator.MoveNext()) {
				AddItem(enumerator.Current as IStreamState);
			}
		}
	}
	
	internal class ElementEnumerator : ListEnumerator, IFetchCursor, IEnumerator {
		[System.Runtime.CompilerServices.SpecialName]
		public IFormControl Fetch() {
			return ((IFormControl) Current);
		}

		public ElementEnumerator(NamedElementCollection collection):base (collection)
		{
		}
	}
	
	[System.Reflection.DefaultMember("Item")]
	internal class NamedElementCollection : SourceCollection, IElementCollection, ICollection, IEnumerable, IList
	{
		private ElementList elementList;

		[System.Runtime.CompilerServices.SpecialName]
		public IFormControl FindByName(string name)
		{
			int index;
			IFormControl control;
			object cachedIndex;
			// Null and empty names are rejected before the cache is touched, so neither can become
			// a hashtable key.
			if (name == null || name == string.Empty) {
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));
			}
			// Removals never update the cache, so a cached index may be stale. For example, if "a"
			// was cached at 3 and the item at 1 is then removed, slot 3 now holds another control.
			// The name check fails, and the scan below finds "a" at 2 and recaches it.
			cachedIndex = nameIndexCache[name];
			if (cachedIndex != null) {
				index = (int) cachedIndex;
				// Guards against a cached index left past the end after the collection shrank.
				if (index < Count) {
					control = GetAt(index);
					if (control != null && control.FieldName() == name) {
						return control;
					}
				}
			}
			// Only the first control with the name is returned and cached. FindAllByName returns
			// duplicates as well.
			for (index = 0; index < Count; index += 1) {
				control = GetAt(index);
				if (control.FieldName() == name) {
					nameIndexCache[name] = index;
					return control;
				}
			}
			// Returns null when no control has the name.
			return null;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IFormControl GetAt(int index)
		{
			return base.GetItem(index) as IFormControl;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal ElementList GetTypedEnumerator()
		{
			// Created on first use and then reused, so appends and removals all reach the same
			// mirror list.
			if (elementList == null) {
				elementList = new ElementList();
			}
			return elementList;
		}

		System.Collections.Hashtable nameIndexCache = new System.Collections.Hashtable();

		public NamedElementCollection(Document2 document):base (document) { }

		public IFormControl[] FindAllByName(string name)
		{
			System.Collections.ArrayList matches;
			IFormControl control;
			int index;
			int count;
			if (name == null) {
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
			}
			if (name == string.Empty) {
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 10));
			}
			// Matches keep collection order. If nothing matches, the result is an empty array, not
			// null.
			matches = new System.Collections.ArrayList();
			index = 0;
			count = Count;
			while (index < count) {
				control = GetAt(index);
				if (control.FieldName() == name)
				{
					matches.Add(control);
				}
				index += 1;
			}
			return matches.ToArray(typeof(IFormControl)) as IFormControl[];
		}

		public void SetValueByName(string name, object value)
		{
			IFormControl[] array;
			int index;
			if (name == null || name == string.Empty || value == null) {
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));
			}
			// Every control sharing the name receives the value. If no control matches, nothing
			// happens.
			array = FindAllByName(name);
			index = 0;
			while (index < array.Length) {
				array[index].Value(value);
				index += 1;
			}
		}

		public IFetchCursor CreateEnumerator() {
			return new ElementEnumerator (this);
		}

		public void RemoveNode(IFormControl control)
		{
			PdfElement element;
			if (control == null) {
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
			}
			element = control as PdfElement;
			if (element != null) {
				// PdfElement controls are attached to the collection's source before they leave
				// the base list.
				element.Attach(base.Source());
			}
			// The removal goes to both the base collection and the mirror list, keeping them in
			// step.
			base.RemoveItem(control as IStreamState);
			Wrapper wrapper = new Wrapper(control as IStreamState);GetTypedEnumerator().RemoveItem(wrapper);
		}

		public void AppendNode(IFormControl control)
		{
			if (control == null) {
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 12));
			}
			// A control without a field name reads its label from the source before it is stored.
			if (control.FieldName() == null || control.FieldName().Length == 0) {
				(control as PdfElement).ReadLabel(base.Source());
			}
			base.AddItem(control as IStreamState);
			Wrapper wrapper = new Wrapper(control as IStreamState);GetTypedEnumerator().AppendItem(wrapper);
		}

		internal void AddElement(PdfFormField2 field)
		{
			if (field == null) {
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 18));
			}
			// Adds straight to InnerList, bypassing base.AddItem, while still mirroring the field
			// into the element list.
			InnerList.Add(field);
			Wrapper wrapper = new Wrapper(field);GetTypedEnumerator().AppendItem(wrapper);
		}

		public void ᨢ(IFormControl control) { RemoveNode(control); }

		public IFormControl GetFieldAt(int index) { return GetAt(index); }

		public IFormControl GetFieldByName(string name) { return FindByName(name); }

		public void RemoveField(IFormControl control) { RemoveNode(control); }

		public void AddField(IFormControl control) { AppendNode(control); }

		public void AddRange(IFormControl[] controls)
		{
			int index;
			int count;
			if (controls == null) {
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));
			}
			index = 0;
			count = controls.Length;
			// Controls are appended one at a time through AppendNode. An invalid control throws
			// partway through and leaves the earlier ones added.
			while (index < count) {
				AppendNode(controls[index]);
				index += 1;
			}
			return;
		}
		void IList.Clear() {
			Clear();
		}
		void IList.RemoveAt(int index) {
			RemoveAt(index);
		}
	}
}
