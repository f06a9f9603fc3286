/*
 * Builds a go-to action dictionary whose destination is a placement. ApplyTo first checks the
 * writer, then sets the S entry to the action type name and the D entry to the placement. Only
 * after both entries are set does it hand the writer to base.ApplyTo. After construction, the
 * placement can be replaced through Placement, SetPlacement or ᝐ.
 */
namespace talvira
{
	internal class GoToAction : SizeProviderBase, IPlaceableSource, ISourceProvider
	{
		private IPlacement placement;

		[System.Runtime.CompilerServices.SpecialName]
		public IPlacement Placement()
		{
			return this.placement;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Placement(IPlacement value)
		{
			this.placement = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override ActionType Source2()
		{
			return ActionType.GoTo;
		}

		public void SetPlacement(IPlacement value) { this.Placement(value); }

		/// <summary>
		/// SetPlacement and ᝐ both forward to the Placement setter, which stores the value without
		/// the null check the constructor makes.
		/// </summary>
		public void ᝐ(IPlacement value) { this.Placement(value); }

		public GoToAction(IPlacement placement)
		{
			int num = 1;
			if (placement == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("\ue262\uf287\ue2c8\ue2c6\ue2fd\ue29a\ue2d8\ue2cf\ue2c7\ue286\ue287\ue2d6\ue2ff\ue2c8\ue2db\ue2d9\ue2de\ue29e\ue2cb\ue2c4\ue2cf\ue2cf\ue2d6\ue2ff\ue299\ue2c4\ue2f7\ue2ce\ue2c7\ue2ec\ue27f\ue2d8\ue2d5\ue2c4\ue287\ue2ec\ue286\ue2c8\ue2df\ue2d9\ue2c8\ue2c7", num));
			}
			this.placement = placement;
		}

		public override void ApplyTo(ObjectStreamWriter writer)
		{
			int num = 15;
			if (writer == null)
			{
				throw new System.Exception(EvoPdf.ViewerPreferences.DecryptString("", num));
			}
			this.WriteEntries();
			base.ApplyTo(writer);
		}

		private void WriteEntries()
		{
			this.WriteType();
			WriteDestination();
		}

		private void WriteDestination()
		{
			int num = 17;
			ViewerPreference name = CreateName("D");
			// The as cast yields null when the placement is not a PageDestination, so in that case
			// SetEntry receives null for D.
			this.SetEntry(name, (IStreamState)(this.Placement() as PageDestination));
		}

		private void WriteType()
		{
			int num = 18;
			ViewerPreference name = CreateName("S");
			// The S value is the name ConversionHelper.EnumToString gives for ActionType.GoTo.
			this.SetEntry(name, new ViewerPreference(ConversionHelper.EnumToString(this.Source2())));
		}
	}
}
