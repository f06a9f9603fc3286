/*
 * Writes PDF path content for elliptical arcs inscribed in a rectangle, and builds text blocks
 * that fit in a rectangle. The arc overloads pass their arguments on to LayoutLines (open arc) or
 * LayoutLinesCentered (arc drawn from the rectangle's center). Both follow the same order: inline
 * layout check, options sizing, clip-dependent writes, painting, rectangle rounding and transform,
 * curve computation, then the path operands, border and Flush. The text overloads build a
 * rectangle and hand it to RenderText, and most first reject a null text or format.
 */
using System.Drawing;
using System;

namespace talvira
{
internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
{

public void WriteBox(float x,float y,float width,float height,float startAngle,float sweepAngle)
{
DrawBounds(x,y,width,height,startAngle,sweepAngle,null);
}

public void WriteRect(RectangleF bounds,float startAngle,float sweepAngle)
{
   WriteRectWithSink(bounds,startAngle,sweepAngle,null);
}

public void WriteRectWithSink(RectangleF bounds,float startAngle,float sweepAngle,IPdfWriterOptions options)
{
LayoutLines(bounds,startAngle,sweepAngle,options,RectangleF.Empty);
}

public void LayoutLines(RectangleF bounds,float startAngle,float sweepAngle,IPdfWriterOptions options,RectangleF clip)
{
   float[]point=default(float[]);int index=default(int);IRenderOptions pageInfo=default(IRenderOptions);
   System.Collections.ArrayList arcPoints=default(System.Collections.ArrayList);
   ColorValue background=default(ColorValue);

// When LayoutInline returns true, the arc is handled there, so this method writes nothing to the
// stream.
if(this.LayoutInline(bounds,startAngle,sweepAngle,options,clip))return;
if(options!=null)
{
// Only the height given to the options is clamped to the available space at bounds.Y. For example,
// a height of 200 with 150 available gives the options a height of 150, while the arc itself still
// uses the full bounds.
options.Bounds(new RectangleF(bounds.X,bounds.Y,bounds.Width,Math.Min(
   bounds.Height,this.ComputeAvailableWidth(bounds.Y))));
pageInfo=this.GetPageInfo() as IRenderOptions;
if(pageInfo!=null)
   options.MaxWidth(document.lu().te(pageInfo));
}
if(this.IsVisibleIn(clip,options))
{
this.WriteRectangle(options,clip);
this.WriteLayout(options,clip);
}
this.PaintElement(options,bounds); 
// PaintElement above gets the caller's bounds, but the curve points are computed from the rounded
// and then transformed rectangle.
bounds=this.RoundRectangle(bounds);
bounds=this.TransformRectangle(bounds);
// The corners are passed as bottom-left and top-right. For bounds (10,20,100,50) that is (10,70)
// and (110,20).
arcPoints=this.CalculateArcPoints(bounds.X,bounds.Y+bounds.Height,
   bounds.X+bounds.Width,bounds.Y,startAngle,sweepAngle);
// An empty point list ends the call here, after painting and any clip writes but before any path
// operands or Flush.
if(arcPoints.Count==0)
return;
// Each entry is a float array read at indexes 0 to 7. Indexes 0 and 1 are the segment's start
// point, and only the first entry's start point is written.
point=(float[])arcPoints[0];
if(options!=null)
this.WriteIntValue(options.Count());
this.DrawContent(options);
// The path starts at the first segment's start point, and every segment then adds one set of six
// curve operands.
this.WriteOffset(point[0],point[1]);
index=0;
while(index<arcPoints.Count)
{
point=(float[])arcPoints[index];
this.WriteCurveOperands(point[2],point[3],point[4],point[5],point[6],point[7]);
index++;
}
// The separator is written only when a background color is set or a brush is present. A null
// options object skips it entirely.
if(options!=null)
{
background=options.Background();
if(!background.IsUnset||options.Brush()!=null)
this.WriteSeparator2();
}
this.DrawBorder(options);
// ProcessSegment runs under the same IsVisibleIn test as the rectangle and layout writes above, so
// a clip that fails the test skips both places.
if(this.IsVisibleIn(clip,options))
this.ProcessSegment(options);
// Flush closes each call that reached the path stage, whether or not options were given.
this.Flush();
}

public void WriteBoxWithSink(float x,float y,float width,float height,float startAngle,float sweepAngle,IPdfWriterOptions options)
{
WriteRectSink(new RectangleF(x,y,width,height),startAngle,sweepAngle,options);
}

public void WriteBoxDefault(float x,float y,float width,float height,float startAngle,float sweepAngle)
{
WriteBoxWithSink(x,y,width,height,startAngle,sweepAngle,null);
}

public void WriteRectDefault(RectangleF bounds,float startAngle,float sweepAngle)
{
   WriteRectSink(bounds,startAngle,sweepAngle,null);
}

public void WriteRectSink(RectangleF bounds,float startAngle,float sweepAngle,IPdfWriterOptions options)
{
LayoutLinesCentered(bounds,startAngle,sweepAngle,options,RectangleF.Empty);
}

public void LayoutLinesCentered(RectangleF bounds,float startAngle,float sweepAngle,IPdfWriterOptions options,RectangleF clip)
{
   float[]point=default(float[]);int index=default(int);IRenderOptions pageInfo=default(IRenderOptions);
   System.Collections.ArrayList arcPoints=default(System.Collections.ArrayList);

if(this.LayoutInline(bounds,startAngle,sweepAngle,options,clip))
return;
if(options!=null)
{
options.Bounds(new RectangleF(bounds.X,bounds.Y,bounds.Width,Math.Min(
   bounds.Height,this.ComputeAvailableWidth(bounds.Y))));
pageInfo=this.GetPageInfo() as IRenderOptions;
if(pageInfo!=null)
   options.MaxWidth(document.lu().te(pageInfo));
}
if(this.IsVisibleIn(clip,options))
{
this.WriteRectangle(options,clip);
this.WriteLayout(options,clip);
}
this.PaintElement(options,bounds); 
bounds=this.RoundRectangle(bounds);
bounds=this.TransformRectangle(bounds);
arcPoints=this.CalculateArcPoints(bounds.X,bounds.Y+bounds.Height,
   bounds.X+bounds.Width,bounds.Y,startAngle,sweepAngle);
if(arcPoints.Count==0)
return;
point=(float[])arcPoints[0];
if(options!=null)
this.WriteIntValue(options.Count());
this.DrawContent(options);
// The path starts at the rectangle's center. For bounds (10,20,100,50) that is (60,45). It then
// goes to the first arc point before the curve operands.
this.WriteOffset(bounds.X+bounds.Width/2f,bounds.Y+bounds.Height/2f);
this.WriteCoordinates(point[0],point[1]);
index=0;
while(index<arcPoints.Count)
{
point=(float[])arcPoints[index];
this.WriteCurveOperands(point[2],point[3],point[4],point[5],point[6],point[7]); 
index++;
}
// Unlike LayoutLines, the separator here is written on every call, with no check of background or
// brush.
this.WriteSeparator2();
this.DrawBorder(options);
if(this.IsVisibleIn(clip,options))
this.ProcessSegment(options);
this.Flush();
}




public string BuildStringRect(float x,float y,float width,float height,string text,ActionSet format,IPdfWriterOptions options)
{
   // A null text or null format raises a plain Exception. Its message comes from DecryptString,
   // and the index passed differs from overload to overload.
   if(text==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",12));
   if(format==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",12));
   System.Drawing.RectangleF rect=new 
   System.Drawing.RectangleF(x,y,width,height);return RenderText(rect,text,format,options,
   RectangleF.Empty);
}

/// <summary>
/// No null checks happen here, so a null text or format goes straight to RenderText, with null
/// options and an empty clip.
/// </summary>
public string BuildString(float x,float y,float width,float height,string text,ActionSet format)
{
   System.Drawing.RectangleF rect=new 
   System.Drawing.RectangleF(x,y,width,height);return RenderText(rect,text,format,null,
   RectangleF.Empty);
}

public string BuildStringWithRect(float x,float y,float width,float height,string text,ActionSet format,
   RectangleF clip)
{
   if(text==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",1));
   if(format==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",1));
   System.Drawing.RectangleF rect=new 
   System.Drawing.RectangleF(x,y,width,height);return RenderText(rect,text,format,null,clip);
}

public string BuildStringWithSizeRect(float x,float y,float width,float height,string text,ActionSet format,
   IPdfWriterOptions options,RectangleF clip)
{
   if(text==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",18));
   if(format==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",18));
   System.Drawing.RectangleF rect=new 
   System.Drawing.RectangleF(x,y,width,height);return RenderText(rect,text,format,options,clip);
}

public string BuildStringWithHeight(float x,float y,float width,string text,ActionSet format,IPdfWriterOptions options,
   RectangleF clip)
{
   if(text==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",0));
   if(format==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",0));
 // The height is not supplied by the caller. It comes from measuring the text at the given width,
 // so the rectangle is just tall enough for the laid-out text.
 System.Drawing.SizeF size=MeasureTextBlock(text,format,width,options);
   System.Drawing.RectangleF rect=new 
 RectangleF(x,y,width,size.Height);
   return RenderText(rect,text,format,options,clip);
}

public string BuildStringAtPoint(System.Drawing.PointF location,System.Drawing.SizeF size,string text,
   ActionSet format)
{
   if(text==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",16));
   if(format==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",16));
   // The location and size become the rectangle directly, with null options and an empty clip.
   System.Drawing.RectangleF rect=new 
 System.Drawing.RectangleF(location,size);return RenderText(rect,text,format,null,
   RectangleF.Empty);
}

public string BuildStringAtPointRect(System.Drawing.PointF location,System.Drawing.SizeF size,string text,
   ActionSet format,IPdfWriterOptions options)
{
   if(text==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",4));
   if(format==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",4));
 System.Drawing.RectangleF rect=new 
 System.Drawing.RectangleF(location,size);return RenderText(rect,text,format,options,RectangleF.Empty);
}

public string BuildStringAtPointClipped(System.Drawing.PointF location,System.Drawing.SizeF size,string text,
   ActionSet format,RectangleF clip)
{
   if(text==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",13));
   if(format==null)throw new Exception(EvoPdf.ViewerPreferences.DecryptString("",13));
 // The clip is passed through unchanged, and options are null.
 System.Drawing.RectangleF rect=new 
 System.Drawing.RectangleF(location,size);return RenderText(rect,text,format,null,clip);
}

}
}
