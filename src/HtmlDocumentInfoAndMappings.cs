/*
 * Holds document metadata, records that map HTML elements to their places in the PDF, and a
 * collection that looks those records up. HtmlDocumentInfo is plain settable metadata.
 * HtmlElementMapping is filled once through an internal constructor and exposed only through
 * getters. The collection is filled through its internal Add and searched by HTML id, mapping id
 * or tag name, ignoring case. Its enumerator walks the list by index through the collection's own
 * indexer.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace EvoPdf
{

/// <summary>
/// Html document info provides metadata about the Html document
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
public class HtmlDocumentInfo
{
private string title;
private string keywords;
private string description;
private string subject;
private string author;
public string HtmlDocTitle{get{return title;}set{title=value;}}
public string HtmlDocKeywords{get{return keywords;}set{keywords=value;}}
public string HtmlDocDescription{get{return description;}set{description=value;}}
public string HtmlDocSubject{get{return subject;}set{subject=value;}}
public string HtmlDocAuthor{get{return author;}set{author=value;}}
}

/// <summary>
/// HTML element mapping class provides metadata about one HTML element
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
public class HtmlElementMapping
{
private string htmlElementId;
private string mappingId;
private string text;
private string outerHtml;
private string innerHtml;
private string tagName;
private string cssClassName;
private NameValueCollection attributes;
private HtmlElementPdfRectangle[] pdfRectangles;
internal HtmlElementMapping(string elementId,string elementMappingId,HtmlElementPdfRectangle[] rectangles,
string elementTagName,string elementText,string elementOuterHtml,string elementInnerHtml,string elementCssClassName,NameValueCollection elementAttributes)
{
// Stores the references as given, so the rectangles array and the attributes collection are the
// same objects the caller passed in.
htmlElementId=elementId;mappingId=elementMappingId;pdfRectangles=rectangles;text=elementText;outerHtml=elementOuterHtml;innerHtml=elementInnerHtml;tagName=elementTagName;cssClassName=elementCssClassName;attributes=elementAttributes;
}
public string HtmlElementId{get{return htmlElementId;}}
public string MappingId{get{return mappingId;}}
public HtmlElementPdfRectangle[] PdfRectangles{get{return pdfRectangles;}}
public string HtmlElementText{get{return text;}}
public string HtmlElementOuterHtml{get{return outerHtml;}}
public string HtmlElementInnerHtml{get{return innerHtml;}}
public string HtmlElementTagName{get{return tagName;}}
public string HtmlElementCssClassName{get{return cssClassName;}}
public NameValueCollection HtmlElementAttributes{get{return attributes;}}
}

/// <summary>
/// Collection of HTML element mapping class instances
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
public class HtmlElementMappingsCollection:System.Collections.IEnumerable
{
System.Collections.ArrayList mappings=new System.Collections.ArrayList();

public System.Collections.IEnumerator GetEnumerator(){return new MappingEnumerator(this);}

internal void Add(HtmlElementMapping mapping)
{
// Null mappings are dropped, so every stored item is non-null and the lookups below can read its
// members without checking.
if(mapping==null) return;
mappings.Add(mapping);
}

public HtmlElementMapping this[int index]
{
get
{
// An out-of-range index gives null instead of throwing; with 3 mappings, both index 3 and index -1
// return null.
if(index<0 || index>=mappings.Count) return null;
return (HtmlElementMapping)mappings[index];
}
}
public HtmlElementMapping GetElementByHtmlId(string htmlElementId)
{
if(htmlElementId==null) return null;
// Returns the first match in insertion order, so if "Box" and "box" were both added, the earlier
// one wins.
foreach(HtmlElementMapping mapping in mappings)
{
if(mapping.HtmlElementId!=null &&
mapping.HtmlElementId.Equals(htmlElementId,StringComparison.OrdinalIgnoreCase))
return mapping;
}
return null;
}
public HtmlElementMapping GetElementByMappingId(string mappingId)
{
if(mappingId==null) return null;
foreach(HtmlElementMapping mapping in mappings)
{
if(mapping.MappingId!=null &&
mapping.MappingId.Equals(mappingId,StringComparison.OrdinalIgnoreCase))
return mapping;
}
return null;
}
public HtmlElementMapping[] GetElementsByTagName(string htmlElementTagName)
{
if(htmlElementTagName==null) return null;
ArrayList found=new ArrayList();
foreach(HtmlElementMapping mapping in mappings)
{
if(mapping.HtmlElementTagName!=null &&
mapping.HtmlElementTagName.Equals(htmlElementTagName,StringComparison.OrdinalIgnoreCase))
found.Add(mapping);
}
// No match gives null rather than an empty array, so callers must check for null before reading
// Length.
if(found.Count==0) return null;
HtmlElementMapping[] result=new HtmlElementMapping[found.Count];
found.CopyTo(result);
return result;
}

public int Count{get{return mappings.Count;}}

private class MappingEnumerator:System.Collections.IEnumerator
{
private HtmlElementMappingsCollection collection;
private int position=-1;
public MappingEnumerator(HtmlElementMappingsCollection owner){collection=owner;}
/// <summary>
/// Position starts at -1, so the first call moves to 0; with Count 0 it returns false at once.
/// Count is read on every call, so items added during enumeration are reached.
/// </summary>
public bool MoveNext(){position++;return position<collection.Count;}
public void Reset(){position=-1;}
/// <summary>
/// Reads through the indexer, so Current before the first MoveNext or after the end returns null
/// instead of throwing.
/// </summary>
public object Current{get{return collection[position];}}
}
}
}
