/*
 * Turns a System.Drawing image, or a stream of bytes that are already encoded, into a PDF image
 * XObject. The image constructor adds the Type and Subtype entries and records size, frame data
 * and resolution. Render encodes once with the document's color settings, keeps the bytes in
 * imageCompressedData, may dispose the source, and sets NeedsRefresh so that later Render calls do
 * nothing. ApplyTo rebuilds the stream on every write: it re-encodes from SourceImage while that
 * is still held, or copies the stored bytes. EncodeImage chooses between a GDI+ JPEG and raw
 * pixels, and ColorType decides whether the Read*Pixels and WritePixel/WriteColor helpers emit
 * RGB, CMYK or gray samples.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using System.Collections;

namespace talvira
{
    /// <summary>
    /// A stream object whose dictionary and buffer come from the ContentBuffer base. The
    /// image-related flags below are plain fields, and both EncodeImage and ApplyTo read them, so
    /// changing them between Render and ApplyTo changes what gets written.
    /// </summary>
    internal class EncodedImage : ContentBuffer, IImageItem
    {
        /// <summary>
        /// Cache for the result of ChecksumHelper.ComputeHash2(this), filled on first use by
        /// GetImageData. EqualsImage compares two objects by these bytes.
        /// </summary>
        public byte[] ImageData;
        public Image SourceImage;
        /// <summary>
        /// Holds the encoded stream bytes: either the stream given to the stream constructor or the
        /// output of EncodeToBuffer. EncodeImage disposes it and sets it to null before encoding
        /// again.
        /// </summary>
        private MemoryStream imageCompressedData;
        /// <summary>
        /// Value of the dictionary's Name entry. GetInteger sets it, and WriteImageEntries reads it
        /// through GetNameValue.
        /// </summary>
        private ViewerPreference filters;
        /// <summary>
        /// Starts at 8 in InitializeFromImage. EncodeImage overwrites it from the pixel format, or
        /// sets it to 1 for an image mask.
        /// </summary>
        public int BitsPerComponent;
        /// <summary>
        /// Set to true only by InitializeFromImage, so objects built from a stream keep false.
        /// EqualsImage treats false as "never equal".
        /// </summary>
        public bool HasFrames;
        /// <summary>
        /// The color model used for output samples: Solid2 (three components), Cmyk or Gray.
        /// DetectJpegColorType sets it first, then the color settings in EncodeImage may change it.
        /// </summary>
        public LineCapStyle2 ColorType;
        /// <summary>
        /// When true, EncodeImage forces Gray output and leaves out the Decode array.
        /// </summary>
        public bool HasAlpha;
        /// <summary>
        /// When true, EncodeImage writes the image as a one-bit ImageMask without a ColorSpace.
        /// </summary>
        public bool IsCompressed;
        /// <summary>
        /// Only read in AddMonochromeDecode. There it swaps the two Decode values when IsCompressed
        /// is also true.
        /// </summary>
        public bool IsFlipped;
        /// <summary>
        /// Index of the frame to encode. GetFrameCount returns it, and SelectFrame and ApplyTo use
        /// it to pick the frame.
        /// </summary>
        public int ActiveFrame;
        /// <summary>
        /// Color substituted for palette indices that fall outside the palette. The indexed readers
        /// fill it with the first fully transparent palette color they meet, if it is still null.
        /// </summary>
        public ObjectPair ColorTransformValue;
        /// <summary>
        /// Built from the first frame-dimension GUID of the source image. Used to count frames and
        /// to select the active frame in ApplyTo.
        /// </summary>
        public FrameDimension Dimension;
        /// <summary>
        /// Once set through SetOwner, MarkModified returns true and ApplyTo writes nothing.
        /// </summary>
        public BoxElement Owner;
        /// <summary>
        /// Set by Render and copied by Clone. Not read anywhere else in this class.
        /// </summary>
        public Document2 RenderContext;
        public int Width;
        public int Height;
        /// <summary>
        /// Total number of frames along Dimension. GetFrameIndex returns it, and it sets the upper
        /// bound in SetFrameIndex.
        /// </summary>
        public int FrameCount;
        public string TypeName;
        public bool IsMetafile;
        public PixelFormat Format;
        public Metafile MetafileImage;
        /// <summary>
        /// Set to true at the end of Render so that a second Render returns at once. HasData
        /// reports it.
        /// </summary>
        public bool NeedsRefresh;
        /// <summary>
        /// Always positive after the image constructor, which replaces any non-positive pair with
        /// 96.
        /// </summary>
        public float HorizontalResolution;
        public float VerticalResolution;

        public Image GetImage()
        { return SourceImage; }

        /// <summary>
        /// Uses the live image when there is one, otherwise the Width stored at construction. The
        /// stored value still answers after Render has disposed a single-frame source, and it is 0
        /// for objects built from a stream.
        /// </summary>
        public int GetWidth()
        {
            if (SourceImage != null)
                return SourceImage.Width;
            else
                return Width;
        }

        public int GetHeight()
        {
            if (SourceImage != null)
                return SourceImage.Height;
            else
                return Height;
        }

        public string GetTypeName()
        { return TypeName; }

        public bool IsValid()
        { return IsMetafile; }

        public Metafile GetMetafile()
        { return MetafileImage; }

        public PixelFormat GetFormat()
        { return Format; }

        public MemoryStream GetStream()
        { return imageCompressedData; }

        public bool HasData()
        { return NeedsRefresh; }

        public float GetScaleX()
        { return HorizontalResolution; }

        public float GetScaleY()
        { return VerticalResolution; }

        /// <summary>
        /// Returns ActiveFrame, the selected frame index, not a total.
        /// </summary>
        public int GetFrameCount()
        { return ActiveFrame; }

        /// <summary>
        /// Accepts values from -1 through FrameCount inclusive. For example, with FrameCount 3 the
        /// value 3 is stored and 4 throws. Passing the current value returns without any check.
        /// </summary>
        public void SetFrameIndex(int value)
        {
            if (ActiveFrame != value)
            {
                if (value < -1)
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));

                if (value > GetFrameIndex())
                    throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));

                ActiveFrame = value;
            }
        }

        /// <summary>
        /// Returns FrameCount, the total number of frames along Dimension.
        /// </summary>
        public int GetFrameIndex()
        { return FrameCount; }

        /// <summary>
        /// Computed once, then served from the cache. Render calls it while SourceImage is still
        /// set, so the cached value is taken before the source can be disposed.
        /// </summary>
        protected internal byte[] GetImageData()
        {
            if (ImageData == null)
                ImageData = ChecksumHelper.ComputeHash2(this);

            return ImageData;
        }

        protected internal ViewerPreference GetNameValue()
        {
            return filters;
        }

        /// <summary>
        /// Returns the Name entry's string, or null when no name has been set.
        /// </summary>
        protected internal string GetLength()
        {
            if (ViewerPreference.AreEqual(filters, null))
                return null;
            else
                return filters.GetValue();
        }

        /// <summary>
        /// Builds a new name object only when none exists or the string differs. Passing the same
        /// string keeps the existing instance.
        /// </summary>
        protected internal void GetInteger(string value)
        {
            if (ViewerPreference.AreEqual(filters, null) || (filters.GetValue() != value))
            {
                filters = new ViewerPreference(value);
            }
        }

        protected internal bool GetItems()
        {
            return HasFrames;
        }

        /// <summary>
        /// Forwards to SetHasFrames.
        /// </summary>
        protected internal void ani(bool value)
        {
            SetHasFrames(value);
        }

        protected internal void SetHasFrames(bool value)
        {
            if (HasFrames != value)
            {
                HasFrames = value;
            }
        }

        protected internal LineCapStyle2 GetChildren()
        {
            return ColorType;
        }

        protected internal void SetColorType(LineCapStyle2 value)
        {
            if (ColorType != value)
            {
                ColorType = value;
            }
        }

        protected internal bool WriteEntries()
        {
            return HasAlpha;
        }

        protected internal void SetHasAlpha(bool value)
        {
            if (HasAlpha != value)
            {
                HasAlpha = value;
            }
        }

        protected internal bool Keys()
        {
            return IsCompressed;
        }

        protected internal void SetIsCompressed(bool value)
        {
            if (IsCompressed != value)
            {
                IsCompressed = value;
            }
        }

        protected internal bool GetIsFlipped()
        {
            return IsFlipped;
        }

        protected internal void SetIsFlipped(bool value)
        {
            if (IsFlipped != value)
            {
                IsFlipped = value;
            }
        }

        protected internal BoxElement GetOwner()
        {
            return Owner;
        }

        /// <summary>
        /// True once SetOwner has stored an owner. ApplyTo then returns before writing any entries
        /// or stream bytes.
        /// </summary>
        protected internal bool MarkModified()
        {
            return Owner != null;
        }

        /// <summary>
        /// Shared starting point for both public constructors, which chain to it.
        /// </summary>
        private EncodedImage()
        { }

        /// <summary>
        /// Throws on null. The caller's Image is kept by reference, so this object disposes it in
        /// Render (single frame) or in Dispose.
        /// </summary>
        public EncodedImage(Image image) : this()
        {
            if (image == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 9));

            this.SourceImage = image;

            // Must run before GetFrameCount below, because that call uses the Dimension chosen
            // here.
            InitializeFromImage(image);

            Width = image.Width;
            Height = image.Height;

            // Counts frames only along the first frame dimension. A plain bitmap gives 1, and that
            // value lets Render dispose the source.
            FrameCount = image.GetFrameCount(Dimension);

            TypeName = image.GetType().Name;
            IsMetafile = image is Metafile;
            MetafileImage = image as Metafile;
            Format = image.PixelFormat;
            HorizontalResolution = image.HorizontalResolution;
            VerticalResolution = image.VerticalResolution;

            // libgdiplus gives 0 for an image without a resolution where GDI+ gives the screen's 96 dpi
            if (HorizontalResolution <= 0f || VerticalResolution <= 0f)
            {
                HorizontalResolution = 96f;
                VerticalResolution = 96f;
            }
        }

        // Ctor embedded image
        public EncodedImage(MemoryStream compressedData) : this()
        {
            if (compressedData == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 8));

            this.imageCompressedData = compressedData;
        }

        /// <summary>
        /// Returns at once after a successful earlier run. Without a source image it throws, which
        /// always happens for objects made from a stream.
        /// </summary>
        public void Render(Document2 document)
        {
            if (NeedsRefresh)
                return;

            if (SourceImage == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 14));

            RenderContext = document;
            GetImageData();
            // Encodes with useDocumentSettings true, so the document's color conversion and image
            // color type decide ColorType.
            EncodeToBuffer(SourceImage, document);

            // Multi-frame sources are kept so that ApplyTo can still select ActiveFrame and encode
            // it. A single-frame source is released once its bytes are stored.
            if (FrameCount == 1)
            {
                SourceImage.Dispose();
                SourceImage = null;
            }

            NeedsRefresh = true;
        }

        /// <summary>
        /// Maps a GDI+ format to PDF bits per component. Format1bppIndexed and Format16bppGrayScale
        /// give 1, the 48- and 64-bit formats give 16, and every other format gives 8. For example,
        /// Format24bppRgb gives 8.
        /// </summary>
        public void SetBitsFromFormat(PixelFormat value)
        {
            switch (value)
            {
                // 1 Bit
                case PixelFormat.Format1bppIndexed:
                case PixelFormat.Format16bppGrayScale:
                    BitsPerComponent = 1;
                    break;

                // 16 Bits
                case PixelFormat.Format48bppRgb:
                case PixelFormat.Format64bppArgb:
                case PixelFormat.Format64bppPArgb:
                    BitsPerComponent = 16;
                    break;

                default:
                    BitsPerComponent = 8;
                    break;
            }
        }

        public void SetBitsPerComponent(int value)
        {
            BitsPerComponent = value;
        }

        /// <summary>
        /// Throws on a null writer and writes nothing when an owner is set. The defaulted entries
        /// are written first, then the stream is refilled from the source image or the stored
        /// bytes, then the base writes the object.
        /// </summary>
        public override void ApplyTo(ObjectStreamWriter writer)
        {
            if (writer == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));

            if (MarkModified())
                return;

            // Moves the GDI+ image to the requested frame before encoding. SelectFrame repeats
            // this choice for the bitmap that actually gets encoded.
            if (SourceImage != null)
                SourceImage.SelectActiveFrame(Dimension, GetFrameCount());

            // Adds only entries that are still missing. The Put calls inside WriteEncodedImage run
            // afterwards and set Length, Filter, ColorSpace and BitsPerComponent from the real
            // encoding.
            WriteImageEntries(writer.Root());

            // Truncates earlier output so that repeated ApplyTo calls do not append a second copy
            // of the image data.
            buffer.SetLength(0L);
            // The source path re-encodes with useDocumentSettings false. EncodeImage then disposes
            // and clears imageCompressedData, so after this branch the stored bytes are gone.
            if (SourceImage != null)
                WriteEncodedImage(buffer, writer.Root());
            else if (imageCompressedData != null)
                WriteCompressedData(buffer, writer.Root());

            base.ApplyTo(writer);
        }

        /// <summary>
        /// Always reports not dirty. Assignments are still passed to the base.
        /// </summary>
        internal override bool IsDirty
        {
            get { return false; }
            set { base.IsDirty = value; }
        }

        /// <summary>
        /// The IsDisposed value is read before base.Dispose so that the fields below are released
        /// only on the first call. A second call returns after the base call.
        /// </summary>
        public override void Dispose()
        {
            bool wasDisposed = this.IsDisposed;
            base.Dispose();

            if (wasDisposed)
                return;

            if (SourceImage != null)
            {
                SourceImage.Dispose();
                SourceImage = null;
            }

            if (imageCompressedData != null)
            {
                imageCompressedData.Dispose();
                imageCompressedData = null;
            }

            ImageData = null;
            Owner = null;
            Dimension = null;
            ColorTransformValue = null;
        }

        /// <summary>
        /// With a source image, the clone is a fresh construction around the same Image instance,
        /// so both objects hold one Image. Otherwise it shares the same compressed stream and
        /// copies every field. It returns null when neither is present.
        /// </summary>
        public override object Clone()
        {
            if (SourceImage != null)
                return new EncodedImage(SourceImage);

            if (imageCompressedData == null)
                return null;

            EncodedImage io = new EncodedImage(imageCompressedData);
            io.ImageData = ImageData;
            io.BitsPerComponent = BitsPerComponent;
            io.HasFrames = HasFrames;
            io.ColorType = ColorType;
            io.HasAlpha = HasAlpha;
            io.IsCompressed = IsCompressed;
            io.IsFlipped = IsFlipped;
            io.ActiveFrame = ActiveFrame;
            io.ColorTransformValue = ColorTransformValue;
            io.Dimension = Dimension;
            io.Owner = Owner;
            io.RenderContext = RenderContext;
            io.Width = Width;
            io.Height = Height;
            io.FrameCount = FrameCount;
            io.TypeName = TypeName;
            io.IsMetafile = IsMetafile;
            io.Format = Format;
            io.MetafileImage = MetafileImage;
            io.NeedsRefresh = NeedsRefresh;
            io.HorizontalResolution = HorizontalResolution;
            io.VerticalResolution = VerticalResolution;
            return io;
        }

        /// <summary>
        /// Fills defaults only for keys that are absent. Length comes from the base stream length
        /// cast to int, and Width and Height come from GetWidth and GetHeight. When no name is set
        /// yet, Name takes the value from document.ImageFilter(). DCTDecode is the default Filter
        /// only while a source image exists.
        /// </summary>
        private void WriteImageEntries(Document2 document)
        {
            if (!ContainsName("Length"))
                Add("Length", new PdfNumber((long)(int)base.GetLength()));

            if (!ContainsName("Width"))
            {
                PdfNumber width = new PdfNumber((long)GetWidth());
                Add("Width", width);
            }

            if (!ContainsName("Height"))
            {
                PdfNumber height = new PdfNumber((long)GetHeight());
                Add("Height", height);
            }

            if (!ContainsName("BitsPerComponent"))
            {
                PdfNumber bits = new PdfNumber((long)BitsPerComponent);
                Add("BitsPerComponent", bits);
            }

            if (!ContainsName("Name"))
            {
                if (ViewerPreference.AreEqual(GetNameValue(), null))
                    GetInteger(document.ImageFilter());

                Add("Name", GetNameValue());
            }

            if (SourceImage == null)
                return;

            if (!ContainsName("Filter"))
            {
                StreamFilter filter = StreamFilter.DCTDecode;
                ViewerPreference filterName = new ViewerPreference(filter.ToString());
                Add("Filter", filterName);
            }
        }

        /// <summary>
        /// Starts bits at 8, adds Type XObject and Subtype Image when absent, and takes the first
        /// frame-dimension GUID as Dimension.
        /// </summary>
        private void InitializeFromImage(Image image)
        {
            BitsPerComponent = 8;

            if (!ContainsName("Type"))
            {
                ViewerPreference value = new ViewerPreference("XObject");
                Add("Type", value);
            }

            if (!ContainsName("Subtype"))
            {
                ViewerPreference value = new ViewerPreference("Image");
                Add("Subtype", value);
            }

            Guid[] dimensions = image.FrameDimensionsList;
            Dimension = new FrameDimension(dimensions[0]);
            HasFrames = true;
        }

        /// <summary>
        /// Linear search of the installed GDI+ encoders by MIME type. It returns null when none
        /// matches or when listing the encoders throws.
        /// </summary>
        private ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            try
            {
                ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
                for (int i = 0; i < encoders.Length; i++)
                {
                    if (encoders[i].MimeType == mimeType)
                        return encoders[i];
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Both the target stream and the stored bytes must be non-null, otherwise it throws.
        /// </summary>
        private void WriteCompressedData(Stream stream, Document2 document)
        {
            if (stream == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));

            if (imageCompressedData == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));

            MemoryStream ms = imageCompressedData;
            ms.Position = 0;

            // write compressed image data
            ms.WriteTo(stream);
        }

        /// <summary>
        /// Produces the stream bytes and sets the matching dictionary entries. It starts from a
        /// JPEG made by GDI+, reads its component count into ColorType, and applies color settings.
        /// It then either keeps the JPEG (DCTDecode) or switches to raw samples from
        /// GetRawPixelData (FlateDecode, or no filter at compression level 0). If the raw path
        /// yields nothing, it falls back to a plain JPEG. A non-Bitmap image makes bitmap null, and
        /// IsSupportedFormat then throws.
        /// </summary>
        private MemoryStream EncodeImage(Image image, Document2 document, bool useDocumentSettings)
        {
            // Any earlier encoding is released here. When this is called from WriteEncodedImage,
            // imageCompressedData stays null afterwards.
            if (imageCompressedData != null)
                imageCompressedData.Dispose();

            imageCompressedData = null;
            ViewerPreference decode = new ViewerPreference("DeviceRGB");
            ViewerPreference filter = new ViewerPreference("DCTDecode");
            // Default Decode array: one 0..1 range for each of the three RGB components. The CMYK
            // and Gray branches below replace it with four ranges or one.
            float[] decodeValues = new float[] { 0f, 1f, 0f, 1f, 0f, 1f };
            Bitmap bitmap = image as Bitmap;
            bool isSupported = IsSupportedFormat(bitmap);
            Bitmap converted = null;
            MemoryStream bmpStream = null;

            // Unlisted pixel formats are round-tripped through an in-memory BMP in the hope of
            // getting a listed format. A failure is swallowed, and the original bitmap is used as
            // it is.
            if (!isSupported)
            {
                bmpStream = new MemoryStream();
                try
                {
                    bitmap.Save(bmpStream, ImageFormat.Bmp);
                    converted = (Bitmap)Image.FromStream(bmpStream);
                }
                catch { }

                if (converted != null)
                {
                    bitmap = converted;
                    isSupported = IsSupportedFormat(bitmap);
                }
            }

            MemoryStream data = new MemoryStream();
            try
            {
                SelectFrame(bitmap);
                bool saveAsJpeg = true;

                // The quality is 100 minus the document's compression level, so level 20 gives
                // quality 80. Without a JPEG encoder, or with compression disabled, the default
                // JPEG save below is used.
                if (document.JpegCompressionEnabled())
                {
                    ImageCodecInfo encoder = GetEncoderInfo("image/jpeg");
                    if (encoder != null)
                    {
                        EncoderParameters parameters = new EncoderParameters(1);
                        parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)(100 - document.JpegCompressionLevel()));
                        bitmap.Save(data, encoder, parameters);
                        saveAsJpeg = false;
                    }
                }

                if (saveAsJpeg)
                    bitmap.Save(data, ImageFormat.Jpeg);

                data.Position = 0;
                // The JPEG's own component count becomes the starting ColorType: 1 gives Gray, 3
                // gives Solid2 and 4 gives Cmyk. The color settings below may override it.
                SetColorType(DetectJpegColorType(data));
                bool colorChanged = false;
                // Source and Options supply the color defaults when useDocumentSettings is false,
                // which is the case for the ApplyTo re-encode.
                ZoomMode2 colorMode = Source;
                LineCapStyle2 colorType = Options;

                if (useDocumentSettings)
                {
                    colorMode = document.ColorConversion();
                    colorType = document.ImageColorType();
                }

                // Color settings apply only to formats the raw readers handle. RgbToCmyk converts
                // only a three-component result; otherwise any differing requested type replaces
                // the detected one. Either change is flagged.
                if (isSupported)
                {
                    if (colorMode == ZoomMode2.RgbToCmyk)
                    {
                        if (GetChildren() == LineCapStyle2.Solid2)
                        {
                            SetColorType(LineCapStyle2.Cmyk);
                            colorChanged = true;
                        }
                    }
                    else if (colorType != GetChildren())
                    {
                        SetColorType(colorType);
                        colorChanged = true;
                    }
                }

                // Alpha forces gray after the color settings, so it overrides both the detected
                // and the requested type.
                if (WriteEntries())
                {
                    SetColorType(LineCapStyle2.Gray);
                    colorChanged = true;
                }

                if (GetChildren() == LineCapStyle2.Cmyk)
                {
                    decode.SetValue("DeviceCMYK");
                    decodeValues = new float[] { 0f, 1f, 0f, 1f, 0f, 1f, 0f, 1f };
                }
                else if (GetChildren() == LineCapStyle2.Gray)
                {
                    decode.SetValue("DeviceGray");
                    decodeValues = new float[] { 0f, 1f };
                }

                // An image mask has no color space. The empty value below keeps ColorSpace out,
                // and the flag pushes the encoding onto the raw path.
                if (Keys())
                {
                    decode.SetValue(string.Empty);
                    colorChanged = true;
                }

                // The JPEG is dropped in favor of raw samples when: compression is off and the
                // source was not a JPEG; the format is 1-bit or 8-bit indexed or 64-bit; or the
                // color type was changed. Any of these requires a supported format.
                if (isSupported
                    && ((!document.JpegCompressionEnabled() && !bitmap.RawFormat.Equals(ImageFormat.Jpeg))
                        || bitmap.PixelFormat == PixelFormat.Format1bppIndexed
                        || bitmap.PixelFormat == PixelFormat.Format8bppIndexed
                        || bitmap.PixelFormat == PixelFormat.Format64bppArgb
                        || bitmap.PixelFormat == PixelFormat.Format64bppPArgb
                        || colorChanged))
                {
                    data.Close();
                    data = null;
                }

                if (data != null)
                {
                    filter.SetValue("DCTDecode");
                }
                else
                {
                    filter.SetValue("FlateDecode");
                    // GetRawPixelData returns null for formats it does not read, and when a reader
                    // throws.
                    data = GetRawPixelData(bitmap, document);

                    // At compression level 0 the raw samples are left uncompressed, so no Filter
                    // entry is written.
                    if (document.CompressionLevel() == 0)
                        filter.SetValue(string.Empty);

                    // Fallback: a plain JPEG, so the object always ends up with some stream data.
                    if (data == null)
                    {
                        data = new MemoryStream();
                        filter.SetValue("DCTDecode");
                        bitmap.Save(data, ImageFormat.Jpeg);
                    }
                }

                // An empty filter value removes any Filter that WriteImageEntries or an earlier
                // run added.
                if (filter.GetValue().Length > 0)
                    Put("Filter", filter);
                else
                    RemoveName("Filter");

                // An empty color space is not put, but an existing ColorSpace entry is left in
                // place. The ImageMask branch removes it explicitly.
                if (decode.GetValue().Length > 0)
                    Put("ColorSpace", decode);

                PdfNumber length = new PdfNumber(data.Length);
                Put("Length", length);

                // The Decode array is skipped for alpha (gray) and for image-mask output.
                if (!WriteEntries() && !Keys())
                {
                    ElementList decodeArray = new ElementList(decodeValues);
                    Put("Decode", decodeArray);
                }

                // For 1-bit sources the monochrome settings replace the ColorSpace, Filter and
                // Decode entries just written.
                if (bitmap.PixelFormat == PixelFormat.Format1bppIndexed)
                    AddMonochromeDecode(bitmap, Keys());

                // An image mask is always 1 bit per component. Otherwise the bit depth follows the
                // pixel format of the bitmap that was encoded, which may be the BMP-converted
                // copy.
                if (Keys())
                {
                    SetBitsPerComponent(1);
                    Put("ImageMask", new ViewerState(true));
                    RemoveName("ColorSpace");
                }
                else
                {
                    SetBitsFromFormat(bitmap.PixelFormat);
                }

                PdfNumber bits = new PdfNumber((long)BitsPerComponent);
                Put("BitsPerComponent", bits);

                return data;
            }
            finally
            {
                // The converted bitmap and its BMP stream are released, but the returned data
                // stream is left open for the caller.
                if (converted != null)
                    converted.Dispose();

                if (bmpStream != null)
                    bmpStream.Close();
            }
        }

        /// <summary>
        /// Render's encoding path: the result is kept as the stored stream bytes, using the
        /// document's color settings.
        /// </summary>
        private void EncodeToBuffer(Image image, Document2 document)
        {
            imageCompressedData = EncodeImage(image, document, true);
        }

        /// <summary>
        /// ApplyTo's encoding path: it encodes without document color settings, copies the bytes
        /// out, then closes the temporary stream.
        /// </summary>
        private void WriteEncodedImage(Stream stream, Document2 document)
        {
            if (SourceImage == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));

            MemoryStream encoded = EncodeImage(SourceImage, document, false);
            encoded.WriteTo(stream);
            encoded.Close();
        }

        /// <summary>
        /// Sets DeviceGray, CCITTFaxDecode, a Decode pair and the fax parameters for 1-bit bitmaps.
        /// The two Decode values are the brightness of palette entries 0 and 1, so a palette of
        /// black then white gives [0, 1]. They are swapped only when IsCompressed and IsFlipped are
        /// both true.
        /// </summary>
        private void AddMonochromeDecode(Bitmap bitmap, bool isCompressed)
        {
            Color first = bitmap.Palette.Entries[0];
            Color second = bitmap.Palette.Entries[1];
            ColorValue value = new ColorValue(first);
            float firstBrightness = value.Brightness;
            value = new ColorValue(second);
            float secondBrightness = value.Brightness;

            string colorSpaceKey = "ColorSpace";
            ColorSpace2 colorSpace = ColorSpace2.DeviceGray;
            Put(colorSpaceKey, new ViewerPreference(colorSpace.ToString()));
            Put("Filter", new ViewerPreference("CCITTFaxDecode"));

            float[] decode = new float[] { firstBrightness, secondBrightness };
            if (Keys() && GetIsFlipped())
                decode = new float[] { secondBrightness, firstBrightness };

            Put("Decode", new ElementList(decode));

            ElementDictionary mask = new ElementDictionary();
            // In the PDF CCITTFaxDecode parameters, a negative K selects pure two-dimensional
            // (Group 4) coding. Columns and Rows give the image size.
            mask.Add("K", new PdfNumber(-1L));
            mask.Add("Columns", new PdfNumber((long)GetWidth()));
            mask.Add("Rows", new PdfNumber((long)GetHeight()));
            mask.Add("BlackIs1", new ViewerState(true));
            // Add, unlike the Put calls above, is used here.
            Add("DecodeParms", mask);
        }

        /// <summary>
        /// Does nothing when the image has no frame dimensions or when ActiveFrame is 0. Otherwise
        /// it uses the first dimension that has more frames than ActiveFrame. For example, with
        /// ActiveFrame 2 and dimensions of 1 and 5 frames, frame 2 of the second is selected. When
        /// no dimension qualifies, frame 0 of the first is selected.
        /// </summary>
        private void SelectFrame(Image image)
        {
            if (image == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 6));

            Guid[] dimensions = image.FrameDimensionsList;
            if (dimensions == null)
                return;

            if (GetFrameCount() == 0)
                return;

            FrameDimension dimension = null;
            bool selected = false;

            for (int i = 0; i < dimensions.Length; i++)
            {
                dimension = new FrameDimension(dimensions[i]);
                int count = image.GetFrameCount(dimension);

                if (GetFrameCount() < count)
                {
                    image.SelectActiveFrame(dimension, GetFrameCount());
                    selected = true;
                    break;
                }
            }

            if (!selected)
            {
                dimension = new FrameDimension(dimensions[0]);
                image.SelectActiveFrame(dimension, 0);
            }
        }

        /// <summary>
        /// Reads raw samples for the listed pixel formats and returns null for any other format. It
        /// then Flate-compresses the samples at the document's level, except at level 0 and for
        /// 1-bit data, whose packed output is written as it is.
        /// </summary>
        private MemoryStream GetRawPixelData(Bitmap bitmap, Document2 document)
        {
            if (bitmap == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));

            MemoryStream data = null;

            try
            {
                switch (bitmap.PixelFormat)
                {
                    case PixelFormat.Format16bppRgb555:
                    case PixelFormat.Format16bppRgb565:
                    case PixelFormat.Format16bppArgb1555:
                        data = Read16bppPixels(bitmap);
                        break;

                    case PixelFormat.Format24bppRgb:
                        data = Read24bppPixels(bitmap);
                        break;

                    case PixelFormat.Format32bppRgb:
                    case PixelFormat.Format32bppArgb:
                    case PixelFormat.Format32bppPArgb:
                        data = Read32bppPixels(bitmap);
                        break;

                    case PixelFormat.Format1bppIndexed:
                        data = Read1bppPixels(bitmap);
                        break;

                    case PixelFormat.Format4bppIndexed:
                        data = Read4bppIndexedPixels(bitmap);
                        break;

                    case PixelFormat.Format8bppIndexed:
                        data = Read8bppIndexedPixels(bitmap);
                        break;

                    case PixelFormat.Format48bppRgb:
                    case PixelFormat.Format64bppArgb:
                    case PixelFormat.Format64bppPArgb:
                        data = Read48bppPixels(bitmap);
                        break;
                }
            }
            catch { }

            if ((data != null) && (document.CompressionLevel() != 0) && (bitmap.PixelFormat != PixelFormat.Format1bppIndexed))
            {
                FlateStreamCodec codec = new FlateStreamCodec();
                codec.CodecKind(document.CompressionLevel());
                // The result is cast with as MemoryStream, so a codec result of another stream
                // type becomes null.
                data = codec.EncryptStream(data) as MemoryStream;
            }

            // Rewound so that callers can read from the start.
            if (data != null)
                data.Seek(0L, SeekOrigin.Begin);

            return data;
        }

        /// <summary>
        /// Lists the formats that GetRawPixelData has a reader for. Throws on null.
        /// </summary>
        private bool IsSupportedFormat(Image image)
        {
            if (image == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 15));

            switch (image.PixelFormat)
            {
                case PixelFormat.Format1bppIndexed:
                case PixelFormat.Format4bppIndexed:
                case PixelFormat.Format8bppIndexed:
                case PixelFormat.Format16bppRgb555:
                case PixelFormat.Format16bppRgb565:
                case PixelFormat.Format16bppArgb1555:
                case PixelFormat.Format24bppRgb:
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Format48bppRgb:
                case PixelFormat.Format64bppArgb:
                case PixelFormat.Format64bppPArgb:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns an empty stream for formats other than the three 32-bit ones. Pixels are read
        /// row by row as BgrPixel structures, and each row starts at Scan0 plus line times stride.
        /// </summary>
        private MemoryStream Read32bppPixels(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 5));

            MemoryStream data = new MemoryStream();

            if ((bitmap.PixelFormat != PixelFormat.Format32bppArgb)
                && (bitmap.PixelFormat != PixelFormat.Format32bppRgb)
                && (bitmap.PixelFormat != PixelFormat.Format32bppPArgb))
                return data;

            Type pixelType = typeof(BgrPixel);
            Rectangle bmpRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData bmpData = bitmap.LockBits(bmpRect, ImageLockMode.ReadWrite, bitmap.PixelFormat);
            int stride = bmpData.Stride;
            long scan0 = bmpData.Scan0.ToInt64();
            IntPtr pointer = new IntPtr(scan0);
            // The pointer moves by the marshalled size of BgrPixel, and WritePixel uses only its
            // red, green and blue members.
            int pixelSize = Marshal.SizeOf(pixelType);
            long address = scan0;
            int width = bitmap.Width;
            int height = bitmap.Height;

            for (int line = 0; line < height; line++)
            {
                pointer = new IntPtr(scan0 + line * stride);
                address = pointer.ToInt64();

                for (int pix = 0; pix < width; pix++)
                {
                    BgrPixel pixel = (BgrPixel)Marshal.PtrToStructure(pointer, pixelType);
                    WritePixel(data, pixel);
                    address += pixelSize;
                    pointer = new IntPtr(address);
                }
            }

            bitmap.UnlockBits(bmpData);
            return data;
        }

        /// <summary>
        /// Formats other than Rgb555 are first converted to a 24-bit copy, which is disposed after
        /// Read24bppPixels has read it.
        /// </summary>
        private MemoryStream Read16bppPixels(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));

            Rectangle bmpRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            if (bitmap.PixelFormat != PixelFormat.Format16bppRgb555)
                using (Bitmap copy = bitmap.Clone(bmpRect, PixelFormat.Format24bppRgb))
                    return Read24bppPixels(copy);

            MemoryStream data = new MemoryStream();

            BitmapData bmpData = bitmap.LockBits(bmpRect, ImageLockMode.ReadWrite, bitmap.PixelFormat);
            int stride = bmpData.Stride;
            long scan0 = bmpData.Scan0.ToInt64();
            IntPtr pointer = new IntPtr(scan0);

            for (int line = 0; line < bitmap.Height; line++)
            {
                pointer = new IntPtr(scan0 + line * stride);

                for (int pix = 0; pix < bitmap.Width; pix++)
                {
                    // ReadRgb555 moves the pointer by one byte, and the increment below adds the
                    // second, so each pixel consumes two bytes.
                    RgbPixel pixel = ReadRgb555(ref pointer);
                    WritePixel(data, pixel);
                    long address = pointer.ToInt64();
                    address++;
                    pointer = new IntPtr(address);
                }
            }

            bitmap.UnlockBits(bmpData);
            return data;
        }

        /// <summary>
        /// Returns an empty stream unless the format is Format24bppRgb. Each pixel is marshalled as
        /// an RgbPixel and written according to ColorType.
        /// </summary>
        private MemoryStream Read24bppPixels(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 9));

            MemoryStream data = new MemoryStream();

            if (bitmap.PixelFormat != PixelFormat.Format24bppRgb)
                return data;

            Type pixelType = typeof(RgbPixel);
            Rectangle bmpRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData bmpData = bitmap.LockBits(bmpRect, ImageLockMode.ReadWrite, bitmap.PixelFormat);
            int stride = bmpData.Stride;
            long scan0 = bmpData.Scan0.ToInt64();
            IntPtr pointer = new IntPtr(scan0);
            int pixelSize = Marshal.SizeOf(pixelType);
            long address = scan0;

            for (int line = 0; line < bitmap.Height; line++)
            {
                pointer = new IntPtr(scan0 + line * stride);
                address = pointer.ToInt64();

                for (int pix = 0; pix < bitmap.Width; pix++)
                {
                    RgbPixel pixel = (RgbPixel)Marshal.PtrToStructure(pointer, pixelType);
                    WritePixel(data, pixel);
                    address += pixelSize;
                    pointer = new IntPtr(address);
                }
            }

            bitmap.UnlockBits(bmpData);
            return data;
        }

        /// <summary>
        /// Handles 48-bit and 64-bit formats and writes 16-bit big-endian samples according to
        /// ColorType. A ColorType other than Solid2, Cmyk or Gray writes nothing for the pixel.
        /// </summary>
        private MemoryStream Read48bppPixels(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 1));

            MemoryStream data = new MemoryStream();

            if ((bitmap.PixelFormat != PixelFormat.Format48bppRgb)
                && (bitmap.PixelFormat != PixelFormat.Format64bppArgb)
                && (bitmap.PixelFormat != PixelFormat.Format64bppPArgb))
                return data;

            Type pixelType = typeof(RgbaPixel);
            Rectangle bmpRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData bmpData = bitmap.LockBits(bmpRect, ImageLockMode.ReadWrite, bitmap.PixelFormat);
            int stride = bmpData.Stride;
            long scan0 = bmpData.Scan0.ToInt64();
            IntPtr pointer = new IntPtr(scan0);

            // The 64-bit formats carry an extra 2-byte sample, so the step is two bytes larger
            // than the marshalled RgbaPixel.
            int pixelSize;
            if (bitmap.PixelFormat != PixelFormat.Format48bppRgb)
                pixelSize = Marshal.SizeOf(pixelType) + 2;
            else
                pixelSize = Marshal.SizeOf(pixelType);

            long address = scan0;

            for (int line = 0; line < bitmap.Height; line++)
            {
                pointer = new IntPtr(scan0 + line * stride);
                address = pointer.ToInt64();

                for (int pix = 0; pix < bitmap.Width; pix++)
                {
                    RgbaPixel pixel = (RgbaPixel)Marshal.PtrToStructure(pointer, pixelType);

                    switch (GetChildren())
                    {
                        case LineCapStyle2.Solid2:
                            data.Write(BigEndian(pixel.Red), 0, 2);
                            data.Write(BigEndian(pixel.Green), 0, 2);
                            data.Write(BigEndian(pixel.Blue), 0, 2);
                            break;

                        case LineCapStyle2.Cmyk:
                            short cyan = 0;
                            short magenta = 0;
                            short yellow = 0;
                            short black = 0;
                            // SplitCmyk turns the 16-bit channels into four 16-bit CMYK samples.
                            SplitCmyk(pixel.Red, pixel.Green, pixel.Blue, ref cyan, ref magenta, ref yellow, ref black);
                            data.Write(BigEndian(cyan), 0, 2);
                            data.Write(BigEndian(magenta), 0, 2);
                            data.Write(BigEndian(yellow), 0, 2);
                            data.Write(BigEndian(black), 0, 2);
                            break;

                        case LineCapStyle2.Gray:
                            // Gray is the integer average of the three channels.
                            byte[] gray = BigEndian((short)((pixel.Red + pixel.Green + pixel.Blue) / 3));
                            data.Write(gray, 0, 2);
                            break;
                    }

                    address += pixelSize;
                    pointer = new IntPtr(address);
                }
            }

            bitmap.UnlockBits(bmpData);
            return data;
        }

        /// <summary>
        /// Each byte is a palette index, and one byte is read per pixel. An index past the end of
        /// the palette becomes white, or the first color of ColorTransformValue once that is set.
        /// </summary>
        private MemoryStream Read8bppIndexedPixels(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));

            MemoryStream data = new MemoryStream();

            if (bitmap.PixelFormat != PixelFormat.Format8bppIndexed)
                return data;

            Rectangle bmpRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData bmpData = bitmap.LockBits(bmpRect, ImageLockMode.ReadWrite, bitmap.PixelFormat);
            int stride = bmpData.Stride;
            long scan0 = bmpData.Scan0.ToInt64();
            IntPtr pointer = new IntPtr(scan0);
            ColorPalette palette = bitmap.Palette;
            long address = scan0;

            for (int line = 0; line < bmpRect.Height; line++)
            {
                pointer = new IntPtr(scan0 + line * stride);
                address = pointer.ToInt64();

                for (int pix = 0; pix < bmpRect.Width; pix++)
                {
                    pointer = new IntPtr(address);
                    byte index = Marshal.ReadByte(pointer);
                    Color currentColor;

                    if (index >= palette.Entries.Length)
                    {
                        if (ColorTransformValue == null)
                            currentColor = Color.White;
                        else
                            currentColor = Color.FromArgb(ColorTransformValue.get_First().Red8, ColorTransformValue.get_First().Green8, ColorTransformValue.get_First().Blue8);
                    }
                    else
                    {
                        currentColor = palette.Entries[index];

                        // The first fully transparent palette color is recorded once and then
                        // kept, for this and later reads, until Dispose clears it.
                        if ((currentColor.A == 0) && (ColorTransformValue == null))
                        {
                            ColorValue transparent = new ColorValue(currentColor);
                            ColorTransformValue = new ObjectPair(transparent, transparent);
                        }
                    }

                    WriteColor(data, currentColor);
                    address++;
                }
            }

            bitmap.UnlockBits(bmpData);
            return data;
        }

        /// <summary>
        /// Two pixels per byte, high nibble first. For a width of 5, pix takes the values 0, 2 and
        /// 4, and the third byte contributes only its high nibble.
        /// </summary>
        private MemoryStream Read4bppIndexedPixels(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 17));

            MemoryStream data = new MemoryStream();

            if (bitmap.PixelFormat != PixelFormat.Format4bppIndexed)
                return data;

            Rectangle bmpRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData bmpData = bitmap.LockBits(bmpRect, ImageLockMode.ReadWrite, bitmap.PixelFormat);
            int stride = bmpData.Stride;
            long scan0 = bmpData.Scan0.ToInt64();
            IntPtr pointer = new IntPtr(scan0);
            ColorPalette palette = bitmap.Palette;
            long address = scan0;

            for (int line = 0; line < bmpRect.Height; line++)
            {
                pointer = new IntPtr(scan0 + line * stride);
                address = pointer.ToInt64();

                for (int pix = 0; pix < bmpRect.Width; pix += 2)
                {
                    pointer = new IntPtr(address);
                    byte currentByte = Marshal.ReadByte(pointer);

                    int count;
                    // The last byte of an odd-width row holds only one pixel.
                    if (pix + 1 == bmpRect.Width)
                        count = 1;
                    else
                        count = 2;

                    for (int n = 0; n < count; n++)
                    {
                        int index;
                        if (n == 0)
                            index = (currentByte >> 4) & 15;
                        else
                            index = currentByte & 15;

                        Color currentColor;

                        if (index >= palette.Entries.Length)
                        {
                            if (ColorTransformValue == null)
                                currentColor = Color.White;
                            else
                                currentColor = Color.FromArgb(ColorTransformValue.get_First().Red8, ColorTransformValue.get_First().Green8, ColorTransformValue.get_First().Blue8);
                        }
                        else
                        {
                            currentColor = palette.Entries[index];

                            if ((currentColor.A == 0) && (ColorTransformValue == null))
                            {
                                ColorValue transparent = new ColorValue(currentColor);
                                ColorTransformValue = new ObjectPair(transparent, transparent);
                            }
                        }

                        WriteColor(data, currentColor);
                    }

                    address++;
                }
            }

            bitmap.UnlockBits(bmpData);
            return data;
        }

        /// <summary>
        /// Copies the 1-bit rows top-down and drops the padding between rows, then hands the packed
        /// rows to ImageBitPacker. Only the packer's output is written to the stream.
        /// </summary>
        private MemoryStream Read1bppPixels(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 9));

            MemoryStream data = new MemoryStream();

            if (bitmap.PixelFormat != PixelFormat.Format1bppIndexed)
                return data;

            Rectangle bmpRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData bmpData = bitmap.LockBits(bmpRect, ImageLockMode.ReadWrite, bitmap.PixelFormat);
            long scan0 = bmpData.Scan0.ToInt64();

            // bottom-up bitmaps start at the last line in memory
            if (bmpData.Stride < 0)
                scan0 += bmpData.Stride * (bitmap.Height - 1);

            // After the adjustment above, scan0 is the lowest address of the locked block, so one
            // copy of height times stride bytes covers every row.
            IntPtr pointer = new IntPtr(scan0);

            int filler = 0;
            if ((bitmap.Width & 7) != 0)
                filler = 1;

            // Bytes per row rounded up to whole pixels. A width of 10 gives 1 + 1 = 2.
            int byteWidth = bitmap.Width / 8 + filler;
            int stride = Math.Abs(bmpData.Stride);
            byte[] sourceBytes = new byte[bitmap.Height * stride];
            Marshal.Copy(pointer, sourceBytes, 0, sourceBytes.Length);

            // Rows read from a bottom-up block are reversed so that row 0 of the output is the top
            // of the image.
            if (bmpData.Stride < 0)
            {
                byte[] flipped = new byte[sourceBytes.Length];
                for (int line = bitmap.Height - 1; line >= 0; line--)
                {
                    for (int col = 0; col < stride; col++)
                        flipped[(bitmap.Height - line - 1) * stride + col] = sourceBytes[line * stride + col];
                }
                sourceBytes = flipped;
            }

            // BitArray numbers bits from the least significant bit of each byte. Reading positions
            // 7 down to 0 into masks 128 down to 1 therefore rebuilds each byte unchanged.
            BitArray sourceBits = new BitArray(sourceBytes);
            byte[] packedBytes = new byte[bitmap.Height * byteWidth];
            int lineBits = byteWidth * 8;
            int fill = 0;
            int bitWrite = 128;
            int bitValue = 0;

            for (int line = 0; line < bitmap.Height; line++)
            {
                // The source offset advances by the full stride, while the output keeps only
                // byteWidth bytes. With width 10 and stride 4, two bytes per row are kept and two
                // padding bytes are dropped.
                int lineStart = line * stride * 8;

                for (int bit = 0; bit < lineBits; bit += 8)
                {
                    int byteStart = lineStart + bit;

                    for (int shift = 7; shift >= 0; shift--)
                    {
                        if (sourceBits[byteStart + shift])
                            bitValue |= bitWrite;

                        bitWrite >>= 1;
                    }

                    packedBytes[fill] = (byte)bitValue;
                    fill++;
                    bitWrite = 128;
                    bitValue = 0;
                }
            }

            ImageBitPacker packer = new ImageBitPacker();
            byte[] result = packer.Pack(packedBytes, bitmap.Width, bitmap.Height);
            // All bytes of the packed result except the last one are written.
            data.Write(result, 0, result.Length - 1);
            bitmap.UnlockBits(bmpData);
            return data;
        }

        // expand a 5-5-5 pixel into 8 bits per channel
        private RgbPixel ReadRgb555(ref IntPtr pointer)
        {
            // The two bytes are read low byte first.
            byte low = Marshal.ReadByte(pointer);
            long address = pointer.ToInt64();
            address++;
            pointer = new IntPtr(address);
            byte high = Marshal.ReadByte(pointer);

            BitArray sourceBits = new BitArray(new byte[] { low, high });
            BitArray expandedBits = new BitArray(24);
            int target = 0;
            int last = sourceBits.Length - 1;

            // Bits 0-4 (blue), 5-9 (green) and 10-14 (red) are each moved to bits 3-7 of their own
            // output byte. Bit 15 is ignored. Each channel therefore becomes its 5-bit value times
            // 8, so 31 becomes 248.
            for (int source = 0; source < last; source++)
            {
                if (source == 0 || source == 5 || source == 10)
                    target += 3;

                expandedBits[target] = sourceBits[source];
                target++;
            }

            byte[] values = new byte[3];
            expandedBits.CopyTo(values, 0);

            RgbPixel pixel = new RgbPixel();
            pixel.Blue = values[0];
            pixel.Green = values[1];
            pixel.Red = values[2];
            return pixel;
        }

        /// <summary>
        /// Writes one pixel in the layout ColorType selects: three RGB bytes, four CMYK bytes
        /// scaled from ColorValue's 0..1 fractions, or one brightness byte. Any other type writes
        /// nothing.
        /// </summary>
        private void WritePixel(MemoryStream data, RgbPixel pixel)
        {
            ColorValue value;

            switch (GetChildren())
            {
                case LineCapStyle2.Solid2:
                    data.WriteByte(pixel.Red);
                    data.WriteByte(pixel.Green);
                    data.WriteByte(pixel.Blue);
                    return;

                case LineCapStyle2.Cmyk:
                    value = new ColorValue(pixel.Red, pixel.Green, pixel.Blue);
                    data.WriteByte((byte)(value.Cyan * 255f));
                    data.WriteByte((byte)(value.Magenta * 255f));
                    data.WriteByte((byte)(value.Yellow * 255f));
                    data.WriteByte((byte)(value.Black * 255f));
                    return;

                case LineCapStyle2.Gray:
                    value = new ColorValue(pixel.Red, pixel.Green, pixel.Blue);
                    data.WriteByte((byte)(value.Brightness * 255f));
                    return;

                default:
                    return;
            }
        }

        /// <summary>
        /// Same layout rules as the RgbPixel overload, for pixels read from 32-bit data.
        /// </summary>
        private void WritePixel(MemoryStream data, BgrPixel pixel)
        {
            ColorValue value;

            switch (GetChildren())
            {
                case LineCapStyle2.Solid2:
                    data.WriteByte(pixel.Red);
                    data.WriteByte(pixel.Green);
                    data.WriteByte(pixel.Blue);
                    return;

                case LineCapStyle2.Cmyk:
                    value = new ColorValue(pixel.Red, pixel.Green, pixel.Blue);
                    data.WriteByte((byte)(value.Cyan * 255f));
                    data.WriteByte((byte)(value.Magenta * 255f));
                    data.WriteByte((byte)(value.Yellow * 255f));
                    data.WriteByte((byte)(value.Black * 255f));
                    return;

                case LineCapStyle2.Gray:
                    value = new ColorValue(pixel.Red, pixel.Green, pixel.Blue);
                    data.WriteByte((byte)(value.Brightness * 255f));
                    return;

                default:
                    return;
            }
        }

        /// <summary>
        /// Used by the indexed readers. It throws on a null stream and writes nothing when
        /// ColorType is none of the three handled values.
        /// </summary>
        private void WriteColor(MemoryStream data, Color color)
        {
            if (data == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 3));

            switch (GetChildren())
            {
                case LineCapStyle2.Solid2:
                    data.WriteByte(color.R);
                    data.WriteByte(color.G);
                    data.WriteByte(color.B);
                    return;

                case LineCapStyle2.Cmyk:
                    ColorValue value = new ColorValue(color.R, color.G, color.B);
                    data.WriteByte((byte)(value.Cyan * 255f));
                    data.WriteByte((byte)(value.Magenta * 255f));
                    data.WriteByte((byte)(value.Yellow * 255f));
                    data.WriteByte((byte)(value.Black * 255f));
                    return;

                case LineCapStyle2.Gray:
                    // Unlike WritePixel, gray here is the plain channel average, so pure red (255,
                    // 0, 0) gives 85.
                    data.WriteByte((byte)((color.R + color.G + color.B) / 3f));
                    return;
            }
        }

        /// <summary>
        /// Throws on null. Once an owner is set, ApplyTo skips this object.
        /// </summary>
        protected internal void SetOwner(BoxElement value)
        {
            if (value == null)
                throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 4));

            Owner = value;
        }

        // convert color to CMYK
        protected void SplitCmyk(short R, short G, short B, ref short C, ref short M, ref short Y, ref short K)
        {
            // The short inputs are treated as unsigned 16-bit values, so each inverse lies between
            // 0 and 65535.
            int cyan = 65535 - (ushort)R;
            int magenta = 65535 - (ushort)G;
            int yellow = 65535 - (ushort)B;

            // Black is the smallest of the three inverted channels, and it is removed from each of
            // them below.
            int black = Math.Min(cyan, magenta);
            black = Math.Min(black, yellow);

            // Each remaining channel is rescaled to the range left above black. Pure red (65535,
            // 0, 0) gives C 0, M 65535, Y 65535 and K 0, and 65535 stored in a short keeps the bit
            // pattern 0xFFFF.
            C = (short)(int)((float)(cyan - black) / (float)(65535 - black) * 65535f);
            M = (short)(int)((float)(magenta - black) / (float)(65535 - black) * 65535f);
            Y = (short)(int)((float)(yellow - black) / (float)(65535 - black) * 65535f);
            K = (short)black;
        }

        // 16-bit image samples are written high byte first
        private static byte[] BigEndian(short sample)
        {
            // For example, 0x1234 gives the bytes 0x12 then 0x34.
            return new byte[] { (byte)(sample >> 8), (byte)sample };
        }

        /// <summary>
        /// Equal only when both came from images (HasFrames true), have the same ActiveFrame and
        /// type name, and have identical cached bytes from GetImageData. Any object built from a
        /// stream never compares equal.
        /// </summary>
        internal bool EqualsImage(EncodedImage sourceImageObject)
        {
            if (sourceImageObject == null)
                return false;

            if (!GetItems())
                return false;

            if (GetItems() != sourceImageObject.GetItems())
                return false;

            if (GetFrameCount() != sourceImageObject.GetFrameCount())
                return false;

            if (GetTypeName() != sourceImageObject.GetTypeName())
                return false;

            // GetImageData fills the cache on first use, so the repeated calls in the loop reuse
            // one array per object.
            if (GetImageData().Length != sourceImageObject.GetImageData().Length)
                return false;

            bool equal = true;
            int length = GetImageData().Length;

            for (int index = 0; index < length; index++)
            {
                if (GetImageData()[index] != sourceImageObject.GetImageData()[index])
                {
                    equal = false;
                    break;
                }
            }

            return equal;
        }

        // read the number of color components from the JPEG start of scan segment
        private LineCapStyle2 DetectJpegColorType(MemoryStream data)
        {
            // Works on the stream's underlying buffer from offset 0, so the stream must start with
            // the JPEG. Position is neither used nor changed.
            int position = 0;
            int markerSize = 2;
            byte[] buffer = data.GetBuffer();

            // start of image
            if (BitConverter.ToUInt16(buffer, position) != 0xD8FF)
                return GetChildren();

            // On a little-endian machine BitConverter reads the marker bytes FF D8 as 0xD8FF, and
            // the checks below rely on that order. A file that does not start with an FF E0
            // segment right after this keeps the current ColorType.
            position += markerSize;

            // application segment
            if (BitConverter.ToUInt16(buffer, position) != 0xE0FF)
                return GetChildren();

            while (true)
            {
                // Each step moves from a marker to its big-endian length field, swaps the length
                // to host order, and jumps past the segment to the next marker.
                position += markerSize;
                int segmentLength = BitConverter.ToUInt16(buffer, position);
                // Swaps the two bytes. For example, the bytes 00 10 read as 0x1000 become 16.
                segmentLength = (segmentLength >> 8) | ((segmentLength << 8) & 0xFFFF);
                position += segmentLength;
                ushort marker = BitConverter.ToUInt16(buffer, position);

                if (marker == 0xDAFF)
                {
                    // Skips the scan marker and its two-byte length to reach the component-count
                    // byte.
                    position += markerSize + 2;

                    switch (buffer[position])
                    {
                        case 1:
                            return LineCapStyle2.Gray;

                        case 3:
                            return LineCapStyle2.Solid2;

                        case 4:
                            return LineCapStyle2.Cmyk;
                    }
                }
                else if (marker == 0xD9FF)
                {
                    return GetChildren();
                }
            }
        }
    }
}
