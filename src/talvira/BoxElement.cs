/*
 * Builds a PDF Form XObject from a rectangle and buffered content. The element holds its bounds, a
 * resource name taken from the owning document, a lazily created graphics writer and a resources
 * node until ApplyTo runs. ApplyTo first inserts a rectangle command for the bounds at the head of
 * the buffered children. It then puts the Type, Subtype, Name, BBox and Resources entries, adds a
 * Matrix entry when a transform is set, and only then hands the writer to the base buffer. The
 * IPlaceableElement margins and outline all report zero.
 */
using EvoPdf;
using System;
using System.Drawing;

namespace talvira
{
    internal class BoxElement : ContentBuffer, IPlaceableElement, IBoundedElement
    {
        /// <summary>
        /// Holds the resource name. It is set by the private constructor, so every instance built
        /// through a public constructor has one.
        /// </summary>
        private ViewerPreference name;

        private RectangleF bounds;

        private TransformBuilder transform;

        private OutlineNode offset;

        private IPdfGraphics graphics;

        private Document2 document;

        private object tag;

        private System.Collections.ArrayList children;

        public PointF Location()
        {
            return this.bounds.Location;
        }

        public void SetLocation(PointF location)
        {
            if (this.bounds.Location != location)
            {
                this.bounds.Location = location;
            }
        }

        public SizeF Size()
        {
            return this.bounds.Size;
        }

        public void set_BoundsSize(SizeF size)
        {
            if (this.bounds.Size != size)
            {
                this.bounds.Size = size;
            }
        }

        public RectangleF Bounds()
        {
            return this.bounds;
        }

        public void SetBounds(RectangleF value)
        {
            if (this.bounds != value)
            {
                this.bounds = value;
            }
        }

        /// <summary>
        /// Created on first call and cached, bound to this element's document and to this element
        /// as its placement target. AddBoundsCommand relies on the cached object being a
        /// ContentStreamWriter.
        /// </summary>
        public IPdfGraphics Metadata()
        {
            if (this.graphics == null)
            {
                this.graphics = new ContentStreamWriter(this.document, (IPlaceableElement)this);
            }
            return this.graphics;
        }

        /// <summary>
        /// Creates an empty node on first access, so the Resources entry always has a value.
        /// </summary>
        OutlineNode IPlaceableElement.Offset()
        {
            if (this.offset == null)
            {
                this.offset = new OutlineNode();
            }
            return this.offset;
        }

        void IPlaceableElement.Style(OutlineNode value)
        {
            if ((object)this.offset != (object)value)
            {
                this.offset = value;
            }
        }

        float IPlaceableElement.Left()
        {
            return 0f;
        }

        float IPlaceableElement.Top()
        {
            return 0f;
        }

        float IPlaceableElement.Right()
        {
            return 0f;
        }

        float IPlaceableElement.Bottom()
        {
            return 0f;
        }

        public Vector4 Outline()
        {
            return Vector4.Zero();
        }

        ElementCollection2 IPlaceableElement.Anchor()
        {
            return base.GetChildren();
        }

        /// <summary>
        /// Returns null when no name has been set.
        /// </summary>
        protected internal string GetText()
        {
            if (!ViewerPreference.AreEqual(this.name, null))
            {
                return this.name.GetName();
            }
            return null;
        }

        /// <summary>
        /// Replaces the name only when none exists or the text differs, so setting the same text
        /// keeps the existing object.
        /// </summary>
        protected internal void HasName(string value)
        {
            if (ViewerPreference.AreEqual(this.name, null) || this.name.GetName() != value)
            {
                this.name = new ViewerPreference(value);
            }
        }

        protected internal ViewerPreference GetTextRun()
        {
            return this.name;
        }

        protected internal TransformBuilder GetContainer()
        {
            return this.transform;
        }

        protected internal void SetTag(object value)
        {
            this.tag = value;
        }

        private IPlaceableElement AsPlaceable()
        {
            return this;
        }

        public System.Collections.ArrayList GetChildren2()
        {
            if (this.children == null)
            {
                this.children = new System.Collections.ArrayList();
            }
            return this.children;
        }

        /// <summary>
        /// Every public constructor ends here, so each element receives a fresh resource name from
        /// its document.
        /// </summary>
        private BoxElement(Document2 document)
        {
            this.document = document;
            this.HasName(this.document.CreateResourceName());
        }

        /// <summary>
        /// Places the box at the origin: a size of 100 by 50 gives bounds (0, 0, 100, 50), which
        /// later becomes the BBox.
        /// </summary>
        public BoxElement(Document2 document, SizeF size)
            : this(document, new RectangleF(new PointF(0f, 0f), size))
        {
        }

        public BoxElement(Document2 document, RectangleF bounds)
            : this(document)
        {
            this.bounds = bounds;
        }

        IPlaceableElement IPlaceableElement.WithVisibility(bool visible)
        {
            return this;
        }

        public override void ApplyTo(ObjectStreamWriter writer)
        {
            // A null writer throws before any entry or command is added.
            if (writer == null)
            {
                throw new Exception(ViewerPreferences.DecryptString("", 3));
            }
            // The entries and the rectangle command must be in place before the base class writes,
            // or they would be missing from the output.
            this.PrepareEntries();
            this.WriteTrailingEntries();
            base.ApplyTo(writer);
        }

        private void PrepareEntries()
        {
            this.AddBoundsCommand();
            this.WriteTypeEntry();
            this.WriteSubtypeEntry();
            this.WriteNameEntry();
            this.WriteBoundsEntry();
            this.WriteOffsetEntry();
        }

        private void WriteTrailingEntries()
        {
            this.WriteMatrixEntry();
        }

        private void AddBoundsCommand()
        {
            // Uses the location and size current at this call, so moving or resizing afterwards
            // does not change a command already inserted. Inserting at index 0 puts the rectangle
            // ahead of any content already buffered.
            ElementWrapper command = (this.Metadata() as ContentStreamWriter).CreateRectangleCommand(this.Location().X, this.Location().Y, this.Size().Width, this.Size().Height);
            ((IPlaceableElement)this).Anchor().InsertItem(0, command);
        }

        private void WriteTypeEntry()
        {
            ViewerPreference value = CreateName("XObject");
            this.Put("Type", value);
        }

        private void WriteSubtypeEntry()
        {
            ViewerPreference value = CreateName("Form");
            this.Put("Subtype", value);
        }

        private void WriteNameEntry()
        {
            ViewerPreference value = CreateName(this.GetText());
            this.Put("Name", value);
        }

        private void WriteBoundsEntry()
        {
            // The BBox is built from the whole bounds rectangle, including its location, not just
            // its size.
            BoundedElement value = new BoundedElement(this.Bounds());
            this.Put("BBox", value);
        }

        private void WriteMatrixEntry()
        {
            // No Matrix entry is written unless a transform is present.
            if (this.GetContainer() != null)
            {
                this.Put("Matrix", (IStreamState)ConversionHelper.ToMatrixData(this.GetContainer().Transform()));
            }
        }

        private void WriteOffsetEntry()
        {
            // Goes through the interface accessor, which creates an empty node if none was
            // assigned.
            this.Put("Resources", (IStreamState)this.AsPlaceable().Offset());
        }
    }
}
