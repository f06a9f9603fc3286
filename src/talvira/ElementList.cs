using System;
using System.Collections;
using EvoPdf;

namespace talvira
{
	[Serializable]
	internal class ElementList:System.Collections.CollectionBase, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable, ICloneable, IStreamState, IRenderer
	{
        private bool isDirty = false;

		public ZoomMode2 Source
		{
			get{return source;}
			set{source = value;}
		}
		private ZoomMode2 source;


		public LineCapStyle2 Options
		{
			get{return options;}
			set{options = value;}
		}
		private LineCapStyle2 options;


		public bool IsActive
		{
			get{return isActive;}
			set{isActive = value;}
		}
        private bool isActive = true;

		/// <summary>
		/// Indicates if the items were already resolved by a writer
		/// </summary>
		public bool IsDirty
		{
			get{return isDirty;}
		}

		/// <summary>
		/// Indexed access to the items in array.
		/// </summary>
        public IStreamState this[int index]
		{
			get
			{
				if(IsOutOfRange(index))
					throw new Exception(ViewerPreferences.DecryptString("Array index out of range.", 11));
				return this.List[index] as IStreamState;
			}
			set
			{
				if(IsOutOfRange(index))
					throw new Exception(ViewerPreferences.DecryptString("Array index out of range.", 14));
				if(value == null)
					throw new Exception(ViewerPreferences.DecryptString("Object reference not set to an instance of an elp derivative.", 14));
				this.List[index] = value;
			}
		}
		internal IStreamState ᜊ(int index) => this[index];
		internal IStreamState GetItem(int index) => this[index];
		internal IStreamState ItemAt(int index) => this[index];
		internal IStreamState GetItemAt(int index) => this[index];
		internal void ᜋ(IStreamState item) => this.RemoveItem(item);
		internal void ᜌ(IStreamState item) => this.AppendItem(item);
		/// <summary>
		/// Empty constructor
		/// </summary>
		public ElementList()
		{

		}

