/*
 * Replays poly-Bézier-to records. Each handler copies a record from a native pointer, builds a
 * managed point path for drawing and bounds, and sends the record's own points to the native
 * device context. It then either appends the curves to an open path or strokes them with the
 * canvas pen. Before stroking, a bounding box shifted vertically by context.Rotation() is checked
 * against Resources, and a hit skips the drawing. Otherwise, region matches from Catalog, Trailer
 * and Info go to DrawShapes, DrawLines and DrawPaths around the DrawBeziers call, and those three
 * calls are repeated afterwards with null.
 */
using System;
using System.Drawing;

namespace talvira
{
 internal partial class PathRenderer : GraphicsHandleBase
 {
  private void PlayPolyBezierTo(IntPtr recordPtr)
  {
   GlyphCurve record = default(GlyphCurve);
   // WriteStructure returns an object, so the result is cast back and replaces the default record.
   record = (GlyphCurve)WriteStructure(recordPtr, record);
   PointF[] points = ToPointFArrayFromPoints(record.Points);
   // Managed drawing and the bounds use path, while the native call below still gets record.Points
   // unchanged.
   PointF[] path = PrependCurrentPoint(points);
   PathNative.PolyBezierTo(GetCanvas().GetDeviceContext(), record.Points, record.Count);
   // While a path is open the curves are only appended, so no pen check, lookups or stroking
   // happen.
   if (GetCanvas().IsInPath())
   {
    GetCanvas().GetPath().AddBeziers(path);
    return;
   }
   if (GetCanvas().GetPen() == null)
   {
    return;
   }
   // The maximums start at 0, not at float.MinValue. With X values -5 and -2, minX is -5, maxX
   // stays 0 and the width becomes 5.
   float minX = float.MaxValue;
   float maxX = 0f;
   float minY = float.MaxValue;
   float maxY = 0f;
   for (int i = 0; i < path.Length; i++)
   {
    PointF point = path[i];
    if (point.Y < minY)
    {
     minY = point.Y;
    }
    if (point.X < minX)
    {
     minX = point.X;
    }
    if (point.Y > maxY)
    {
     maxY = point.Y;
    }
    if (point.X > maxX)
    {
     maxX = point.X;
    }
   }
   RectangleF bounds = new RectangleF(minX, minY, maxX - minX, maxY - minY);
   bool hidden = false;
   if (context.Resources().Count() > 0)
   {
    // Only Y is offset by Rotation(), and X is passed as is. The same offset is used in every
    // lookup below.
    hidden = context.Resources().Intersects(bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
   }
   if (hidden)
   {
    return;
   }
   if (isAdvanced)
   {
    // This loop gives the same values as minY and maxY above. With Y values 10 and 40, top is 10,
    // height is 30, and the search starts at Rotation()+10.
    float top = float.MaxValue;
    float bottom = 0f;
    for (int i = 0; i < path.Length; i++)
    {
     PointF point = path[i];
     if (point.Y < top)
     {
      top = point.Y;
     }
     if (point.Y > bottom)
     {
      bottom = point.Y;
     }
    }
    float height = bottom - top;
    Slot[] slots = context.Catalog().FindInRange((double)(context.Rotation() + top), context.Actions().PageIndex, (double)height);
    this.DrawShapes(slots);
   }
   if (context.Trailer().Count() > 0)
   {
    Cell[] cells = context.Trailer().FindInRect(context.Actions().PageIndex, (double)bounds.X, (double)(context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
    this.DrawLines(cells);
   }
   if (context.Info().Count() > 0)
   {
    Tile[] tiles = context.Info().FindInRect(context.Actions().PageIndex, (double)bounds.X, (double)(context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
    this.DrawPaths(tiles);
   }
   // The region-based draw calls run before the stroke. The calls with null below run after it.
   base.GetGraphics().DrawBeziers(GetCanvas().GetPen(), path);
   if (isAdvanced)
   {
    this.DrawShapes((Slot[])null);
   }
   this.DrawLines((Cell[])null);
   this.DrawPaths((Tile[])null);
  }

  private void PlayPolyBezierTo16(IntPtr recordPtr)
  {
   BezierRecord record = default(BezierRecord);
   record = (BezierRecord)WriteStructure(recordPtr, record);
   PointF[] points = ToPointFArray(record.Points);
   PointF[] path = PrependCurrentPoint(points);
   // The generator produces one value pair per point plus one extra. Pair 0 is never compared, and
   // each later pair i must be within 1 unit of points[i-1] on both axes. Once a pair fails,
   // matches stays false. For example, points (10,20) and pairs (0,0),(10.4,19.6) match, so path
   // becomes both pairs and starts at (0,0).
   if (context.Actions().EnhancedGraphicsQuality)
   {
    PointF[] generated = new PointF[points.Length + 1];
    bool matches = true;
    for (int i = 0; i < generated.Length; i++)
    {
     double x = context.Actions().Generator().NextValue();
     double y = context.Actions().Generator().NextValue();
     generated[i] = new PointF((float)x, (float)y);
     if (i >= 1)
     {
      if (!matches || !(Math.Abs(x - points[i - 1].X) < 1d))
      {
       matches = false;
      }
      else
      {
       matches = Math.Abs(y - points[i - 1].Y) < 1d;
      }
     }
    }
    if (matches)
    {
     path = generated;
    }
   }
   // The native call gets the converted record points, never the generated ones.
   NativePoint[] nativePoints = ToNativePoints(record.Points);
   PathNative.PolyBezierTo(GetCanvas().GetDeviceContext(), nativePoints, record.Count);
   if (GetCanvas().IsInPath())
   {
    GetCanvas().GetPath().AddBeziers(path);
    return;
   }
   if (GetCanvas().GetPen() == null)
   {
    return;
   }
   float minX = float.MaxValue;
   float maxX = 0f;
   float minY = float.MaxValue;
   float maxY = 0f;
   for (int i = 0; i < path.Length; i++)
   {
    PointF point = path[i];
    if (point.Y < minY)
    {
     minY = point.Y;
    }
    if (point.X < minX)
    {
     minX = point.X;
    }
    if (point.Y > maxY)
    {
     maxY = point.Y;
    }
    if (point.X > maxX)
    {
     maxX = point.X;
    }
   }
   RectangleF bounds = new RectangleF(minX, minY, maxX - minX, maxY - minY);
   bool hidden = false;
   if (context.Resources().Count() > 0)
   {
    hidden = context.Resources().Intersects(bounds.X, context.Rotation() + bounds.Y, bounds.Width, bounds.Height);
   }
   if (hidden)
   {
    return;
   }
   if (isAdvanced)
   {
    float top = float.MaxValue;
    float bottom = 0f;
    for (int i = 0; i < path.Length; i++)
    {
     PointF point = path[i];
     if (point.Y < top)
     {
      top = point.Y;
     }
     if (point.Y > bottom)
     {
      bottom = point.Y;
     }
    }
    float height = bottom - top;
    Slot[] slots = context.Catalog().FindInRange((double)(context.Rotation() + top), context.Actions().PageIndex, (double)height);
    this.DrawShapes(slots);
   }
   if (context.Trailer().Count() > 0)
   {
    Cell[] cells = context.Trailer().FindInRect(context.Actions().PageIndex, (double)bounds.X, (double)(context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
    this.DrawLines(cells);
   }
   if (context.Info().Count() > 0)
   {
    Tile[] tiles = context.Info().FindInRect(context.Actions().PageIndex, (double)bounds.X, (double)(context.Rotation() + bounds.Y), (double)bounds.Width, (double)bounds.Height);
    this.DrawPaths(tiles);
   }
   base.GetGraphics().DrawBeziers(GetCanvas().GetPen(), path);
   if (isAdvanced)
   {
    this.DrawShapes((Slot[])null);
   }
   this.DrawLines((Cell[])null);
   this.DrawPaths((Tile[])null);
  }
 }
}
