using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
namespace talvira
{
    internal partial class PathRenderer : GraphicsHandleBase
    {
        //---------------------------------------------
        // convert location and size to device units.
        // Calculates new location and size of specified rectangle
        public System.Drawing.RectangleF TransformRectangle(System.Drawing.RectangleF recordRect)
        {
            System.Drawing.RectangleF rect = System.Drawing.RectangleF.Empty;
            // The location goes through the full mapping, translation included. Width and height
            // are measured as differences between two mapped points, so any offset cancels out.
            rect.Location = ToDevicePoint(recordRect.Location);
            // With a mapping of x' = 2x + 100, a width of 10 gives (2*10 + 100) - (0 + 100) = 20.
            rect.Width = ConvertWidth(recordRect.Width);
            rect.Height = ConvertHeight(recordRect.Height);
            
            return rect;
        }

        //---------------------------------------------
        // Calculates x coordinate in device units, according to current world and page transform and units
        private float ConvertX(float width)
        {
            // LPtoDP works on integer points, so the fraction is dropped before mapping: 3.7
            // becomes 3. The same value fills both components and only X is kept.
            System.Drawing.Point p = new System.Drawing.Point((int)width, (int)width);
            NativePoint[] points = { NativePoint.FromPoint(p) };
            // LPtoDP applies the world transform, mapping mode, window and viewport the device
            // context holds right now, so the result depends on the records played so far.
            GdiNative.LPtoDP(GetCanvas().DeviceHandle(), points, 1);
            p = NativePoint.ToPoint(points[0]);
            return p.X;
        }

        //------------------------------------
        // Calculates y coordinate in device units, according to current world and page transform and units
        private float ConvertY(float height)
        {
            // Same as ConvertX, but only the Y component of the mapped point is kept.
            System.Drawing.Point p = new System.Drawing.Point((int)height, (int)height);
            NativePoint[] points = { NativePoint.FromPoint(p) };
            GdiNative.LPtoDP(GetCanvas().DeviceHandle(), points, 1);
            p = NativePoint.ToPoint(points[0]);
            return p.Y;
        }

        //-------------------------------------
        //Calculates width in device units using current world and page transform and units.
        private float ConvertWidth(float leftDU)
        {
            // The value is placed in both components; only X is used below.
            PointF p = new PointF(leftDU, leftDU);
            p = ToDevicePoint(p);
            PointF pLeft = ToDevicePoint(PointF.Empty);
            // Can be negative when the mapping flips the x axis. Callers that need a magnitude
            // take Abs, as ToDeviceLength does.
            return p.X - pLeft.X;
        }

        //------------------------------
        //Calculates height in device units using current world and page transform and units.
        private float ConvertHeight(float TopDU)
        {
            PointF p = new PointF(TopDU, TopDU);
            p = ToDevicePoint(p);
            PointF pTop = ToDevicePoint(PointF.Empty);

            // Can be negative when the mapping flips the y axis, for example when y grows upward
            // in logical units.
            return p.Y - pTop.Y;
        }

        //--------------------------------
        // Reads compound structure, specifying top-left and bottom-right points.
        private RectangleConverter ReadIntRect(byte[] binaryData, ref int pointer)
        {
            if (binaryData == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("鰋㫌䱎⍐ᙒ⥔綖猘⭚ᙜ켞㩠鱢嵤", 0x010));
            }

            //reading according to RECTL structure
            int fourBytes = IntSize;
            // pointer advances after each value. If the data ends early, BitConverter throws with
            // pointer already past the values read before the failure. A full rectangle consumes 4
            // * IntSize bytes.
            int x = BitConverter.ToInt32(binaryData, pointer);
            pointer += fourBytes;
            int y = BitConverter.ToInt32(binaryData, pointer);
            pointer += fourBytes;
            int cx = BitConverter.ToInt32(binaryData, pointer);
            pointer += fourBytes;
            int cy = BitConverter.ToInt32(binaryData, pointer);
            pointer += fourBytes;
            // The four values are passed in read order, unchanged and unmapped; TransformRectangle
            // does the conversion to device units.
            return new RectangleConverter(x, y, cx, cy);
        }

