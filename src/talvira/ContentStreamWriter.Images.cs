/*
 * Lays image items out on the page, either directly or in vertical slices that continue into later
 * contexts. LayoutLine works out the item's total height and draws one slice per loop pass, each
 * as tall as the room left. Before and after each slice it sends OpeningArgs, ClickArgs and
 * ResizeArgs to the options' Pages() handler, and a Cancel on an OpeningArgs ends layout with
 * null. The Place* methods check their input and pass it on to DrawPdfImageCore, DrawImageCore or
 * LayoutRows. ArrangeRows stacks the row sizes from y 0 and cuts each outline placement's box into
 * per-row CellGroup or TileGroup pieces, which it records in the two hashtables.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;


using EvoPdf;

namespace talvira
{    
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{ 
        /// <summary>
        /// Returns A_1, or a duplicate of it, once drawn, or null if a handler cancels. A_3 and A_4
        /// override height and width when positive, A_5 may be null, and A_6 is the area passed to
        /// the draw calls.
        /// </summary>
        public IImageItem LayoutLine(PointF A_0, IImageItem A_1,
            SizeF A_2, float A_3, float A_4,
            IPdfWriterOptions A_5, RectangleF A_6)
        { 
            if (A_1 == null)
            {
                throw new Exception(
                    ViewerPreferences.DecryptString("", 11));
            }

            // Unless the options report Secured(), the loop stops after the first slice, so
            // content is never carried into another context.
            bool adjustBlockWidth = false;

            if (A_5 != null && A_5.Secured())
            {
                adjustBlockWidth = true;
            }

            // The first slice's room is measured from A_0.Y in this writer. Later slices are
            // measured from 0 in the next context's metadata.
            float availableHeight = ComputeAvailableWidthInContext(A_0.Y, A_5);

            IPdfGraphics parent = this; 
            IPlaceableElement currentElement = context;

            bool forceNewPage = A_5 != null && A_5.Actions() != null &&
                 A_5.Actions().InsertNewPages;

            float usedHeight = 0;

            //calculate the total height of the element
            float totalHeight;
            // Height precedence: a positive A_3 wins, then a positive A_2.Height, then the item's
            // own height converted by ConversionHelper. For example, A_2.Height 0 with A_3 300
            // gives 300.
            if (A_2.Height > 0f)
            {
                totalHeight = A_2.Height;
            }
            else
            {
                totalHeight = ConversionHelper.ConvertUnits((float)A_1.GetHeight(),
                    BlendMode.ᜅ, GetRenderMode());
            }

            if (A_3 > 0f)
            {
                totalHeight = A_3;
            }

            ImageProxy proxy = A_1 as ImageProxy;
            // When the frame index is above 1, layout works on a duplicate, so the returned item
            // can differ from the one passed in.
            if (proxy.GetFrameIndex() > 1)
            {
                A_1 = ViewerFactory.Duplicate(A_1);
                proxy.GetSource().ani(false);
            }

            // With null options the layout may continue onto further contexts. Otherwise
            // Compressed() decides, and Linearized() always turns continuation off.
            bool continueOnNextPages = true;
            if (A_5 != null)
            {
                continueOnNextPages = A_5.Compressed();
                if (A_5.Linearized())
                {
                    continueOnNextPages = false;
                }
            }

            // The Count is taken before any slicing so that a cancel can remove everything from
            // this index onward.
            int firstNewPage = document.lu().Count;

            // The opening event for the current element fires before anything is drawn, so a
            // handler can cancel the whole layout up front.
            if (currentElement is IRenderOptions)
            {
                int pageIndex = document.lu().te(currentElement as IRenderOptions);
                OpeningArgs openingArgs = new OpeningArgs(false, pageIndex, document);

                if (A_5 != null && A_5.Pages() != null)
                {
                    A_5.Pages().ᜄ(openingArgs);
                }

                if (openingArgs.Cancel)
                {
                    int index = firstNewPage;
                    while (index < document.lu().Count)
                    {
                        document.lu().tf(document.lu().sr(index));
                    }
                    return null;
                }
            }

            // Stays -1 when the context is not an IRenderOptions, and that value reaches the
            // options and the event args.
            int pageIndexForRecord = -1;
            bool isFirstSlice = true;

            while (usedHeight < totalHeight)
            {
                ContentStreamWriter writer = parent as ContentStreamWriter;

                // Each slice takes the room left or what remains of the item. With a total of 1000
                // and a room of 400 on every context, the slices are 400, 400 and 200.
                float sliceHeight = Math.Min(availableHeight, totalHeight - usedHeight);
                // A slice of zero or less, such as when A_0.Y leaves no room, throws instead of
                // repeating forever.
                if (!(sliceHeight > 0f))
                {
                    throw new Exception(
                        ViewerPreferences.DecryptString("", 11));
                }

                // Only the first slice starts at A_0. Later slices start at the top (y 0) with the
                // same X, and the width is A_4 if positive, else A_2.Width.
                RectangleF box = new RectangleF(
                    isFirstSlice ? A_0 : new PointF(A_0.X, 0f),
                    new SizeF(A_4 > 0f ? A_4 : A_2.Width, sliceHeight));

                // For encrypted but not linearized output, the draw area becomes the current slice
                // box.
                if (A_5 != null && A_5.Encrypted() && !A_5.Linearized())
                {
                    A_6 = box;
                }

                if (currentElement is IRenderOptions)
                {
                    pageIndexForRecord = document.lu().te(currentElement as IRenderOptions);
                }

                if (A_5 != null)
                {
                    A_5.Bounds(box);
                    A_5.MaxWidth(pageIndexForRecord);
                }

                ClickArgs clickArgs = new ClickArgs(pageIndexForRecord, box, -1, document);
                if (A_5 != null && A_5.Pages() != null)
                {
                    A_5.Pages().ᜄ(clickArgs);
                }

                // The item is rendered into the document only when it is not yet valid and either
                // the options are Signed() or this writer is both visible and locked.
                if (!A_1.IsValid() && ((A_5 != null && A_5.Signed()) || (GetIsVisible() && GetIsLocked())))
                {
                    A_1.Render(document);
                }

                ResizeArgs resizeArgs = new ResizeArgs(pageIndexForRecord, box, -1, document);
                if (A_5 != null && A_5.Pages() != null)
                {
                    A_5.Pages().ᜄ(resizeArgs);
                }

                // A valid item is fitted using its own width and height. Otherwise it goes through
                // RenderElement, and in both cases the writer is the current parent.
                if (A_1.IsValid())
                    writer.FitElementSize(A_0, A_1, new Size(A_1.GetWidth(), A_1.GetHeight()), A_2, A_5, A_6);
                else
                    writer.RenderElement(A_0, A_1, A_2, A_5, A_6);

                // The loop has four exits: continuation off, the writer's own context not being an
                // IRenderOptions, Secured() not set, and the whole height used.
                if (!continueOnNextPages)
                {
                    break;
                }

                if (!(context is IRenderOptions))
                {
                    break;
                }

                // The full room is added rather than sliceHeight. Only the last slice can be
                // shorter, and after it the check below ends the loop.
                usedHeight += availableHeight;

                if (!adjustBlockWidth)
                {
                    break;
                }

                if (!(usedHeight < totalHeight))
                {
                    break;
                }

                //move to the next page
                bool isNewPage = false;
                int pageCount = document.lu().Count;

                if (currentElement is IRenderOptions)
                {
                    int nextIndex = document.lu().te(currentElement as IRenderOptions) + 1;
                    // The next context counts as new when new pages are forced or the next index
                    // lies past the last existing entry.
                    isNewPage = forceNewPage || nextIndex > pageCount - 1;
                }

                currentElement = EnsureContent(currentElement, forceNewPage);

                int nextPageIndex = currentElement is IRenderOptions ?
                    document.lu().te(currentElement as IRenderOptions) : -1;

                OpeningArgs nextOpeningArgs = new OpeningArgs(isNewPage, nextPageIndex, document);
                if (A_5 != null && A_5.Pages() != null)
                {
                    A_5.Pages().ᜄ(nextOpeningArgs);
                }

                if (nextOpeningArgs.Cancel)
                {
                    // Entries that existed before this step are kept, and removal starts at the
                    // larger of the new index and the earlier Count.
                    int index = Math.Max(nextPageIndex, pageCount);
                    while (index < document.lu().Count)
                    {
                        document.lu().tf(document.lu().sr(index));
                    }
                    return null;
                }

                // A negative offset shifts the item up by the height already drawn. After 400
                // units, Y becomes -400, so the next slice shows the item from 400 down.
                A_0.Y = -usedHeight;
                availableHeight = currentElement.Metadata().ComputeAvailableWidthInContext(0f, A_5);
                // The next pass casts this metadata to the writer that draws, so each slice is
                // drawn by its own context.
                parent = currentElement.Metadata();
                isFirstSlice = false;
            }

            return A_1;
        }

        /// <summary>
        /// Draws an item at A_0 with no explicit size or area, so DrawPdfImageCore receives empty
        /// ones.
        /// </summary>
        public IImageItem PlaceElement(PointF A_0, IImageItem A_1, IPdfWriterOptions A_2)
        {
            if (A_1 == null)
            {
                throw new Exception(
                    ViewerPreferences.DecryptString(
                    "sKHDtZv16RURjMrGotF4rlRrbzL1Xd2ns+K1tk9r1MhzPL", 15));
            }
            return DrawPdfImageCore(A_0, A_1, SizeF.Empty, A_2, RectangleF.Empty);
             
        }

        /// <summary>
        /// Takes a System.Drawing.Image rather than an item and forwards the area A_3 to
        /// DrawImageCore.
        /// </summary>
        public IImageItem PlaceImage(PointF A_0, Image A_1, IPdfWriterOptions A_2, RectangleF A_3)
        {
            if (A_1 == null)
            {
                throw new Exception(
                    ViewerPreferences.DecryptString(
                    "sKHDtZv16RURj8rGotuz0lRaPZz9HpA=", 6));
            }

            return DrawImageCore(A_0, A_1, SizeF.Empty, A_2, A_3);       
        }

        /// <summary>
        /// Same as PlaceElement, except the area A_3 is passed through.
        /// </summary>
        public IImageItem PlaceElementInArea(PointF A_0, IImageItem A_1, IPdfWriterOptions A_2, RectangleF A_3)
        {
            if (A_1 == null)
            {
                throw new Exception(
                    ViewerPreferences.DecryptString(
                    "sKHDtZv16RURj8LGoszM5VRaFtP1TIA=", 17));
            }
            return DrawPdfImageCore(A_0, A_1, SizeF.Empty, A_2, A_3);

        }

        /// <summary>
        /// A null or empty array throws, but A_2 is not checked here. Every Image is wrapped by
        /// ViewerFactory.Wrap in order, and LayoutRows fills all three out values.
        /// </summary>
        public IImageItem PlaceImages(PointF A_0, Image[] A_1, Size[] A_2, float A_3,
            float A_4, float A_5, IPdfWriterOptions A_6,
            RectangleF A_7, out int A_8, out RectangleF A_9, out RectangleF[] A_10)
        {
            if (A_1 == null || A_1.Length == 0)
            {
                throw new Exception(
                    ViewerPreferences.DecryptString(
                    "sKHDtZv16RURjNbRvNVDk0FAAAB8bB30h9M=", 3));
            }

            IImageItem[] widgetBoxes = new IImageItem[A_1.Length];

            for (int i = 0; i < A_1.Length; i++)
            {
                IImageItem widgetBox = ViewerFactory.Wrap(A_1[i]);
                
                widgetBoxes[i] = widgetBox;
            }

            return LayoutRows(A_0, widgetBoxes, A_2, A_3, A_4, A_5, A_6, A_7,
                out A_8, out A_9, out A_10);
        }

        /// <summary>
        /// A_3 true measures only, building the groups without canvases, rendering or registration.
        /// A_2 must hold at least as many sizes as A_1 has items. With no Outlines() the method
        /// returns and both hashtables stay unchanged.
        /// </summary>
        private void ArrangeRows(IPdfWriterOptions A_0, IImageItem[] A_1, Size[] A_2, 
            bool A_3,
            System.Collections.Hashtable A_4,
            System.Collections.Hashtable A_5)
        {
            if (A_0.Outlines() == null)
            {
                return;
            }

            // Rows are stacked at x 0 by height. With heights 100 and 50, row 0 spans 0..100 and
            // row 1 spans 100..150, so a holder box covering y 80..120 yields the pieces 80..100
            // and 100..120.
            Placement[] cells = A_0.Outlines().ᜑ().ᜁ();

            for (int k = 0; k < cells.Length; k++)
            {
                Placement currentCellArrayItem = cells[k];
                RectangleF currCellBBox = currentCellArrayItem.GetHolder().ᜁ();
           
                CellGroup currCell = new CellGroup(currCellBBox);
                
                double yPos = 0;
                // Incremented at the top of each pass, so it always equals row.
                int row1 = -1;

                for (int row = 0; row < A_1.Length; row++)
                {
                    row1++;
                    double rowHeight = A_2[row].Height;

                    RectangleF rowBBox = new RectangleF(0f, (float)yPos,
                        (float)A_2[row].Width, (float)A_2[row].Height);

                    if (currCellBBox.IntersectsWith(rowBBox))
                    {
                        RectangleF cellBBox1 = currCellBBox;
                        cellBBox1.Intersect(rowBBox);

                        Cell clonedContainerArrayItem = new Cell(cellBBox1, null,
                            yPos, row1, A_2[row].Width, A_2[row].Height);

                        currCell.AddCell(clonedContainerArrayItem);

                        // Each piece gets a canvas sized by its Step() and Span(), and a row item
                        // that is not yet valid is rendered into it at the origin.
                        if (!A_3)
                        {
                            BoxElement canvas = (BoxElement)document.ln(new SizeF(
                                (float)clonedContainerArrayItem.Step(),
                                (float)clonedContainerArrayItem.Span()));
                            clonedContainerArrayItem.SetCanvas(canvas);
                            if (!A_1[row].IsValid()) clonedContainerArrayItem.Shape().RenderElement(PointF.Empty, A_1[row], new SizeF(A_2[row].Width, A_2[row].Height), null, RectangleF.Empty);

                            // The dirty flag ensures the group is passed to Trailer() once, on its
                            // first intersecting piece, however many rows it crosses.
                            if (!currCell.Dirty())
                            {
                                A_0.Trailer().ᜂ(currCell);
                                currCell.SetDirty(true);
                            }
                        }
                    }

                    yPos += rowHeight;
                }
                
                // A group is stored per placement even when no row intersected it, in which case
                // it holds no cells.
                A_4[currentCellArrayItem] = currCell;
            }

            // The second pass mirrors the first for linked placements. It builds TileGroup pieces,
            // registers them through Info() and stores them in A_5.
            LinkedPlacement[] ccells = A_0.Outlines().ᜐ().ᜁ();

            for (int k = 0; k < ccells.Length; k++)
            {
                LinkedPlacement cell = ccells[k];
                
                RectangleF cellBBox = cell.GetBox().ᜁ();
                TileGroup currTile = new TileGroup(cellBBox);

                double yPos1 = 0;
                int crow1 = -1;

                for (int row = 0; row < A_1.Length; row++)
                {
                    crow1++;
                    double rowHeight = A_2[row].Height;

                    RectangleF ccellBBox = new RectangleF(0f, (float)yPos1,
                        (float)A_2[row].Width, (float)A_2[row].Height);

                    if (cellBBox.IntersectsWith(ccellBBox))
                    {
                        RectangleF box = cellBBox;
                        box.Intersect(ccellBBox);

                        Tile clonedContainerArrayItem = new Tile(box, null,
                            yPos1, crow1, A_2[row].Width, A_2[row].Height);
                        currTile.AddTile(clonedContainerArrayItem);

                        if (!A_3)
                        {
                            BoxElement canvas = (BoxElement)document.ln(new SizeF(
                                (float)clonedContainerArrayItem.Step(),
                                (float)clonedContainerArrayItem.Span()));
                            clonedContainerArrayItem.SetCanvas(canvas);
                            if (!A_1[row].IsValid()) clonedContainerArrayItem.Shape().RenderElement(PointF.Empty, A_1[row], new SizeF(A_2[row].Width, A_2[row].Height), null, RectangleF.Empty);

                            if (!currTile.Dirty())
                            {
                                A_0.Info().ᜂ(currTile);
                                currTile.SetDirty(true);
                            }
                        }
                    }

                    yPos1 += rowHeight;
                }
                
                A_5[cell] = currTile;
            }
        }
    }
}
