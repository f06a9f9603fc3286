/*
 * Abstract base that holds a graphics context, an optional state object and a lazily created
 * metafile enumeration callback, and decodes numbers from raw byte arrays. Subclasses supply the
 * callback through GetEnumerateProc, which is called on first request and cached while non-null.
 * The aliasing members forward to the same getters and setters.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
namespace talvira
{
	internal abstract class GraphicsHandleBase : IDisposable
	{
		/// <summary>
		/// Cached result of GetEnumerateProc; null means it was never created or Dispose cleared
		/// it.
		/// </summary>
		private Graphics.EnumerateMetafileProc metafileProc;

		private IGraphicsContext context;

		private object state;

		/// <summary>
		/// Byte widths from Marshal.SizeOf (int 4, short 2, float 4); ReadNumber compares its size
		/// argument against these to choose a decoding.
		/// </summary>
		protected static readonly int IntSize;

		protected static readonly int ShortSize;

		protected static readonly int FloatSize;

		public Graphics.EnumerateMetafileProc GetMetafileProc()
		{
			if (metafileProc == null)
			{
				metafileProc = GetEnumerateProc();
			}
			return metafileProc;
		}

		public IGraphicsContext GetContext()
		{
			return context;
		}

		public void SetContext(IGraphicsContext A_0)
		{
			// Null is rejected with an exception, so only Dispose can clear the context.
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("䁾憀暂档", 10));
			}
			if (context != A_0)
			{
				context = A_0;
			}
		}

		public object GetState()
		{
			return state;
		}

		public IGraphicsContext GetGraphics() => GetContext();

		public IGraphicsContext ᜄ() => GetContext();

		public IGraphicsContext Source => GetContext();

		public void SetSource(IGraphicsContext A_0) => SetContext(A_0);

		public Graphics.EnumerateMetafileProc EnumerateCallback => GetMetafileProc();

		public object Content => GetState();

		static GraphicsHandleBase()
		{
			IntSize = Marshal.SizeOf(typeof(int));
			ShortSize = Marshal.SizeOf(typeof(short));
			FloatSize = Marshal.SizeOf(typeof(float));
		}

		protected abstract Graphics.EnumerateMetafileProc GetEnumerateProc();

		/// <summary>
		/// Clears the cached callback and the context but leaves state as it is.
		/// </summary>
		public virtual void Dispose()
		{
			metafileProc = null;
			context = null;
		}

		protected internal static void CheckResult(bool A_0)
		{
			if (!A_0)
			{
				Kernel32Native.GetLastError();
			}
		}

		protected internal static void ᜃ(bool A_0) => CheckResult(A_0);

		protected internal static void EnsureSuccess(bool A_0) => CheckResult(A_0);

		protected float ᜃ(byte[] A_0, int A_1, int A_2) => ReadNumber(A_0, A_1, A_2);

		/// <summary>
		/// Example: ReadNumber(bytes, 8, 2) reads a signed 16-bit value at offset 8 and widens it
		/// to float. A size of 4 reads a single, and any other size returns 0.
		/// </summary>
		protected float ReadNumber(byte[] A_0, int A_1, int A_2)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("☊搼敎攀弲瘴››", 15));
			}
			float result = 0f;
			if (A_2 == ShortSize)
			{
				result = BitConverter.ToInt16(A_0, A_1);
			}
			else if (A_2 == FloatSize)
			{
				result = BitConverter.ToSingle(A_0, A_1);
			}
			return result;
		}
	}
}
