using System;

namespace talvira
{
	/// <summary>
	/// Represents the outline (bookmarks) dictionary of a PDF document.
	/// </summary>
	internal class OutlineItem : ElementDictionary
	{
		private NodeList _children;
		private bool _isOpen;

		#region Properties
		/// <summary>
		/// Gets or sets the child items of the outline, created on first access.
		/// </summary>
		public virtual IDocumentCollection Children
		{
			get
			{
				// Created on first access; WriteFirst and WriteLast read through this getter, so
				// they always get a list.
				if (_children == null)
				{
					_children = new NodeList(this);
				}
				return _children;
			}
			set
			{
				// A value that is not a NodeList leaves the field null, and the next get creates a
				// fresh empty list.
				_children = value as NodeList;
			}
		}

		/// <summary>
		/// Gets this outline as a dictionary.
		/// </summary>
		public ElementDictionary AsNode()
		{
			return this;
		}

		/// <summary>
		/// Gets a value indicating whether the outline is open.
		/// </summary>
		public bool Keys
		{
			get { return _isOpen; }
		}

		/// <summary>
		/// Sets a value indicating whether the outline is open.
		/// </summary>
		public void set_IsOpen(bool value)
		{
			_isOpen = value;
		}
		#endregion

		#region Constructor
		public OutlineItem()
		{
		}

		public OutlineItem(PreferencesDictionary2 preferences)
		{
			RegisterWith(preferences);
		}

		public OutlineItem(ElementDictionary source)
			: base(source)
		{
		}
		#endregion

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			int errorID = 16;
			if (writer == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", errorID));
			}
			// Children are written first, then First, Last and Count are set from them just before
			// the dictionary itself is written.
			WriteChildren(writer.Root());
			WriteLinks();
			base.ApplyTo(writer);
		}

		/// <summary>
		/// Writes the first, last and count entries of the outline.
		/// </summary>
		protected virtual void WriteLinks()
		{
			WriteFirst();
			WriteLast();
			WriteCount();
		}

		/// <summary>
		/// Writes the child items when there are any.
		/// </summary>
		internal virtual void WriteChildren(Document2 document)
		{
			if (_children != null && _children.Count > 0)
			{
				_children.Accept(document);
			}
		}

		private void WriteFirst()
		{
			int errorID = 17;
			PreferenceEntry2 first = (Children as NodeList).FirstNode();
			if (first != null)
			{
				Wrapper reference = new Wrapper(first);
				Add("First", reference);
				return;
			}
			// With no children a First entry left over from an earlier write is removed.
			RemoveName("First");
		}

		private void WriteLast()
		{
			int errorID = 14;
			PreferenceEntry2 last = (Children as NodeList).LastNode();
			if (last != null)
			{
				Wrapper reference = new Wrapper(last);
				Add("Last", reference);
				return;
			}
			// With no children a Last entry left over from an earlier write is removed.
			RemoveName("Last");
		}

		private void WriteCount()
		{
			int errorID = 6;
			// Count is added only when there are children; otherwise any existing Count stays as
			// it is.
			if (_children != null && _children.Count > 0)
			{
				PdfNumber count = new PdfNumber((long)_children.GetTypedEnumerator());
				Add("Count", count);
			}
		}

		private void RegisterWith(PreferencesDictionary2 preferences)
		{
			int errorID = 0;
			// Without preferences the item is left unattached; otherwise the catalog's Outlines
			// entry points at it.
			if (preferences != null)
			{
				CreateName(ConversionHelper.EnumToString(ViewerPageMode2.UseOutlines));
				Wrapper reference = new Wrapper(this);
				preferences.Put("Outlines", reference);
			}
		}
	}
}
