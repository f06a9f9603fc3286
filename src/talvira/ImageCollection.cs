/*
 * Collects a document's image items, turning file names, streams and Image objects into ImageProxy
 * wrappers that all pass through AddItem. AddItem alone fills InnerList: a new item takes a name
 * filter from the source document and has its source registered with the base typed enumerator,
 * while a repeat shares the source of the entry already held. Lookup, removal and insertion
 * convert the argument and defer to the base collection.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using EvoPdf;
namespace talvira;
[Serializable]
[DefaultMember("Item")]
internal class ImageCollection : SourceCollection, IImageItemCollection, ICollection, IEnumerable
{
	[SpecialName]
	public IImageItem GetItem(int A_0)
	{
		return (IImageItem)(object)this.ItemAt(A_0);
	}

	public ImageCollection(Document2 A_0)
		: base(A_0)
	{
	}

	public IImageItem Add(string strFileName)
	{
		// Both null and the empty string are rejected before any file is opened.
		if (strFileName == null || strFileName == string.Empty)
		{
			throw new Exception(ViewerPreferences.DecryptString("ﱂﵣﹲ\ud96d폻홭\ue47f\uea94⊢⁓⌫⌁⎓≥⎙∼⇽ᑭᑤ᜹ᜒᜢ᜞᜔", 5));
		}
		Image image = ConversionHelper.LoadImage(strFileName);
		return AddImage(image);
	}

	public IImageItem AddFromStream(Stream A_0)
	{
		if (A_0 == null)
		{
			throw new Exception(ViewerPreferences.DecryptString("\ude40\udd40\ubd6c\ubc4b\ud6bb폹\ue38d\ue5bb⍁≓⇌⁖╰⏆", 2));
		}
		return AddImage(Image.FromStream(A_0));
	}

	public IImageItem AddImage(Image A_0)
	{
		if (A_0 == null)
		{
			throw new Exception(ViewerPreferences.DecryptString("Gpooi|hcdtbj}hibtkie}vrqhyodl~|pl▀◰◳◳◵◽◺矑砝硣砕珛瑩瓹玩珕琹磅瓚瓯琲", 19));
		}
		// If Wrap returns something other than an ImageProxy, CreateProxy yields null and AddItem
		// then throws on it.
		ImageProxy val = CreateProxy(A_0);
		AddItem(val);
		return val;
	}

	public IImageItem AddItem(IImageItem A_0)
	{
		if (A_0 == null)
		{
			throw new Exception(ViewerPreferences.DecryptString("｟｢ｩ｣ａｬｮｰｪｭｴ＆ͰͣͦͦͨͦͺͯΖΣΧΣϥκε୴୭୤୫ୠ\u0b7bࢬࢧࢤࢥࢢࢲ࣑", 10));
		}
		ImageProxy val = A_0 as ImageProxy;
		// Only ImageProxy items are accepted, because the steps below need HasName, GetSource and
		// SetSource.
		if (val == null)
		{
			throw new Exception(ViewerPreferences.DecryptString("\ud7a6\ud7a9\ud7b0\ud7ae\ud7b7\ud7a4\udbe2\udbe5\udbec\udbea\udbf3\udbe0\u17d9\u17c6\u17df\u17ca", 10));
		}
		int index = IndexOfItem(A_0);
		if (index == -1)
		{
			if (this.Source() == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("\u0d96\u0d99\u0d90\u0d97\u0d8c\u0d9e\u14fc\u14f9\u14e0\u14e7\u14ec\u14fe\u0c1d\u0c1a\u0c17\u0c1e\u0c11", 10));
			}
			val.HasName(this.Source().ImageFilter());
			InnerList.Add(val);
			base.GetTypedEnumerator().AddItem(val.GetSource());
		}
		else
		{
			// A repeat is appended again but reuses the existing entry's source rather than
			// registering another one with the typed enumerator.
			ImageProxy existing = GetItem(index) as ImageProxy;
			val.SetSource(existing.GetSource());
			InnerList.Add(val);
		}
		return val;
	}

	public IImageItem ᨽ(IImageItem A_0)
	{
		return AddItem(A_0);
	}

	public void AddRange(IImageItem[] A_0)
	{
		if (A_0 == null)
		{
			throw new Exception(ViewerPreferences.DecryptString("\u09f6\u09f1\u09f0\u09fc\u09d3\u09d7\u09dc\u09f8\u09a0\u09a7\u09dc\u09c0\u09e2\u09f1\u09cd\u09c1", 18));
		}
		// Items are added in order, so a null or non-ImageProxy element throws after the earlier
		// ones are already in the collection.
		for (int i = 0; i < A_0.Length; i++)
		{
			AddItem(A_0[i]);
		}
	}

	public bool ContainsItem(IImageItem A_0)
	{
		if (A_0 == null)
		{
			throw new Exception(ViewerPreferences.DecryptString("ᗱᙀᙏᙁᙌᙀᙎᙋᙁᙌᙋᙎᙔᘙᚁᚖᚏᚎ", 10));
		}
		return base.ContainsItem(A_0 as IStreamState);
	}

	public int IndexOfItem(IImageItem A_0)
	{
		if (A_0 == null)
		{
			throw new Exception(ViewerPreferences.DecryptString("廲庁廀庆庉庁庍庄庉庄廹廿徂廉弞彬彄征廡廵庲廉廉廐庻廵徂", 4));
		}
		return base.IndexOfItem(A_0 as IStreamState);
	}

	public void RemoveItem(IImageItem A_0)
	{
		if (A_0 == null)
		{
			throw new Exception(ViewerPreferences.DecryptString("\u07a2\u07a3\u0798\u079f\u0794\u0796\u07a3\u0794\u0793\u0797\u0796\u0784\u079a\u078d\u078f", 11));
		}
		base.RemoveItem(A_0 as IStreamState);
	}

	public void InsertItem(int A_0, IImageItem A_1)
	{
		// This member has no null check, and an item that is not an ImageProxy reaches the base as
		// null.
		base.InsertItem(A_0, (IStreamState)(A_1 as ImageProxy));
	}

	private ImageProxy CreateProxy(Image A_0)
	{
		if (A_0 == null)
		{
			throw new Exception(ViewerPreferences.DecryptString("ﹹﶰﶯﴯ﵀ﵓ﷦﹐﹌﹜﹂﹋﹘﹕﹀︚﹈ﴤ︵﹁︷︓ﹺ", 15));
		}
		return ViewerFactory.Wrap(A_0) as ImageProxy;
	}

	IEnumerator IImageItemCollection.GetEnumerator()
	{
		// Enumeration goes through a ReadOnlyFontCollection built over this collection.
		return new ReadOnlyFontCollection(this);
	}
}
