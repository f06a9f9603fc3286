/*
 * Stores drawing objects in two 256-slot tables, primary and secondary, addressed by an id reduced
 * to its low byte so that every int selects some slot. Storing into a slot disposes of the
 * disposable object it held before, and the typed getters return null when a slot is empty or
 * holds another type. Release disposes the primary entries and then drops the primary table,
 * leaving the secondary table as it is.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal class GraphicsResourceCache
	{
		private object[] Resources;
		private object[] leftoverResources;
		private Graphics graphics;
		private Image image;
		
		
		public GraphicsResourceCache ()
		{
			//Initialize
			image = new Bitmap(1, 1);
    		graphics = Graphics.FromImage(image);
    		
			this.Resources     = new object[0x100];
			this.leftoverResources = new object[0x100];
		}
		
		public void Release() {
			this.ResetResource();
		}

		public Font GetFont(int resourceId)
		{
			// Masking keeps only the low eight bits, so 0x1FF and -1 both become slot 255.
			resourceId &= 0xff;
			return (this.GetPrimary(resourceId) as Font);
		}

		public Brush GetBrush(int resourceId)
		{
			resourceId &= 0xff;
			return (this.GetPrimary(resourceId) as Brush);
		}

		public object GetPrimary(int resourceId)
		{
			object result = null;
			resourceId &= 0xff;
			if (resourceId >= 0 && resourceId < this.Resources.Length)
			{
				result = this.Resources[resourceId];
			}
			return result;
		}

		public void SetPrimary(int resourceId, object value)
		{
			resourceId &= 0xff;
			if (resourceId < 0 || resourceId >= this.Resources.Length)
				return;
			// A null value is ignored, so this method cannot empty a slot.
			if (null == value)
				return;
			System.IDisposable disposable = this.Resources[resourceId] as System.IDisposable;
			if (null != disposable)
				disposable.Dispose();
			this.Resources[resourceId] = value;
		}

		public object GetSecondary(int resourceId)
		{
			object result = null;
			resourceId &= 0xff;
			if (resourceId >= 0 && resourceId < this.leftoverResources.Length)
			{
				result = this.leftoverResources[resourceId];
			}
			return result;
		}

		public void SetSecondary(int resourceId, object value)
		{
			resourceId &= 0xff;
			if (resourceId < 0 || resourceId >= this.leftoverResources.Length)
				return;
			if (null == value)
				return;
			System.IDisposable disposable = this.leftoverResources[resourceId] as System.IDisposable;
			if (null != disposable)
				disposable.Dispose();
			this.leftoverResources[resourceId] = value;
		}

		private void ResetResource()
		{
			if (this.Resources == null)
				return;
			// Each disposable entry is disposed and cleared before the whole table is dropped
			// below.
			for (int i = 0; i < this.Resources.Length; i++)
			{
				System.IDisposable disposable = this.Resources[i] as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
					this.Resources[i] = null;
				}
			}
			this.Resources = null;
		}

	}
}
