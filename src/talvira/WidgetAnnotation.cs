/*
 * Holds one field widget's state: name, caption, tooltip and title live in plain fields, while
 * Container and Appearance go through a widget shape made in the constructor. The constructor
 * checks its inputs, keeps a clone of the source as Page, registers a new page writer with the
 * document, then gets the shape from the document's element factory. Several setters only forward
 * to another member, so both names change the same state.
 */
using System;
using System.Drawing;

namespace talvira
{
	internal class WidgetAnnotation : IFieldInfo
	{
		private CertificateInfo certificate;
		private string name;
		private Document2 document;
		private PdfPageWriter pageWriter;
		private IRenderOptions renderOptions;
		private string caption;
		private string tooltip;
		private FieldWidget widget;
		private bool visible;
		private BorderStyle3 host;
		private string description;

		public string Title
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		public StyleFlags Color
		{
			set
			{
				Container = value;
			}
		}

		public string Contents
		{
			set
			{
				Caption = value;
			}
		}

		public string Subject
		{
			set
			{
				Tooltip = value;
			}
		}

		public bool IsHidden
		{
			set
			{
				// IsHidden writes the same field Visible reads, with no inversion: setting
				// IsHidden to true makes Visible return true.
				visible = value;
			}
		}

		public BorderStyle3 Flags
		{
			set
			{
				host = value;
			}
		}

		internal string Description()
		{
			return description;
		}

		public IBoxLayout Appearance
		{
			get
			{
				return widget.GetHandle();
			}
		}

		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				if (value != caption)
				{
					caption = value;
				}
			}
		}

		public string Tooltip
		{
			get
			{
				return tooltip;
			}
			set
			{
				if (value != tooltip)
				{
					tooltip = value;
				}
			}
		}

		public Document2 Document
		{
			get
			{
				return document;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (value != name)
				{
					name = value;
				}
			}
		}

		public IStreamBlob Page
		{
			get
			{
				// Page returns the constructor's clone, which is null when the clone is not a
				// CertificateInfo.
				return certificate;
			}
		}

		public StyleFlags Container
		{
			get
			{
				return widget.GetOrCreateList().ᜉ();
			}
			set
			{
				// Comparing first skips the write when the value is unchanged.
				if (widget.GetOrCreateList().ᜉ() != value)
				{
					widget.GetOrCreateList().ᜊ(value);
				}
			}
		}

		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				visible = value;
			}
		}

		public BorderStyle3 Host
		{
			get
			{
				return host;
			}
			set
			{
				host = value;
			}
		}

		public WidgetAnnotation(Document2 document, IStreamBlob source, IRenderOptions options, RectangleF bounds)
		{
			// Null checks run before any field is set, so a failed call leaves nothing registered.
			if (document == null)
			{
				throw new Exception(global::EvoPdf.ViewerPreferences.DecryptString("\u0001Aw7Ô&Çl¯ñ_×&¡ªè\u0006", 12));
			}
			if (source == null)
			{
				throw new Exception(global::EvoPdf.ViewerPreferences.DecryptString("\u0001Aw7Ô&Çl¯ñ_×&¡ªè\u0006", 12));
			}
			this.document = document;
			certificate = source.Clone() as CertificateInfo;
			renderOptions = options;
			pageWriter = new PdfPageWriter(this.document, this);
			// The writer is registered before the shape is created, and the shape receives that
			// same writer.
			Document.lm(pageWriter);
			ElementFactory factory = document.ᝈ() as ElementFactory;
			widget = factory.AddShape(options, bounds, pageWriter);
		}
	}
}
