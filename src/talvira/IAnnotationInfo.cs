/*
 * Describes an annotation node: Owner returns the same interface type, which allows walking
 * upward, while Name, Reference, Number, Value and Target are settable.
 */
using System.Drawing.Imaging;

namespace talvira
{
	internal interface IAnnotationInfo
	{
		string Name { get; set; }

		ColorValue Reference { get; set; }

		NativeBookmarkStyle Number { get; set; }

		IDocumentCollection Children { get; }

		IAnnotationInfo Owner { get; }

		IPlacement Value { get; set; }

		ISourceProvider Target { get; set; }
	}
}
