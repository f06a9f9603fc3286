/*
 * Wraps the dictionary of a form field read from a file. FT, Ff and DA come from the field itself
 * or, when missing, from values the creator passes down from the parent. Setters write the PDF
 * keys straight into the dictionary and clear initialized. WriteContent then adds the action and
 * MK colours, drops AP for text and choice fields, marks the field initialized and hands it to the
 * owner through AttachChild. Check and radio values are written as names, and the AS state of each
 * widget is set to match. Rectangles are converted between the file's bottom-up coordinates and
 * top-down ones using the page height.
 */
using System.Drawing;

namespace talvira
{
	internal class PdfFormField2 : ElementDictionary, IFormControl, IFontResource
	{
		private ObjectTree owner;

		private PdfObjectWriter writer;

		private ViewerPreference fieldType;

		private PdfNumber flags;

		private TextString appearance;

		private ValueCell action;

		private AppearanceBase style;

		private bool flatten;

		/// <summary>
		/// True after construction and after WriteContent. Every setter, and the action and style
		/// getters when they create or hand out mutable state, set it to false.
		/// </summary>
		private bool initialized = true;

		public PdfFormField2(ObjectTree owner, PdfObjectWriter writer, ElementDictionary node, ViewerPreference inheritedType, PdfNumber inheritedFlags, TextString inheritedAppearance) : base(node)
		{
			this.owner = owner;
			this.writer = writer;
			this.fieldType = this.writer.Resolve(this.GetItem("FT")) as ViewerPreference;
			// A field's own FT entry wins over the inherited one. Ff and DA below follow the same
			// rule.
			if (ViewerPreference.AreEqual(this.fieldType, null))
			{
				this.fieldType = inheritedType;
			}
			this.flags = this.writer.Resolve(this.GetItem("Ff")) as PdfNumber;
			if (this.flags == null)
			{
				this.flags = inheritedFlags;
			}
			this.appearance = this.writer.Resolve(this.GetItem("DA")) as TextString;
			if (this.appearance == null)
			{
				this.appearance = inheritedAppearance;
			}
		}

		public Alignment2 FieldType
		{
			get
			{
				// If any child carries its own T entry, Combo is returned before FT is consulted.
				// Otherwise FT picks the kind. For Btn, Pushbutton is checked before Radio, and
				// neither flag means Check. A missing or unlisted FT gives Unknown.
				ElementList kids = this.LoadKids();
				if (kids != null)
				{
					foreach (IStreamState kid in kids)
					{
						ElementDictionary child = this.writer.Resolve(kid) as ElementDictionary;
						if (child != null && child.ContainsName("T"))
						{
							return Alignment2.Combo;
						}
					}
				}
				string name = ViewerPreference.AreEqual(this.fieldType, null) ? null : this.fieldType.Name;
				FieldFlags bits = this.GetFlags();
				switch (name)
				{
				case "Tx":
					return Alignment2.Text2;
				case "Ch":
					return Alignment2.Choice;
				case "Sig":
					return Alignment2.Signature;
				case "Btn":
					if ((bits & FieldFlags.Pushbutton) != 0)
					{
						return Alignment2.Button;
					}
					return ((bits & FieldFlags.Radio) != 0) ? Alignment2.Radio : Alignment2.Check;
				default:
					return Alignment2.Unknown;
				}
			}
		}

		public ElementList LoadKids()
		{
			return this.writer.Resolve(this.GetItem("Kids")) as ElementList;
		}

		public ViewerPreference GetNameObject()
		{
			return this.fieldType;
		}

		public PdfNumber GetNumberObject()
		{
			// A missing Ff reads as 0 without anything being stored.
			return this.flags ?? new PdfNumber(0L);
		}

		public TextString GetStringObject()
		{
			return this.appearance;
		}

		public bool IsInitialized
		{
			get { return this.initialized; }
		}

