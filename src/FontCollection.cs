namespace EvoPdf
{
	/// <summary>
	/// Collection of Pdf fonts as PdfFont object.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class FontCollection : System.Collections.IEnumerable
	{
		#region Nested Classes

		/// <summary>
		/// Wraps the native font cursor. Every native failure is replaced by a PdfDocumentException
		/// with a fixed message, and the original exception text is dropped.
		/// </summary>
		private class FontEnumerator : System.Collections.IEnumerator
		{
			// Methods
			public FontEnumerator(FontCollection collection)
			{
				fontCollection = collection;
				try
				{
					// The cursor is obtained here, so GetEnumerator itself throws if the native
					// font list cannot be read, before any MoveNext.
					innerEnumerator = collection.parentDocument.NativeDocument.lv().GetCursor();
				}
				catch
				{
					throw new PdfDocumentException("Could not create the enumerator over the document fonts.");
				}
			}
			public bool MoveNext()
			{
				try
				{
					return innerEnumerator.MoveNext();
				}
				catch
				{
					throw new PdfDocumentException("Could not move to the next font of the document fonts.");
				}
			}
			public void Reset()
			{
				try
				{
					innerEnumerator.Reset();
				}
				catch
				{
					throw new PdfDocumentException("Could not reset the enumerator over the document fonts.");
				}
			}

			// Properties
			public object Current
			{
				get
				{
					try
					{
						// Each read of Current converts the native item through PdfFont.FromNative
						// again. An item that is not an ActionSet fails the cast and is reported
						// as a PdfDocumentException.
						return PdfFont.FromNative((talvira.ActionSet)innerEnumerator.Current);
					}
					catch
					{
						throw new PdfDocumentException("Could not get the current font of the document fonts.");
					}
				}
			}


			// Instance Fields
			private FontCollection fontCollection;
			private System.Collections.IEnumerator innerEnumerator;
		}

		#endregion

		/// <summary>
		/// Not null-checked here. Every member dereferences it inside its try block, so a null
		/// document shows up as a wrapped PdfDocumentException on first use.
		/// </summary>
		private Document parentDocument;

		public FontCollection(Document document)
		{
			parentDocument = document;
		}

		#region Public Methods

		public System.Collections.IEnumerator GetEnumerator()
		{
			return new FontCollection.FontEnumerator(this);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// An index the native list answers with null yields null rather than an exception. Native
		/// errors such as a bad index are wrapped with their message.
		/// </summary>
		public PdfFont this[int fontIndex]
		{
			get
			{
				talvira.ActionSet dwVar;
				try
				{
					dwVar = parentDocument.NativeDocument.lv().FontAt(fontIndex);
				}
				catch (System.Exception exception)
				{
					throw new PdfDocumentException(string.Format("Could not get the document font at the given index. {0}", exception.Message));
				}
				if (dwVar == null)
				{
					return null;
				}
				return PdfFont.FromNative(dwVar);
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Add system font to the document's fonts collection
		/// </summary>
		/// <param name="font">Windows font</param>
		/// <returns>Pdf font object</returns>
		public PdfFont Add(System.Drawing.Font font)
		{
			// Fonts added without an explicit choice are embedded.
			return Add(font, true);
		}

		/// <summary>
		/// Add system font to the document's fonts collection
		/// </summary>
		/// <param name="font">Windows font</param>
		/// <param name="embedFont">If true the font will be embedded into the Pdf document. If false the font is not embedded</param>
		/// <returns>Pdf font object</returns>
		public PdfFont Add(System.Drawing.Font font, bool embedFont)
		{
			talvira.ActionSet dwVar;
			try
			{
				dwVar = parentDocument.NativeDocument.lv().AddFont(font, embedFont);
			}
			catch (System.Exception exception)
			{
				throw new PdfDocumentException(string.Format("Could not add the system font to the document. {0}", exception.Message));
			}
			return PdfFont.FromNative(dwVar);
		}

		/// <summary>
		/// Add font from file
		/// </summary>
		/// <param name="fontFilename">Font filename</param>
		/// <returns>Pdf font object</returns>
		public PdfFont Add(string fontFilename)
		{
			talvira.ActionSet dwVar;
			try
			{
				dwVar = parentDocument.NativeDocument.lv().AddFamily(fontFilename);
			}
			catch (System.Exception exception)
			{
				throw new PdfDocumentException(string.Format("Could not add the font from the file. {0}", exception.Message));
			}
			return PdfFont.FromNative(dwVar);
		}

		/// <summary>
		/// Add font from file
		/// </summary>
		/// <param name="fontFilename">Font filename</param>
		/// <param name="fontSizePoints">Font size in points</param>
		/// <param name="fontStyle">Font style</param>
		/// <returns>Pdf font object</returns>
		public PdfFont Add(string fontFilename, float fontSizePoints, System.Drawing.FontStyle fontStyle)
		{
			talvira.ActionSet dwVar;
			try
			{
				dwVar = parentDocument.NativeDocument.lv().AddFamilyStyled(fontFilename, fontSizePoints, fontStyle);
			}
			catch (System.Exception exception)
			{
				throw new PdfDocumentException(string.Format("Could not add the font from the file with the given size and style. {0}", exception.Message));
			}
			return PdfFont.FromNative(dwVar);
		}

		/// <summary>
		/// Add font from byte array
		/// </summary>
		/// <param name="fontData">A byte array representing the font contents</param>
		/// <returns>Pdf font object</returns>
		public PdfFont Add(byte[] fontData)
		{
			talvira.ActionSet dwVar;
			try
			{
				dwVar = parentDocument.NativeDocument.lv().AddFromBytes(fontData);
			}
			catch (System.Exception exception)
			{
				throw new PdfDocumentException(string.Format("Could not add the font from the byte array. {0}", exception.Message));
			}
			return PdfFont.FromNative(dwVar);
		}


		/// <summary>
		/// Add font from byte array
		/// </summary>
		/// <param name="fontData">A byte array representing the font contents</param>
		/// <param name="fontSizePoints">Font size in points</param>
		/// <param name="fontStyle">Font style</param>
		/// <returns>Pdf font object</returns>
		public PdfFont Add(byte[] fontData, float fontSizePoints, System.Drawing.FontStyle fontStyle)
		{
			talvira.ActionSet dwVar;
			try
			{
				dwVar = parentDocument.NativeDocument.lv().AddFromBytesStyled(fontData, fontSizePoints, fontStyle);
			}
			catch (System.Exception exception)
			{
				throw new PdfDocumentException(string.Format("Could not add the font from the byte array with the given size and style. {0}", exception.Message));
			}
			return PdfFont.FromNative(dwVar);
		}

		/// <summary>
		/// Add standard base 14 fonts shipped with Adobe Acrobat Reader.
		/// </summary>
		/// <param name="stdFont">Standard base 14 font included with Acrobat Reader</param>
		/// <returns>Pdf font object</returns>
		public PdfFont Add(StdFontBaseFamily stdFont)
		{
			talvira.ActionSet dwVar;
			try
			{
				// The public enum is mapped to the native one inside the try, so a mapping failure
				// is reported the same way as a failed add.
				dwVar = parentDocument.NativeDocument.lv().AddStandardFont(talvira.EnumMapper.ConvertStdFontFamily(stdFont));
			}
			catch (System.Exception exception)
			{
				throw new PdfDocumentException(string.Format("Could not add the standard font to the document. {0}", exception.Message));
			}
			return PdfFont.FromNative(dwVar);
		}

		/// <summary>
		/// Add standard base 14 CJK (Chinese, Japanese and Korean) fonts shipped with Adobe Acrobat Reader.
		/// </summary>
		/// <param name="stdCJKFont">Standard base 14 CJK font included with Acrobat Reader</param>
		/// <returns>Pdf font object</returns>
		public PdfFont Add(StandardCJKFont stdCJKFont)
		{
			talvira.ActionSet dwVar;
			try
			{
				dwVar = parentDocument.NativeDocument.lv().AddCjkFont(talvira.EnumMapper.ConvertCjkFont(stdCJKFont));
			}
			catch (System.Exception exception)
			{
				throw new PdfDocumentException(string.Format("Could not add the standard CJK font to the document. {0}", exception.Message));
			}
			return PdfFont.FromNative(dwVar);
		}

		/// <summary>
		/// Returns the font produced by the native Attach call, converted anew, not the argument
		/// object. A null argument fails inside the try and is reported as a PdfDocumentException.
		/// </summary>
		public PdfFont Add(PdfFont font)
		{
			talvira.ActionSet dwVar;
			try
			{
				dwVar = parentDocument.NativeDocument.lv().Attach(font.NativeFont);
			}
			catch (System.Exception exception)
			{
				throw new PdfDocumentException(string.Format("Could not add the PDF font to the document. {0}", exception.Message));
			}
			return PdfFont.FromNative(dwVar);
		}

		/// <summary>
		/// Adds one font at a time in array order. A failure stops the loop and leaves the earlier
		/// fonts added. A null array throws a plain NullReferenceException, because it is not
		/// wrapped here.
		/// </summary>
		public void AddRange(PdfFont[] fonts)
		{
			for (int fontIndex = 0; fontIndex < fonts.Length; fontIndex++)
			{
				this.Add(fonts[fontIndex]);
			}
		}

		/// <summary>
		/// A null font, like a native failure, is reported as a PdfDocumentException rather than
		/// returning false.
		/// </summary>
		public bool Contains(PdfFont font)
		{
			try
			{
				return parentDocument.NativeDocument.lv().Contains(font.NativeFont);
			}
			catch (System.Exception exception)
			{
				throw new PdfDocumentException(string.Format("Could not check whether the document fonts contain the font. {0}", exception.Message));
			}
		}

		public int IndexOf(PdfFont font)
		{
			try
			{
				return parentDocument.NativeDocument.lv().IndexOf(font.NativeFont);
			}
			catch (System.Exception exception)
			{
				throw new PdfDocumentException(string.Format("Could not get the index of the font in the document fonts. {0}", exception.Message));
			}
		}

		/// <summary>
		/// Removal goes by the font's native object, so the PdfFont passed must wrap that same
		/// native font.
		/// </summary>
		public void Remove(PdfFont font)
		{
			try
			{
				parentDocument.NativeDocument.lv().RemoveItem(font.NativeFont);
			}
			catch (System.Exception exception)
			{
				throw new PdfDocumentException(string.Format("Could not remove the font from the document fonts. {0}", exception.Message));
			}
		}

		/// <summary>
		/// The index is passed to the native list unchecked. An out-of-range index comes back
		/// wrapped as a PdfDocumentException.
		/// </summary>
		public void Insert(int index, PdfFont font)
		{
			try
			{
				parentDocument.NativeDocument.lv().InsertAt(index, font.NativeFont);
			}
			catch (System.Exception exception)
			{
				throw new PdfDocumentException(string.Format("Could not insert the font in the document fonts. {0}", exception.Message));
			}
		}

		#endregion
	}
}
