/*
 * Builds a file attachment annotation for a page. The constructor checks the file reference and
 * stores it under the "FS" key. ApplyTo turns the current attachment kind into a string, stores it
 * under "Name", then passes the writer to the base class, so the kind can change freely until
 * writing.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using EvoPdf;

namespace talvira
{
    internal class FileAttachmentAnnotation : PageElement2, IAttachable, IVisualElement
    {
        private AttachmentKind attachmentKind;

        [SpecialName]
        public override AnnotationType Parent()
        {
            return AnnotationType.FileAttachment;
        }

        [SpecialName]
        public AttachmentKind Attachment()
        {
            return this.attachmentKind;
        }

        [SpecialName]
        public void SetAttachment(AttachmentKind kind)
        {
            if (this.attachmentKind != kind)
            {
                this.attachmentKind = kind;
            }
        }

        /// <summary>
        /// Forwards to SetAttachment, so both paths share the same unchanged-value check.
        /// </summary>
        public void ឯ(AttachmentKind kind) { this.SetAttachment(kind); }

        public FileAttachmentAnnotation(RectangleF rectangle, IRenderOptions options, FileReference fileReference) : base(options, rectangle)
        {
            this.SetFileReference(fileReference);
        }

        public override void ApplyTo(ObjectStreamWriter writer)
        {
            if (writer == null)
            {
                throw new Exception(ViewerPreferences.DecryptString("㩓彥嘽垧播ᑪ", 19));
            }
            // Reading the kind here, not in the setter, means the last kind set before writing is
            // the one emitted.
            this.WriteAttachmentKind();
            base.ApplyTo(writer);
        }

        private void SetFileReference(FileReference fileReference)
        {
            if (fileReference == null)
            {
                // Throwing before the Put call means a null reference leaves no "FS" entry.
                throw new Exception(ViewerPreferences.DecryptString("Ꮚ⓬▞▀☢ᩖᥘ㙜嵞垠", 12));
            }
            Wrapper wrapper = new Wrapper(fileReference);
            this.Put("FS", wrapper);
        }

        private void WriteAttachmentKind()
        {
            string value = ConversionHelper.EnumToString(this.Attachment());
            ViewerPreference value2 = new ViewerPreference(value);
            this.Put("Name", value2);
        }
    }
}
