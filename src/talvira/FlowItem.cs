namespace talvira
{
	//a place of the rendered page where pagination may or must break: its top, its height and whether the break is marked
	internal interface FlowItem
	{
		float ᩈ();

		float ᩊ();

		bool ᩌ();
	}
}
