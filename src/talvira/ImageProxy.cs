/*
 * Wraps an image item so it can act as a dictionary element and page source, and forwards size,
 * scale, validity, stream, metafile and rendering calls to the wrapped item. The frame methods,
 * serialization, equality and the two protected members reach the item through GetSource or a cast
 * to EncodedImage, so they rely on the wrapped item being an EncodedImage.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using EvoPdf;

namespace talvira
{
	/// <summary>
	/// This class is used internally by PDF creation library. You should not use this class directly in your application.
	/// </summary>
	internal class ImageProxy : ElementDictionary, IImageItem, IPageSource
	{
		/// <summary>
		/// Set by the constructor, which rejects null; replaceable later only through SetSource.
		/// </summary>
		private IImageItem image;

		public EncodedImage GetSource()
		{
			// Yields null when the wrapped item is not an EncodedImage.
			return this.image as EncodedImage;
		}

		public void SetSource(EncodedImage A_0)
		{
			if (this.image != A_0)
			{
				this.image = A_0;
			}
		}

        public int GetFrameCount()
		{
			return this.GetSource().GetFrameCount();
		}

        public void SetFrameIndex(int A_0)
		{
			this.GetSource().SetFrameIndex(A_0);
		}

        public int GetFrameIndex()
		{
			return this.GetSource().GetFrameIndex();
		}

		/// <summary>
		/// Yields null unless the wrapped item implements IStreamState.
		/// </summary>
		public IStreamState AsFontBase()
		{
			return this.image as IStreamState;
		}

		public Image GetImage()
		{
			return this.image.GetImage();
		}

		public int GetWidth()
		{
			return this.image.GetWidth();
		}

		public int GetHeight()
		{
			return this.image.GetHeight();
		}

		public bool IsValid()
		{
			return this.image.IsValid();
		}

        public Metafile GetMetafile()
		{
			return this.image.GetMetafile();
		}

        public MemoryStream GetStream()
		{
			return this.image.GetStream();
		}

        public bool HasData()
		{
			return this.image.HasData();
		}

        public void Render(Document2 A_0)
		{
			this.image.Render(A_0);
		}

        public float GetScaleX()
		{
			return this.image.GetScaleX();
		}

        public float GetScaleY()
		{
			return this.image.GetScaleY();
		}

		protected internal string MarkModified()
		{
			return ((EncodedImage)this.image).GetLength();
		}

		protected internal void HasName(string A_0)
		{
			((EncodedImage)this.image).GetInteger(A_0);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Proxies are equal when their sources match by EqualsImage; any object that is not an
		/// ImageProxy is unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			ImageProxy other = obj as ImageProxy;
			if (other == null)
			{
				return false;
			}
			return this.GetSource().EqualsImage(other.GetSource());
		}

		public override void ApplyTo(ObjectStreamWriter A_0)
		{
	        // A null writer is rejected before anything is handed to the source.
	        if (A_0 == null)
            {
                throw new Exception(ViewerPreferences.DecryptString("O}F&wQDoAMC7hT{?,~&EQ|ZMv44v^^", 7));
			}
			this.GetSource().ApplyTo(A_0);
		}

		public ImageProxy(IImageItem A_0)
		{
		    if (A_0 == null)
            {
                throw new Exception(ViewerPreferences.DecryptString("O}F&wQDoAMC7hT{?,~&EQ|ZMv44v^^", 2));
			}
			this.image = A_0;
		}
	}
}
