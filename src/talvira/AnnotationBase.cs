/*
 * Builds a dictionary object whose FunctionType number comes from the subclass's ComputeLength and
 * whose Domain and Range entries come from the Secondary and Primary lists. FunctionType is added
 * once in the constructor. Domain and Range are added in ApplyTo, then the Keys hook runs before
 * the base class writes the object.
 */
using System;
using EvoPdf;

namespace talvira
{
	#region Class AnnotationBase

	internal abstract class AnnotationBase : ContentBuffer
	{
		private ElementList secondary;
		private ElementList primary;

		/// <summary>
		/// This is called from the base constructor, so an override runs before the derived
		/// constructor body and cannot rely on fields that body sets.
		/// </summary>
		protected abstract int ComputeLength();

		public ElementList Primary()
		{
			return primary;
		}

		public void Primary(ElementList value)
		{
			if ((object)primary != (object)value)
			{
				primary = value;
			}
		}

		public ElementList Secondary()
		{
			return secondary;
		}

		public void Secondary(ElementList value)
		{
			if ((object)secondary != (object)value)
			{
				secondary = value;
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
			if (!ContainsName("FunctionType"))
			{
				PdfNumber length = new PdfNumber((long)ComputeLength());
				Add("FunctionType", length);
			}
		}

		/// <summary>
		/// An entry that is already present is kept, so a Domain or Range added earlier takes the
		/// place of these lists.
		/// </summary>
		protected virtual void AddItems()
		{
			int key = 17;
			if (!ContainsName("Domain"))
			{
				Add("Domain", Secondary());
			}
			if (!ContainsName("Range"))
			{
				Add("Range", Primary());
			}
		}

		protected virtual void Keys()
		{
		}
	}

	#endregion
}