        //-----------------------------------
        // Reads given number of 32-bit values from binary data at given position in given array
        private int[] ReadIntArray(byte[] binaryData, int numberOfValues, ref int pointerToBinaryData)
        {
            int[] resultArr = null;
            if (binaryData != null)
            {
                // Zero values give an empty array and leave the position unchanged. A negative
                // count makes the allocation throw.
                resultArr = new int[numberOfValues];
                for (int i = 0; i < numberOfValues; i++)
                {
                    int pointToInt = System.BitConverter.ToInt32(binaryData, pointerToBinaryData);
                    pointerToBinaryData += IntSize;
                    resultArr[i] = pointToInt;
                }
            }
            else
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("鰋㫌䱎⍟᱑⡓綕猗⭙⹛뵝㩟鱡嵣", 0x012));
            }
            return resultArr;
        }

        //-----------------------------------
        // Calculates point from array starting from given location. hasSignedValues specifies if sequential values are 
        // signed. If so, 32-bit values are read, otherwise 16-bit values are read.
        private System.Drawing.Point[] ReadPointArray(byte[] binaryData, int numberOfValues, ref int pointerToBinaryData, bool hasSignedValues)
        {
            System.Drawing.Point[] resultArr = null;
            if (binaryData != null)
            {
                // Each point consumes two values, x then y. pointerToBinaryData therefore advances
                // by 2 * IntSize or 2 * ShortSize per point.
                resultArr = new System.Drawing.Point[numberOfValues];
                for (int j = 0; j < numberOfValues; j++)
                {
                    int x = this.ReadInt(binaryData, ref pointerToBinaryData, hasSignedValues);
                    int y = this.ReadInt(binaryData, ref pointerToBinaryData, hasSignedValues);

                    System.Drawing.Point pPoint = new System.Drawing.Point(x, y);

                    // Point.Truncate drops the fraction toward zero after mapping: 12.9 becomes 12
                    // and -12.9 becomes -12.
                    resultArr[j] = System.Drawing.Point.Truncate(ToDevicePoint(pPoint));
                }
            }
            else
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("鰋㫌䱎⍐ᙒ⥔綖猘⭚ᙜ켞㩠鱢嵤", 0x00a));
            }
            return resultArr;
        }

        //-------------------------------
        // Calculates given point starting from given position in given array. hasSignedValues specifies if sequential values are signed.
        // If so, 32-bit values are read, otherwise 16-bit values are read.
        private int ReadInt(byte[] binaryData, ref int pointerToArray, bool hasSignedValues)
        {
            if (binaryData == null)
            {
                throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("鰋㫌䱎⍟᱑⡓綕猗⭙⹛뵝㩟鱡嵣", 0x00b));
            }
            if (hasSignedValues)
            {
                int result = System.BitConverter.ToInt32(binaryData, pointerToArray);
                pointerToArray += IntSize;
                return result;
            }
            else
            {
                // ToInt16 sign-extends, so the bytes FF FF read as -1, not 65535.
                int result = System.BitConverter.ToInt16(binaryData, pointerToArray);
                pointerToArray += ShortSize;
                return result;
            }
        }

        //-----------------------------------
        // Switches the device context to advanced graphics mode, so that transformations can be applied
        private void EnsureAdvancedGraphicsMode()
        {
            // when not in advanced mode, advanced mode is set
            int graphicsMode = GdiNative.GetGraphicsMode(GetCanvas().DeviceHandle());
            // A result of 0 means the query failed, and the mode is then left as it is. Mode 2 is
            // the advanced mode that SetWorldTransform requires.
            if (graphicsMode > 0 && graphicsMode != 2)
                GdiNative.SetGraphicsMode(GetCanvas().DeviceHandle(), 2);
        }

        //-------------------------------
        //Converts specified array of IntPoint structures to array of PointF structures in device units and returns it.
        private PointF[] ToPointFArray(IntPoint[] sourcePoints)
        {
            PointF[] result = null;
            if (sourcePoints != null)
            {
                // An empty source gives an empty result; null throws below.
                result = new PointF[sourcePoints.Length];

                for (int i = 0; i < sourcePoints.Length; i++)
                    result[i] = ToDevicePoint(IntPoint.ToPointF(sourcePoints[i]));
                return result;
            }
            else
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("꘳ⴵ帷婹焻稽牿礁瘃蠅紇玉檋碍䨏", 0x001));
            }
        }

        //-------------------------------
        //Converts specified array of POINT structures to array of PointF structures in device units and returns it.
        private PointF[] ToPointFArrayFromPoints(NativePoint[] sourcePoints)
        {
            PointF[] result = null;
            if (sourcePoints != null)
            {
                result = new PointF[sourcePoints.Length];
                for (int i = 0; i < sourcePoints.Length; i++)
                {
                    // Each point is mapped to device units, unlike ToNativePoints, which copies
                    // coordinates as they are.
                    result[i] = ToDevicePoint(NativePoint.ToPointF(sourcePoints[i]));
                }
            }
            else
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("꘳ⴵ帷婹焻稽牿礁瘃蠅紇玉檋碍䨏", 0x004));
            }
            return result;
        }

        //--------------------------
        // Converts specified array of IntPoint structures to array of POINT structures and returns it.
        private NativePoint[] ToNativePoints(IntPoint[] sourcePoints)
        {
            NativePoint[] result = null;
            if (sourcePoints != null)
            {
                result = new NativePoint[sourcePoints.Length];
                for (int i = 0; i < sourcePoints.Length; i++)
                {
                    IntPoint entinelPoint = sourcePoints[i];
                    // Coordinates are copied without mapping to device units.
                    result[i] = new NativePoint((int)entinelPoint.X, (int)entinelPoint.Y);
                }
            }
            else
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("꘳ⴵ帷婹焻稽牿礁瘃蠅紇玉檋碍䨏", 0x005));
            }
            return result;
        }

        //---------------------------------------------
        // Returns given points with the current position, in device units, inserted as the first point
        private PointF[] PrependCurrentPoint(PointF[] sourcePoints)
        {
            if (sourcePoints == null)
            {
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("꘳ⴵ帷娻洽㔿度硁笃꤅匇萉搋服樏", 0x006));
            }
            // Only the current position is mapped here. The source points are copied as they are,
            // so they must already be in device units.
            PointF pointF = ToDevicePoint(GetCanvas().CurrentPosition());
            // The result is always one longer than the input; an empty input gives just the
            // current position.
            PointF[] points = new PointF[sourcePoints.Length + 1];
            points[0] = pointF;
            Array.Copy(sourcePoints, 0, points, 1, sourcePoints.Length);
            return points;
        }
        //-----------------------------------------------
        // Converts XFORM structure to Matrix.
        private Matrix ToMatrix(MatrixElements transformationParameters)
        {
            // Argument order is m11, m12, m21, m22, dx, dy, matching the XFORM field order.
            return new Matrix(
                transformationParameters.eM11,
                transformationParameters.eM12,
                transformationParameters.eM21,
                transformationParameters.eM22,
                transformationParameters.eDx,
                transformationParameters.eDy);
        }

        //-------------------------------------------

        //Calculates angle in degrees (0 to 360) of the line going from first point to second point.
        private float ComputeAngle(float x1, float y1, float x2, float y2)
        {
            double distance = System.Math.Sqrt((double)(System.Math.Pow((double)(x2 - x1), 2.0d) + System.Math.Pow((double)(y2 - y1), 2.0d)));
            float currentAngle = 0.0f;
            // Coincident points have no direction. Dividing by a zero distance would make Acos
            // return NaN, so 0 is returned instead.
            if (distance == 0.0d)
                return currentAngle;

            // Acos gives 0 to 180 degrees. Negating when y2 < y1 and then adding 360 maps the
            // result into [0, 360). From (0,0) to (0,-1): acos(0) = 90, negated to -90, returned
            // as 270.
            currentAngle = (float)(System.Math.Acos((x2 - x1) / distance) / System.Math.PI * 180.0d);
            if (y2 < y1)
                currentAngle = -currentAngle;
            if (currentAngle < 0.0f)
                currentAngle = 360.0f + currentAngle;

            return currentAngle;
        }

        //---------------------------------------------------
        //Draws arc with ArcTo, returns its ending point and restores the previous current position.
        private PointF ArcEndPoint(System.Drawing.Rectangle arcRect, System.Drawing.Point arcDimension)
        {
            // ArcTo both draws on the device context and moves its current position to the arc
            // end. The position is saved here so it can be put back once the end point is read.
            PointF tempPoint = GetCanvas().CurrentPosition();
            GdiNative.ArcTo(GetCanvas().DeviceHandle(), arcRect.Left, arcRect.Top, arcRect.Right, arcRect.Bottom, arcDimension.X, arcDimension.Y, arcDimension.X, arcDimension.Y);
            PointF result = GetCanvas().CurrentPosition();
            GetCanvas().SetCurrentPosition(tempPoint);
            return result;
        }

        //-----------------------------------------------
        // Converts length to points, according to device resolution
        private float ToDeviceLength(float length)
        {
            // The outer Abs is still needed because ConvertHeight can return a negative value
            // under a flipped y axis.
            length = System.Math.Abs(length);
            // Device units become points at 72 per inch, using the horizontal resolution: 192
            // device units at 96 dpi give 144 points.
            return Math.Abs(ConvertHeight(length) * 72 / GetCanvas().Resolution().X);
        }

        //-----------------------------------------------
        // Creates bitmap image in Bitmap format.
        // size - size in bytes of bitmap data; hasPointerToData - pointer to the record data
        private Bitmap CreateBitmapFromDib(int width, uint size, System.IntPtr hasPointerToData, IntPtr hasHbm, int hasStride)
        {
            // header of bitmap is not counted
            width -= 2 * GraphicsHandleBase.IntSize;
            // The adjusted first argument is the byte offset from hasPointerToData to the bitmap
            // bits. If IntSize is 4, an argument of 80 places the bits 72 bytes in.
            System.IntPtr ptrToData = new System.IntPtr(hasPointerToData.ToInt64() + width);

            // A size above int.MaxValue turns negative in this cast, and the allocation throws.
            byte[] hasBitmap = new byte[(int)size];

            // copying bitmap image to byte array
            System.Runtime.InteropServices.Marshal.Copy(ptrToData, hasBitmap, 0, hasBitmap.Length);
            IntPtr dibDataBitmapHandle = GdiNative.CreateDIBitmap(GetCanvas().DeviceHandle(), hasHbm, 4, hasBitmap, hasHbm, (uint)hasStride);

            Bitmap bmp = null;
            // Returns null when CreateDIBitmap fails; DeleteObject is still called with the zero
            // handle.
            if (dibDataBitmapHandle != System.IntPtr.Zero)
                bmp = GdiNative.FromHbitmap(dibDataBitmapHandle);

            GdiNative.DeleteObject(dibDataBitmapHandle);
            return bmp;
        }

        //------------------------------
        // Creates bitmap in Bitmap format.
        // size - size of bitmap data in bytes; hasPointerToData - pointer to the record data;
        // hasHbm - pointer to the bitmap header.
        private Bitmap CreateBitmapFromDibInfo(int width, uint size, System.IntPtr hasPointerToData, IntPtr hasHbm, int hasStride)
        {
            Bitmap returnBmpDrawingImage;

            // header is not parsed
            width -= 2 * GraphicsHandleBase.IntSize;
            // Same offset rule as CreateBitmapFromDib: the first argument minus 2 * IntSize, in
            // bytes.
            System.IntPtr ptrToData = new System.IntPtr(hasPointerToData.ToInt64() + width);

            byte[] hasBitmap = new byte[(int)size];

            // copying to managed array
            System.Runtime.InteropServices.Marshal.Copy(ptrToData, hasBitmap, 0, hasBitmap.Length);
            Type type = typeof(BitmapHeader);
            BitmapHeader x = (BitmapHeader)this.ReadStructure(hasHbm, type);

            // monochrome bitmap of the image size receives the bits
            IntPtr bmp = GdiNative.CreateBitmap(x.Width, x.Height, 1, 1, System.IntPtr.Zero);

            // SetDIBits fills rows 0 to Height of the monochrome bitmap from the copied bits,
            // using the header at hasHbm to interpret them.
            GdiNative.SetDIBits(GetCanvas().DeviceHandle(), bmp, 0, (uint)x.Height, hasBitmap, hasHbm, (uint)hasStride);

            returnBmpDrawingImage = null;
            // Returns null when CreateBitmap fails.
            if (bmp != System.IntPtr.Zero)
                returnBmpDrawingImage = GdiNative.FromHbitmap(bmp);

            GdiNative.DeleteObject(bmp);
            return returnBmpDrawingImage;
        }
    }
}
