/*
 * Annotates a page with a SoundStream, referenced under Sound. Resolution, LineWidth, Stroke and
 * Border read and write the wave's sample rate, bits per sample, encoding and channel count
 * directly. Changes therefore reach the R, B, E and C entries when the stream is written.
 */
using System.Drawing;

namespace talvira
{
	internal class SoundAnnotation : PageElement2, IEncryptionSettings, IVisualElement
	{
		private SoundStream sound;

		private AudioDevice icon;

		public SoundAnnotation(RectangleF bounds, IRenderOptions page, SoundStream sound) : base(page, bounds)
		{
			this.sound = sound;
			this.Put("Sound", new Wrapper(sound));
		}

		public override AnnotationType Parent()
		{
			return AnnotationType.Sound;
		}

		public int Resolution
		{
			get { return this.sound.Wave.SampleRate; }
			set { this.sound.Wave.SampleRate = value; }
		}

		public int LineWidth
		{
			get { return this.sound.Wave.BitsPerSample; }
			set { this.sound.Wave.BitsPerSample = value; }
		}

		public Stroke Stroke
		{
			get { return this.sound.Wave.Encoding; }
			set { this.sound.Wave.Encoding = value; }
		}

		public ToolMode Border
		{
			// Channels is cast to ToolMode, so a stereo wave gives the ToolMode value 2.
			get { return (ToolMode)this.sound.Wave.Channels; }
			set { this.sound.Wave.Channels = (int)value; }
		}

		public AudioDevice PageRef
		{
			get { return this.icon; }
			set { this.icon = value; }
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			// PageRef is written as the Name entry through ToString just before the base
			// dictionary is emitted.
			this.Put("Name", new ViewerPreference(this.icon.ToString()));
			base.ApplyTo(writer);
		}
	}
}
