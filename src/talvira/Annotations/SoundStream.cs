/*
 * Reads a whole WAVE file, from a stream or from a path, into a WaveFile when constructed. On
 * write, it fills the sound stream dictionary from the wave's fields and uses the sample bytes as
 * the stream data.
 */
using System.IO;

namespace talvira
{
	internal class SoundStream : ContentBuffer
	{
		private WaveFile wave;

		public SoundStream(Stream stream)
		{
			this.wave = WaveFile.Read(stream);
		}

		public SoundStream(string path)
		{
			// The file is closed as soon as it has been read, so later writes need only the parsed
			// WaveFile.
			using (FileStream stream = File.OpenRead(path))
			{
				this.wave = WaveFile.Read(stream);
			}
		}

		public WaveFile Wave
		{
			get { return this.wave; }
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			this.Put("Type", new ViewerPreference("Sound"));
			this.Put("R", new PdfNumber((long)this.wave.SampleRate));
			this.Put("C", new PdfNumber((long)this.wave.Channels));
			this.Put("B", new PdfNumber((long)this.wave.BitsPerSample));
			// The encoding enum member's name becomes the E value, for example Signed or ALaw.
			this.Put("E", new ViewerPreference(this.wave.Encoding.ToString()));
			this.SetData(this.wave.Samples);
			base.ApplyTo(writer);
		}
	}
}
