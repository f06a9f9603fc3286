/*
 * Routes fills and clip changes of a drawing context to PDF targets while keeping its own clip
 * region beside the canvas. Each fill first drops transparent or empty brushes and calls Render.
 * It then draws onto the glyph-run slots when centerWindow is set, or onto Renderer otherwise, and
 * also onto every fillParts cell and capSegments tile. Transform changes go to Canvas and then
 * reset flags, while clip changes go to clipRegion through the CombineClip overloads. Save2 writes
 * clipRegion into Canvas before saving and Restore2 reads the canvas clip back, so the two are
 * used as a pair.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace talvira
{
    internal partial class ClipState : IGraphicsContext
    {
        /// <summary>
        /// Draws the same polygon once per target, each clipped to GetClipBounds. The early returns
        /// come before Render, so Render is not called for a fill that would draw nothing.
        /// </summary>
        public void FillPolygon(Brush A_0, PointF[] A_1)
        {
            if (A_0 == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("͈讓嵙䥫䍭﷯ꁱ牳戵摷潹纻攽鵿", 2));
            if (A_1 == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 2));
            if (PdfGraphicsConverter.IsBrushTransparent(this, A_0))
                return;

            IPdfWriterOptions options = PdfGraphicsConverter.ConvertBrush(this, A_0);
            if (options != null && options.Container() != null && options.Container().Count() == 0)
                return;

            this.Render();

            // With centerWindow set, Renderer is not used at all. If glyphRuns is null or empty,
            // the main target gets nothing and only fillParts and capSegments are drawn.
            if (this.centerWindow)
            {
                if (this.glyphRuns != null && this.glyphRuns.Length != 0)
                {
                    Slot[] slots = this.glyphRuns;
                    for (int i = 0; i < slots.Length; i++)
                        slots[i].Shape().FillPolygon(A_1, options, this.GetClipBounds());
                }
            }
            else
            {
                this.Renderer().FillPolygon(A_1, options, this.GetClipBounds());
            }

            if (this.fillParts != null)
            {
                Cell[] cells = this.fillParts;
                for (int i = 0; i < cells.Length; i++)
                    cells[i].Shape().FillPolygon(A_1, options, this.GetClipBounds());
            }

            if (this.capSegments != null)
            {
                Tile[] tiles = this.capSegments;
                for (int i = 0; i < tiles.Length; i++)
                    tiles[i].Shape().FillPolygon(A_1, options, this.GetClipBounds());
            }
        }

        #region ClipState Members

        /// <summary>
        /// Sends each rectangle to every target before moving to the next one. For example, 3
        /// rectangles with centerWindow set and 2 glyph runs give 6 slot fills, plus 3 fills for
        /// each fillParts cell and each capSegments tile.
        /// </summary>
        public void FillRectangles(Brush A_0, RectangleF[] A_1)
        {
            if (A_0 == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
            if (A_1 == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 0));
            if (PdfGraphicsConverter.IsBrushTransparent(this, A_0))
                return;

            IPdfWriterOptions options = PdfGraphicsConverter.ConvertBrush(this, A_0);
            if (options != null && options.Container() != null && options.Container().Count() == 0)
                return;

            this.Render();

            for (int num = 0; num < A_1.Length; num++)
            {
                RectangleF rectangleF = A_1[num];

                if (this.centerWindow)
                {
                    if (this.glyphRuns != null && this.glyphRuns.Length != 0)
                    {
                        Slot[] slots = this.glyphRuns;
                        for (int i = 0; i < slots.Length; i++)
                            slots[i].Shape().FillRectangle(rectangleF, options, this.GetClipBounds());
                    }
                }
                else
                {
                    this.Renderer().FillRectangle(rectangleF, options, this.GetClipBounds());
                }

                if (this.fillParts != null)
                {
                    Cell[] cells = this.fillParts;
                    for (int i = 0; i < cells.Length; i++)
                        cells[i].Shape().FillRectangle(rectangleF, options, this.GetClipBounds());
                }

                if (this.capSegments != null)
                {
                    Tile[] tiles = this.capSegments;
                    for (int i = 0; i < tiles.Length; i++)
                        tiles[i].Shape().FillRectangle(rectangleF, options, this.GetClipBounds());
                }
            }
        }
        #endregion

        #region ClipState Members

        /// <summary>
        /// Turns the region into the rectangles GetRegionScans yields under the canvas's current
        /// transform and fills them through FillRectangles. Curved region edges therefore become a
        /// stack of rectangles, and the transparency and empty-container checks run there.
        /// </summary>
        public void FillRegion(Brush A_0, Region A_1)
        {
            //
            if (A_0 == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ȮΰҲִض۸ߺ屮慨帠값謔ﰖﰘﰚﰜﰞﰠ間鐦鐨鐪鐬鐮鐰鐲鐴鐶鐸鐺鐼시", 5));

            if (A_1 == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ȮΰҲִض۸ߺ屮慨帠값譴蔶ﰘﰚﰜﰞﰠ蘢苤藦藨藪藬藮藰蘲地虦詨螪輬迮覰該迴轶钸鈺閼开", 5));


            //
            Matrix aux = this.Canvas().Transform;
            RectangleF[] scans = A_1.GetRegionScans(aux);
            this.Render();
            this.FillRectangles(A_0, scans);
            //
            return;
        }

        /// <summary>
        /// Changes only the canvas transform and leaves clipRegion as it is; ResetFlags follows, as
        /// it does in RotateTransform2 and ScaleTransform2.
        /// </summary>
        public void MultiplyTransform2(Matrix A_0, MatrixOrder A_1)
        {
            if (A_0 == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("馒朜疞眠箢翤蹦苨藪螬詮蠰藲蚴趶虸蛺蜼蛾蜀", 9));
            this.Canvas().MultiplyTransform(A_0, A_1);
            this.ResetFlags();
        }

        /// <summary>
        /// Moves the tracked clipRegion by the two offsets without touching the canvas transform.
        /// It then marks the state dirty and clears the curved-clip mark that an intersect may have
        /// set.
        /// </summary>
        public void TranslateTransform2(float A_0, float A_1)
        {
            clipRegion.Translate(A_0, A_1);
            this.isDirty = true;
            this.isClipped = false;
        }

        /// <summary>
        /// Makes clipRegion infinite, which removes all clipping, and like TranslateTransform2
        /// clears isClipped.
        /// </summary>
        public void Flush()
        {
            clipRegion.MakeInfinite();
            this.isDirty = true;
            this.isClipped = false;
        }

        /// <summary>
        /// Resets the canvas transform to identity and marks the state dirty; clipRegion is left
        /// unchanged.
        /// </summary>
        public void ResetClip()
        {
            this.Canvas().ResetTransform();
            this.isDirty = true;
        }

        /// <summary>
        /// Expects a state returned by Save2. After the canvas is restored, the old clipRegion is
        /// disposed and replaced by a copy of the canvas Clip, so the tracked clip matches the one
        /// Save2 stored.
        /// </summary>
        public void Restore2(GraphicsState A_0)
        {
            if (this.isDirty2 == false)
            {
                this.RenderSegments();
                this.isDirty2 = true;
            }

            this.RenderSegments();
            this.isDirty = true;
            this.Canvas().Restore(A_0);
            clipRegion.Dispose();
            clipRegion = this.Canvas().Clip;
            this.isClipped = false;
        }

        public void RotateTransform2(float A_0, MatrixOrder A_1)
        {
            this.Canvas().RotateTransform(A_0, A_1);
            this.ResetFlags();
        }

        /// <summary>
        /// Copies clipRegion into the canvas before Save, because Graphics.Save records only the
        /// canvas state. Without this step, Restore2 would read back a clip that lacks changes made
        /// only to clipRegion.
        /// </summary>
        public GraphicsState Save2()
        {
            if (this.isDirty2 == false)
            {
                this.RenderSegments();
                this.isDirty2 = true;
            }

            this.ResetItems();
            this.isDirty = true;
            this.Canvas().Clip = clipRegion;
            return this.Canvas().Save();
        }

        public void ScaleTransform2(float A_0, float A_1, MatrixOrder A_2)
        {
            this.Canvas().ScaleTransform(A_0, A_1, A_2);
            this.ResetFlags();
        }

        /// <summary>
        /// Combines a path into clipRegion with the given mode. Every call clears isClipped first,
        /// so only an intersect with a curved path leaves it set. Replace disposes the old region
        /// before building a new one, and an unknown mode leaves the clip unchanged.
        /// </summary>
        private void CombineClip(GraphicsPath A_0, CombineMode A_1)
        {
            this.isClipped = false;
            switch (A_1)
            {
                case CombineMode.Replace:
                    {
                        clipRegion.Dispose();
                        clipRegion = new Region(A_0);
                        break;
                    }
                case CombineMode.Exclude:
                    {
                        clipRegion.Exclude(A_0);
                        break;
                    }
                case CombineMode.Union:
                    {
                        clipRegion.Union(A_0);
                        break;
                    }
                case CombineMode.Xor:
                    {
                        clipRegion.Xor(A_0);
                        break;
                    }
                case CombineMode.Complement:
                    {
                        clipRegion.Complement(A_0);
                        break;
                    }
                case CombineMode.Intersect:
                    {
                        if (A_0 != null)
                        {
                            bool hasCurve = false;
                            // Masks each point type with 7 to drop the marker and close flags,
                            // leaving 3 for a Bezier point. For example, 0x83, a Bezier point that
                            // closes a subpath, gives 3 and counts as a curve, while 0x01, a line
                            // point, gives 1.
                            for (int num = 0; num < A_0.PathTypes.Length; num++)
                            {
                                if ((A_0.PathTypes[num] & 7) == 3)
                                {
                                    hasCurve = true;
                                    break;
                                }
                            }

                            // For a curved path, copies of the path and of clipRegion before the
                            // cut are kept, so the exact curve and the earlier bounds stay
                            // available once the region is intersected.
                            if (hasCurve)
                            {
                                this.isClipped = true;
                                this.clipPath = (GraphicsPath)A_0.Clone();
                                boundsRegion = clipRegion.Clone();
                            }
                        }

                        clipRegion.Intersect(A_0);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Rectangle form of the clip combination; it has no curve tracking, so every mode leaves
        /// isClipped false.
        /// </summary>
        private void CombineClip(System.Drawing.RectangleF A_0, System.Drawing.Drawing2D.CombineMode A_1)
        {
            this.isClipped = false;
            switch (A_1)
            {
                case System.Drawing.Drawing2D.CombineMode.Replace:
                    {
                        clipRegion.Dispose();
                        clipRegion = new Region(A_0);

                        break;
                    }
                case System.Drawing.Drawing2D.CombineMode.Exclude:
                    {
                        clipRegion.Exclude(A_0);

                        break;
                    }
                case System.Drawing.Drawing2D.CombineMode.Union:
                    {
                        clipRegion.Union(A_0);

                        break;
                    }
                case System.Drawing.Drawing2D.CombineMode.Xor:
                    {
                        clipRegion.Xor(A_0);

                        break;
                    }
                case System.Drawing.Drawing2D.CombineMode.Complement:
                    {
                        clipRegion.Complement(A_0);

                        break;
                    }
                case System.Drawing.Drawing2D.CombineMode.Intersect:
                    {
                        clipRegion.Intersect(A_0);

                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            return;
        }

        /// <summary>
        /// Replace stores a clone of the given region, so the caller keeps ownership of its region
        /// and may dispose it without affecting clipRegion.
        /// </summary>
        private void CombineClip(Region A_0, CombineMode A_1)
        {
            this.isClipped = false;
            switch (A_1)
            {
                case CombineMode.Replace:
                    {
                        clipRegion.Dispose();
                        clipRegion = A_0.Clone();
                        break;
                    }
                case CombineMode.Exclude:
                    {
                        clipRegion.Exclude(A_0);

                        break;
                    }
                case CombineMode.Union:
                    {
                        clipRegion.Union(A_0);

                        break;
                    }
                case CombineMode.Xor:
                    {
                        clipRegion.Xor(A_0);

                        break;
                    }
                case CombineMode.Complement:
                    {
                        clipRegion.Complement(A_0);

                        break;
                    }
                case CombineMode.Intersect:
                    {
                        clipRegion.Intersect(A_0);

                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            return;
        }

        #region ClipState Members


        /// <summary>
        /// Applies the path to the clip and then calls ClearFlags, so the flags are reset after
        /// every clip change made through this method.
        /// </summary>
        public void SetClipPath(GraphicsPath A_0, CombineMode A_1)
        {
            this.CombineClip(A_0, A_1);
            this.ClearFlags();
        }

        #endregion
        #endregion
    }
}