		public void WriteContent(Document2 document)
		{
			// A is written only when the action cell has a source. MK is written whenever a style
			// exists, even if both colours are unset and the dictionary stays empty.
			if (this.action != null && this.action.Source() != null)
			{
				this.Put("A", (IStreamState)(this.action.Source() as SizeProviderBase));
			}
			if (this.style != null)
			{
				ElementDictionary characteristics = new ElementDictionary();
				if (!this.style.GetBackColor().IsUnset)
				{
					characteristics.Put("BG", this.style.GetBackColor().ToColorList());
				}
				if (!this.style.GetBorderColor().IsUnset)
				{
					characteristics.Put("BC", this.style.GetBorderColor().ToColorList());
				}
				this.Put("MK", characteristics);
			}
			Alignment2 kind = this.FieldType;
			if (kind == Alignment2.Text2 || kind == Alignment2.Choice)
			{
				this.RemoveName("AP");
			}
			this.initialized = true;
			this.owner.AttachChild(this);
		}

		/// <summary>
		/// Accepts both strings and names. For example, a checkbox V of /Yes reads as "Yes". A
		/// missing entry or any other type gives null.
		/// </summary>
		private string ReadText(string key)
		{
			IStreamState value = this.writer.Resolve(this.GetItem(key));
			if (value is TextString)
			{
				return (value as TextString).Text;
			}
			if (value is ViewerPreference)
			{
				return (value as ViewerPreference).Name;
			}
			return null;
		}

		/// <summary>
		/// Integer and real numbers are both read. Anything else, including a missing entry, gives
		/// 0.
		/// </summary>
		private float ReadNumber(IStreamState value)
		{
			value = this.writer.Resolve(value);
			if (value is NumericElement)
			{
				return (float)(value as NumericElement).Value;
			}
			if (value is PdfNumber)
			{
				return (value as PdfNumber).Value();
			}
			return 0f;
		}

		private FieldFlags GetFlags()
		{
			return (FieldFlags)(this.flags == null ? 0L : this.flags.Value());
		}

		private void SetFlag(FieldFlags flag, bool value)
		{
			FieldFlags bits = this.GetFlags();
			bits = value ? (bits | flag) : (bits & ~flag);
			// A new number object is written each time, so an inherited Ff object is not changed
			// and the field gets its own Ff entry. Setting a bit that is already set still
			// rewrites Ff and clears initialized.
			this.flags = new PdfNumber((long)bits);
			this.Put("Ff", this.flags);
			this.initialized = false;
		}

		private void SetValue(string key, object value)
		{
			// A null value becomes an empty string.
			string text = value == null ? string.Empty : value.ToString();
			Alignment2 kind = this.FieldType;
			if (kind == Alignment2.Check || kind == Alignment2.Radio)
			{
				this.Put(key, this.CreateName(text));
				// Only V updates the widget states. DV is stored and nothing else changes.
				if (key == "V")
				{
					this.SetState(this, text);
					ElementList kids = this.LoadKids();
					if (kids != null)
					{
						foreach (IStreamState kid in kids)
						{
							this.SetState(this.writer.Resolve(kid) as ElementDictionary, text);
						}
					}
				}
			}
			else
			{
				this.Put(key, new TextString(text));
			}
			this.initialized = false;
		}

		private void SetState(ElementDictionary widget, string state)
		{
			if (widget == null)
			{
				return;
			}
			ElementDictionary appearances = this.writer.Resolve(widget.GetItem("AP")) as ElementDictionary;
			ElementDictionary normal = appearances == null ? null : this.writer.Resolve(appearances.GetItem("N")) as ElementDictionary;
			if (normal == null)
			{
				return;
			}
			// A state that has no normal appearance falls back to Off. For example, with N holding
			// Yes and Off, the value "Yes" gives AS /Yes and "On" gives AS /Off.
			widget.Put("AS", this.CreateName(normal.ContainsName(state) ? state : "Off"));
			if (widget != this)
			{
				// Only child widgets are passed to AppendNode; the field itself is not.
				this.writer.AppendNode(widget);
			}
		}

		ValueCell IFormControl.ᜟ()
		{
			// The action cell is created on first use. initialized is cleared on every call, even
			// when the cell is only read.
			if (this.action == null)
			{
				this.action = new ValueCell();
			}
			this.initialized = false;
			return this.action;
		}

