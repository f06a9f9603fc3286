/*
 * Static entry points that forward their arguments unchanged: an image goes to ViewerFactory.Wrap,
 * and an empty archive, a LinkTarget, a path or a byte array with a password each go to a
 * ViewerSettings3.Create overload.
 */
using System.Drawing;

namespace talvira
{
	internal class DocumentFactory
	{
		public static IImageItem FromImage(Image image)
		{
			return ViewerFactory.Wrap(image);
		}

		public static IArchive CreateEmpty()
		{
			return ViewerSettings3.Create();
		}

		public static IArchive FromSource(LinkTarget target)
		{
			return ViewerSettings3.Create(target);
		}

		public static IArchive FromPaths(string path, string password)
		{
			return ViewerSettings3.Create(path, password);
		}

		public static IArchive FromBytes(byte[] data, string password)
		{
			return ViewerSettings3.Create(data, password);
		}
	}
}
