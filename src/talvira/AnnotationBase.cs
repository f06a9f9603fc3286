using System;
using EvoPdf;

namespace talvira
{
	#region Class AnnotationBase

	internal abstract class AnnotationBase : ContentBuffer
	{
		private ElementList secondary;
		private ElementList primary;

		protected abstract int ComputeLength { get; }

		public ElementList Primary
		{
			get
			{
				return primary;
			}
			set
			{
				if ((object)primary != (object)value)
				{
					primary = value;
				}
			}
		}

		public ElementList Secondary
		{
			get
			{
				return secondary;
			}
			set
			{
				if ((object)secondary != (object)value)
				{
					secondary = value;
				}
			}
		}

		public AnnotationBase()
		{
			AddLength();
		}

		// Methods

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			int key = 16;
			if (writer == null)
			{
				throw new Exception(ViewerPreferences.DecryptString(string.Empty, key));
			}
			AddItems();
			Keys();
			base.ApplyTo(writer);
		}

		private void AddLength()
		{
			int key = 6;
			if (!ContainsName(ViewerPreferences.DecryptString(string.Empty, key)))
			{
				PdfNumber length = new PdfNumber((long)ComputeLength);
				Add(ViewerPreferences.DecryptString(string.Empty, key), length);
			}
		}

		protected virtual void AddItems()
		{
			int key = 17;
			if (!ContainsName(ViewerPreferences.DecryptString(string.Empty, key)))
			{
				Add(ViewerPreferences.DecryptString(string.Empty, key), Secondary);
			}
			if (!ContainsName(ViewerPreferences.DecryptString(string.Empty, key)))
			{
				Add(ViewerPreferences.DecryptString(string.Empty, key), Primary);
			}
		}

		protected virtual void Keys()
		{
		}
	}

	#endregion
}
