/*
 * Defines argument objects for page opening, clicks, resizing and page changes, a registry that
 * holds one multicast handler list per event, and a pair of cursors for walking segmented numeric
 * path data. Handlers are added and removed through lock-free compare-and-swap loops, and the ᜄ
 * overloads invoke the matching handler list with an argument object. Three of those overloads
 * raise the CallbackDepth of the Document2 carried in the arguments for the length of the call and
 * restore it in a finally block. PathData picks the current ItemCursor by Index, and NumberCursor
 * hands out doubles one at a time until its array runs out.
 */
using System;
using System.Drawing;
using System.Threading;

namespace talvira
{
	internal class PageChangedArgs
	{
		/// <summary>
		/// The -1 field initializer is always overwritten here, so Page reports exactly what the
		/// caller passed.
		/// </summary>
		public PageChangedArgs(int page)
		{
			this.page = page;
		}

		public int Page
		{
			get
			{
				return this.page;
			}
		}

		private int page = -1;
	}

	internal class ResizeArgs
	{
		/// <summary>
		/// Width and height are not adjacent in this parameter list, so callers must pass width,
		/// bounds, height, owner in that order.
		/// </summary>
		public ResizeArgs(int width, RectangleF bounds, int height, Document2 owner)
		{
			this.width = width;
			this.bounds = bounds;
			this.height = height;
			this.owner = owner;
		}

		public RectangleF Bounds
		{
			get
			{
				return this.bounds;
			}
		}

		public int Width
		{
			get
			{
				return this.width;
			}
		}

		public int Height
		{
			get
			{
				return this.height;
			}
		}

		public Document2 Owner
		{
			get
			{
				return this.owner;
			}
		}

		private Document2 owner;

		private RectangleF bounds = RectangleF.Empty;

		private int width = -1;

		private int height = -1;
	}

	internal class PageEvents
	{
		/// <summary>
		/// Builds a new combined list from a snapshot and stores it only if the field still holds
		/// that snapshot. If another thread changed the field in between, CompareExchange returns
		/// the newer value, and the loop retries from it so neither change is lost.
		/// </summary>
		public void AddOpening(ConversionCallbackOne handler)
		{
			ConversionCallbackOne current = this.opening;
			ConversionCallbackOne previous;
			do
			{
				previous = current;
				ConversionCallbackOne combined = (ConversionCallbackOne)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange<ConversionCallbackOne>(ref this.opening, combined, previous);
			}
			while ((object)current != (object)previous);
		}

		/// <summary>
		/// Same retry loop as the add methods. Delegate.Remove returns the list unchanged when the
		/// handler is absent and yields null once the last handler is removed, which makes the
		/// raising method skip the call.
		/// </summary>
		public void RemoveOpening(ConversionCallbackOne handler)
		{
			ConversionCallbackOne current = this.opening;
			ConversionCallbackOne previous;
			do
			{
				previous = current;
				ConversionCallbackOne remaining = (ConversionCallbackOne)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange<ConversionCallbackOne>(ref this.opening, remaining, previous);
			}
			while ((object)current != (object)previous);
		}

		public void AddClicked(ClickedHandler handler)
		{
			ClickedHandler current = this.clicked;
			ClickedHandler previous;
			do
			{
				previous = current;
				ClickedHandler combined = (ClickedHandler)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange<ClickedHandler>(ref this.clicked, combined, previous);
			}
			while ((object)current != (object)previous);
		}

		public void RemoveClicked(ClickedHandler handler)
		{
			ClickedHandler current = this.clicked;
			ClickedHandler previous;
			do
			{
				previous = current;
				ClickedHandler remaining = (ClickedHandler)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange<ClickedHandler>(ref this.clicked, remaining, previous);
			}
			while ((object)current != (object)previous);
		}

		public void AddResized(ConversionCallbackThree handler)
		{
			ConversionCallbackThree current = this.resized;
			ConversionCallbackThree previous;
			do
			{
				previous = current;
				ConversionCallbackThree combined = (ConversionCallbackThree)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange<ConversionCallbackThree>(ref this.resized, combined, previous);
			}
			while ((object)current != (object)previous);
		}

		public void RemoveResized(ConversionCallbackThree handler)
		{
			ConversionCallbackThree current = this.resized;
			ConversionCallbackThree previous;
			do
			{
				previous = current;
				ConversionCallbackThree remaining = (ConversionCallbackThree)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange<ConversionCallbackThree>(ref this.resized, remaining, previous);
			}
			while ((object)current != (object)previous);
		}

		public void AddPageChanged(ConversionCallbackFour handler)
		{
			ConversionCallbackFour current = this.pageChanged;
			ConversionCallbackFour previous;
			do
			{
				previous = current;
				ConversionCallbackFour combined = (ConversionCallbackFour)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange<ConversionCallbackFour>(ref this.pageChanged, combined, previous);
			}
			while ((object)current != (object)previous);
		}

		public void RemovePageChanged(ConversionCallbackFour handler)
		{
			ConversionCallbackFour current = this.pageChanged;
			ConversionCallbackFour previous;
			do
			{
				previous = current;
				ConversionCallbackFour remaining = (ConversionCallbackFour)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange<ConversionCallbackFour>(ref this.pageChanged, remaining, previous);
			}
			while ((object)current != (object)previous);
		}

