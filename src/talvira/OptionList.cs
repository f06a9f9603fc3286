using System;
using System.Drawing;
using EvoPdf;

namespace talvira
{
	/// <summary>
	/// Radio button group field holding a collection of radio button widgets
	/// Class is used only for internal purposes
	/// </summary>
	internal class OptionList:PdfElement,ITextCollection, IFormControl
	{
		/// <summary>
		/// Index refers to a current selected radio button element in widget list
		/// </summary>
		private int selectedIndex;
		/// <summary>
		/// Returns a radio button by export value
		/// </summary>
		/// <param name="value">Export value of the radio button</param>
		/// <returns></returns>
		public IRadioWidget this[string value]
		{
			get
			{
				for (int i = 0; i < this.GetChildren().Count; i++)
				{
					IRadioWidget button = (this.GetChildren()[i] as IRadioWidget);
					// Compared by string equality on export value; the first match wins, and null
					// means no match.
					if (button.ExportValue() == value)
						return button;
				}
				return null;
			}
		}
        /// <summary>
        /// Returns a widget at specified index inside a radio button collection. 
		/// Attention, a radio button collection is different than a widget collection.
        /// </summary>
        /// <param name="index">Index of radio button to be returned</param>
        /// <returns></returns>
        public IRadioWidget this[int index]
		{
			get
			{
				// An index outside 0 to count-1 throws, unlike the lookup by value, which returns
				// null.
				if (index >= 0 && index < this.GetChildren().Count)
					return (this.GetChildren()[index] as IRadioWidget);
				else
					throw new Exception(ViewerPreferences .DecryptString("[Ʀɔѕɏί¿ɲʀɔ",17));
			}
		}

		public IRadioWidget ItemAt(int index) { return this[index]; }

		public IRadioWidget ItemByName(string value) { return this[value]; }

		public IRadioWidget GetAt(int index) { return this[index]; }

		public IRadioWidget GetByName(string value) { return this[value]; }

		public int EntryCount()
		{
			return this.GetChildren().Count;
		}

