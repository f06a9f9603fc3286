/*
 * Typed view over an ICollection handed to the ElementCollection2 base, whose GetItem casts each
 * stored element to ViewerPreference.
 */
using System;
using System.Collections;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace talvira;
[Serializable]
[DefaultMember("Item")]
internal class ImageCollectionView : ElementCollection2
{
	[SpecialName]
	public ViewerPreference GetItem(int A_0)
	{
		return (ViewerPreference)(object)base.ItemAt(A_0);
	}

	public ImageCollectionView(ICollection A_0)
		: base(A_0)
	{
	}
}
