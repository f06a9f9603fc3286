/*
 * Pairs an ActionNode with an optional ViewerPreference text entry built from a string. GetText
 * creates the entry on first use, GetTextValue yields null until one exists, and SetTextValue
 * replaces it only when the string differs.
 */
namespace talvira
{
	internal class ActionHolder
	{
		private ActionNode action;

		private ViewerPreference text;

		public ActionNode GetAction()
		{
			return action;
		}

		public void SetAction(ActionNode value)
		{
			if (action != value)
			{
				action = value;
			}
		}

		protected internal ViewerPreference GetText()
		{
			if (ViewerPreference.AreEqual(text, null))
			{
				if (GetTextValue() == null)
				{
					text = new ViewerPreference();
				}
				else
				{
					text = new ViewerPreference(GetTextValue());
				}
			}
			return text;
		}

		protected internal string GetTextValue()
		{
			if (ViewerPreference.AreEqual(text, null))
			{
				return null;
			}
			return text.ᜄ();
		}

		protected internal void SetTextValue(string value)
		{
			if (ViewerPreference.AreEqual(text, null) || text.ᜄ() != value)
			{
				text = new ViewerPreference(value);
			}
		}

		public ActionHolder(ActionNode action)
		{
			SetAction(action);
		}

		internal void CopyFrom(Document2 document)
		{
			// Text already set is kept; the document only supplies a default.
			if (GetTextValue() == null)
			{
				SetTextValue(document.ᜟ());
			}
		}
	}
}