		/// <summary>
		/// Constructor that gets a collection
		/// </summary>
		public ElementList(ElementCollection2 coll)
		{
			this.isActive = true;
			if(coll == null)
				throw new Exception(ViewerPreferences.DecryptString("Array cannot be null.", 7));
			ListEnumerator enumerator = coll.GetTypedEnumerator();
			try
			{
				while(enumerator.MoveNext())
				{
					IStreamState obj = (IStreamState)enumerator.Current;
					if(obj == null)
						throw new Exception(ViewerPreferences.DecryptString("Array cannot contain null items.", 7));
					List.Add(obj);
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if(disposable != null)
					disposable.Dispose();
			}
		}

		/// <summary>
		/// Constructor that gets an array of ints
		/// </summary>
		public ElementList(int[] array)
		{
			foreach(int obj in array)
			{
				List.Add(new PdfNumber(obj));
			}
		}

		/// <summary>
		/// Constructor that gets an array of floats
		/// </summary>
		public ElementList(float[] array)
		{
			if(array == null)
				throw new Exception(ViewerPreferences.DecryptString("Array cannot be null.", 3));
			for(int i=0;i<array.Length;i++)
			{
				List.Add(new NumericElement(array[i]));
			}		
		}

        /// <summary>
        /// Constructor that copies another list
        /// </summary>
        internal ElementList(ElementList coll)
        {
            for(int i=0; i<coll.Count; i++)
            {
                this.AppendItem(coll[i]);
            }
        }

		/// <summary>
		/// Method Add, adds an item to the array
		/// </summary>
		public void AppendItem(IStreamState item)
		{
			if(item == null)
				throw new Exception(ViewerPreferences.DecryptString("Array cannot contain null items.", 2));
			List.Add(item);
		}
		/// <summary>
		/// Method Insert, adds an item to the array at the specified index
		/// </summary>
        public void InsertItemAt(int index, IStreamState item)
		{
			if(item == null)
				throw new Exception(ViewerPreferences.DecryptString("Array cannot contain null items.", 19));
			List.Insert(index, item);
		}
		/// <summary>
		/// Method AddRange, adds an array of items to the array
		/// </summary>
        public void AppendItems(IStreamState[] array)
		{
			if(array == null)
				throw new Exception(ViewerPreferences.DecryptString("Array cannot be null.", 5));
			foreach(IStreamState obj in array)
				if(obj == null)
					throw new Exception(ViewerPreferences.DecryptString("Array cannot contain null items.", 5));
				else
					List.Add(obj);
		}
		/// <summary>
		/// Removes the specified item from the array
		/// </summary>
        public void RemoveItem(IStreamState item)
		{
			if(item == null)
				throw new Exception(ViewerPreferences.DecryptString("Array cannot contain null items.", 19));
			List.Remove(item);
		}
		/// <summary>
		/// Indicates if object is present in the array
		/// </summary>
		public bool ContainsItem(IStreamState item)
		{
			return List.Contains(item);
		}
		/// <summary>
		/// Retrieves the index of the specified item in the array
		/// </summary>
        public int IndexOfItem(IStreamState item)
		{
			return List.IndexOf(item);
		}
		/// <summary>
		/// Resolves the items of the array through the writer
		/// </summary>
		public void Render(PdfObjectWriter writer)
		{
			RenderAt(writer, -1);
		}
		/// <summary>
		/// Resolves the items of the array through the writer, only once;
		/// text items are wrapped after they are resolved
		/// </summary>
        public void RenderAt(PdfObjectWriter writer, int align)
		{
			if(this.isDirty)
				return;

			this.isDirty = true;
			for(int i = 0; i < Count; i++)
			{
				IStreamState obj = this[i];
				if(obj is Wrapper)
					continue;

				IStreamState resolved = writer.ResolveDepth(obj, align);
				if(obj is TextSpan)
					resolved = new Wrapper(resolved);

				this[i] = resolved;
			}
		}

		/// <summary>
		/// Static method Create allows creating an array from items given in the constructor
		/// </summary>
        public static ElementList FromFloats(float[] array)
		{
			return new ElementList(array);
		}

		/// <summary>
		/// Static method Parse allows to create the array from a string of space separated numbers
		/// </summary>
        public static ElementList Parse(string sValue)
		{
			if(sValue == null)
				throw new Exception(ViewerPreferences.DecryptString("Value cannot be null.", 7));

			ElementList arr = new ElementList();
			ElementList returnArray = null;
			string[] words = sValue.Split(new char[]{' '});
			for(int i = 0; i < words.Length; i++)
			{
				string word = words[i];
				if(word.IndexOf("[") != -1)
				{
					word = word.Replace("[", string.Empty);
					returnArray = new ElementList();
					arr.AppendItem(returnArray);
				}
				AddNumber(returnArray ?? arr, word.Replace("]", string.Empty));
				if(word.IndexOf("]") != -1)
					returnArray = null;
			}
			return arr;
		}

        private static void AddNumber(ElementList array, string words)
		{
			if(array == null)
				throw new Exception(ViewerPreferences.DecryptString("Array cannot be null.", 7));
			if(words == null)
				throw new Exception(ViewerPreferences.DecryptString("Words cannot be null.", 7));
			if(words.Length == 0)
				throw new Exception(ViewerPreferences.DecryptString("Words cannot be 0.", 7));
			PdfNumber real = new PdfNumber(ConversionHelper.ParseInt(words));
			array.AppendItem(real);
		}
		/// <summary>
		/// Writes the array to the stream writer
		/// </summary>
		public virtual void ApplyTo(ObjectStreamWriter clone)
		{
			if(clone == null)
				throw new Exception(ViewerPreferences.DecryptString("", 18));
			clone.WriteString("[");
			for(int i = 0, n = Count; i < n; i++)
			{
                (List[i] as IStreamState).ApplyTo(clone);
				if(i + 1 != n)
					clone.WriteString(" ");
			}
			clone.WriteString("]");
		}

		/// <summary>
		/// Returns true if the specified index is out of range
		/// </summary>
		private bool IsOutOfRange(int index)
		{
			if(index < 0)
				return true;
			else
			{
				return index >= List.Count;
			}
		}
		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a copy of this instance.
		/// </returns>
		public object Clone()
		{
			return new ElementList(this) { Source = source, Options = options, IsActive = isActive };
		}
	}
}
