/*
 * Keeps the state used while a metafile's records are enumerated. The constructor stores the
 * metafile type and writer options and copies two flags from the options' actions.
 * GetEnumerateProc gives the base a callback bound to PlayRecord, and Dispose releases the owned
 * DeviceContext after the base.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Permissions;

using talvira;

namespace talvira
{
	internal partial class PathRenderer : GraphicsHandleBase
	{
		private MetafileType metafileType;
		private IPdfWriterOptions context;
        private Boolean isAdvanced;
        private Boolean hasClip;

        private DeviceContext GetCanvas()
        {
            return this.state;
        }

        private DeviceContext state = new DeviceContext();
        private SizeF size = SizeF.Empty;
        public PathRenderer(MetafileType A_0, IPdfWriterOptions A_1)
        {
            this.metafileType = A_0;
            this.context = A_1;
            // Both flags stay false unless the options and their actions are non-null.
            if (A_1 != null && A_1.Actions() != null)
            {
                this.isAdvanced = A_1.Actions().ᜂ;
                this.hasClip = A_1.Actions().ᜃ;
            }
        }
		public override void Dispose()
		{     
            base.Dispose();
            // Setting state to null lets a second Dispose skip it, but afterwards GetCanvas
            // returns null.
            if (this.state != null)
            {
                this.state.Dispose();
                this.state = null;
            }
		}

        protected override Graphics.EnumerateMetafileProc GetEnumerateProc()
        {
            return new Graphics.EnumerateMetafileProc(this.PlayRecord);
        }
    }
}
