using System;
using System.Drawing;
using System.Drawing.Imaging;

using EvoPdf;

namespace talvira
{
	/// <summary>
	/// This class is used internally by PDF creation library. You should not use this class directly in your application.
	/// </summary>
	internal sealed class ViewerFactory
	{
		/// <summary>
		/// Null images are rejected before wrapping, so a returned item always holds an
		/// EncodedImage.
		/// </summary>
		public static IImageItem Wrap(Image A_0)
		{
		    if (A_0 == null)
			{
                throw new Exception(ViewerPreferences.DecryptString("O}F&wQDoAMC7hT{?,~&EQ|ZMv44v^^", 1));
			}
			return new ImageProxy(new EncodedImage(A_0));
		}

		public static IImageItem Load(string A_0)
		{
            // Empty paths are rejected like null ones before any load is attempted.
            if (A_0 == null || A_0.Length == 0)
			{
                throw new Exception(ViewerPreferences.DecryptString("O}F&wQDoAMC7hT{?,~&EQ|ZMv44v^^", 11));
			}
			return Wrap(ConversionHelper.LoadImage(A_0));
		}

		public static IImageItem Duplicate(IImageItem A_0)
		{
		    if (A_0 == null)
			{
                throw new Exception(ViewerPreferences.DecryptString("O}F&wQDoAMC7hT{?,~&EQ|ZMv44v^^", 7));
			}
			// Expects an ImageProxy. The clone of its source becomes the copy's image, and the
			// frame index is then set from the original's frame count.
			ImageProxy copy = new ImageProxy((A_0 as ImageProxy).GetSource().Clone() as EncodedImage);
			copy.SetFrameIndex(A_0.GetFrameCount());
			return copy;
		}
	}
}
