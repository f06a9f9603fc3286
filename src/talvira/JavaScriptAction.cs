/*
 * Builds a JavaScript action dictionary from a script string. ApplyTo checks the writer, sets the
 * S entry to the action type name and the JS entry to the script wrapped in a TextString, and then
 * calls base.ApplyTo. The constructor refuses a null script, but Script and sj can later store any
 * value, including null.
 */
namespace talvira
{
	internal class JavaScriptAction : SizeProviderBase, IUriAction, ISourceProvider
	{
		private string script;

		[System.Runtime.CompilerServices.SpecialName]
		public override ActionType Source2()
		{
			return ActionType.JavaScript;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Script()
		{
			return this.script;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Script(string value)
		{
			this.script = value;
		}

		public void sj(string value) { this.Script(value); }

		public JavaScriptAction(string script)
		{
			int num = 10;
			if (script == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\ue262\uf287\ue2c8\ue2c6\ue2fd\ue29a\ue2d8\ue2cf\ue2c7\ue286\ue287\ue2d6\ue2ff\ue2c8\ue2db\ue2d9\ue2de\ue29e\ue2cb\ue2c4\ue2cf\ue2cf\ue2d6\ue2ff\ue299\ue2c4\ue2f7\ue2ce\ue2c7\ue2ec\ue27f\ue2d8\ue2d5\ue2c4\ue287\ue2ec\ue286\ue2c8\ue2df\ue2d9\ue2c8\ue2c7", num));
			}
			this.script = script;
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			int num = 3;
			if (writer == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", num));
			}
			// The S and JS entries are set, in that order, before base.ApplyTo runs.
			WriteEntries();
			base.ApplyTo(writer);
		}

		private void WriteEntries()
		{
			this.WriteType();
			WriteScript();
		}

		private void WriteScript()
		{
			int num = 14;
			ViewerPreference name = CreateName("JS");
			// The script field is read at apply time, so the value written is whatever Script or
			// sj last stored before ApplyTo.
			TextString text = new TextString(this.script);
			this.SetEntry(name, text);
		}

		private void WriteType()
		{
			int num = 9;
			ViewerPreference name = CreateName("S");
			ViewerPreference type = new ViewerPreference(ConversionHelper.EnumToString(this.Source2()));
			this.SetEntry(name, type);
		}
	}
}