		/// <summary>
		/// Raises the opening event only when at least one handler is registered.
		/// </summary>
		public void ᜄ(OpeningArgs args)
		{
			if (this.opening != null)
			{
				try
				{
					args.Source.CallbackDepth++;
					// Every handler in the list receives the same args object, so a Cancel value
					// set by one handler is visible to the handlers that run after it and to
					// whoever created args.
					this.opening(args);
				}
				finally
				{
					// Runs even if a handler throws, so the depth counter returns to its earlier
					// value while the exception still propagates.
					args.Source.CallbackDepth--;
				}
			}
		}

		public void ᜄ(ClickArgs args)
		{
			if (this.clicked != null)
			{
				try
				{
					args.Target.CallbackDepth++;
					this.clicked(args);
				}
				finally
				{
					args.Target.CallbackDepth--;
				}
			}
		}

		public void ᜄ(ResizeArgs args)
		{
			if (this.resized != null)
			{
				try
				{
					args.Owner.CallbackDepth++;
					this.resized(args);
				}
				finally
				{
					args.Owner.CallbackDepth--;
				}
			}
		}

		/// <summary>
		/// Unlike the other three overloads, this one changes no CallbackDepth, because
		/// PageChangedArgs carries no Document2.
		/// </summary>
		public void ᜄ(PageChangedArgs args)
		{
			if (this.pageChanged != null)
			{
				this.pageChanged(args);
			}
		}

		private ConversionCallbackOne opening;

		private ClickedHandler clicked;

		private ConversionCallbackThree resized;

		private ConversionCallbackFour pageChanged;
	}

	internal class OpeningArgs
	{
		/// <summary>
		/// Cancel starts false and is the only member that can change after construction.
		/// </summary>
		public OpeningArgs(bool isLocked, int pageIndex, Document2 source)
		{
			this.isLocked = isLocked;
			this.pageIndex = pageIndex;
			this.source = source;
		}

		public bool Cancel
		{
			get
			{
				return this.cancel;
			}
			set
			{
				this.cancel = value;
			}
		}

		public int PageIndex
		{
			get
			{
				return this.pageIndex;
			}
		}

		public bool IsLocked
		{
			get
			{
				return this.isLocked;
			}
		}

		public Document2 Source
		{
			get
			{
				return this.source;
			}
		}

		private bool cancel;

		private bool isLocked;

		private Document2 source;

		private int pageIndex = -1;
	}

	internal class ClickArgs
	{
		/// <summary>
		/// Column and row are split by the area argument, so the argument order matters at every
		/// call site.
		/// </summary>
		public ClickArgs(int column, RectangleF area, int row, Document2 target)
		{
			this.column = column;
			this.area = area;
			this.row = row;
			this.target = target;
		}

		public RectangleF Area
		{
			get
			{
				return this.area;
			}
		}

		public int Column
		{
			get
			{
				return this.column;
			}
		}

		public int Row
		{
			get
			{
				return this.row;
			}
		}

		public Document2 Target
		{
			get
			{
				return this.target;
			}
		}

		private Document2 target;

		private RectangleF area = RectangleF.Empty;

		private int column = -1;

		private int row = -1;
	}

	internal class PathData
	{
		/// <summary>
		/// Returns the segment at Index, or throws with a message from DecryptString when Index is
		/// at or past the end. For example, with three segments, Index 3 throws.
		/// </summary>
		public ItemCursor CurrentSegment()
		{
			if (this.Index < this.Segments.Length)
			{
				return this.Segments[this.Index];
			}
			throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 12));
		}

		/// <summary>
		/// Fails in the same way as CurrentSegment when Index is out of range.
		/// </summary>
		public NumberCursor GetCursor()
		{
			return this.CurrentSegment().GetCurrent();
		}

		public bool IsVisible = true;

		public Size Offset = Size.Empty;

		public bool HierarchicalBookmarks = true;

		public bool EnhancedGraphicsQuality = true;

		public bool TextOnly;

		public bool IsFilled;

		public bool IsStroked;

		public int Index;

		public ItemCursor[] Segments;

		public bool NoSizeElements;

		public bool SkipPagination;

		public bool InsertNewPages;

		/// <summary>
		/// PageIndex reads and writes Index, so setting it changes which segment CurrentSegment
		/// returns. PageSize reads and writes Offset.
		/// </summary>
		public int PageIndex { get { return this.Index; } set { this.Index = value; } }
		public Size PageSize { get { return this.Offset; } set { this.Offset = value; } }
		public bool ᜀ { get { return this.IsVisible; } }
		public bool ᜂ { get { return this.IsFilled; } }
		/// <summary>
		/// ᜂ and CenterWindow both return IsFilled, so they always agree.
		/// </summary>
		public bool CenterWindow { get { return this.IsFilled; } }
		public bool ᜃ { get { return this.IsStroked; } }
		/// <summary>
		/// Coordinates and Generator both return exactly what GetCursor returns.
		/// </summary>
		public NumberCursor Coordinates() { return this.GetCursor(); }
		public NumberCursor Generator() { return this.GetCursor(); }
		public ItemCursor Markers() { return this.CurrentSegment(); }
	}

	internal class NumberCursor
	{
		public NumberCursor(double[] values)
		{
			this.values = values;
		}

		/// <summary>
		/// Returns the value at position and then advances. For example, with values {1.5, 2.0},
		/// the first call returns 1.5, the second returns 2.0, and a third call throws.
		/// </summary>
		public double Next()
		{
			if (this.position >= this.values.Length)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 19));
			}
			double result = this.values[this.position];
			this.position++;
			return result;
		}

		public double NextValue()
		{
			return this.Next();
		}

		/// <summary>
		/// Both fields are public, and nothing here resets position, so a cursor walks its array
		/// only once unless outside code rewinds it.
		/// </summary>
		public double[] values;

		public int position;
	}
}
