using System;

namespace talvira
{
	/// <summary>
	/// This class encapsulates a PDF object together with a caption and an action name.
	/// When written, the caption, the encapsulated object and the action name are sent
	/// to the output PDF document.
	/// </summary>
	[Serializable]
	internal class ElementWrapper : IStreamState, IDisposable
	{
		///<summary>Represents the dictionary caption</summary>
		private string title = String.Empty;
		///<summary>Represents the name of the action</summary>
		private string subject = String.Empty;
		///<summary>Represents the dictionary</summary>
		private IStreamState inner;
		///<summary>Controls if the dictionary has been disposed or not</summary>
		private bool disposed;
		///<summary>Represents a flag used to avoid multiple generation of the stream</summary>
		private bool isActive = true;
		///<summary>Represents pdf document used for adding pdf objects</summary>
		private ZoomMode2 source;
		///<summary>
		///  Gets or sets the PDF document used for adding extra data (strings, arrays, dictionaries) 
		///  to the output PDF document
		///</summary>
		public ZoomMode2 Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
			}
		}

		LineCapStyle2 options;

		public bool IsActive
		{
			get
			{
				return isActive;
			}
			set
			{
				isActive = value;
			}
		}

		public LineCapStyle2 Options
		{
			get
			{
				return options;
			}
			set
			{
				options = value;
			}
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		public ElementWrapper()
		{ }

		/// <summary>
		/// Create a dictionary with the specified caption
		/// </summary>
		public ElementWrapper(string dictCaption, IStreamState dictRef, string strAction) : this()
		{
			Title = dictCaption;
			Inner = dictRef;
			Subject = strAction;
		}

		/// <summary>
		/// Disposes the object represents the dictionary
		/// </summary>
		public void Dispose()
		{
			// Repeat calls do nothing. Inner is released and cleared only when it is disposable.
			// Otherwise it stays and ApplyTo still writes it.
			if(disposed)
			{
				return;
			}
			// The strings are nulled, so after Dispose ApplyTo writes at most the inner object.
			title = null;
			subject = null;
			IDisposable disposableInner = inner as IDisposable;
			if(disposableInner != null)
			{
				disposableInner.Dispose();
				inner = null;
			}
			disposed = true;
		}

		///<summary>Gets or sets the dictionary annotation</summary>
		public IStreamState Inner
		{
			get
			{
				return inner;
			}
			set
			{
				inner = value;
			}
		}
		///<summary>Gets or sets the dictionary name</summary>
		public string Subject
		{
			get
			{
				return subject;
			}
			set
			{
				subject = value;
			}
		}
		///<summary>Gets or sets dictionary caption</summary>
		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
			}
		}
		///<summary>Creates the dictionary to be added to the output PDF document</summary>
		/// <param name="pdfDocument">The PDF document in which the dictionary are added by an user</param>
		public void ApplyTo(ObjectStreamWriter pdfDocument)
		{
			if(pdfDocument == null)
			{
				throw new Exception("");
			}
			else
			{
				// Output is Title, newline, inner object, newline, Subject. A null or empty Title
				// or Subject is left out together with its newline, so Title "A" and Subject "B"
				// give "A\n<inner>\nB".
				if(Title != null && Title.Length > 0)
				{
					pdfDocument.WriteString(Title);
					pdfDocument.WriteString("\n");
				}
				if(Inner != null)
				{
					Inner.ApplyTo(pdfDocument);
				}
				if(Subject != null && Subject.Length > 0)
				{
					pdfDocument.WriteString("\n");
					pdfDocument.WriteString(Subject);
				}
			}
		}
	}
}
