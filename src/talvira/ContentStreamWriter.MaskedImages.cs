/*
 * Places an image item together with a mask item into the content stream, slicing it across pages
 * when it is taller than the space left. LayoutItem and LayoutImage forward to
 * LayoutItemWithOptions and LayoutImageClipped, and both of those end in LayoutCore after checking
 * for null arguments. LayoutCore draws one slice per page and raises page events through
 * options.Pages() before, during and after each slice. If an opening event is cancelled, entries
 * added to document.lu() since the call began are removed and null is returned.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal partial class ContentStreamWriter : IPdfGraphics, IGraphicsContext2
	{
		/// <summary>
		/// Passing null options means LayoutCore will not continue past the first page, because
		/// secured is false.
		/// </summary>
		public IImageItem LayoutItem(PointF location, SizeF size, IImageItem item, IImageItem mask)
		{
			int key = 3;
			if (item == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", key));
			}
			if (mask == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", key));
			}
			return this.LayoutItemWithOptions(location, size, item, mask, null);
		}

		public IImageItem LayoutImage(PointF location, SizeF size, Image image, Image mask, IPdfWriterOptions options)
		{
			int key = 1;
			if (image == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("综璨ꠘ\u200eᙾ⍨", key));
			}
			if (mask == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("综璨ꠘ\u200eᙾ⍨", key));
			}
			// RectangleF.Empty is replaced per slice only when options.Encrypted() holds and
			// options.Linearized() does not.
			return this.LayoutImageClipped(location, size, image, mask, options, RectangleF.Empty);
		}

		public IImageItem LayoutImageClipped(PointF location, SizeF size, Image image, Image mask, IPdfWriterOptions options, RectangleF clip)
		{
			int key = 19;
			if (image == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("\u8a55玑\uabd8\u200a်攪", key));
			}
			if (mask == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("综璨ꠘ\u200eᙾ⍨", key));
			}
			// The images are cloned before wrapping, so the items handed to LayoutCore hold their
			// own copies and not the caller's Image objects.
			Image imageCopy = image.Clone() as Image;
			Image maskCopy = mask.Clone() as Image;
			IImageItem item = ViewerFactory.Wrap(imageCopy);
			IImageItem maskItem = ViewerFactory.Wrap(maskCopy);
			return this.LayoutCore(location, size, item, maskItem, options, clip);
		}

		public IImageItem LayoutItemWithOptions(PointF location, SizeF size, IImageItem item, IImageItem mask, IPdfWriterOptions options)
		{
			int key = 16;
			if (item == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", key));
			}
			if (mask == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", key));
			}
			return this.LayoutCore(location, size, item, mask, options, RectangleF.Empty);
		}

		public IImageItem LayoutCore(PointF location, SizeF size, IImageItem item, IImageItem mask, IPdfWriterOptions options, RectangleF clip)
		{
			int key = 9;
			if (item == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("⑓㫝䕙ﯝ㼡࣍ᑭ徫夵䯡图ࡳ႕媱ㅥ暥㘳ᓵ夿㷕敡䶓⨙㵛䠝ᯟ∑䄳섵䤻Ꮍᐟ潝᧯뾈㏊嘳唽䞯٧呕ﱈỊ", key));
			}
			if (mask == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("⑓㫝䕙哏夵儳葵㇡㔯余塖㋶÷䂜㪈㕴汾䠍ᑿ堸б熦夰䌲⦔若冈ṟ秦緔あʐ", key));
			}
			// Continuing onto further pages requires both secured and continueOnNextPage.
			bool secured = options != null && options.Secured();
			float available = this.ComputeAvailableWidthInContext(location.Y, options);
			IPdfGraphics graphics = this;
			IPlaceableElement element = this.context;
			bool hasActions = options != null && options.Actions() != null && options.Actions().InsertNewPages;
			float offset = 0f;
			// A height of zero or less falls back to the item's own height, converted with
			// ConversionHelper.ConvertUnits.
			float totalHeight = size.Height <= 0f
				? ConversionHelper.ConvertUnits((float)item.GetHeight(), BlendMode.ᜅ, this.GetRenderMode())
				: size.Height;

			// Without options, continuation is allowed. Otherwise options.Compressed() decides,
			// and options.Linearized() always turns it off.
			bool continueOnNextPage = true;
			if (options != null)
			{
				continueOnNextPage = options.Compressed();
				if (options.Linearized())
				{
					continueOnNextPage = false;
				}
			}

			// The count is taken before any page can be added, so a cancelled first opening can
			// trim back to this size.
			int pageCount = this.document.lu().Count;
			if (element is IRenderOptions)
			{
				int currentPage = this.document.lu().te(element as IRenderOptions);
				OpeningArgs firstOpening = new OpeningArgs(false, currentPage, this.document);
				if (options != null && options.Pages() != null)
				{
					options.Pages().ᜄ(firstOpening);
				}
				if (firstOpening.Cancel)
				{
					int removeFrom = pageCount;
					// removeFrom never changes, so the loop ends only when the count of lu() drops
					// to removeFrom.
					while (removeFrom < this.document.lu().Count)
					{
						this.document.lu().tf(this.document.lu().sr(removeFrom));
					}
					return null;
				}
			}

			int pageIndex = -1;
			bool firstSlice = true;
			while (offset < totalHeight)
			{
				ContentStreamWriter writer = graphics as ContentStreamWriter;
				// For example, with totalHeight 1500 and available 800, the first slice is 800
				// high and offset becomes 800. The next slice is the smaller of the new page's
				// available space and 700.
				float sliceHeight = Math.Min(available, totalHeight - offset);
				// Only the first slice starts at the caller's location. Later slices start at Y 0
				// on their page.
				RectangleF sliceBounds = new RectangleF(firstSlice ? location : new PointF(location.X, 0f), new SizeF(size.Width, sliceHeight));
				if (options != null && options.Encrypted() && !options.Linearized())
				{
					clip = sliceBounds;
				}
				if (element is IRenderOptions)
				{
					pageIndex = this.document.lu().te(element as IRenderOptions);
				}
				if (options != null)
				{
					options.Bounds(sliceBounds);
					options.MaxWidth(pageIndex);
				}
				ClickArgs placed = new ClickArgs(pageIndex, sliceBounds, -1, this.document);
				if (options != null && options.Pages() != null)
				{
					options.Pages().ᜄ(placed);
				}
				if (item.IsValid())
					writer.FitElementSize(location, item, new Size(item.GetWidth(), item.GetHeight()), size, options, clip);
				else
					writer.RenderShape(location, size, item, mask, options, clip);
				ResizeArgs resized = new ResizeArgs(pageIndex, sliceBounds, -1, this.document);
				if (options != null && options.Pages() != null)
				{
					options.Pages().ᜄ(resized);
				}

				// With continuation off, or when the context is not IRenderOptions, only one slice
				// is drawn.
				if (!continueOnNextPage || !(this.context is IRenderOptions))
				{
					return item;
				}
				// Offset grows by the full available space rather than by sliceHeight. The two
				// differ only on the last slice, after which the loop exits.
				offset += available;
				if (!secured || !(offset < totalHeight))
				{
					return item;
				}

				bool isNewPage = false;
				pageCount = this.document.lu().Count;
				if (element is IRenderOptions)
				{
					int nextPage = this.document.lu().te(element as IRenderOptions) + 1;
					// A page counts as new when actions force page insertion or the next index
					// lies beyond the pages counted before EnsureContent.
					isNewPage = hasActions || nextPage > pageCount - 1;
				}
				element = this.EnsureContent(element, hasActions);
				int openedPage = element is IRenderOptions ? this.document.lu().te(element as IRenderOptions) : -1;
				OpeningArgs opening = new OpeningArgs(isNewPage, openedPage, this.document);
				if (options != null && options.Pages() != null)
				{
					options.Pages().ᜄ(opening);
				}
				if (opening.Cancel)
				{
					// Math.Max keeps pages that existed before this step and removes only those
					// added by EnsureContent.
					int removeFrom = Math.Max(openedPage, pageCount);
					while (removeFrom < this.document.lu().Count)
					{
						this.document.lu().tf(this.document.lu().sr(removeFrom));
					}
					return null;
				}

				// The negative Y shifts the drawing up, so the part below what earlier pages
				// showed appears at the top of the new page.
				location.Y = -offset;
				available = element.Metadata().ComputeAvailableWidthInContext(0f, options);
				graphics = element.Metadata();
				firstSlice = false;
			}
			return item;
		}
	}
}