        /// <summary>
        /// Gets a radio button type name
        /// </summary>
        protected internal override string GetRootKey()
		{
			return "Btn";
		}
		public OptionList(IRenderOptions options) : base(options , System.Drawing.RectangleF.Empty)
		{
			// Radio and NoToggleToOff are set so one button always stays on; Pushbutton is
			// cleared, since a button field is either radio or pushbutton.
			this.SetFlags(this.GetFlags() | (FieldFlags.NoToggleToOff | FieldFlags.Radio));
			this.SetFlags(this.GetFlags() & ~FieldFlags.Pushbutton);
		}
		/// <summary>
		/// Needs at least one child, because V and DV read the selected child.
		/// </summary>
		protected override void CollectItems()
		{
			this.ir("FT", this.CreateName("Btn"));
			this.WriteSelectedValue();
			this.WriteKids();
		}
		protected override void WriteTo(Document2 document)
		{
			foreach(RadioButtonWidget radioButton in this.GetChildren())
			{
				radioButton.DrawButton();
			}
		}
		public override void Bind(Document2 document)
		{
			document.lm(new ContentEventHandler(this.ApplyVisitor));
		}
		public override void Attach(Document2 document)
		{
			document.ln(new ContentEventHandler(this.ApplyVisitor));
			foreach(RadioButtonWidget radioButton in this.GetChildren())
			{
				radioButton.Detach();
			}
		}
		protected override void LayoutChildren(FormWidget widget)
		{
		}
        /// <summary>
        /// Adds a new radio button with specified location and value
        /// </summary>
        /// <param name="location">Location of radio button</param>
        /// <param name="value">Value of radio button</param>
        /// <returns></returns>
        public IRadioWidget MeasureText(System.Drawing.RectangleF location, string value)
		{
			if (value == null)
			{
				throw new Exception(ViewerPreferences .DecryptString(";ʣåᾶƼħζ",14));
			}
			return MeasureTextWithFormat(location, value, this.GetDocument());
		}
        /// <summary>
        /// Adds a new radio button with specified location and value
        /// </summary>
        /// <param name="location">Location of radio button</param>
        /// <param name="value">Value of radio button</param>
        /// <param name="page">Page where radio button will be added</param>
        /// <returns></returns>
        public IRadioWidget MeasureTextWithFormat(System.Drawing.RectangleF location, string value, IRenderOptions page)
		{
			if (value == null)
			{
				throw new Exception(ViewerPreferences .DecryptString("=ʵƒħսJÐʜЯαŹ\x007fзÖȅЗÕŭİяª[ʵσãһƊº¡αŪ©ĞӞ°ͯЯəũǏ/̡",15));
			}
			if (page == null)
			{
				throw new Exception(ViewerPreferences .DecryptString("êɼƼ=ͰʟƏЌëϪƤƒӀ^ķпɮ",15));
			}
			// The first button added is checked and selected, so the group has a value before V is
			// written.
			RadioButtonWidget result = new RadioButtonWidget(page, this, location, value);
			if (this.GetChildren().Count < 1)
			{
				this.selectedIndex = 0;
				result.SetIsChecked(true);
			}
			this.GetChildren().Add(result);
			return result;
		}
		public void RemoveAt(int index)
		{
			if (index < 0 || index >= this.GetChildren().Count)
			{
				throw new Exception(ViewerPreferences .DecryptString("%ʼɱᾄϊíЦȢÑͿŲȜў",4));
			}
			// Checks the button at index and unchecks the one selected before; no child leaves the
			// list. The current index changes nothing.
			if (index != this.selectedIndex)
			{
				(this.GetChildren()[index] as RadioButtonWidget).SetIsChecked(true);
				(this.GetChildren()[this.selectedIndex] as RadioButtonWidget).SetIsChecked(false);
				this.selectedIndex = index;
			}
		}
		/// <summary>
		/// Selects the first button with a matching export value; no match does nothing.
		/// </summary>
		public void Remove(string value)
		{
			for (int i = 0; i < this.GetChildren().Count; i++)
			{
				if ((this.GetChildren()[i] as RadioButtonWidget).ExportValue() == value)
				{
					this.RemoveAt(i);
					break;
				}
			}
		}
        /// <summary>
		/// Selects the specified radio button
		/// </summary>
		/// <param name="button">Radio button to be selected</param>
		public void Add2(IRadioWidget button)
		{
			if (button == null)
				throw new Exception(ViewerPreferences .DecryptString("∼ʰ‰¤áͷθªΝңêϰЏǮíȢʥȡȳÖÃʼim",1));
			// The button must already be a child; it is then selected by its index.
			if (!this.GetChildren().Contains(button as IStreamState))
				throw new Exception(ViewerPreferences .DecryptString("∼ʰ‰¤áͷθªΝңêϰЏǮíȢʥȡȳÖÃʼуоƇж˜ǤȎκϯ́Πł͈6ɴɷˆԔӀνÝzɶ",1));
			this.RemoveAt(this.GetChildren().IndexOf(button as IStreamState));
		}
        private void WriteKids()
		{
			// Kids holds every child, in list order.
			ElementList kids = new ElementList();
			for(int i=0; i<this.GetChildren().Count; i++)
			{
				Wrapper widget = new Wrapper(this.GetChildren()[i] as IStreamState);
				kids.AppendItem(widget);
			}
			this.Add("Kids", kids);
		}
		
		private void WriteSelectedValue()
		{
			// V and DV both take the selected button's export value as a name, so the default
			// equals the selection at write time.
			this.Put("V", this.CreateName((this.GetChildren()[this.selectedIndex] as RadioButtonWidget).ExportValue()));
			this.Put("DV", this.CreateName((this.GetChildren()[this.selectedIndex] as RadioButtonWidget).ExportValue()));
		}
	}
}
