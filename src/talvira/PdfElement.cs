/*
 * Abstract base for a PDF form field: it holds the field's state (label, value, default value,
 * tooltip, flag bits, bounds, appearance colours, action) and turns it into dictionary entries.
 * The constructor needs an owner and writes the field-type entry at once. Bind and Attach each
 * pass ApplyVisitor to the given document as a ContentEventHandler and update the owner's item
 * list with a shared wrapper. When ApplyVisitor runs, it lays out the widget, lets the subclass
 * write, copies the widget's entries into this dictionary and then adds the field entries. The
 * protected drawing helpers paint a filled background and a two-tone bevelled outline inside the
 * bounds.
 */
using System;
using System.Collections;
using System.Drawing;

namespace talvira
{
	internal abstract class PdfElement : ElementDictionary, IFormControl
	{
		/// <summary>
		/// Widgets for this field; GetOrCreateList treats the last entry as the current widget and
		/// only creates one when the list is empty.
		/// </summary>
		private System.Collections.ArrayList items = new System.Collections.ArrayList();

		private string heading;

		private string label;

		private ViewerPreference rootName;

		private AppearanceBase page;

		/// <summary>
		/// Bit set behind the hidden, selected and enabled accessors and written as the Ff entry.
		/// </summary>
		private FieldFlags flags;

		private System.Drawing.RectangleF bounds;

		private IRenderOptions owner;

		private string description;

		private bool deferred;

		private bool resolved;

		private ValueCell options;

		private string caption;

		private Wrapper wrapper;

		protected Document2 Writer;

		protected ElementFactory Painter;

		protected internal abstract string GetRootKey();

		protected abstract void WriteTo(Document2 A_0);

		public bool GetHidden()
		{
			return (flags & FieldFlags.ᜁ) != 0;
		}

		public void SetHidden(bool A_0)
		{
			if (A_0)
			{
				flags |= FieldFlags.ᜁ;
			}
			else
			{
				flags &= ~FieldFlags.ᜁ;
			}
		}

		public bool GetSelected()
		{
			return (flags & FieldFlags.ᜂ) != 0;
		}

		public void SetSelected(bool A_0)
		{
			if (A_0)
			{
				flags |= FieldFlags.ᜂ;
			}
			else
			{
				flags &= ~FieldFlags.ᜂ;
			}
		}

		public bool GetEnabled()
		{
			// This bit is inverted: the field counts as enabled while the ᜃ bit is clear, so
			// SetEnabled(false) sets it.
			return (flags & FieldFlags.ᜃ) == 0;
		}

		public void SetEnabled(bool A_0)
		{
			if (!A_0)
			{
				flags |= FieldFlags.ᜃ;
			}
			else
			{
				flags &= ~FieldFlags.ᜃ;
			}
		}

		public string GetLabel()
		{
			return label;
		}

		public void SetLabel(string A_0)
		{
			// Null is rejected here, but the label starts out null, so AddLabelItem and
			// ApplyVisitor still check for it.
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ၽႼᆪြဤട乾ᘠᱯᨲᮉጄತ䘀ե৚ᆘጄ幐⑐乁᚛", 14));
			}
			if (label != A_0)
			{
				label = A_0;
			}
		}

		public AppearanceBase GetPage()
		{
			// Created on first access, so GetPage never returns null once called.
			if (page == null)
			{
				page = AppearanceSet.Create();
			}
			return page;
		}

