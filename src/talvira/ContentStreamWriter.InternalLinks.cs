/*
 * Turns outline data into link areas in two passes. RenderSection scales each outline region's
 * bounds into page space. If the scaled box meets the clip rectangle and has positive size, it
 * records the page index and box on the region. LayoutParagraphs makes a placement at each text
 * block's target point and attaches the block's recorded areas to it, each on its own page.
 */
using System;
using System.Drawing;

namespace talvira {
  partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2 {
    /// <summary>
    /// Does nothing unless outlines exist and HideMenubar() returns true.
    /// </summary>
    void LayoutParagraphs(IPdfWriterOptions options) {
      if(options.Outlines() == null) {
        return;
      }
      if(!options.HideMenubar()) {
        return;
      }
      for(int blockIndex = 0; blockIndex < options.Outlines().bcg().Count; ++blockIndex) {
        TextBlock block = (TextBlock)options.Outlines().bcg().GetByIndex(blockIndex);
        // Exceptions are swallowed per block, so one failing block does not stop the others.
        try {
          if(block.Lines().Count <= 0) {
            continue;
          }
          // A negative target page index from Span().ᜄ() means the block has no destination, so it
          // is skipped.
          if(block.Span().ᜄ() < 0) {
            continue;
          }
          PointF targetPoint = block.Span().ᜃ();
          IRenderOptions targetPage = document.lu().sr(block.Span().ᜄ());
          IPlacement placement = document.ln(targetPage, targetPoint);
          for(int lineIndex = 0; lineIndex < block.Lines().Count; ++lineIndex) {
            // Annotations runs parallel to Lines(): entry i is the area on the page numbered
            // Lines()[i].
            RectangleF area = (RectangleF)block.Annotations[lineIndex];
            IRenderOptions page = document.lu().sr((int)block.Lines()[lineIndex]);
            // Exceptions are swallowed per area, so the remaining areas still get attached.
            try {
              document.ln(page, placement, area);
            } catch { }
          }
        } catch { }
      }
    }

    void RenderSection(IPlaceableElement element, IPdfWriterOptions options,
        PointF origin, double scaleX,
        double scaleY, double offsetY,
        RectangleF clip) {
      if(options.Outlines() == null) {
        return;
      }
      if(options.Outlines().bce() == null) {
        return;
      }
      // Stays -1 when the element is not an IRenderOptions, and that -1 is still recorded below.
      int pageIndex = -1;
      if(element is IRenderOptions) {
        IRenderOptions page = element as IRenderOptions;
        pageIndex = document.lu().te(page);
      }
      element.Metadata();
      for(int regionIndex = 0; regionIndex < options.Outlines().bce().Count; ++regionIndex) {
        PageRegion region = (PageRegion)options.Outlines().bce().GetByIndex(regionIndex);
        RectangleF bounds = region.Bounds();
        if(options.Resources().ᜁ((double)bounds.X, (double)bounds.Y, (double)bounds.Width, (double)bounds.Height)) {
          continue;
        }
        // With bounds.Y=10, scaleY=2, origin.Y=100 and offsetY=30, top is 10*2+100-30=90.
        double top = bounds.Y*scaleY+origin.Y-offsetY;
        double height = bounds.Height*scaleY;
        double left = bounds.X*scaleX+origin.X;
        double width = bounds.Width*scaleX;
        double clipTop = clip.Y;
        double clipHeight = clip.Height;
        double clipLeft = clip.X;
        double clipWidth = clip.Width;
        // A box overlaps if it starts inside the clip, ends inside it, or spans it. With a clip of
        // 0..100, top=-10 and height=20, the box ends at 10, which is inside.
        bool overlapsVertically = (top >= clipTop && top < clipTop+clipHeight)
            || (top+height > clipTop && top+height <= clipTop+clipHeight)
            || (top < clipTop && top+height > clipTop+clipHeight);
        bool overlapsHorizontally = (left >= clipLeft && left < clipLeft+clipWidth)
            || (left+width > clipLeft && left+width <= clipLeft+clipWidth)
            || (left < clipLeft && left+width > clipLeft+clipWidth);
        if(!overlapsVertically || !overlapsHorizontally) {
          continue;
        }
        RectangleF area = new RectangleF((float)left,(float)top,(float)width,(float)height);
        // Zero or negative sizes are dropped, so no empty areas are recorded.
        if(area.Height > 0f && area.Width > 0f) {
          region.Blocks().Add(pageIndex);
          region.Annotations().Add(area);
        }
      }
    }
  }
}
