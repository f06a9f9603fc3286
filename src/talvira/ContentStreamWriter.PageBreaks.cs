/*
 * Computes where a tall, flowing content is split across successive pages, returning the break
 * positions and one FlowState per page. LayoutRows walks the assembler's sorted elements in key
 * order and advances a running position one page at a time. Each page's usable height is reduced
 * by repeating placements and linked placements that overlap it. Before each further page is set
 * up it raises an OpeningArgs notification through options.Pages(), and a cancel there marks where
 * layout stops. Sized items force a break at themselves, while candidate bounded items that would
 * cross the page bottom pull the break up to their own top or to an earlier overlapping item. Once
 * the elements run out, pages are added until contentHeight is covered, and entries of
 * document.lu() past the last used page are then handed to tf until the count drops to a computed
 * limit.
 */
using System;
using System.Collections;
using System.Drawing;

namespace talvira
{
    internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
    {
        /// <summary>
        /// Returns the break positions in element coordinates and reports one FlowState per
        /// laid-out page through pageStates. lastPageIndex receives the index of a page whose
        /// opening notification was cancelled, or -1 if none was. markedIndexes is appended to, not
        /// cleared, with indexes into the returned array whose break came from a marked element.
        /// When options or its Outlines() is null, nothing is laid out and both arrays come back
        /// empty.
        /// </summary>
        private double[] LayoutRows(IPdfWriterOptions options, double scale, double startOffset, IRenderOptions pageTemplate, int firstPageIndex, PathData pathData, ArrayList markedIndexes, double contentHeight, bool applyPlacements, bool applyLinkedPlacements, out FlowState[] pageStates, out int lastPageIndex)
        {
            // The out parameters are assigned first so that every early return leaves them
            // defined.
            pageStates = new FlowState[0];
            lastPageIndex = -1;
            if (options == null || options.Outlines() == null)
            {
                return new double[0];
            }

            DocumentAssembler assembler = options.Outlines();
            float opacity = options.Opacity();
            float contrast = options.Contrast();
            // shift is added to each element's ᩈ() value to place it in flow coordinates, and it
            // grows by the blank gap left above every accepted break.
            double shift = startOffset;
            // position counts content consumed so far without the blank gaps, and is compared with
            // placement origins and with contentHeight.
            double position = 0.0;
            double pendingShift = 0.0;
            ArrayList breakPositions = new ArrayList();
            ArrayList states = new ArrayList();
            double[] result = new double[0];
            int pageCount = 1;
            double consumedHeight = 0.0;
            // In InsertNewPages mode, existing entries after the first page are kept at the end,
            // and only entries between them and the last used page are trimmed.
            bool evenOdd = pathData.InsertNewPages;
            // Snapshot of the count before any page is added, used at the end so that pre-existing
            // entries are never trimmed.
            int initialPageCount = document.lu().Count;
            bool placementShrink = options.Readable();
            bool linkedShrink = options.Writable();

            // With pageCount at 1 this is simply firstPageIndex, and the same formula later yields
            // the index of each extra page.
            int pageIndex = firstPageIndex + pageCount - 1;
            // Entries after the first page; for example, a count of 10 with firstPageIndex 2 gives
            // 7 trailing pages.
            int trailingPages = document.lu().Count - pageIndex - 1;
            // isNew is true when the index lies past the last existing entry, for example index 3
            // when the count is 3.
            bool isNew = document.lu().Count - 1 < pageIndex;
            IRenderOptions currentTemplate = pageTemplate;
            OpeningArgs openingArgs = new OpeningArgs(isNew, pageIndex, document);
            if (options.Pages() != null)
            {
                options.Pages().ᜄ(openingArgs);
            }
            // A cancel on the very first page ends layout immediately with an empty result and no
            // page states.
            if (openingArgs.Cancel)
            {
                lastPageIndex = 0;
                return result;
            }

            // The first page's height subtracts only contrast, while later pages also subtract
            // opacity, and the result is divided by scale into content units; for example, (800 -
            // 20) / 1.3 gives 600.
            double available = (currentTemplate.Metadata().ComputeAvailableWidthInContext(0f, options) - contrast) / scale;
            double visibleHeight = available;
            int nextPageIndex = pageIndex + 1;
            // The next page is prepared one step ahead, so its free height is already known when
            // deciding whether an element that crosses the current page bottom would fit on a
            // fresh page.
            isNew = evenOdd || document.lu().Count - 1 < nextPageIndex;
            IRenderOptions nextTemplate = EnsureContent(currentTemplate as IPlaceableElement, evenOdd) as IRenderOptions;
            openingArgs = new OpeningArgs(isNew, nextPageIndex, document);
            if (options.Pages() != null)
            {
                options.Pages().ᜄ(openingArgs);
            }
            // A cancel on the look-ahead page only records its index; the flow stops once it
            // actually advances onto that page.
            if (openingArgs.Cancel)
            {
                lastPageIndex = nextPageIndex;
            }

            // freeHeight starts as the whole height of the next page and is reduced further only
            // while a candidate break is being tested.
            double freeHeight = (nextTemplate.Metadata().ComputeAvailableWidthInContext(0f, options) - opacity - contrast) / scale;
            double visibleFreeHeight = freeHeight;
            double nextAvailable = freeHeight;
            Placement[] placements = assembler.Options.ᜁ();
            LinkedPlacement[] linkedPlacements = assembler.State.ᜁ();
            FlowState state = new FlowState(pageCount, consumedHeight, available);

            // On the first page, a linked placement counts when its area, moved down by
            // startOffset, meets the band from 0 to the visible height and its box is shorter than
            // the remaining height.
            if (applyLinkedPlacements)
            {
                double maxLinkedHeight = 0.0;
                for (int i = 0; i < linkedPlacements.Length; i++)
                {
                    LinkedPlacement linked = linkedPlacements[i];
                    RectangleF area = linked.GetArea();
                    area.Offset(0f, (float)startOffset);
                    RectangleF band = new RectangleF(linked.GetArea().Left, 0f, linked.GetArea().Width, (float)visibleHeight);
                    if (area.IntersectsWith(band) && linked.GetBox().ᜁ().Height < available)
                    {
                        // In shrink mode every matching box is subtracted, while otherwise only
                        // the tallest one is; for boxes of 30 and 50 that removes 80 or 50.
                        if (linkedShrink)
                        {
                            available -= linked.GetBox().ᜁ().Height;
                        }
                        else
                        {
                            maxLinkedHeight = Math.Max(maxLinkedHeight, (double)linked.GetBox().ᜁ().Height);
                        }
                        // SetDepth records the index, which later bounds the loop deciding how
                        // each linked placement continues. Resources keeps each matching box
                        // height by index so that a page can tell which linked placements it took
                        // space for.
                        state.SetDepth(i);
                        state.Resources[i] = linked.GetBox().ᜁ().Height;
                    }
                }
                if (!linkedShrink)
                {
                    available -= maxLinkedHeight;
                }
            }

            // Offset holds the height left after all reductions, and a page with nothing left is
            // rejected with an exception, since it could never advance the flow.
            state.Offset = available;
            if (!(state.Offset > 0.0))
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
            }
            states.Add(state);

            SortedList elements = assembler.Elements;
            int itemIndex = 0;
            bool stopped = false;
            // itemIndex is moved by hand inside the loop to skip elements covered by a break, so
            // the shared increment at the bottom must follow each of those moves.
            while (itemIndex < elements.Count)
            {
                try
                {
                    FlowItem element = (FlowItem)elements.GetByIndex(itemIndex);
                    // elementTop is the element's position in flow coordinates, including every
                    // gap added so far.
                    double elementTop = element.ᩈ() + shift;
                    // Pages are added until the current page's bottom, consumedHeight + available,
                    // passes the element's top.
                    while (!(consumedHeight + available > elementTop))
                    {
                        // Leaving a page moves position by that page's height, less startOffset on
                        // the first page and less the pending gap of the last break; for example,
                        // 600 - 40 - 0 gives 560.
                        double startInset = pageCount == 1 ? startOffset : 0.0;
                        position = position + (available - startInset - pendingShift);
                        pendingShift = 0.0;
                        // For each linked placement up to the recorded depth, one that still
                        // extends more than its box height below position and began above it goes
                        // to Stroke. Otherwise, one that took space on this page goes to Fill.
                        if (applyLinkedPlacements)
                        {
                            for (int j = 0; j <= state.GetDepth(); j++)
                            {
                                LinkedPlacement linked = linkedPlacements[j];
                                if (linked.GetArea().Bottom - position > linked.GetBox().ᜁ().Height && position - linked.GetArea().Top > 0.0)
                                {
                                    state.Stroke.ᜁ(linked);
                                }
                                else if (state.Resources.ContainsKey(j))
                                {
                                    state.Fill.ᜁ(linked);
                                }
                            }
                        }

                        // The precomputed next page becomes current, and the height of the page
                        // just left is added to consumedHeight.
                        pageCount++;
                        consumedHeight += available;
                        pageIndex = nextPageIndex;
                        visibleHeight = available = nextAvailable;
                        currentTemplate = nextTemplate;
                        // Arriving at the page whose notification was cancelled stops the flow,
                        // and stopped makes the outer element loop end as well.
                        if (lastPageIndex == pageIndex)
                        {
                            stopped = true;
                            break;
                        }

                        // The following page is prepared one step ahead again, just as before the
                        // loop.
                        nextPageIndex = pageIndex + 1;
                        isNew = evenOdd || document.lu().Count - 1 < nextPageIndex;
                        nextTemplate = EnsureContent(currentTemplate as IPlaceableElement, evenOdd) as IRenderOptions;
                        openingArgs = new OpeningArgs(isNew, nextPageIndex, document);
                        if (options.Pages() != null)
                        {
                            options.Pages().ᜄ(openingArgs);
                        }
                        if (openingArgs.Cancel)
                        {
                            lastPageIndex = nextPageIndex;
                        }

                        // freeHeight and nextAvailable are reset here, which also discards any
                        // reduction made while testing an earlier break.
                        visibleFreeHeight = freeHeight = (nextTemplate.Metadata().ComputeAvailableWidthInContext(0f, options) - opacity - contrast) / scale;
                        nextAvailable = freeHeight;
                        // The state records the page number, the height consumed before it and its
                        // full height; Offset is set later to the reduced height.
                        state = new FlowState(pageCount, consumedHeight, available);

                        // A placement repeats on this page when position lies more than its holder
                        // height below the origin top and its origin bottom lies more than 2 units
                        // past position. A pinned one must also still extend past position by more
                        // than its size height, and its holder must fit the remaining height.
                        if (applyPlacements)
                        {
                            double maxPlacementHeight = 0.0;
                            for (int j = 0; j < placements.Length; j++)
                            {
                                Placement placement = placements[j];
                                if (position - placement.GetOrigin().Top > placement.GetHolder().ᜁ().Height
                                    && placement.GetOrigin().Bottom > position + 2.0
                                    && (!placement.GetPinned() || placement.GetOrigin().Bottom - position > placement.GetSize().Height)
                                    && placement.GetHolder().ᜁ().Height < available)
                                {
                                    state.Matrix.ᜁ(placement);
                                    if (placementShrink)
                                    {
                                        available -= placement.GetHolder().ᜁ().Height;
                                    }
                                    else
                                    {
                                        maxPlacementHeight = Math.Max(maxPlacementHeight, (double)placement.GetHolder().ᜁ().Height);
                                    }
                                }
                            }
                            if (!placementShrink)
                            {
                                available -= maxPlacementHeight;
                            }
                        }
                        // The height left after placements sets the band within which linked
                        // placements are checked.
                        visibleHeight = available;

                        if (applyLinkedPlacements)
                        {
                            double maxLinkedHeight = 0.0;
                            for (int j = 0; j < linkedPlacements.Length; j++)
                            {
                                LinkedPlacement linked = linkedPlacements[j];
                                RectangleF area = linked.GetArea();
                                // Unlike the first page, the band starts at position, and the
                                // linked area must still extend below position by more than its
                                // box height.
                                if (area.IntersectsWith(new RectangleF(area.Left, (float)position, area.Width, (float)visibleHeight))
                                    && linked.GetArea().Bottom - position > linked.GetBox().ᜁ().Height
                                    && linked.GetBox().ᜁ().Height < available)
                                {
                                    if (linkedShrink)
                                    {
                                        available -= linked.GetBox().ᜁ().Height;
                                    }
                                    else
                                    {
                                        maxLinkedHeight = Math.Max(maxLinkedHeight, (double)linked.GetBox().ᜁ().Height);
                                    }
                                    state.SetDepth(j);
                                    state.Resources[j] = linked.GetBox().ᜁ().Height;
                                }
                            }
                            if (!linkedShrink)
                            {
                                available -= maxLinkedHeight;
                            }
                        }

                        state.Offset = available;
                        if (!(state.Offset > 0.0))
                        {
                            throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
                        }
                        states.Add(state);
                    }
                    if (stopped)
                    {
                        break;
                    }

                    // A SizedItem forces a break at its own value. The gap from elementTop to the
                    // page bottom is added to shift, so every later element moves onto the next
                    // page; for example, a bottom of 1200 and a top of 1050 give a gap of 150.
                    if (element is SizedItem)
                    {
                        double gap = consumedHeight + available - elementTop;
                        double elementValue = element.ᩈ();
                        breakPositions.Add(elementValue);
                        if (element.ᩌ())
                        {
                            // The index just added to breakPositions is recorded when the
                            // element's ᩌ() is true.
                            markedIndexes.Add(breakPositions.Count - 1);
                        }
                        // pendingShift keeps the blank gap out of position when the current page
                        // is left.
                        pendingShift = gap;
                        shift += gap;
                        int nextIndex;
                        // Elements whose ᩈ() value does not exceed the break value are skipped, so
                        // no element at or before the break is examined again.
                        for (nextIndex = itemIndex + 1; nextIndex < elements.Count; nextIndex++)
                        {
                            if (((FlowItem)elements.GetByIndex(nextIndex)).ᩈ() > elementValue)
                            {
                                break;
                            }
                        }
                        itemIndex = nextIndex;
                        continue;
                    }

                    // BoundedItem always qualifies as a break candidate, while LabeledBounds and
                    // BoundsItem qualify only when ShowBorder or ShowToolbar is set.
                    bool candidate = (options.ShowBorder() && element is LabeledBounds)
                        || (options.ShowToolbar() && element is BoundsItem)
                        || element is BoundedItem;
                    // A break is only tried when ᩊ() is below a whole next page's free height and
                    // elementTop plus ᩊ() passes the current page bottom.
                    if (candidate && element.ᩊ() < freeHeight && elementTop + element.ᩊ() > consumedHeight + available)
                    {
                        double breakAt = element.ᩈ();
                        bool marked = element.ᩌ();
                        // pageTop works out to consumedHeight - shift, the page top in element
                        // coordinates; for example, 600 consumed with a shift of 40 gives 560.
                        double delta = elementTop - consumedHeight;
                        double pageTop = element.ᩈ() - delta;

                        // Earlier elements on the same page are scanned backwards, and an earlier
                        // candidate that also crosses breakAt moves the break up to itself, so
                        // both move to the next page. The scan ends at an element starting above
                        // the page top or once breakAt reaches the page top.
                        for (int prevIndex = itemIndex - 1; prevIndex > 0; prevIndex--)
                        {
                            FlowItem previous = (FlowItem)elements.GetByIndex(prevIndex);
                            double previousTop = previous.ᩈ();
                            if (previousTop < pageTop || breakAt <= pageTop)
                            {
                                break;
                            }
                            double previousShifted = previousTop + shift;
                            bool previousCandidate = (options.ShowBorder() && previous is LabeledBounds)
                                || (options.ShowToolbar() && previous is BoundsItem)
                                || previous is BoundedItem;
                            if (previousCandidate && previous.ᩊ() < freeHeight && previousShifted < breakAt + shift && previousTop + previous.ᩊ() > breakAt)
                            {
                                breakAt = previous.ᩈ();
                                marked = previous.ᩌ();
                            }
                        }

                        // If no break lands below the page top and both options are set, the scan
                        // is repeated ignoring BoundsItem elements, and a break found this way is
                        // never marked.
                        if (!(breakAt > pageTop) && options.ShowBorder() && options.ShowToolbar() && itemIndex > 0)
                        {
                            breakAt = element.ᩈ();
                            marked = element.ᩌ();
                            for (int prevIndex = itemIndex - 1; prevIndex > 0; prevIndex--)
                            {
                                FlowItem previous = (FlowItem)elements.GetByIndex(prevIndex);
                                if (previous is BoundsItem)
                                {
                                    continue;
                                }
                                double previousTop = previous.ᩈ();
                                if (previousTop < pageTop || breakAt <= pageTop)
                                {
                                    break;
                                }
                                double previousShifted = previousTop + shift;
                                bool previousCandidate = (options.ShowBorder() && previous is LabeledBounds) || previous is BoundedItem;
                                if (previousCandidate && previous.ᩊ() < freeHeight && previousShifted < breakAt + shift && previousTop + previous.ᩊ() > breakAt)
                                {
                                    breakAt = previous.ᩈ();
                                    marked = false;
                                }
                            }
                        }

                        // A break at or above the page top would leave an empty page, so in that
                        // case the element stays split.
                        if (breakAt > pageTop)
                        {
                            // gap is the blank space left below the break, limitTop is where the
                            // element will start after the shift, and breakLine is the break
                            // expressed in position terms.
                            double gap = consumedHeight + available - (breakAt + shift);
                            double limitTop = element.ᩈ() + shift + gap;
                            double breakLine = position + available - gap;
                            // freeHeight is reduced by placements that span breakLine and by
                            // linked placements that meet the band below it, estimating the space
                            // the next page really offers.
                            if (applyPlacements)
                            {
                                for (int j = 0; j < placements.Length; j++)
                                {
                                    Placement placement = placements[j];
                                    if (placement.GetOrigin().Top < breakLine
                                        && placement.GetOrigin().Bottom > breakLine
                                        && placement.GetHolder().ᜁ().Height < freeHeight)
                                    {
                                        freeHeight -= placement.GetHolder().ᜁ().Height;
                                    }
                                }
                            }
                            visibleFreeHeight = freeHeight;
                            if (applyLinkedPlacements)
                            {
                                for (int j = 0; j < linkedPlacements.Length; j++)
                                {
                                    LinkedPlacement linked = linkedPlacements[j];
                                    RectangleF area = linked.GetArea();
                                    if (area.IntersectsWith(new RectangleF(area.Left, (float)breakLine, area.Width, (float)visibleFreeHeight))
                                        && linked.GetBox().ᜁ().Height < freeHeight)
                                    {
                                        freeHeight -= linked.GetBox().ᜁ().Height;
                                    }
                                }
                            }

                            // The break is taken only if the next page's bottom lies past
                            // limitTop, and a value already in breakPositions is never added
                            // twice.
                            if (consumedHeight + available + freeHeight > limitTop && !breakPositions.Contains(breakAt))
                            {
                                breakPositions.Add(breakAt);
                                if (marked)
                                {
                                    markedIndexes.Add(breakPositions.Count - 1);
                                }
                                pendingShift = gap;
                                shift += gap;
                                int nextIndex;
                                for (nextIndex = itemIndex + 1; nextIndex < elements.Count; nextIndex++)
                                {
                                    if (((FlowItem)elements.GetByIndex(nextIndex)).ᩈ() > breakAt)
                                    {
                                        break;
                                    }
                                }
                                // One less than the first unskipped index, because the increment
                                // at the end of the loop adds it back.
                                itemIndex = nextIndex - 1;
                            }
                        }
                    }
                }
                catch
                {
                }
                itemIndex++;
            }

            // When stopped, the page just reached was cancelled, so the last used page is the one
            // before it.
            int lastUsedPage = stopped ? pageIndex - 1 : pageIndex;

            if (!stopped)
            {
                // After the elements run out, pages keep being added until position covers
                // contentHeight.
                while (position < contentHeight)
                {
                    double startInset = pageCount == 1 ? startOffset : 0.0;
                    position = position + (available - startInset - pendingShift);
                    pendingShift = 0.0;
                    if (applyLinkedPlacements)
                    {
                        for (int j = 0; j <= state.GetDepth(); j++)
                        {
                            LinkedPlacement linked = linkedPlacements[j];
                            if (linked.GetArea().Bottom - position > linked.GetBox().ᜁ().Height && position - linked.GetArea().Top > 0.0)
                            {
                                state.Stroke.ᜁ(linked);
                            }
                            else if (state.Resources.ContainsKey(j))
                            {
                                state.Fill.ᜁ(linked);
                            }
                        }
                    }
                    // The check comes after position advances, so no page is added once the
                    // content is already covered.
                    if (!(position < contentHeight))
                    {
                        break;
                    }

                    pageCount++;
                    consumedHeight += available;
                    // Here the page index comes from pageCount; only when it differs from the
                    // precomputed look-ahead index is the page set up and notified inline, and a
                    // cancel there leaves it uncounted.
                    pageIndex = firstPageIndex + pageCount - 1;
                    if (nextPageIndex != pageIndex)
                    {
                        isNew = evenOdd || document.lu().Count - 1 < pageIndex;
                        currentTemplate = EnsureContent(currentTemplate as IPlaceableElement, evenOdd) as IRenderOptions;
                        openingArgs = new OpeningArgs(isNew, pageIndex, document);
                        if (options.Pages() != null)
                        {
                            options.Pages().ᜄ(openingArgs);
                        }
                        if (openingArgs.Cancel)
                        {
                            stopped = true;
                            break;
                        }
                        lastUsedPage++;
                        // Only the first page uses contrast alone as its inset, as in the height
                        // computed before the loops.
                        float inset = pageCount == 1 ? contrast : opacity + contrast;
                        visibleHeight = available = (currentTemplate.Metadata().ComputeAvailableWidthInContext(0f, options) - inset) / scale;
                    }
                    else
                    {
                        // The precomputed look-ahead page is used, and reaching its cancelled
                        // index stops the flow.
                        visibleHeight = available = nextAvailable;
                        currentTemplate = nextTemplate;
                        if (lastPageIndex == pageIndex)
                        {
                            stopped = true;
                            break;
                        }
                        lastUsedPage++;
                    }

                    // Each extra page gets the same placement and linked-placement reductions and
                    // the same positive-height check as pages added during the element loop.
                    state = new FlowState(pageCount, consumedHeight, available);

                    if (applyPlacements)
                    {
                        double maxPlacementHeight = 0.0;
                        for (int j = 0; j < placements.Length; j++)
                        {
                            Placement placement = placements[j];
                            if (position - placement.GetOrigin().Top > placement.GetHolder().ᜁ().Height
                                && placement.GetOrigin().Bottom > position + 2.0
                                && (!placement.GetPinned() || placement.GetOrigin().Bottom - position > placement.GetSize().Height)
                                && placement.GetHolder().ᜁ().Height < available)
                            {
                                state.Matrix.ᜁ(placement);
                                if (placementShrink)
                                {
                                    available -= placement.GetHolder().ᜁ().Height;
                                }
                                else
                                {
                                    maxPlacementHeight = Math.Max(maxPlacementHeight, (double)placement.GetHolder().ᜁ().Height);
                                }
                            }
                        }
                        if (!placementShrink)
                        {
                            available -= maxPlacementHeight;
                        }
                    }
                    visibleHeight = available;

                    if (applyLinkedPlacements)
                    {
                        double maxLinkedHeight = 0.0;
                        for (int j = 0; j < linkedPlacements.Length; j++)
                        {
                            LinkedPlacement linked = linkedPlacements[j];
                            RectangleF area = linked.GetArea();
                            if (area.IntersectsWith(new RectangleF(area.Left, (float)position, area.Width, (float)visibleHeight))
                                && linked.GetArea().Bottom - position > linked.GetBox().ᜁ().Height
                                && linked.GetBox().ᜁ().Height < available)
                            {
                                if (linkedShrink)
                                {
                                    available -= linked.GetBox().ᜁ().Height;
                                }
                                else
                                {
                                    maxLinkedHeight = Math.Max(maxLinkedHeight, (double)linked.GetBox().ᜁ().Height);
                                }
                                state.SetDepth(j);
                                state.Resources[j] = linked.GetBox().ᜁ().Height;
                            }
                        }
                        if (!linkedShrink)
                        {
                            available -= maxLinkedHeight;
                        }
                    }

                    state.Offset = available;
                    if (!(state.Offset > 0.0))
                    {
                        throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
                    }
                    states.Add(state);
                }
            }

            // In InsertNewPages mode the trailing entries are kept; for example, a lastUsedPage of
            // 5 with 10 initial entries and 7 trailing gives a start of max(5, 2) + 1 = 6. The
            // loop runs while 6 is below the count minus 7.
            if (evenOdd)
            {
                int removeIndex = Math.Max(lastUsedPage, initialPageCount - trailingPages - 1) + 1;
                while (removeIndex < document.lu().Count - trailingPages)
                {
                    document.lu().tf(document.lu().sr(removeIndex));
                }
            }
            else
            {
                // Otherwise only entries past both the last used page and the original count are
                // trimmed; for example, with 3 initial entries, a count of 6 and lastUsedPage 4,
                // trimming starts at 5 and stops when the count reaches 5.
                int removeIndex = Math.Max(lastUsedPage, initialPageCount - 1) + 1;
                while (removeIndex < document.lu().Count)
                {
                    document.lu().tf(document.lu().sr(removeIndex));
                }
            }

            // The ArrayList contents are copied into typed arrays, in the order in which breaks
            // and pages were produced.
            result = new double[breakPositions.Count];
            breakPositions.CopyTo(result);
            pageStates = new FlowState[states.Count];
            states.CopyTo(pageStates);
            return result;
        }
    }
}