		public void SetPage(AppearanceBase A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ၼᆪြ⢠ക䦮ᘰᰯᨱ᳜ᨲጤീᨱလฌ᜚", 11));
			}
			if ((object)page != (object)A_0)
			{
				page = A_0;
			}
		}

		public string GetCaption()
		{
			return caption;
		}

		public void GetInteger(string A_0)
		{
			// Stores the caption, which AddCaptionItem writes as the V entry.
			if (caption != A_0)
			{
				caption = A_0;
			}
		}

		void IFormControl.tk(object A_0)
		{
			// Through the interface only strings are accepted: null throws Exception and any other
			// type throws NotSupportedException.
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ၼᆪြ⤹⠻䘀⨾ᘑᰕഞᡠᢌ∱ᢊጸ⁰ༀሑⷑ⏻", 17));
			}
			if (!(A_0 is string))
			{
				throw new NotSupportedException(EvoPdf.ViewerPreferences.DecryptString("ၼᆪြ⢠ക䦮ᘰᰯᨱ᳜ᨲጤീᨱሌ⾞⠔ᘑ᳘⾐幛ᰝᨱ⹔ኰᰩ᭭⠿䠭ᘰ", 17));
			}
			this.GetInteger(A_0 as string);
		}

		object IFormControl.tj()
		{
			return GetCaption();
		}

		public string GetHeading()
		{
			return heading;
		}

		public void HasName(string A_0)
		{
			if (heading != A_0)
			{
				heading = A_0;
			}
		}

		ValueCell IFormControl.ᜟ() { return this.GetOptions(); }

		string IFormControl.FieldName() { return this.GetLabel(); }

		void IFormControl.SetFieldName(string A_0) { this.SetLabel(A_0); }

		bool IFormControl.ᜎ() { return this.GetHidden(); }

		void IFormControl.ᜏ(bool A_0) { this.SetHidden(A_0); }

		bool IFormControl.ᜐ() { return this.GetSelected(); }

		void IFormControl.ᜑ(bool A_0) { this.SetSelected(A_0); }

		bool IFormControl.atp() { return this.GetEnabled(); }

		void IFormControl.atq(bool A_0) { this.SetEnabled(A_0); }

		string IFormControl.atw() { return this.GetDescription(); }

		void IFormControl.atx(string A_0) { this.SetDescription(A_0); }

		AppearanceBase IFormControl.ats() { return this.GetPage(); }

		void IFormControl.att(AppearanceBase A_0) { this.SetPage(A_0); }

		System.Drawing.RectangleF IFormControl.atu() { return this.GetBounds(); }

		void IFormControl.atv(System.Drawing.RectangleF A_0) { this.SetBounds(A_0); }

		IRenderOptions IFormControl.tp() { return this.GetDocument(); }

		bool IFormControl.tn() { return this.CanResolve(); }

		void IFormControl.to(bool A_0) { this.SetDeferred(A_0); }

		void IFormControl.Value(object A_0) { ((IFormControl)this).tk(A_0); }

		bool IFormControl.IsReadOnly { set { this.SetHidden(value); } }

		/// <summary>
		/// The default value is the heading, which AddHeadingItem writes as DV.
		/// </summary>
		object IFormControl.DefaultValue()
		{
			return heading;
		}

		void IFormControl.SetDefaultValue(object A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ၼᆪြ⠔⣻⨭ᰯ⏙ഷᱮ᛼᳄⾲᳤☺ኀᏥሯ❪", 10));
			}
			if (!(A_0 is string))
			{
				throw new NotSupportedException(EvoPdf.ViewerPreferences.DecryptString("ၼᆪြ⢠ക䦮ᘰᰯᨱ᳜ᨲጤീᨱሌ⾞⢠ᘚ᳙ഴ࠸⦹ᰯᨩ❗ᨲ☷᳜⾔", 10));
			}
			this.HasName(A_0 as string);
		}

		public virtual System.Drawing.RectangleF GetBounds()
		{
			return bounds;
		}

		public virtual void SetBounds(System.Drawing.RectangleF A_0)
		{
			bounds = A_0;
		}

		private ViewerPreference GetRootName()
		{
			// Cached after the first call; because the constructor reaches this through
			// InitializeName, a subclass's GetRootKey runs before that subclass's constructor body
			// and must not depend on fields set there.
			if (ViewerPreference.AreEqual(rootName, null))
			{
				rootName = CreateName(GetRootKey());
			}
			return rootName;
		}

		protected FieldFlags GetFlags()
		{
			return flags;
		}

		protected void SetFlags(FieldFlags A_0)
		{
			flags = A_0;
		}

		public IBoxLayout GetHandle()
		{
			return GetOrCreateList().ᜈ();
		}

		public string GetDescription()
		{
			// Never returns null, so AddDescriptionItem always writes a TU entry, empty if no
			// description was set.
			if (description == null)
			{
				return string.Empty;
			}
			return description;
		}

		public void SetDescription(string A_0)
		{
			description = A_0;
		}

		protected System.Collections.ArrayList GetChildren()
		{
			return items;
		}

		public IRenderOptions GetDocument()
		{
			return owner;
		}

		internal FormWidget GetOrCreateList()
		{
			// Returns the newest widget; the "as" cast yields null if that entry is not a
			// FormWidget.
			if (items.Count > 0)
			{
				return items[items.Count - 1] as FormWidget;
			}
			FormWidget widget;
			if (owner != null)
			{
				// The new widget copies the bounds as they are at this moment, so later SetBounds
				// calls do not reach it except through LayoutChildren.
				widget = new FormWidget(GetDocument(), bounds);
			}
			else
			{
				widget = new FormWidget(Writer, bounds);
			}
			widget.ᜊ(StyleFlags.Option3);
			items.Add(widget);
			return widget;
		}

		/// <summary>
		/// A field counts as resolvable if it was either deferred by the caller or marked resolved.
		/// </summary>
		public bool CanResolve()
		{
			if (deferred)
			{
				return true;
			}
			return resolved;
		}

		public void SetDeferred(bool A_0)
		{
			deferred = A_0;
		}

		public ValueCell GetOptions()
		{
			if (options == null)
			{
				options = new ValueCell();
			}
			return options;
		}

		public void SetOptions(ValueCell A_0)
		{
			if ((object)options != (object)A_0)
			{
				options = A_0;
			}
		}

		public PdfElement(IRenderOptions A_0, System.Drawing.RectangleF A_1)
		{
			// Order matters: bounds and owner are stored first, then the FT entry is written, then
			// the flags are reset to the ᜀ value alone.
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ၼᆪြ⡠ၤ⤦䘨ॱₛᱭጮἰ❲ᡠᨲඡඈീഡᤰᜳ　⦸⏻", 7));
			}
			this.SetBounds(A_1);
			owner = A_0;
			this.InitializeName();
			this.SetFlags(FieldFlags.ᜀ);
		}

		/// <summary>
		/// Unresolvable fields keep their size but move to the origin, e.g. (10, 20, 100, 30)
		/// becomes (0, 0, 100, 30).
		/// </summary>
		protected virtual System.Drawing.RectangleF AdjustBounds(System.Drawing.RectangleF A_0)
		{
			if (!CanResolve())
			{
				A_0.Location = System.Drawing.PointF.Empty;
			}
			return A_0;
		}

		internal void MarkResolved()
		{
			resolved = true;
		}

		public virtual void Attach(Document2 A_0)
		{
			if (Wrapper.Inequality(wrapper, null))
			{
				(owner as LayoutContainer).Items().ᜋ(wrapper);
			}
			A_0.ln(new ContentEventHandler(this.ApplyVisitor));
		}

		public virtual void Bind(Document2 A_0)
		{
			// The wrapper is created once and reused, so Attach later works with the same object
			// that Bind added.
			if (Wrapper.Equality(wrapper, null))
			{
				wrapper = new Wrapper(this);
			}
			(owner as LayoutContainer).Items().ᜌ(wrapper);
			A_0.lm(new ContentEventHandler(this.ApplyVisitor));
		}

		protected void AddFlagsItem()
		{
			// The flags go through int to long so the Ff entry holds their numeric bit value.
			PdfNumber c = new PdfNumber((long)(int)flags);
			Add("Ff", c);
		}

		protected void DrawOutline(IPdfGraphics A_0, IPdfWriterOptions A_1, ref System.Drawing.RectangleF A_2, bool A_3)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
			}
			if (A_1 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("", 7));
			}
			// Line width 0.5; A_3 selects the darker pair of colours, and each DrawShadow call
			// shrinks the rectangle by 0.5 per side, so the whole outline ends up 1 unit inside
			// the original on every side.
			A_1.Spacing(0.5f);
			if (A_3)
			{
				this.DrawShadow(A_0, A_1, ref A_2, Color.DarkGray, Color.DimGray);
				this.DrawShadow(A_0, A_1, ref A_2, Color.White, Color.Gray);
				return;
			}
			this.DrawShadow(A_0, A_1, ref A_2, Color.Gray, Color.LightGray);
			this.DrawShadow(A_0, A_1, ref A_2, Color.DimGray, Color.DarkGray);
		}

		/// <summary>
		/// Shrinks the rectangle for a positive A_1 by moving the origin by half and cutting the
		/// size by the full amount, e.g. (0, 0, 100, 50) with 3 gives (1.5, 1.5, 97, 47).
		/// </summary>
		protected void InflateBounds(ref System.Drawing.RectangleF A_0, float A_1)
		{
			A_0.X += A_1 / 2f;
			A_0.Y += A_1 / 2f;
			A_0.Height -= A_1;
			A_0.Width -= A_1;
		}

		protected void DrawShadow(IPdfGraphics A_0, IPdfWriterOptions A_1, ref System.Drawing.RectangleF A_2, System.Drawing.Color A_3, System.Drawing.Color A_4)
		{
			this.InflateBounds(ref A_2, 0.5f);
			// Two paths from (X, Y+Height): the first runs through (X, Y) to the right end of that
			// edge, in colour A_3; the second runs through the far corner, in colour A_4, so
			// opposite edges get different shades.
			Triangle2[] p = new Triangle2[]
			{
				new Triangle2(A_2.X, A_2.Y),
				new Triangle2(A_2.Width + A_2.X, A_2.Y)
			};
			Triangle2[] p2 = new Triangle2[]
			{
				new Triangle2(A_2.Width + A_2.X, A_2.Height + A_2.Y),
				new Triangle2(A_2.Width + A_2.X, A_2.Y)
			};
			A_1.Foreground(ColorValue.FromColor(A_3));
			A_0.DrawShape(A_2.X, A_2.Height + A_2.Y, p, A_1);
			A_1.Foreground(ColorValue.FromColor(A_4));
			A_0.DrawShape(A_2.X, A_2.Height + A_2.Y, p2, A_1);
			// The second shrink leaves A_2 0.5 smaller overall for the next call, since the
			// rectangle is passed by reference.
			this.InflateBounds(ref A_2, 0.5f);
		}

		protected void DrawMarker(IPdfGraphics A_0)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ၼᆪြ⡠ၤ⤦乨ᬱ⊲ᚭഗᘠᚶᩈᜱ㘳᜜ᠡ◥ᨤᘑ∱❸⁰ᘑ᳘ഷᙴកᬣ㘪", 7));
			}
			IPdfWriterOptions settings = new ViewerSettings2();
			// The fill comes from the normal state and the border from the pressed state, both set
			// before the style check.
			settings.Background(GetPage().NormalState);
			settings.Foreground(GetPage().PressedState);
			settings.Theme(ColorMode.ᜁ);
			settings.Spacing(1f);
			System.Drawing.RectangleF area = GetBounds();
			// With ResizeMode.On the border is cleared and the area keeps its full size; otherwise
			// the area shrinks by the 1-unit line width so the stroke stays inside the bounds.
			if (GetPage().Style == ResizeMode.On)
			{
				settings.Foreground(ColorValue.DefaultValue);
			}
			else
			{
				this.InflateBounds(ref area, settings.Spacing());
			}
			// Nothing is drawn when neither a fill nor a border colour is set.
			if (settings.Background().IsUnset && settings.Foreground().IsUnset)
			{
				return;
			}
			A_0.DrawRectangleBoxStyled(area, settings);
		}

		protected void DrawElement(IPdfGraphics A_0)
		{
			this.DrawContent(A_0, false);
		}

		protected void DrawContent(IPdfGraphics A_0, bool A_1)
		{
			if (A_0 == null)
			{
				throw new Exception(EvoPdf.ViewerPreferences.DecryptString("ၼᆪြ⢠ക䩤Ⴥ᳟ሸ⤾ತ෣ሠᔭᨯ᳨ᭁ❴\u180e᠗ጮीഡᤰᨵ\u1680㨭䘀⠗䡶⾹ኦᡴᰥ砪 ⑩ᱶ", 10));
			}
			IPdfWriterOptions settings = A_0.CreateLayoutContext();
			settings.Background(GetPage().NormalState);
			settings.Alignment(BlendMode2.ᜃ);
			settings.Theme(ColorMode.ᜁ);
			System.Drawing.RectangleF area = GetBounds();
			// With A_1 true, a field without a background colour falls back to the system control
			// colour.
			if (A_1 && settings.Background().IsUnset)
			{
				settings.Background(ColorValue.FromColor(SystemColors.Control));
			}
			if (!settings.Background().IsUnset)
			{
				// The fill is drawn with no border, inset by 0.5, and shrinks the same area that
				// the outline then uses.
				settings.Foreground(ColorValue.DefaultValue);
				this.InflateBounds(ref area, 0.5f);
				A_0.DrawRectangleBoxStyled(area, settings);
			}
			// The background is cleared before the outline so DrawShadow only strokes.
			settings.Background(ColorValue.DefaultValue);
			this.DrawOutline(A_0, settings, ref area, A_1);
		}

		protected internal virtual void ReadLabel(Document2 A_0)
		{
			SetLabel(A_0.ᜟ());
		}

		protected virtual void LayoutChildren(FormWidget A_0)
		{
			System.Drawing.RectangleF area = this.GetBounds();
			// The widget gets the field bounds shrunk by 3, i.e. 1.5 per side.
			this.InflateBounds(ref area, 3f);
			A_0.ᜁ(area);
		}

		protected virtual void CollectItems()
		{
			FormWidget widget = GetOrCreateList();
			System.Drawing.RectangleF child = widget.ᜀ();
			widget.ᜁ(widget.ᜮ(child));
			widget.Refresh();
			IEnumerator enumerator = widget.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					DictionaryEntryWrapper entry = (DictionaryEntryWrapper)enumerator.Current;
					// Every widget entry except Parent is copied into this field dictionary, so
					// field and widget share one dictionary; the enumerator is disposed in the
					// finally block.
					if (entry.GetKey().ᜄ() != "Parent")
					{
						this.Add(entry.GetKey(), entry.GetValue());
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			widget.pr();
		}

		protected void WriteCharacteristics(FormWidget A_0, string A_1)
		{
			ElementDictionary characteristics = A_0.Keys();
			// BC is written only when the pressed-state colour is set, and CA only for a non-null
			// caption argument.
			if (!GetPage().PressedState.IsUnset)
			{
				characteristics.Put("BC", GetPage().PressedState.ToColorList());
			}
			if (A_1 != null)
			{
				characteristics.Put("CA", new TextString(A_1));
			}
		}

		protected virtual void InitializeItems()
		{
			// Runs after CollectItems in ApplyVisitor, so these entries are added after the copied
			// widget entries.
			this.AddCaptionItem();
			this.AddHeadingItem();
			this.AddLabelItem();
			this.AddFlagsItem();
			this.AddDescriptionItem();
			this.AddOptionsItem();
		}

		private void AddOptionsItem()
		{
			// No A entry is written unless the options cell holds a value.
			if (GetOptions().ᜁ() == null)
			{
				return;
			}
			ViewerPreference p = CreateName("A");
			this.Add(p, (IStreamState)(GetOptions().ᜁ() as SizeProviderBase));
		}

		private void AddNameItem()
		{
			ViewerPreference p = CreateName("FT");
			this.Add(p, (IStreamState)GetRootName());
		}

		private void AddCaptionItem()
		{
			if (GetCaption() != null)
			{
				this.Add("V", new TextString(GetCaption()));
			}
		}

		private void AddHeadingItem()
		{
			if (heading != null)
			{
				this.Add("DV", new TextString(GetHeading()));
			}
		}

		private void AddDescriptionItem()
		{
			this.Add(CreateName("TU"), new TextString(GetDescription()));
		}

		private void AddLabelItem()
		{
			if (GetLabel() != null)
			{
				TextString p = new TextString(GetLabel());
				this.Add("T", p);
			}
		}

		private void InitializeName()
		{
			AddNameItem();
		}

		protected void ApplyVisitor(object A_0, DocumentChangedArgs A_1)
		{
			Document2 document = A_1.Document().GetDocument();
			// A label set earlier is kept; only a missing one is taken from the document.
			if (GetLabel() == null)
			{
				SetLabel(document.ᜟ());
			}
			// Layout, subclass output, widget merge and field entries run in this order each time
			// the handler fires.
			LayoutChildren(GetOrCreateList());
			WriteTo(document);
			CollectItems();
			InitializeItems();
			// Only resolvable fields are passed to the page tree.
			if (CanResolve())
			{
				document.ᝈ().GetPageTree().ᨢ(this);
			}
		}
	}
}