		string IFormControl.FieldName() { return this.ReadText("T"); }

		void IFormControl.SetFieldName(string value) { this.Put("T", new TextString(value)); this.initialized = false; }

		object IFormControl.tj() { return this.ReadText("V"); }

		void IFormControl.tk(object value) { this.SetValue("V", value); }

		object IFormControl.DefaultValue() { return this.ReadText("DV"); }

		void IFormControl.SetDefaultValue(object value) { this.SetValue("DV", value); }

		bool IFormControl.ᜎ() { return (this.GetFlags() & FieldFlags.ReadOnly) != 0; }

		void IFormControl.ᜏ(bool value) { this.SetFlag(FieldFlags.ReadOnly, value); }

		bool IFormControl.ᜐ() { return (this.GetFlags() & FieldFlags.Required) != 0; }

		void IFormControl.ᜑ(bool value) { this.SetFlag(FieldFlags.Required, value); }

		/// <summary>
		/// Reports true while NoExport is clear. The setter inverts its argument, so the stored bit
		/// is always the opposite of the value passed.
		/// </summary>
		bool IFormControl.atp() { return (this.GetFlags() & FieldFlags.NoExport) == 0; }

		void IFormControl.atq(bool value) { this.SetFlag(FieldFlags.NoExport, !value); }

		string IFormControl.atw() { return this.ReadText("TU") ?? string.Empty; }

		void IFormControl.atx(string value) { this.Put("TU", new TextString(value)); this.initialized = false; }

		AppearanceBase IFormControl.ats()
		{
			if (this.style == null)
			{
				this.style = new AppearanceSet();
				this.initialized = false;
			}
			return this.style;
		}

		void IFormControl.att(AppearanceBase value) { this.style = value; this.initialized = false; }

		RectangleF IFormControl.atu()
		{
			ElementList rect = this.writer.Resolve(this.GetItem("Rect")) as ElementList;
			// Rect must have exactly four entries; otherwise RectangleF.Empty is returned.
			if (rect == null || rect.Count != 4)
			{
				return RectangleF.Empty;
			}
			float left = this.ReadNumber(rect.GetItem(0));
			float bottom = this.ReadNumber(rect.GetItem(1));
			RectangleF bounds = new RectangleF(left, bottom, this.ReadNumber(rect.GetItem(2)) - left, this.ReadNumber(rect.GetItem(3)) - bottom);
			Annotation page = ((IFormControl)this).tp() as Annotation;
			if (page != null)
			{
				// Worked example: Rect [10 20 110 70] gives (10, 20, 100, 50). On a page 800 high,
				// Bottom is 70, so Y becomes 800 − 70 = 730. If P does not resolve to an
				// Annotation, the file's coordinates are returned unchanged.
				bounds.Y = page.Size().Height - bounds.Bottom;
			}
			return bounds;
		}

		void IFormControl.atv(RectangleF value)
		{
			Annotation page = ((IFormControl)this).tp() as Annotation;
			if (page != null)
			{
				// This is the inverse of atu. (10, 730, 100, 50) on an 800-high page has Bottom
				// 780, so Y becomes 20. RectangleF is a struct, so the caller's rectangle is not
				// changed.
				value.Y = page.Size().Height - value.Bottom;
			}
			this.Put("Rect", new BoundedElement(value));
			this.initialized = false;
		}

		/// <summary>
		/// The loaded document's pages are read before the P entry is resolved.
		/// </summary>
		IRenderOptions IFormControl.tp() { this.writer.Catalog().ᜨ(); return this.writer.Resolve(this.GetItem("P")) as IRenderOptions; }

		bool IFormControl.tn() { return this.flatten; }

		/// <summary>
		/// Flattening also sets or clears ReadOnly to match the value.
		/// </summary>
		void IFormControl.to(bool value) { this.flatten = value; this.SetFlag(FieldFlags.ReadOnly, value); }

		void IFormControl.Value(object value) { this.SetValue("V", value); }

		bool IFormControl.IsReadOnly { set { this.SetFlag(FieldFlags.ReadOnly, value); } }
	}
}
