/*
 * Positions the cells and tiles attached to one flow state's placements, scaled onto the page, and
 * queues a record for each so it can be drawn later. The first LayoutNodes overload works in two
 * halves. Cells flow downward from offsetY, and tiles flow upward from pageHeight minus marginY.
 * Flags on the state stop a half from running again, and the measured total height is stored on
 * the state and handed back through lineWidth or rotation. The second overload draws every queued
 * record and must run after the first.
 */
using System.Drawing;
using System;
using System.Collections;
namespace talvira
{
    internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
    {
        /// <summary>
        /// Each half runs only when deferred is false, enabled is true and index is within states.
        /// stackCells and stackTiles choose how heights add up: across every placement, or per
        /// placement with the tallest placement kept.
        /// </summary>
        private void LayoutNodes(bool deferred, bool enabled, FlowState[] states, int index, Hashtable cellGroups, Hashtable tileGroups, bool stackCells, bool stackTiles, double scale, double pageHeight, float offsetY, float marginY, PointF origin, IPdfWriterOptions options, ArrayList nodeLocations, ArrayList childLocations, ref double lineWidth, ref double rotation)
        {
            if (!deferred & enabled && states != null && index < states.Length)
            {
                FlowState state = states[index];
                if (state != null && !state.GetClipping())
                {
                    Placement[] placements = state.Matrix.ᜁ();
                    // With cell heights 10 and 20 under one placement and 15 under another,
                    // non-stacked gives max(30, 15) = 30 while stacked gives 45. At scale 2 these
                    // store 60 or 90.
                    double stackedHeight = 0d;
                    for (int i = 0; i < placements.Length; i++)
                    {
                        Placement placement = placements[i];
                        double columnHeight = 0d;
                        if (cellGroups[placement] != null)
                        {
                            CellGroup group = (CellGroup)cellGroups[placement];
                            Cell[] cells = group.Cells();
                            for (int j = 0; j < cells.Length; j++)
                            {
                                Cell cell = cells[j];
                                RectangleF bounds = cell.Bounds();
                                double top = stackCells ? stackedHeight : columnHeight;
                                // Example: bounds.Y 5, Offset 1, top 10, scale 2, offsetY 100
                                // gives -((5 - 1 - 10) * 2 - 100) = 112. The area's Y for the same
                                // values is 10 * 2 + 100 = 120.
                                double originY = -((bounds.Y - cell.Offset() - top) * scale - offsetY);
                                PointF location = new PointF(origin.X, (float)originY);
                                SizeF size = new SizeF((float)(cell.Step() * scale), (float)(cell.Span() * scale));
                                RectangleF area = new RectangleF((float)(origin.X + bounds.X * scale), (float)(top * scale) + offsetY, (float)(bounds.Width * scale), (float)(bounds.Height * scale));
                                if (cell.Canvas() == null)
                                {
                                    // The canvas uses the unscaled Step and Span. The group is
                                    // handed to the trailer only the first time one of its cells
                                    // needs a canvas, and its dirty flag blocks repeats.
                                    cell.SetCanvas((BoxElement)(object)document.ln(new SizeF((float)cell.Step(), (float)cell.Span())));
                                    if (!group.Dirty())
                                    {
                                        options.Trailer().ᜂ(group);
                                        group.SetDirty(true);
                                    }
                                }
                                NodeLocation node = new NodeLocation();
                                node.Origin = location;
                                node.Size = size;
                                node.Metadata = cell.Canvas();
                                node.Bounds = area;
                                nodeLocations.Add(node);
                                if (stackCells)
                                    stackedHeight += cell.Bounds().Height;
                                else
                                    columnHeight += cell.Bounds().Height;
                                // Clipping is set only once a cell is actually found. A state with
                                // no cells is looked at again on the next call, and its line width
                                // is left as it was.
                                state.SetClipping(true);
                            }
                        }
                        if (!stackCells)
                            stackedHeight = Math.Max(stackedHeight, columnHeight);
                    }
                    if (state.GetClipping())
                        state.SetLineWidth(stackedHeight * scale);
                }
                // lineWidth is read back even when layout was skipped, so callers always get the
                // value stored by the earliest run.
                if (state != null)
                    lineWidth = state.GetLineWidth();
            }
            if (!deferred & enabled && states != null && index < states.Length)
            {
                FlowState box = states[index];
                if (box != null && !box.GetFilling())
                {
                    LinkedPlacement[] placements = box.Stroke.ᜁ();
                    double stackedHeight = 0d;
                    for (int i = 0; i < placements.Length; i++)
                    {
                        LinkedPlacement placement = placements[i];
                        double columnHeight = 0d;
                        if (tileGroups[placement] != null)
                        {
                            TileGroup group = (TileGroup)tileGroups[placement];
                            Tile[] tiles = group.Tiles();
                            // Tiles are walked last to first because flowTop grows upward from the
                            // bottom edge. The last tile therefore sits lowest, and the array
                            // reads top to bottom on the page.
                            for (int j = tiles.Length - 1; j >= 0; j--)
                            {
                                Tile tile = tiles[j];
                                RectangleF bounds = tile.Bounds();
                                double flowTop = stackTiles ? stackedHeight : columnHeight;
                                double top = bounds.Y - tile.Offset();
                                double available = pageHeight / scale - marginY / scale - flowTop;
                                // Example: pageHeight 800, marginY 40, scale 2, flowTop 0, height
                                // 30, bounds.Y 5, Offset 1. This gives available = 380, top = 4
                                // and originY = -(4 - 350) * 2 = 692. The frame's Y is 800 - 40 -
                                // 60 = 700.
                                double originY = -(top - (available - bounds.Height)) * scale;
                                PointF location = new PointF(origin.X, (float)originY);
                                SizeF size = new SizeF((float)(tile.Step() * scale), (float)(tile.Span() * scale));
                                RectangleF frame = new RectangleF((float)(origin.X + bounds.X * scale), (float)(pageHeight - marginY - (flowTop + bounds.Height) * scale), (float)(bounds.Width * scale), (float)(bounds.Height * scale));
                                if (tile.Canvas() == null)
                                {
                                    tile.SetCanvas((BoxElement)(object)document.ln(new SizeF((float)tile.Step(), (float)tile.Span())));
                                    if (!group.Dirty())
                                    {
                                        options.Info().ᜂ(group);
                                        group.SetDirty(true);
                                    }
                                }
                                ChildLocation child = new ChildLocation();
                                child.Location = location;
                                child.Dimensions = size;
                                child.Info = tile.Canvas();
                                child.Frame = frame;
                                childLocations.Add(child);
                                if (stackTiles)
                                    stackedHeight += tile.Bounds().Height;
                                else
                                    columnHeight += tile.Bounds().Height;
                                box.SetFilling(true);
                            }
                        }
                        if (!stackTiles)
                            stackedHeight = Math.Max(stackedHeight, columnHeight);
                    }
                    // Fill placements add height but queue no locations. When not stacking, each
                    // single tile's height is compared with the running total, not a per-placement
                    // column sum.
                    LinkedPlacement[] fillPlacements = box.Fill.ᜁ();
                    for (int i = 0; i < fillPlacements.Length; i++)
                    {
                        LinkedPlacement placement = fillPlacements[i];
                        Tile[] tiles = ((TileGroup)tileGroups[placement]).Tiles();
                        for (int j = 0; j < tiles.Length; j++)
                        {
                            Tile tile = tiles[j];
                            if (stackTiles)
                                stackedHeight += tile.Bounds().Height;
                            else
                                stackedHeight = Math.Max(stackedHeight, (double)tile.Bounds().Height);
                            box.SetFilling(true);
                        }
                    }
                    // The total height, scaled, is stored as the state's rotation, which the ref
                    // parameter reports.
                    if (box.GetFilling())
                        box.SetRotation(stackedHeight * scale);
                }
                if (box != null)
                    rotation = box.GetRotation();
            }
        }
        private void LayoutNodes(IPdfGraphics graphics, IPdfWriterOptions options, ArrayList nodeLocations, ArrayList childLocations)
        {
            // graphics is expected to be a ContentStreamWriter. Cells are drawn before tiles, each
            // with the position, size, canvas and area worked out above.
            foreach (NodeLocation node in nodeLocations)
            {
                (graphics as ContentStreamWriter).ArrangeBlock(node.Origin, node.Size, (IBoundedElement)node.Metadata, options, node.Bounds);
            }
            // Clearing both lists after drawing keeps the next layout pass from drawing these
            // records a second time.
            nodeLocations.Clear();
            foreach (ChildLocation child in childLocations)
            {
                (graphics as ContentStreamWriter).ArrangeBlock(child.Location, child.Dimensions, (IBoundedElement)child.Info, options, child.Frame);
            }
            childLocations.Clear();
        }
    }
}
