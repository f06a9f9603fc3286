/*
 * Stacks a run of images into rows scaled to one target width, then cuts their combined height
 * into page-sized chunks at precomputed break positions. For each chunk it works out a bounds
 * rectangle, reports page changes through the options' page handler, draws the chunk through one
 * of three render paths and runs a fixed series of page passes, moving to a fresh page element
 * through ResolvePageContent when space runs out. Flow and non-flow items get an extra render pass
 * before or after pagination. Per-segment rectangles collect in pageRects and are returned through
 * pageBounds.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using talvira;
using EvoPdf;

namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		public IImageItem LayoutRows(PointF origin, IImageItem[] items, Size[] sizes, float width, float maxHeight, float columnWidth, IPdfWriterOptions options, RectangleF bounds, out int pageNumber, out 
            RectangleF lastBounds, out RectangleF[] pageBounds)
		{
			pageNumber = -1;
			lastBounds = RectangleF.Empty;
			pageBounds = null;
			// reportedPage holds the last page a ClickArgs event was raised for, so that event
			// fires once per page change rather than once per chunk.
			int reportedPage = -1;
			// With no items, the method returns before doing any layout, and pageBounds stays
			// null.
			if (items == null || items.Length == 0)
			{
				return null;
			}
			IPdfGraphics graphics = this;
			IPlaceableElement element = this.context;
			double[] breaks = new double[0];
			ArrayList breakIndices = new ArrayList();
			bool isValid = true; //repeated table headers and footers on metafile and raster (PNG) pages alike
			bool isFlow = items[0].IsValid() ? options.Actions().ᜂ : false;
			bool isDeep = options.Actions().SkipPagination;
			float headerSpace = options.Opacity();
			float footerSpace = options.Contrast();
			// Every item's height is scaled by the first item's factor: with width 600 and a first
			// width of 800, scale is 0.75, so an 1000-high item counts as 750.
			double scale = width / sizes[0].Width;
			// baseScale keeps this starting factor so that it can be handed to each of the page
			// passes.
			double baseScale = scale;
			double totalHeight = 0.0;
			for (int i = 0; i < items.Length; i++)
			{
				totalHeight += sizes[i].Height * scale;
			}
			// The Rotation value is reset to 0 and grows by each unscaled item height, so for
			// heights 300 and 200 the two RenderChildren calls see 0 and then 300.
			if (isFlow)
			{
				options.Rotation(0);
				for (int i = 0; i < items.Length; i++)
				{
					this.RenderChildren(items[i], options, bounds);
					options.Rotation(options.Rotation() + sizes[i].Height);
				}
			}
			// ArrangeRows fills these maps, and LayoutNodes reads them again for every chunk to
			// size the repeated headers and footers.
			Hashtable layoutMap = new Hashtable();
			Hashtable sizeMap = new Hashtable();
			if (isValid)
			{
				this.ArrangeRows(options, items, sizes, isFlow, layoutMap, sizeMap);
			}
			if (options.Outlines() != null)
			{
				foreach (BoundsBox current in options.Outlines().bcf())
				{
					Shape shape = new Shape(current.Bounds());
					options.Resources().ᜁ(shape);
				}
			}
			// Valid non-flow items get a pre-pass with the same running offset.
			if (!isFlow && items[0].IsValid())
			{
				options.Rotation(0);
				for (int i = 0; i < items.Length; i++)
				{
					(graphics as ContentStreamWriter).RenderElement(items[i], sizes[i], options, bounds);
					options.Rotation(options.Rotation() + sizes[i].Height);
				}
			}
			int startPage = -1;
			if (element is IRenderOptions)
			{
				startPage = document.lu().te(element as IRenderOptions);
			}
			// paintAll covers three zoom modes and arrangeAll two of them; they feed PaintNode and
			// ArrangeItems.
			bool paintAll = document.ᜱ() == ZoomMode2.ᜁ || document.ᜱ() == ZoomMode2.ᜂ || document.ᜱ() == ZoomMode2.ᜃ;
			bool arrangeAll = document.ᜱ() == ZoomMode2.ᜂ || document.ᜱ() == ZoomMode2.ᜃ;
			// The page count is taken before layout so the cleanup after the loop keeps any pages
			// that already existed.
			int pageCount = document.lu().Count;
			FlowState[] flowStates = null;
			int lastSegment = -1;
			// Without these conditions breaks stays empty and chunks are cut only by available
			// space. The overload works in unscaled units, so origin and total height are divided
			// by scale and the results are multiplied back below, for example 1000 becoming 750 at
			// scale 0.75.
			if (options.Locked() && !isDeep && element is IRenderOptions)
			{
				breaks = this.LayoutRows(options, scale, origin.Y / scale, element as IRenderOptions, startPage, options.Actions(), breakIndices, totalHeight / scale, isValid, isValid, out flowStates, out lastSegment);
			}
			if (scale != 1.0)
			{
				for (int i = 0; i < breaks.Length; i++)
				{
					breaks[i] = breaks[i] * scale;
				}
			}
			// A negative maxHeight means no cap: a total of 1500 with a cap of 1000 gives a limit
			// of 1000, while a cap of -1 gives 1500.
			double limit = maxHeight < 0f ? totalHeight : Math.Min(totalHeight, (double)maxHeight);
			double consumed = 0.0;
			int breakIndex = 0;
			double renderedHeight = 0.0;
			bool stopped = false;
			bool aborted = false;
			int segment = 0;
			int pagesUsed = 1;
			bool readable = true;
			bool writable = true;
			if (options != null)
			{
				readable = options.Readable();
				writable = options.Writable();
			}
			ArrayList pageRects = new ArrayList();
			Stack elementStack = new Stack();
			while (consumed < limit)
			{
				int slotIndex = -1;
				for (int itemIndex = 0; itemIndex < items.Length; itemIndex++)
				{
					IImageItem item = items[itemIndex];
					slotIndex++;
					double available = graphics.ComputeAvailableWidthInContext(origin.Y, options);
					bool firstPage = true;
					PointF start = origin;
					double done = 0.0;
					double fullHeight = sizes[itemIndex].Height * scale;
					// Clips the item to what remains of the limit, so the final item can be drawn
					// only in part.
					double itemHeight = Math.Min(fullHeight, limit - consumed);
					SizeF itemSize = new SizeF(width, (float)fullHeight);
					while (done < itemHeight)
					{
						// Reaching lastSegment from the break computation ends all layout,
						// including the outer loop.
						if (segment == lastSegment)
						{
							stopped = true;
							break;
						}
						// Skips breaks that are already behind the consumed height; a break at 0
						// survives only while nothing has been consumed yet.
						while (breakIndex < breaks.Length && !(consumed < breaks[breakIndex]) && !(consumed == 0.0 && breaks[breakIndex] == 0.0))
						{
							breakIndex++;
						}
						double contentHeight = element.Metadata().ComputeAvailableWidthInContext(0f, options);
						double headerHeight = 0.0;
						double footerHeight = 0.0;
						ArrayList headerNodes = new ArrayList();
						ArrayList footerNodes = new ArrayList();
						this.LayoutNodes(isDeep, isValid, flowStates, segment, layoutMap, sizeMap, readable, writable, scale, contentHeight, headerSpace, footerSpace, origin, options, headerNodes, footerNodes, ref headerHeight, ref footerHeight);
						// Continuation pages reserve room for a header and shift the origin down
						// by it, while every page reserves its footer.
						if (!firstPage)
						{
							available -= headerHeight + headerSpace;
							origin.Y += (float)headerHeight + headerSpace;
						}
						available -= footerHeight + footerSpace;
						// With 700 available and 1000 of the item left, the chunk is 700; a chunk
						// that is not positive throws.
						double chunk = Math.Min(available, itemHeight - done);
						if (!(chunk > 0.0))
						{
							throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ဌ⃐⽒『㟔䷖㿘博䯜㇞灠竢㏤卦", 6));
						}
						double slotStart;
						double slotOffset;
						double slotHeight;
						double slotX;
						double slotY;
						double slotWidth;
						double slotExtent;
						IPlaceableElement slotElement = element;
						// When the next break falls inside the chunk, the cut is made at the
						// break: with 500 consumed, a break at 750 and a 700 chunk, only 250 is
						// placed.
						if (breakIndex < breaks.Length && (consumed < breaks[breakIndex] || (consumed == 0.0 && breaks[breakIndex] == 0.0)) && consumed + chunk > breaks[breakIndex])
						{
							bounds = new RectangleF(firstPage ? origin : new PointF(origin.X, headerSpace + (float)headerHeight), new SizeF(columnWidth, (float)(breaks[breakIndex] - consumed)));
							lastBounds = bounds;
							// Breaks listed in breakIndices shorten the bounds by one unscaled
							// unit, but only when the bounds are taller than that.
							if (breakIndices.Contains(breakIndex) && bounds.Height > (float)scale)
							{
								bounds.Height -= (float)scale;
							}
							if (element is IRenderOptions)
							{
								pageNumber = document.lu().te(element as IRenderOptions);
							}
							// lastBounds has already taken the real rectangle, so events still
							// report it while drawing gets an empty bounds.
							if (options.Linearized())
							{
								bounds = RectangleF.Empty;
							}
							// The slot start, offset and height are in unscaled units, while
							// slotExtent stays scaled.
							slotStart = consumed / scale;
							slotOffset = done / scale;
							slotHeight = (breaks[breakIndex] - consumed) / scale;
							slotX = origin.X;
							slotY = firstPage ? origin.Y : headerSpace + headerHeight;
							slotWidth = itemSize.Width;
							slotExtent = breaks[breakIndex] - consumed;
							done += breaks[breakIndex] - consumed;
							consumed = breaks[breakIndex];
							breakIndex++;
							// start.Y becomes minus the height already placed, which becomes the
							// origin on the next page so the item resumes where it was cut.
							start.Y = (float)(-done);
						}
						else
						{
							bounds = new RectangleF(firstPage ? origin : new PointF(origin.X, headerSpace + (float)headerHeight), new SizeF(columnWidth, (float)chunk));
							lastBounds = bounds;
							if (element is IRenderOptions)
							{
								pageNumber = document.lu().te(element as IRenderOptions);
							}
							if (options.Linearized())
							{
								bounds = RectangleF.Empty;
							}
							slotStart = consumed / scale;
							slotOffset = done / scale;
							slotHeight = chunk / scale;
							slotX = origin.X;
							slotY = firstPage ? origin.Y : headerSpace + headerHeight;
							slotWidth = itemSize.Width;
							slotExtent = chunk;
							done += chunk;
							consumed += chunk;
							start.Y = (float)(-done);
						}
						if (pageNumber != reportedPage)
						{
							ClickArgs click = new ClickArgs(pageNumber, lastBounds, flowStates != null ? flowStates.Length : -1, document);
							if (options != null && options.Pages() != null)
							{
								options.Pages().ᜄ(click);
							}
						}
						reportedPage = pageNumber;
						this.LayoutNodes(graphics, options, headerNodes, footerNodes);
						// Chunks in the same segment add their heights to one rectangle. A new
						// segment pads any skipped indices with Empty: a Count of 1 and segment 2
						// adds Empty at index 1 and the bounds at index 2.
						if (segment < pageRects.Count)
						{
							RectangleF rect = (RectangleF)pageRects[segment];
							pageRects[segment] = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height + bounds.Height);
						}
						else
						{
							for (int i = pageRects.Count; i <= segment; i++)
							{
								if (i == segment)
								{
									pageRects.Add(bounds);
								}
								else
								{
									pageRects.Add(RectangleF.Empty);
								}
							}
						}
						if (isFlow)
						{
							BoxElement box = (BoxElement)document.ln(new SizeF((float)sizes[itemIndex].Width, (float)sizes[itemIndex].Height));
							box.Metadata().SetIsVisible(true);
							box.Metadata().SetIsLocked(options.Signed());
							Slot slot = new Slot(box, slotElement, slotStart, slotOffset, slotHeight, sizes[itemIndex].Width, slotX, slotY, slotWidth, slotExtent, bounds, slotIndex);
							options.Catalog().ᜁ(slot);
							// ArrangeBlock runs only when the slot has both a positive extent and
							// a positive margin.
							if (slot.Extent() > 0.0 && slot.Margin() > 0.0)
							{
								(graphics as ContentStreamWriter).ArrangeBlock(origin, itemSize, (IBoundedElement)box, options, bounds);
							}
						}
						else if (item.IsValid())
						{
							(graphics as ContentStreamWriter).FitElementSize(origin, item, sizes[itemIndex], itemSize, options, bounds);
						}
						else
						{
							if (options != null && options.Signed())
							{
								item.Render(document);
							}
							(graphics as ContentStreamWriter).RenderElement(origin, item, itemSize, options, bounds);
						}
						// The next item continues on the same page only when this item is
						// finished, a next item with positive height exists and the last bounds
						// are shorter than the available space. Otherwise a ResizeArgs is raised.
						bool continues = done >= itemHeight && itemIndex < items.Length - 1 && sizes[itemIndex + 1].Height > 0 && lastBounds.Height < available;
						if (!continues)
						{
							ResizeArgs resize = new ResizeArgs(pageNumber, lastBounds, flowStates != null ? flowStates.Length : -1, document);
							if (options != null && options.Pages() != null)
							{
								options.Pages().ᜄ(resize);
							}
						}
						// Each pass receives renderedHeight, the summed height of the items fully
						// placed before this one.
						this.PaintNode(paintAll, element, options, origin, baseScale, scale, renderedHeight, bounds);
						this.WalkElements(element, options, origin, baseScale, scale, renderedHeight, elementStack, bounds);
						this.ArrangeSegments(element, options, origin, baseScale, scale, renderedHeight, bounds);
						this.ArrangeItems(arrangeAll, element, options, origin, baseScale, scale, renderedHeight, bounds);
						this.ArrangeGroups(element, options, origin, baseScale, scale, renderedHeight, bounds);
						this.RenderSection(element, options, origin, baseScale, scale, renderedHeight, bounds);
						// Unless the options are compressed and the element is IRenderOptions,
						// layout stops after this first chunk.
						if (!options.Compressed() || !(element is IRenderOptions))
						{
							aborted = true;
							break;
						}
						if (done >= itemHeight)
						{
							if (continues)
							{
								// The following item starts directly below the last bounds on the
								// same page.
								origin = new PointF(lastBounds.X, lastBounds.Y + lastBounds.Height);
								break;
							}
							// The last item at the limit ends here without opening another page.
							if (!(consumed < limit) && itemIndex == items.Length - 1) break;
							segment++;
							if (segment == lastSegment)
							{
								stopped = true;
								break;
							}
							// A finished item that does not continue moves the next item to a new
							// page element, with the graphics switched to that element and the
							// origin back at the top.
							element = this.ResolvePageContent(element);
							graphics = element.Metadata();
							pagesUsed++;
							origin = new PointF(lastBounds.X, 0f);
							break;
						}
						// An unfinished item moves to a new page, keeps its negative offset from
						// start.Y, recomputes the available space and sets firstPage to false so a
						// header is reserved.
						segment++;
						if (segment == lastSegment)
						{
							stopped = true;
							break;
						}
						element = this.ResolvePageContent(element);
						pagesUsed++;
						origin.Y = start.Y;
						available = element.Metadata().ComputeAvailableWidthInContext(0f, options);
						graphics = element.Metadata();
						firstPage = false;
					}
					if (stopped | aborted)
					{
						break;
					}
					// renderedHeight grows by the clipped height only after the whole item is
					// placed.
					renderedHeight += itemHeight;
					if (!isFlow)
					{
						PageChangedArgs changed = new PageChangedArgs(itemIndex);
						if (options != null && options.Pages() != null)
						{
							options.Pages().ᜄ(changed);
						}
					}
				}
				if (stopped | aborted)
				{
					break;
				}
			}
			// When fewer pages were used than flow states, pages from firstUnused onward are
			// passed to tf; firstUnused is never below the starting page count, and the loop runs
			// until the count no longer exceeds it.
			if (flowStates != null && pagesUsed < flowStates.Length)
			{
				int firstUnused = Math.Max(startPage + pagesUsed, pageCount);
				while (firstUnused < document.lu().Count)
				{
					document.lu().tf(document.lu().sr(firstUnused));
				}
			}
			LayoutParagraphs(options);
			// The flow post-pass sets the action page size and index for each item before
			// RenderElementContent, and raises PageChangedArgs per item, as the non-flow path did
			// inside the loop.
			if (isFlow)
			{
				options.Rotation(0);
				int slotNumber = -1;
				for (int i = 0; i < items.Length; i++)
				{
					IImageItem current = items[i];
					slotNumber++;
					if (options.Actions() != null)
					{
						options.Actions().PageSize = new Size(sizes[i].Width, sizes[i].Height);
						options.Actions().PageIndex = slotNumber;
					}
					this.RenderElementContent(current, options, bounds);
					options.Rotation(options.Rotation() + sizes[i].Height);
					PageChangedArgs changed = new PageChangedArgs(i);
					if (options != null && options.Pages() != null)
					{
						options.Pages().ᜄ(changed);
					}
				}
			}
			pageBounds = new RectangleF[pageRects.Count];
			pageRects.CopyTo((System.Array)pageBounds);
			return null;
		}
	}
}
