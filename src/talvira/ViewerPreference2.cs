/*
 * Represents a link annotation whose caption is written out as a URI action. The constructor
 * checks the caption, stores it and registers an empty action dictionary under key "A". ApplyTo
 * later fills that dictionary with an "S" entry of "URI" (only if "S" is missing) and the current
 * caption as a text string, then hands off to the base writer. The caption can change in between,
 * and the value held at write time is the one used.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using EvoPdf;
namespace talvira
{
	internal class ViewerPreference2 : PageElement2, ITitledObject, IVisualElement
	{
		private string caption;

		private ElementDictionary actionDictionary;

		[SpecialName]
		public string Caption2()
		{
			return this.caption;
		}

		/// <summary>
		/// Null or empty values throw; an equal value leaves the field as it is.
		/// </summary>
		[SpecialName]
		public void Caption(string value)
		{
			int num = 9;
			if (value == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", num));
			}
			if (value.Length == 0)
			{
				throw new Exception(ViewerPreferences.DecryptString("", num));
			}
			if (this.caption != value)
			{
				this.caption = value;
				return;
			}
		}

		[SpecialName]
		public override AnnotationType Parent()
		{
			return AnnotationType.Link;
		}

		/// <summary>
		/// Applies the same null and empty checks as Caption, so the caption is never null or empty
		/// once the object exists.
		/// </summary>
		public ViewerPreference2(RectangleF bounds, IRenderOptions options, string caption) : base(options, bounds)
		{
			int num = 10;
			if (caption == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", num));
			}
			if (caption.Length == 0)
			{
				throw new Exception(ViewerPreferences.DecryptString("", num));
			}
			this.caption = caption;
			this.InitializeDictionary();
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			int num = 5;
			if (writer == null)
			{
				throw new Exception(ViewerPreferences.DecryptString("", num));
			}
			// Filling the action entries before the base write lets that write include them.
			this.PopulateDictionary();
			base.ApplyTo(writer);
		}

		private void InitializeDictionary()
		{
			// Runs once, from the constructor; PopulateDictionary depends on this field already
			// being set.
			this.actionDictionary = new ElementDictionary();
			base.Add("A", this.actionDictionary);
		}

		private void PopulateDictionary()
		{
			int num = 12;
			// The "S" entry is added only when absent, while "URI" is added on every call with the
			// caption current at that moment.
			if (!this.actionDictionary.ContainsName("S"))
			{
				ViewerPreference component = new ViewerPreference("URI");
				this.actionDictionary.Add("S", component);
			}
			TextString text = new TextString(Caption2());
			this.actionDictionary.Add("URI", text);
		}
	}
}
